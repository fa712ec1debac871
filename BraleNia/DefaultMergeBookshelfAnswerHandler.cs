/*
 * Turns the user's answer to a bookshelf merge prompt into a call on the merge controller. Save
 * and Delete show any failure as a page alert and then always call the close callback; Cancel only
 * forwards the answer and never closes.
 */
using System;
using Utils;

namespace BraleNia;

public class DefaultMergeBookshelfAnswerHandler : IOnMergeBookshelfAnswer
{
	private readonly DefaultPage _page;
	private readonly BookshelfMergeController _bookshelfMergeController;
	private readonly Action _completeWithClose;

	internal DefaultMergeBookshelfAnswerHandler(DefaultPage page, BookshelfMergeController bookshelfMergeController, Action completeWithClose)
	{
		_page = page;
		_bookshelfMergeController = bookshelfMergeController;
		_completeWithClose = completeWithClose;
	}

	async void IOnMergeBookshelfAnswer.Save()
	{
		try
		{
			// The loading indicator is disposed before the catch runs, so it is gone both when the
			// alert shows and when the dialog closes.
			using (_page.LoadingUsing("Syncing your account data…"))
			{
				await _bookshelfMergeController.OnSave(_page.Progress);
			}
		}
		catch (Exception e)
		{
			_page.Alert = ErrorUtils.ExtractMessage(e);
		}
		_completeWithClose();
	}

	/// <summary>
	/// As in Save, errors show as an alert, and the dialog still closes.
	/// </summary>
	async void IOnMergeBookshelfAnswer.Delete()
	{
		try
		{
			await _bookshelfMergeController.OnDelete();
		}
		catch (Exception e)
		{
			_page.Alert = ErrorUtils.ExtractMessage(e);
		}
		_completeWithClose();
	}

	async void IOnMergeBookshelfAnswer.Cancel()
	{
		await _bookshelfMergeController.OnCancelLogin();
	}
}
