using System.Reactive;
using System.Reactive.Subjects;
using Utils;
using Server.App;
using Widgets.Core;
using Widgets.Ext;
using Page = Widgets.Core.Page;

namespace BraleNia;


/// <summary>
/// Version is write-only; actions are awaited through GetActionAsync2.
/// </summary>
public interface IFaqPage : IPage2<FaqPageAction>
{
	string Version { set; }
}
