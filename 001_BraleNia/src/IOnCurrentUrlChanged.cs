using System.Reactive.Disposables;
using Utils;
using Widgets.Core;
using Widgets.Ext;
using Server.LookupBook;
using static BraleNia.WidgetUtils;
using Page = Widgets.Core.Page;
using Server.DtoExternals.BscApi;

namespace BraleNia;



public interface IOnCurrentUrlChanged
{
	/// <summary>
	/// Handler for URL changes; receives the new URL as its only argument.
	/// </summary>
	void OnUrlChanged(string c);
}
