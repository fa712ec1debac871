// Stand-in for Google Play services' Google Sign-In (Android.Gms.Auth.Api, Android.Gms.Common.Apis).
// Here no account is asked for: the sign-in intent, started for a result, signs in the e-mail that
// GOOGLE_SIGNIN_ACCOUNT names (Result.Ok) or is cancelled when it is unset (Result.Canceled). The ID
// token (when one was requested) is the e-mail itself, as the server stand-in takes it; silent sign-in never
// finishes at once, so the code always goes through the sign-in intent.
#pragma warning disable CS1591

using Android.App;
using Android.Content;
using Android.Gms.Auth.Api.SignIn;
using Android.Gms.Common.Apis;

namespace Android.Gms.Common.Apis
{
	public class Api : Java.Lang.Object
	{
		internal Api ()
		{
		}
	}

	public class Status : Java.Lang.Object
	{
		internal Status (string code, string? message)
		{
			Code = code;
			StatusMessage = message;
		}

		internal string Code { get; }

		public string? StatusMessage { get; }

		public bool IsSuccess => Code == "SUCCESS";

		public override string ToString () => $"Status{{statusCode={Code}, resolution=null}}";
	}

	public abstract class OptionalPendingResult : Java.Lang.Object
	{
		public abstract bool IsDone { get; }

		public abstract Java.Lang.Object? Get ();
	}

	public abstract class GoogleApiClient : Java.Lang.Object
	{
		internal GoogleSignInOptions? Options;

		/// <summary>
		/// Always false, since nothing here connects the client; on Android it turns true once a
		/// connection is made.
		/// </summary>
		public bool IsConnected => false;

		public class Builder : Java.Lang.Object
		{
			GoogleSignInOptions? _options;

			public Builder (Context context)
			{
			}

			public Builder AddApi (Api api, GoogleSignInOptions options)
			{
				_options = options;
				return this;
			}

			public GoogleApiClient Build () => new Client { Options = _options };
		}

		sealed class Client : GoogleApiClient
		{
		}
	}
}

namespace Android.Gms.Auth.Api
{
	public static class Auth
	{
		public static Android.Gms.Common.Apis.Api GOOGLE_SIGN_IN_API { get; } = new ();

		public static IGoogleSignInApi GoogleSignInApi { get; } = new SignInApi ();
	}

	sealed class SignInApi : Java.Lang.Object, IGoogleSignInApi
	{
		const string SignInAction = "com.google.android.gms.auth.GOOGLE_SIGN_IN";
		const string AccountExtra = "googleSignInAccount";
		const string IdTokenExtra = "googleSignInIdTokenRequested";

		public OptionalPendingResult SilentSignIn (GoogleApiClient client) => new NotDone ();

		public Intent GetSignInIntent (GoogleApiClient client)
		{
			var intent = new Intent (SignInAction);
			intent.ResultProvider = () =>
			{
				var email = Environment.GetEnvironmentVariable ("GOOGLE_SIGNIN_ACCOUNT");
				if (string.IsNullOrEmpty (email))
				{
					Console.WriteLine ("[google] sign-in cancelled");
					return (Result.Canceled, null);
				}
				Console.WriteLine ($"[google] signed in {email}");
				var data = new Intent (SignInAction).PutExtra (AccountExtra, email);
				data.PutExtra (IdTokenExtra, client.Options?.IdTokenRequested == true ? "1" : null);
				return (Result.Ok, data);
			};
			return intent;
		}

		public GoogleSignInResult GetSignInResultFromIntent (Intent? data)
		{
			var email = data?.GetStringExtra (AccountExtra);
			if (string.IsNullOrEmpty (email))
				return new GoogleSignInResult (new Status ("SIGN_IN_FAILED", "Sign in failed"), null);
			bool token = data!.GetStringExtra (IdTokenExtra) == "1";
			var name = email.Split ('@')[0];
			var account = new GoogleSignInAccount
			{
				Id = ((uint) email.ToLowerInvariant ().Aggregate (17, (h, c) => h * 31 + c)).ToString (),
				Email = email,
				GivenName = name.Length > 0 ? char.ToUpperInvariant (name[0]) + name[1..] : name,
				FamilyName = "",
				IdToken = token ? email : null,
				ServerAuthCode = token ? "google-standin-auth-code:" + email : null,
			};
			return new GoogleSignInResult (new Status ("SUCCESS", null), account);
		}

		sealed class NotDone : OptionalPendingResult
		{
			public override bool IsDone => false;

			public override Java.Lang.Object? Get () => null;
		}
	}
}

namespace Android.Gms.Auth.Api.SignIn
{
	public interface IGoogleSignInApi : Android.Runtime.IJavaObject
	{
		OptionalPendingResult SilentSignIn (GoogleApiClient client);
		Intent GetSignInIntent (GoogleApiClient client);
		GoogleSignInResult GetSignInResultFromIntent (Intent? data);
	}

	public class GoogleSignInOptions : Java.Lang.Object
	{
		internal bool IdTokenRequested;

		public class Builder : Java.Lang.Object
		{
			readonly GoogleSignInOptions _options = new ();

			/// <summary>
			/// RequestProfile, RequestId and RequestEmail change nothing here, and the account gets
			/// Email, Id and GivenName whatever was asked for, unlike Android, which fills in only
			/// what the options request.
			/// </summary>
			public Builder RequestProfile () => this;

			public Builder RequestId () => this;

			public Builder RequestEmail () => this;

			public Builder RequestIdToken (string serverClientId)
			{
				_options.IdTokenRequested = true;
				return this;
			}

			/// <summary>
			/// The argument is ignored. The account's ServerAuthCode follows RequestIdToken
			/// instead, while on Android an auth code is given only when this is called.
			/// </summary>
			public Builder RequestServerAuthCode (string serverClientId) => this;

			public GoogleSignInOptions Build () => _options;
		}
	}

	public class GoogleSignInResult : Java.Lang.Object
	{
		internal GoogleSignInResult (Status status, GoogleSignInAccount? account)
		{
			Status = status;
			SignInAccount = account;
		}

		public bool IsSuccess => Status.IsSuccess;

		public Status Status { get; }

		public GoogleSignInAccount? SignInAccount { get; }
	}

	public class GoogleSignInAccount : Java.Lang.Object
	{
		public string? Id { get; internal set; }
		public string? IdToken { get; internal set; }
		public string? Email { get; internal set; }
		public string? GivenName { get; internal set; }
		public string? FamilyName { get; internal set; }
		public string? ServerAuthCode { get; internal set; }
		public string? DisplayName => $"{GivenName} {FamilyName}".Trim ();
	}
}
