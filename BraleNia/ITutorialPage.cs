#pragma warning disable CS1591
namespace BraleNia;

/// <summary>
/// The first-run tutorial screen: the controller reads IsActive and waits for its Close action.
/// </summary>
public interface ITutorialPage : IPage2<TutorialPageAction>
{
}
