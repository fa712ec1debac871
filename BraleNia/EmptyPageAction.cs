#pragma warning disable CS1591
namespace BraleNia;

/// <summary>
/// Action type of pages that raise no actions of their own (DefaultPage and its web page).
/// </summary>
public class EmptyPageAction
{
}
