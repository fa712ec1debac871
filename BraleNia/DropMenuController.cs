/*
 * Remembers whether a drop menu is shown and calls the supplied show or hide callback on toggle;
 * Hide does nothing when the menu is already hidden.
 */
namespace BraleNia
{
	public class DropMenuController
	{
		readonly Action _show;
		readonly Action _hide;
		bool _isShown = false;

		public DropMenuController(Action show, Action hide)
		{
			_show = show;
			_hide = hide;
		}

		public void Toggle()
		{
			if (_isShown)
			{
				_hide();
				_isShown = false;
			}
			else
			{
				_show();
				_isShown = true;
			}
		}

		public void Hide()
		{
			if (_isShown)
			{
				_hide();
				_isShown = false;
			}
		}
	}
}
