/*
 * Wraps a single content widget: whenever the scroll widget moves, resizes or gets new content,
 * the content is placed at its own origin with the scroll widget's width, while its height is left
 * to the content.
 */
using System.Collections.Generic;

namespace Widgets.Core;

public class ScrollWidget : AWidget
{
    public override IEnumerable<AWidget> InnerWidgets =>
        ContentValue.Value != null ? new[] { ContentValue.Value } : [];

    protected override bool PropogateTheme => true;

    public AWidget? Content
    {
        get => ContentValue.Value;
        set => ContentValue.Value = value;
    }

    public readonly BindableValue<AWidget?> ContentValue = new(null);

    public readonly BindableValue<float> ScrollYValue = new(0);

    public ScrollWidget()
    {
        PositionValue.Changed += OnPositionChanged;
        SizeValue.Changed += OnPositionChanged;
        ContentValue.Changed += OnContentChanged;
    }

    void OnContentChanged()
    {
        // Placement runs before the theme copy; both steps are skipped if the content was cleared.
        OnPositionChanged();

        if (Content != null)
        {
            Content.Theme = Theme;
        }
    }

    void OnPositionChanged()
    {
        if (Content is null)
            return;

        Content.Position = (0, 0);
        Content.Width = Width;
    }
}
