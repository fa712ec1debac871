#pragma warning disable CS1591

using System.Threading.Tasks;

namespace Services
{
	/// <summary>
	/// Sign in with Apple; SignInAsync completes with null when nobody signed in.
	/// </summary>
	public interface IAppleSignInService
	{
		bool IsAvailable { get; }
		Task<AppleAccount> SignInAsync ();
	}
}
