#pragma warning disable CS1591

using System.Threading.Tasks;

namespace Services
{
	/// <summary>
	/// Google sign-in. GetProfile signs in when needed and completes with null when the user
	/// cancelled.
	/// </summary>
	public interface IGoogleHelperService
	{
		Task<object> SignIn ();
		Task<GoogleHelperUserProfile> GetProfile ();
	}

	/// <summary>
	/// The signed-in Google account; IdToken and ServerAuthCode are set only when a server client
	/// id was given.
	/// </summary>
	public class GoogleHelperUserProfile
	{
		public string? GoogleId { get; set; }
		public string? IdToken { get; set; }
		public string? Email { get; set; }
		public string? FirstName { get; set; }
		public string? LastName { get; set; }
		public string? ServerAuthCode { get; set; }
	}
}
