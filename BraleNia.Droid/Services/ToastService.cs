/*
 * Shows a message as a long toast once an activity is available.
 */
using Android.Runtime;
using Android.Util;
using Android.Widget;
using System;
using Android.Content;

namespace Services
{
    public class ToastService : IToastService
    {
        private readonly AndroidAppLifecycleService _lifecycleService;

        public ToastService(AndroidAppLifecycleService lifecycleService)
        {
            _lifecycleService = lifecycleService;
        }

        /// <summary>
        /// Waits for GetActivityAsync, so a call made before any OnCreate shows its toast after the
        /// activity appears; as async void, exceptions don't reach the caller.
        /// </summary>
        public async void Show(string message)
        {
            var activity = await _lifecycleService.GetActivityAsync();
            Toast.MakeText(activity, message, ToastLength.Long).Show();
        }
    }
}
