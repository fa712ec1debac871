
namespace BraleNia
{
	/// <summary>
	/// Page for providing notification email address.
	/// </summary>
	public interface IEmailPage : IPage2<EmailPageAction>, IPage
	{
		/// <summary>
		/// Name.
		/// </summary>
		string Name { get; set; }
		/// <summary>
		/// Email address.
		/// </summary>
		string Email { get; set; }
		/// <summary>
		/// Message.
		/// </summary>
		string Message { get; }
		/// <summary>
		/// Whether in loading state.
		/// </summary>
		bool IsLoading { set; }
	}
}
