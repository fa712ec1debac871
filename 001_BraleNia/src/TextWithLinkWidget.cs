using System;
using Widgets.Core;
using Widgets.Ext;

namespace BraleNia
{
    class TextWithLinkWidget:OverflowWidget
    {
        public TextWithLinkWidget(string text,string link,Action action)
        {
            var tw = new TextWidget()
            {
                Text = text,
                TextColor = ImageRepository.ColorBlue2
            };
            tw.AutoHug();

            var bw = new ButtonWidget()
            {
                Text = $" {link} ",
                TextColor = ImageRepository.ColorRed1
            };
            bw.Command.Add(action);
            // Both parts hug their content so the horizontal stack places the link right after the
            // text.
            bw.AutoHug();

            var hw = new HorizontalStackWidget
            {
                Widgets = ((AWidget)tw, (AWidget)bw)
            };

            Widgets = hw;
        }
    }
}
