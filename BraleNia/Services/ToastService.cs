/*
 * Shows long toasts through the application context taken from the given context at construction.
 */
using Android.Content;
using Android.Widget;

namespace Services
{
	public class ToastService : IToastService
	{
		readonly Context _applicationContext;

		public ToastService(Context context)
		{
			_applicationContext = context.ApplicationContext!;
		}

		public void Show(string message)
		{
			Toast.MakeText(_applicationContext, message, ToastLength.Long)?.Show();
		}
	}
}
