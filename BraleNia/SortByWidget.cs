/*
 * Shows a "Sort by" bar 34 high; tapping it opens a popup with three sort choices plus Cancel.
 * Choosing a sort dispatches the matching IOnSortingChanged call on the interaction bus. The bar
 * itself only shows a label that is set from outside through SortOrder. The popup is exposed
 * through Popup rather than added to this widget's children.
 */
using System;
using Widgets.Core;
using Widgets.Ext;

namespace BraleNia;

public class SortByWidget : OverflowWidget {
    private readonly TextWidget _rule;
    
    internal UniversalPopupWidget Popup { get; }

    internal BookshelfSortOrder SortOrder {
        // Only the three listed orders change the label, and any other value leaves the previous
        // text. Until this setter runs, _rule has no text assigned.
        set {
            switch (value) {
                case BookshelfSortOrder.Price:
                    _rule.Text = "Price: High value books first";
                    break;
                case BookshelfSortOrder.Vendor:
                    _rule.Text = "Vendor: Max buyback order value first";
                    break;
                case BookshelfSortOrder.Date:
                    _rule.Text = "Date added: New books first";
                    break;
            }
        }
    }

    public SortByWidget(ImageRepository imageRepository, FontRepository fontRepository, Services.InteractionBus interaction, Action unfocusAll) {
        Constraints.Height = 34;

        // The option captions match the labels written by SortOrder, so the bar shows the same
        // wording as the chosen entry. Cancel is given only a colour and no action.
        Popup = new UniversalPopupBuilder(fontRepository)
            .WithSecondaryButton("Price: High value books first", () => interaction.Dispatch<IOnSortingChanged>(it => it.PriceHighValueFirst()))
            .WithSecondaryButton("Vendor: Max buyback order value first", () => interaction.Dispatch<IOnSortingChanged>(it => it.VendorMaxBuybackFirst()))
            .WithSecondaryButton("Date added: New books first", () => interaction.Dispatch<IOnSortingChanged>(it => it.DateNewBookFirst()))
            .WithButton("Cancel", ImageRepository.ColorRed_ED5121)
            .Build();

        var bg = new BorderWidget {
            Radius = 6,
            FillColor = (255, 255, 255),
        };

        // A tap first runs unfocusAll when it isn't null, then makes the popup visible.
        var button = new ButtonWidget {
            BorderRadius = 6,
            Command = {
                () => {
                    unfocusAll?.Invoke();
                    Popup.Visible = true;
                },
            },
        };
        
        var word = new TextWidget {
            Text = "Sort by: ", 
            Constraints = { Width = 65 }, 
            TextColor = ImageRepository.ColorBlue2, 
            HorizontalTextAlignment = TextAlignment.Start, 
            FontSize = 14,
        };

        _rule = new TextWidget {
            TextColor = ImageRepository.ColorBlue2,
            HorizontalTextAlignment = TextAlignment.End,
            FontSize = 14,
            Ellipsize = true,
        };

        var icon = new ImageWidget {
            Image = imageRepository.GetImage("IconSorting.png"),
            Constraints = {
                Size = (14, 14),
            },
        };

        // The "Sort by: " label has a fixed width of 65 and the icon is 14 by 14, while _rule has
        // no width set and is ellipsized.
        var contentHgm = new HorizontalGridWidget {
            Padding = (10, 0),
            Spacing = 4,
            Widgets = (word, _rule, icon),
        };

        Widgets = (bg, button, contentHgm);
    }
}
