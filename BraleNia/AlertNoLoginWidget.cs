/*
 * Builds a dismissible login prompt card: a colored rounded strip under a white rounded panel set
 * one unit in, a wrapping row of text pieces and two link-style buttons, and a close icon pinned
 * to the top-right. The two buttons only forward clicks to LoginCommand and YoutubeCommand, so
 * whoever owns the card decides what login or the video link does. The card's height tracks the
 * measured height of its text content.
 */
using Widgets.Core;
using Widgets.Ext;
using static Widgets.Ext.WidgetExtensions;

namespace BraleNia;

class AlertNoLoginWidget : OverflowWidget
{
    /// <summary>
    /// Subscribers are the only handlers of a login click; the card itself does nothing beyond
    /// firing.
    /// </summary>
    public readonly BindableCallback LoginCommand = new();
    public readonly BindableCallback YoutubeCommand = new();

    public AlertNoLoginWidget(FontRepository fonts, ImageRepository images)
    {
        BorderWidget colorLine = new () { FillColor = ImageRepository.ColorBlue2, Radius = 6 };
        colorLine.Constraints.Width = 12;
        colorLine.Constraints.Left = 0;

        BorderWidget whiteLine = new () { FillColor = (255, 255, 255), Radius = 6 };
        whiteLine.Constraints.Left = 1;

        var logIn = new ButtonWidget()
        {
            Text = "Log in ",
            TextColor = ImageRepository.ColorBlack_5D5C5C,
            HorizontalTextAlignment = global::Widgets.Core.TextAlignment.Left,
            Font = fonts.Roboto700,
            FontSize = 14,
        };
        logIn.Command.Add(LoginCommand.Fire);

        var keepSyncText = new TextWidget()
        {
            Text = "to keep your booklist synced across ",
            TextColor = ImageRepository.ColorBlack_5D5C5C,
            HorizontalTextAlignment = global::Widgets.Core.TextAlignment.Left,
            Font = fonts.Roboto400,
            FontSize = 14,
        };

        var youtubeText = new TextWidget()
        {
            Text = "devices. Watch this ",
            TextColor = ImageRepository.ColorBlack_5D5C5C,
            HorizontalTextAlignment = global::Widgets.Core.TextAlignment.Left,
            Font = fonts.Roboto400,
            FontSize = 14,
        };

        var youtube = new ButtonWidget()
        {
            Text = "YouTube video ",
            TextColor = ImageRepository.ColorRed_ED5121,
            HorizontalTextAlignment = global::Widgets.Core.TextAlignment.Left,
            Font = fonts.Roboto700,
            FontSize = 14,
        };
        youtube.Command.Add(YoutubeCommand.Fire);

        var toLearnMore = new TextWidget()
        {
            Text = "to learn more.",
            TextColor = ImageRepository.ColorBlack_5D5C5C,
            HorizontalTextAlignment = global::Widgets.Core.TextAlignment.Left,
            Font = fonts.Roboto400,
            FontSize = 14,
        };

        // Each piece is hugged to its own content size so the wrap row can move whole pieces onto
        // a new line when width runs out; the trailing spaces in the texts keep the sentence
        // readable across pieces.
        logIn.Hug();
        keepSyncText.Hug();
        youtubeText.Hug();
        youtube.Hug();
        toLearnMore.Hug();

        var textWrap = new HorizontalWrapWidget()
        {
            Padding = (12, 12, 24, 12),
            Widgets = (logIn, keepSyncText, youtubeText, youtube, toLearnMore),
            Constraints = { UseActualHeight = true },
        };

        var content = new VerticalStackWidget
        {
            Widgets = textWrap,
        };

        // Close
        var closeWidget = new ImageButtonWidget
        {
            Image = images.GetImage("Cross.png"),
        };
        // This hides the card but does not remove it, and nothing in this class shows it again.
        closeWidget.Command.Add(() => this.Visible = false);
        closeWidget.Constraints.Size = (16, 16);
        closeWidget.Constraints.Top = 8;
        closeWidget.Constraints.Right = 8;

        Widgets = (colorLine, whiteLine, content, closeWidget);
        Constraints.UseActualHeight = true;
        Constraints.LeftRight = 16;

        // Mirrors the stack's measured height onto the card, so extra wrapped lines on a narrow
        // screen make the card taller instead of clipping the text.
        content.SizeValue.Subscribe(sz => Height = sz.Y);
    }
}
