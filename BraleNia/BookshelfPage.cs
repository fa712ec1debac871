/*
 * Shows the user's bookshelf as a filterable list of book widgets, with a running price total, an
 * email-the-list popup and a clear-list confirmation. The constructor builds the widget tree and
 * wires each button to a dispatch on Interaction, so the page itself changes no data. SetBooks
 * turns view models into item widgets, reusing them by ISBN-13, and then calls ApplyFilter, which
 * decides what is listed and which empty-state message appears. A subscription on the recycled
 * list's container pauses image loading for items not currently placed in it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Utils;
using Widgets.Core;
using Widgets.Ext;

namespace BraleNia {
	public class BookshelfPage: DefaultPage {
		private readonly ImageRepository _imageRepository;
		private readonly FontRepository _fontRepository;
		/// <summary>
		/// Entries are only ever added here, so a widget made for a book is reused by every later
		/// SetBooks call with that ISBN-13, even after the book was absent for a while.
		/// </summary>
		private readonly Dictionary<ISBN13, BookshelfItemWidget> _cache = new();
		/// <summary>
		/// The current shelf in the order SetBooks received it; both the filter and the total read
		/// from this list.
		/// </summary>
		private readonly List<BookshelfItemWidget> _bookshelfItems = new();

		private readonly SearchInputWidget _search;
		private readonly AlertNoLoginWidget _alertNoLogin;
		private readonly SortByWidget _sortBy;
		private readonly RecycledListWidget _recycledListWidget;
		private readonly VerticalGridWidget _booksContent;
		private readonly TextWidget _messageBookshelfEmpty;
		private readonly TextWidget _messageNothingFound;
		private readonly PopupInputWidget _popupInput;

		public bool ShowNoLoginAlert {
			set => _alertNoLogin.Visible = value;
		}

		internal BookshelfSortOrder SortOrder {
			set => _sortBy.SortOrder = value;
		}

		private readonly ButtonWidget _totalSum;
		private readonly DestructivePopupWidget _popupClear;

		public BookshelfPage(ImageRepository imageRepository, FontRepository fontRepository) : base(null) {

			_imageRepository = imageRepository;
			_fontRepository = fontRepository;

			Header = new HeaderWidget(imageRepository) {
				LeftButton = (null, RaiseClosePage),
				RightButton = (null, () => {
					// The click only opens the confirmation; the ClearList dispatch happens in the
					// popup's DestructiveAction. The field is assigned below, but the lambda runs
					// only on click, after construction.
					_popupClear.ShowPopup();
				}),
				RightButtonText = new("Clear List", 90, RgbaColors.White)
			};

			Footer = new FooterWidget(imageRepository, FooterAction.Codes.OpenBookshelf, null, Interaction);
			var searchButton = new NewSearchFloatingButton(imageRepository) {
				ClickAction = RaiseClosePage,
				Constraints = { Bottom = 74 }
			};

			_popupClear = new DestructivePopupWidget(fontRepository) {
				DestructiveAction = () => {
					Interaction.Dispatch<IOnBookshelfPage>(it => it.ClearList());
				}
			};

			var grayBackground = new BorderWidget { FillColor = ImageRepository.ColorWhite1 };
			_search = new SearchInputWidget(imageRepository);
			// Accepting or cancelling an edit re-runs the filter, and the TextValue subscription
			// further down covers changes made while typing.
			_search.EditAccepted.Add(ApplyFilter);
			_search.EditCancelled.Add(ApplyFilter);

			var emailList = new ButtonWidget() {
				IconSize = new(24, 24),
				Icon = imageRepository.GetImage("IconEmailList.png"),
				Constraints = { Size = new(40, 40) },
			};
			emailList.Command.Add(EmailList);

			var searchAndList = new HorizontalGridWidget() {
				Widgets = { _search, emailList },
				Constraints = { Height = 42, LeftRight = 16 },
				Spacing = 8
			};

			_alertNoLogin = new AlertNoLoginWidget(fontRepository, imageRepository);
			_alertNoLogin.LoginCommand.Add(()=> Interaction.Dispatch<IOnFooterHandler>(it => it.User()));
			_alertNoLogin.YoutubeCommand.Add(() => Interaction.Dispatch<IOnBookshelfPage>(it => it.OpenYoutube()));

			_sortBy = new SortByWidget(imageRepository, fontRepository, Interaction, UnfocusAll) {
				Constraints = { LeftRight = 16 }
			};

			_recycledListWidget = new RecycledListWidget() {
				Spacing = 16,
				Padding = new(16, 0, 16, 64)
			};

			_booksContent = new VerticalGridWidget {
				CollapseInvisible = true,
				Padding = new(0, 16, 0, 0),
				Spacing = 16,
				Widgets = { searchAndList, _alertNoLogin, _sortBy, _recycledListWidget },
			};

			_messageBookshelfEmpty = new TextWidget() { Text = "Bookshelf is empty", StyleId = "BigMessage" };
			_messageNothingFound = new TextWidget() { Text = "Nothing found, change search", StyleId = "BigMessage" };

			_popupInput = new PopupInputWidget(fontRepository) {
				Title = "Enter your Email",
				InputType = TextInputWidget.InputTypes.Email,
				Button1Text = "Send",
				Button1Action = () => {
					// Sends whatever text is in the popup when Send is pressed, then unfocuses and
					// hides the popup exactly as Cancel does.
					Interaction.Dispatch<IOnBookshelfPage>(it => it.EmailList(_popupInput.Input));
					_popupInput.Focused.Value = false;
					_popupInput.Visible = false;
				},
				Button2Text = "Cancel",
				Button2Red = true,
				Button2Action = () => {
					_popupInput.Focused.Value = false;
					_popupInput.Visible = false;
				},
			};

			_totalSum = new ButtonWidget() {
				Text = "Total: ",
				TextColor = new(255, 255, 255),
				Font = fontRepository.Roboto500,
				FontSize = 16,
				BorderRadius = 6,
				BorderFillColor = ImageRepository.ColorGray1,
				Constraints = { LeftRight = 16, Bottom = 16, Height = 42 },
				AnimateInteractions = false,
			};

			Content = new OverflowWidget {
				Widgets = {
					grayBackground,
					_messageNothingFound,
					_messageBookshelfEmpty,
					_booksContent,
					_totalSum,
					searchButton,
					_popupClear,
					_popupInput,
					_sortBy.Popup,
				}
			};

			CompleteInitialization();

			_search.TextValue.Subscribe(ApplyFilter);

			// Image loading follows the list's placed widgets: if the shelf holds A, B and C and
			// only A and B are placed, C is paused and A and B resume.
			if(_recycledListWidget.Content is ContainerWidget cw) {
				cw.Gestures.Add(new UnfocusGesture(UnfocusAll));
				cw.WidgetsValue.Subscribe(() => {
					var widgets = cw.Widgets.OfType<BookshelfItemWidget>().ToHashSet();
					foreach(var removedItem in _bookshelfItems.Except(widgets)) {
						removedItem.LoadImagePaused = true;
					}
					foreach(var widget in widgets) {
						widget.LoadImagePaused = false;
					}
				});
			}
		}

		/// <summary>
		/// Focusing and selecting all lets a prefilled address, set through SetEmail, be replaced
		/// by typing.
		/// </summary>
		private void EmailList() {
			_popupInput.Visible = true;
			_popupInput.Focused.Value = true;
			_popupInput.SelectAll.Fire();
			Interaction.Dispatch<IOnBookshelfPage>(it => it.OpenEmailList());
		}

		public void SetEmail(string email) {
			_popupInput.Input = email;
		}

		internal void SetBooks(IReadOnlyList<BookshelfItemViewModel> books) {
			books.EnsureNoDuplicates(it => it.Isbn13);

			// Layout of the content grid is deferred until this disposable is released when the
			// method returns, so the many property changes below are laid out together.
			using var _ = _booksContent.DeferLayout();

			var newBooksListWidgets = new List<BookshelfItemWidget>(books.Count);
			foreach(var book in books) {
				if(!_cache.TryGetValue(book.Isbn13, out var bookItem)) {
					// Isbn10 is null when the ISBN-13 has no ISBN-10 form. Image, author and title
					// are set only when the widget is created, and the actions capture this book's
					// ISBN-13, which is also the cache key.
					bookItem = new(_fontRepository, _imageRepository) {
						Isbn10 = book.Isbn13.ToIsbn10()?.Value,
						Isbn13 = book.Isbn13.Value,
						SellBookAction = () => Interaction.Dispatch<IOnBookshelfPage>(it=> it.SellBook(book.Isbn13)),
						RemoveBookAction = () => Interaction.Dispatch<IOnBookshelfPage>(it => it.RemoveBook(book.Isbn13)),
						CopyAction = text => Interaction.Dispatch<IOnBookshelfPage>(it => it.CopyText(text)),
						LoadImagePaused = true,
						ImageUrl = book.ImageUrl,
						Author = book.Author,
						Title = book.Title,
					};
					_cache[book.Isbn13] = bookItem;
				}
				// Vendor and price are refreshed on every call, including for cached widgets.
				bookItem.Vendor = book.TopVendor;
				bookItem.Price = book.Price;

				newBooksListWidgets.Add(bookItem);
			}

			newBooksListWidgets.EnsureNoDuplicates();

			// Clearing the search means the new list first appears unfiltered; the ApplyFilter
			// call at the end works on the new list.
			_search.Text = "";
			_bookshelfItems.Clear();
			_bookshelfItems.AddRange(newBooksListWidgets);
			UpdateTotalSum();
			ApplyFilter();
		}

		/// <summary>
		/// Adds up every shelf item, not only the filtered ones, as a float; for example, 12.5 and
		/// 7.25 give "Total: " followed by 19.75 formatted by ToUsd.
		/// </summary>
		private void UpdateTotalSum() {
			var totalPrice = 0.0f;
			foreach(var widget in _bookshelfItems) {
				totalPrice += widget.Price;
			}
			_totalSum.Text = "Total: " + totalPrice.ToUsd();
		}

		private void ApplyFilter() {
			using var _ = _booksContent.DeferLayout();

			// Example: with 5 books and a search that matches none, the list and total are hidden,
			// the "Nothing found" message shows, and the search stays visible so it can be
			// changed. With an empty shelf, the search and content are hidden and only the
			// empty-shelf message shows.
			var filtered = _bookshelfItems .Where(FilterItem).ToImmutableList<AWidget>();
			_recycledListWidget.RecycledWidgets = filtered;
			_search.Visible = filtered.Count > 0 || _bookshelfItems.Count > 0;
			_booksContent.Visible = filtered.Count > 0 || _bookshelfItems.Count > 0;
			_recycledListWidget.Visible = filtered.Count > 0;
			_totalSum.Visible = filtered.Count > 0;
			_messageNothingFound.Visible = filtered.Count == 0 && _bookshelfItems.Count > 0;
			_messageBookshelfEmpty.Visible = filtered.Count == 0 && _bookshelfItems.Count == 0;
		}

		private bool FilterItem(BookshelfItemWidget bookItem) {
			var search = _search.Text;
			// An empty search matches everything. Otherwise a book matches if the text appears in
			// its ISBN-13, ISBN-10, title or author, checked in that order.
			if(search.IsEmpty())
				return true;
			if(bookItem.Isbn13.InvariantContains(search))
				return true;
			if(bookItem.Isbn10.InvariantContains(search))
				return true;
			if(bookItem.Title.InvariantContains(search))
				return true;
			if(bookItem.Author.InvariantContains(search))
				return true;
			return false;
		}
	}
}
