/*
 * Callbacks for a sell result page: sell at a given SellPriceDto, or add or remove the book from
 * the bookshelf.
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


public interface IOnSellResultPage
{
	void Sell(SellPriceDto sellPrice);
	void AddToBookshelf();
	void RemoveFromBookshelf();
}
