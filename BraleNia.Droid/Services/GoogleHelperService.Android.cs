/*
 * Signs a user in with Google on Android and turns the resulting account into a
 * GoogleHelperUserProfile. SignIn builds one shared GoogleApiClient on first use and tries a
 * silent sign-in. If that is not finished at once, it launches the interactive sign-in activity,
 * whose result comes back through OnSignInActionForResult, registered with the lifecycle service
 * at construction. Both paths store the outcome in _googleSignInResult and complete a shared
 * TaskCompletionSource that concurrent SignIn callers await together. GetProfile runs SignIn when
 * no connected client exists, then reads the stored result.
 */
using Android.App;
using Android.Content;
using Android.Gms.Auth.Api;
using Android.Gms.Auth.Api.SignIn;
using Android.Gms.Common.Apis;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Status = Android.Gms.Common.Apis.Status;

namespace Services
{
    public class GoogleHelperService : IGoogleHelperService
    {
        public GoogleHelperService(AndroidAppLifecycleService lifecycleService, string serverClientId)
        {
            _lifecycleService = lifecycleService;
            _serverClientId = serverClientId;
            // The lifecycle service returns the request code it routes to OnSignInActionForResult,
            // and StartActivityForResult passes this same code.
            REQUEST_CODE_SIGN_IN = lifecycleService.RegisterActionForResult(OnSignInActionForResult);
        }

        public async Task<object> SignIn()
        {
            TaskCompletionSource<object> completion = null;
            lock (_locker)
            {
                // The client is built once under the lock and reused by every later sign-in.
                if (_client == null)
                {
                    var gso = new GoogleSignInOptions.Builder()
                        .RequestProfile()
                        .RequestId()
                        .RequestEmail();
                    // Without a server client ID, neither an ID token nor a server auth code is
                    // requested.
                    if (!string.IsNullOrEmpty(_serverClientId))
                    {
                        gso.RequestIdToken(_serverClientId);
                        gso.RequestServerAuthCode(_serverClientId);
                    }
                    var options = gso.Build();
                    _client = new GoogleApiClient.Builder(Activity)
                        .AddApi(Auth.GOOGLE_SIGN_IN_API, options)
                        .Build();
                }
                // The first caller creates the completion source and drives the sign-in. A caller
                // arriving while it is pending only awaits the same task, so one sign-in runs at a
                // time.
                if (_signInCompletion == null)
                {
                    _signInCompletion = new TaskCompletionSource<object>();
                }
                else
                {
                    completion = _signInCompletion;
                }
            }
            // Joining callers return before the try block, so only the driving caller's finally
            // clears the shared state.
            if (completion != null)
            {
                return await completion.Task;
            }
            try
            {
                var pendingResult = Auth.GoogleSignInApi.SilentSignIn(_client);
                // A silent sign-in that finished at once needs no UI. Otherwise the interactive
                // activity is launched, and the task completes later from OnSignInActionForResult.
                if (pendingResult.IsDone)
                {
                    _googleSignInResult = pendingResult.Get() as GoogleSignInResult;
                    _signInCompletion.TrySetResult(null);
                }
                else
                {
                    var intent = Auth.GoogleSignInApi.GetSignInIntent(_client);
                    Activity.StartActivityForResult(intent, REQUEST_CODE_SIGN_IN);
                }
                return await _signInCompletion.Task;
            }
            finally
            {
                // Once the task has completed, TrySetCanceled has no effect. It only cancels
                // joined callers when this method left through an exception before completion.
                // Clearing the field lets the next SignIn start afresh.
                lock (_locker)
                {
                    _signInCompletion?.TrySetCanceled();
                    _signInCompletion = null;
                }
            }
        }

        /// <summary>
        /// Ok stores the sign-in result read from the intent. Canceled clears the result, so
        /// GetProfile returns null. Any other code cancels the task, so the awaiting SignIn throws
        /// TaskCanceledException. Both completing paths set null, so SignIn itself returns null.
        /// </summary>
        void OnSignInActionForResult(global::Android.App.Result resultCode, Intent data)
        {
            if (resultCode == global::Android.App.Result.Ok)
            {
                _googleSignInResult = Auth.GoogleSignInApi.GetSignInResultFromIntent(data);
                _signInCompletion.TrySetResult(null);
                return;
            }
            else if (resultCode == global::Android.App.Result.Canceled)
            {
                _googleSignInResult = null;
                _signInCompletion.TrySetResult(null);
                return;
            }
            _signInCompletion.TrySetCanceled();
        }

