/*
 * Contact page contract whose awaited action is a ContactPageAction.
 */
using Utils;
using Widgets.Core;
using Widgets.Ext;

namespace BraleNia;

public interface IContactPage : IPage2<ContactPageAction>
{

}
