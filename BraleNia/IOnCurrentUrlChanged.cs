/*
 * A single callback that receives the new URL as a string.
 */
using System.Reactive.Disposables;
using Utils;
using Widgets.Core;
using Widgets.Ext;
using static BraleNia.WidgetUtils;

namespace BraleNia;



public interface IOnCurrentUrlChanged
{
	void OnUrlChanged(string url);
}
