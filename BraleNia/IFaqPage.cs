/*
 * FAQ page contract, with a write-only Version and FaqPageAction results.
 */
using System.Reactive;
using System.Reactive.Subjects;
using Utils;
using Widgets.Core;
using Widgets.Ext;

namespace BraleNia;


public interface IFaqPage : IPage2<FaqPageAction>
{
	string Version { set; }
}
