/*
 * Lists footer action codes, with None as the zero default.
 */
namespace BraleNia;

public class FooterAction
{
	public enum Codes
	{
		None,
		OpenBookshelf,
		OpenFaq,
		OpenContact,
		OpenLogin,
	}
}
