/*
 * Decides when to ask for an app rating and runs the two-step popup. Successful scans are counted
 * in persisted settings and must reach a threshold chosen by the stored state; each final answer
 * resets the count and moves the state or sets a sleep time. A static flag blocks a second showing
 * in the same process once the first question is answered.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Services;
using Utils;

namespace BraleNia;

internal class RateAppController
{
	private readonly SettingsController _settingsController;
	private readonly IExternalAppService _externalAppService;
	private readonly BookPriceProvider _bookPriceProvider;

	private static readonly TimeSpan DelayYes = TimeSpan.FromDays(180);
	private static readonly TimeSpan DelayNoThank = TimeSpan.FromDays(90);

	public RateAppController(SettingsController settingsController, IExternalAppService externalAppService, BookPriceProvider bookPriceProvider)
	{
		_settingsController = settingsController;
		_externalAppService = externalAppService;
		_bookPriceProvider = bookPriceProvider;

		// While the sleep time has not passed, the count restarts at zero each time a controller
		// is created.
		if (DateTimeOffset.UtcNow < _settingsController.RateAppSleepUntil)
		{
			_settingsController.RateAppScanCount = 0;
		}
	}

	private static bool _doNotShowInCurrentSession = false;

	public async void StartTryShowAsync(AsyncPopup2ListWidget popup, Action openEmail, CancellationToken token)
	{
		await Task.Delay(1000);
		if (token.IsCancellationRequested)
			return;

		await TryShowAsync(popup, openEmail);
	}

	public async Task<bool> TryShowAsync(AsyncPopup2ListWidget popup, Action openEmail)
	{
		if (_doNotShowInCurrentSession)
			return false;

		if (DateTimeOffset.UtcNow < _settingsController.RateAppSleepUntil)
			return false;

		// For example, after one "No thanks" the state is state_2, so 20 scans are needed; a null
		// or unknown state needs 10.
		var min = _settingsController.RateAppState switch
		{
			"state_1" => 10,
			"state_2" => 20,
			"state_3" => 50,
			_ => 10,
		};

		if (_settingsController.RateAppScanCount < min)
			return false;

		popup.ResetPopup();
		var ansver = await popup.DisplayPopupAsync("How’s your experience with the app so far?", "It’s working great", "Could be better");
		// An answer other than 1 or 2 returns false with no flag or settings change, so the prompt
		// can come back later in this session.
		if (ansver == 1)
		{
			_doNotShowInCurrentSession = true;
			ansver = await popup.DisplayPopupAsync("Would you rate the app?", "Rate the app", "No thanks");
			if (ansver == 1)
			{
				YesSure();
				OpenStore();
				return true;
			}
			if (ansver == 2)
			{
				NoThanks();
				return false;
			}
		}
		else if (ansver == 2)
		{
			_doNotShowInCurrentSession = true;
			ansver = await popup.DisplayPopupAsync("What could we do better?", "Share feedback", "No thanks");
			if (ansver == 1)
			{
				YesSure();
				openEmail();
				return true;
			}
			if (ansver == 2)
			{
				NoThanks();
				return false;
			}
		}
		return false;
	}

	/// <summary>
	/// A yes to either second question restarts the cycle at state_1 and sleeps 180 days.
	/// </summary>
	private void YesSure()
	{
		_settingsController.RateAppScanCount = 0;
		_settingsController.RateAppSleepUntil = DateTimeOffset.UtcNow.Add(DelayYes);
		_settingsController.RateAppState = "state_1";
	}

	/// <summary>
	/// Refusals step the state from state_1 to state_2 to state_3, raising the threshold from 10 to
	/// 20 to 50; a third refusal returns to state_1 and sleeps 90 days. A null state acts like
	/// state_1.
	/// </summary>
	private void NoThanks()
	{
		_settingsController.RateAppScanCount = 0;
		switch (_settingsController.RateAppState)
		{
			case "state_1":
			default:
				_settingsController.RateAppState = "state_2";
				return;
			case "state_2":
				_settingsController.RateAppState = "state_3";
				return;
			case "state_3":
				_settingsController.RateAppState = "state_1";
				_settingsController.RateAppSleepUntil = DateTimeOffset.UtcNow.Add(DelayNoThank);
				return;
		}
	}

	private void OpenStore()
	{
		_externalAppService.OpenMarket("YOUR_APP_STORE_ID");
	}

	public void IncrementSuccessScan()
	{
		_settingsController.RateAppScanCount++;
	}

	/// <summary>
	/// Counts the scan only when some sell offer is above zero; a failed fetch is ignored and
	/// leaves the count as it was.
	/// </summary>
	internal async void TryIncrementSellScan(ISBN13 isbn)
	{
		try
		{
			var priceDto = await _bookPriceProvider.GetSellPricesAsync(isbn);
			if (priceDto.prices.Any(it=>it.priceValue > 0))
			{
				IncrementSuccessScan();
			}
		}
		catch
		{
		}
	}

	internal async void TryIncrementBuyScan(ISBN13 isbn)
	{
		try
		{
			var buy = await _bookPriceProvider.GetBuyPricesAsync(isbn);
			if (buy.prices.Any(it => it.priceValue > 0))
			{
				IncrementSuccessScan();
			}
		}
		catch
		{
		}
	}
}
