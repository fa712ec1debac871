/*
 * String constants naming styles; PageTitle maps to the identifier BigMessage rather than its own
 * name.
 */
namespace BraleNia
{
	class StyleIds
	{
		public const string BookTitle = "BookTitle";
		public const string PageTitle = "BigMessage";
		public const string Primary1 = "Primary1";
		public const string Secondary1 = "Secondary1";
		public const string SecondaryGrey1 = "SecondaryGrey1";
		public const string SecondaryBlue3 = "SecondaryBlue3";
		public const string PrimaryCyan = "PrimaryCyan";
		public const string InputBorder = "InputBorder";
	}
}
