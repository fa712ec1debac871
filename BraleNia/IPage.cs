/*
 * Every page exposes an activity flag, a root widget and two write-only inputs; IPage2 adds an
 * awaitable typed action.
 */
using System.Reactive.Disposables;
using System.Threading.Tasks;
using Utils;
using Widgets.Core;
using Widgets.Ext;

namespace BraleNia;

public interface IPage
{
	bool IsActive { get; set; }
	RootWidget Root { get; }
	string BookshelfBubbleText { set; }
	bool HasActiveUser { set; }
}
public interface IPage2<T> : IPage
{
	/// <summary>
	/// The returned task completes with the page's action of type T.
	/// </summary>
	Task<T> GetActionAsync2();
}
