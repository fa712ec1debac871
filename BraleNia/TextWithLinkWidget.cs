/*
 * Lays out a plain coloured label followed by a clickable link button on one horizontal row, and
 * runs the given action when the link is pressed.
 */
using System;
using Widgets.Core;
using Widgets.Ext;

namespace BraleNia
{
    class TextWithLinkWidget:OverflowWidget
    {
        public TextWithLinkWidget(string text,string link,Action action)
        {
            var label = new TextWidget()
            {
                Text = text,
                TextColor = ImageRepository.ColorBlue2
            };
            label.AutoHug();

            // The spaces around the link text keep it apart from the label.
            var linkButton = new ButtonWidget()
            {
                Text = $" {link} ",
                TextColor = ImageRepository.ColorRed1
            };
            // The action is added to the button's Command. AutoHug on both widgets lets each size
            // itself to its text.
            linkButton.Command.Add(action);
            linkButton.AutoHug();

            var stack = new HorizontalStackWidget
            {
                Widgets = (label, linkButton)
            };

            Widgets = stack;
        }
    }
}
