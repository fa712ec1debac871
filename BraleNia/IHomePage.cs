/*
 * What a home page view provides: an editable ISBN and sell flag, write-only switches for loading,
 * popups and ISBN validity, and keyboard, camera and message commands.
 */
using System.Reactive;
using Widgets;


namespace BraleNia
{
	public interface IHomePage : IPage2<HomePageAction>, IPage
	{
		string ISBN { get; set; }
		bool IsSell { get; set; }
		bool IsLoading { set; }
		(string label, string text, string prompt) PopupLikeMessage { set; }
		bool PopupLikeIsVisible { set; }
		bool PopupTellIsVisible { set; }
		bool IsIsbnValid { set; }


		bool AutoAddToBookshelf {get;set;}


		void HideKeyboard();
		void ActivateCamera();
		void ShowMessage(string message, bool autoHide=true);
	}
}
