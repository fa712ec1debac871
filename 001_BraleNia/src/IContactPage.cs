using Utils;
using Widgets.Core;
using Widgets.Ext;
using Server.DtoExternals.BscApi;
using Page = Widgets.Core.Page;

namespace BraleNia;

/// <summary>
/// Adds no members; it only marks a page as the contact page.
/// </summary>
public interface IContactPage : IPage
{

}
