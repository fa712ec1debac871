/*
 * Reuses the bookshelf-merge popup from LogInPage on top of the generic web page. It appends the
 * popup to the content's child list, and ShowMergePopup makes it visible.
 */
using System.Linq;
using Widgets.Core;

namespace BraleNia
{
    public class LogInWebPage : DefaultWebPage
    {
        private UniversalPopupWidget _mergeBookshelfPopup;

        public LogInWebPage(ImageRepository imageRepository, FontRepository fontRepository)
            : base(imageRepository, fontRepository)
        {
            _mergeBookshelfPopup = LogInPage.BuildMergeBookshelfPopup(fontRepository, Interaction);
            // The popup goes after the existing children, and only when Content is a
            // ContainerWidget.
            if (Content is ContainerWidget container)
            {
                container.Widgets = container.Widgets.Concat(new[] { _mergeBookshelfPopup }).ToList();
            }
        }

        internal void ShowMergePopup()
        {
            _mergeBookshelfPopup.Visible = true;
        }
    }
}