        public async Task<GoogleHelperUserProfile> GetProfile()
        {
            // A non-null SignIn result is turned into a readable error through
            // ExtractGoogleMessage.
            if ((_client == null) || !_client.IsConnected)
            {
                var result = await SignIn();
                if (result != null)
                {
                    throw new Exception(ExtractGoogleMessage(result));
                }
            }
            if (_googleSignInResult == null)
            {
                return null;
            }
            // An unsuccessful result surfaces Google's status message as an exception.
            if (!_googleSignInResult.IsSuccess)
            {
                throw new Exception(_googleSignInResult.Status.StatusMessage);
            }
            var account = _googleSignInResult.SignInAccount;
            if (account == null)
            {
                return null;
            }
            return new GoogleHelperUserProfile
            {
                GoogleId = account.Id,
                IdToken = account.IdToken,
                Email = account.Email,
                FirstName = account.GivenName,
                LastName = account.FamilyName,
                ServerAuthCode = account.ServerAuthCode
            };
        }

        private readonly AndroidAppLifecycleService _lifecycleService;

        private readonly string _serverClientId;

        private GoogleApiClient _client;

        /// <summary>
        /// Guards creation of _client and the hand-over of _signInCompletion between concurrent
        /// callers.
        /// </summary>
        private readonly object _locker = new object();

        private readonly int REQUEST_CODE_SIGN_IN;

        private GoogleSignInResult _googleSignInResult;

        /// <summary>
        /// Non-null while a sign-in is in progress, and set back to null in SignIn's finally block.
        /// </summary>
        private TaskCompletionSource<object> _signInCompletion;

        /// <summary>
        /// Read from the lifecycle service on each use, so the client and the intent use whichever
        /// activity is current at that moment.
        /// </summary>
        private Activity Activity
        {
            get { return _lifecycleService.Activity; }
        }

        /// <summary>
        /// Matches each key as "statusCode=KEY," inside the object's text and joins the matched
        /// messages with newlines. For example, "Status{statusCode=NETWORK_ERROR, resolution=null}"
        /// yields "A network error occurred.". A null object or text with no match yields an empty
        /// string.
        /// </summary>
        private string ExtractGoogleMessage(object o)
        {
            var status = o?.ToString() ?? "";
            return string.Join("\n",
                messages.Keys.Where(it => status.Contains("statusCode=" + it + ","))
                    .Select(it => messages[it]));
        }
        /// <summary>
        /// Keys are status code names as they appear after "statusCode=" in a status's text. Values
        /// are the messages that ExtractGoogleMessage returns.
        /// </summary>
        private static Dictionary<string, string> messages = new Dictionary<string, string>
        {
            { "API_UNAVAILABLE", "One of the API components you attempted to connect to is not available." },
            { "CANCELED", "The connection was canceled." },
            { "DEVELOPER_ERROR", "The application is misconfigured." },
            { "DRIVE_EXTERNAL_STORAGE_REQUIRED", "This constant was deprecated. External storage is no longer required." },
            { "INTERNAL_ERROR", "An internal error occurred." },
            { "INTERRUPTED", "An interrupt occurred while waiting for the connection complete." },
            { "INVALID_ACCOUNT", "The client attempted to connect to the service with an invalid account name specified." },
            { "LICENSE_CHECK_FAILED", "The application is not licensed to the user." },
            { "NETWORK_ERROR", "A network error occurred." },
            { "RESOLUTION_REQUIRED", "Completing the connection requires some form of resolution." },
            { "RESTRICTED_PROFILE", "The current user profile is restricted and cannot use authenticated features." },
            { "SERVICE_DISABLED", "The installed version of Google Play services has been disabled on this device." },
            { "SERVICE_INVALID", "The version of the Google Play services installed on this device is not authentic." },
            { "SERVICE_MISSING", "Google Play services is missing on this device." },
            { "SERVICE_MISSING_PERMISSION", "Google Play service doesn't have one or more required permissions." },
            { "SERVICE_UPDATING", "Google Play service is currently being updated on this device." },
            { "SERVICE_VERSION_UPDATE_REQUIRED", "The installed version of Google Play services is out of date." },
            { "SIGN_IN_FAILED", "The client attempted to connect to the service but the user is not signed in." },
            { "SIGN_IN_REQUIRED", "The client attempted to connect to the service but the user is not signed in." },
            { "SUCCESS", "The connection was successful." },
            { "TIMEOUT", "The timeout was exceeded while waiting for the connection to complete." }
        };
    }
}
