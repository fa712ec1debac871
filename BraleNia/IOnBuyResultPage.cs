/*
 * Callbacks for a buy result page: switch between buy and rent, or buy at a chosen BuyPriceDto.
 */
using System.Reactive.Subjects;
using System.Reactive.Linq;
using System.Reactive.Concurrency;
using System.Reactive;
using Utils;
using Widgets.Core;
using Widgets.Ext;
using static BraleNia.WidgetUtils;

namespace BraleNia;

public interface IOnBuyResultPage
{
	void SwitchBuy();
	void SwitchRent();
	void Buy(BuyPriceDto buyPrice);
}
