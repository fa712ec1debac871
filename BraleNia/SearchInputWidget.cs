/*
 * Wraps a text input in a styled border, with a search icon on the left. The input's text, its
 * bindable text value and its accept and cancel callbacks are exposed directly, so subscribers
 * attach straight to the inner input.
 */
using Widgets.Core;
using Widgets.Ext;

namespace BraleNia
{
	public class SearchInputWidget : OverflowWidget
	{
		private readonly TextInputWidget _search;

		public string Text
		{
			get => _search.Text;
			set => _search.Text = value;
		}

		public BindableValue<string> TextValue => _search.TextValue;
		public BindableCallback EditAccepted => _search.EditAccepted;
		public BindableCallback EditCancelled => _search.EditCancelled;

		public SearchInputWidget(ImageRepository imageRepository)
		{
			Widgets =
			[
				new BorderWidget
				{
					StyleId = "InputBorder",
				},
				new ImageWidget
				{
					Image = imageRepository.IconSearch.Value,
					Constraints =
					{
						Size = (24, 24),
						Left = 8,
					}
				},
				_search = new TextInputWidget
				{
					Hint = "Search ...",
					Constraints = { Margin = (40, 9, 9, 9) }
				}
			];
		}
	}
}
