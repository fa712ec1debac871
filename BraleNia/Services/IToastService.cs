/*
 * Contract for showing a short text message as a toast.
 */
#pragma warning disable CS1591

namespace Services
{
	public interface IToastService
	{
		void Show (string message);
	}
}
