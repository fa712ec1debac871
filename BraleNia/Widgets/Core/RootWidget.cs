/*
 * Top-level holder of one content widget and its window state: title, size and safe area as
 * bindable values, plus a close callback and gestures. Any change to content or size reruns
 * Layout, which stretches the content to cover the whole size from the origin.
 */
using System.Collections.Generic;

namespace Widgets.Core;

public class RootWidget
{
    public AWidget? Content
    {
        get => ContentValue.Value;
        set => ContentValue.Value = value;
    }

    public Vector2 Size
    {
        get => SizeValue.Value;
        set => SizeValue.Value = value;
    }

    public Thickness SafeArea
    {
        get => SafeAreaValue.Value;
        set => SafeAreaValue.Value = value;
    }

    public readonly BindableValue<string?> TitleValue = new(null);
    public readonly BindableValue<AWidget?> ContentValue = new(null);
    public readonly BindableValue<Vector2> SizeValue = new(new Vector2());
    public readonly BindableValue<Thickness> SafeAreaValue = new(new Thickness());

    public readonly BindableCallback CloseCallback = new();

    public RootWidget()
    {
        ContentValue.Changed += Layout;
        SizeValue.Changed += Layout;
    }
    
    public void Layout()
    {
        if (Content is null) return;
        var (width, height) = Size;
        // Skips layout until both dimensions are non-zero, leaving the content's bounds unchanged;
        // SafeArea plays no part here.
        if (width == 0 || height == 0) return;

        Content.X = 0;
        Content.Y = 0;
        Content.Width = width;
        Content.Height = height;
    }
    
    public List<AGesture> Gestures { get; } = new();
}
