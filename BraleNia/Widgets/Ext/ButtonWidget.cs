/*
 * Builds a clickable button from child widgets: a border, a second border used as a press
 * highlight, centered text and a centered image. Text properties pass straight to the inner text
 * widget, and subscriptions copy the border values onto the border. A release inside the button
 * runs ClickAction and then fires Command.
 */
using Widgets.Core;

namespace Widgets.Ext;

public class ButtonWidget : OverflowWidget
{
    readonly TextWidget _textWidget;
    readonly ImageWidget _imageWidget;
    readonly BorderWidget _border;
    readonly BorderWidget _animationBorder;
    public Action? ClickAction;
    public readonly BindableCallback Command = new();

    protected override bool PropogateTheme => false;

    public StyledBindableValue<string?> TextValue => _textWidget.TextValue;
    public string? Text { get => _textWidget.Text; set => _textWidget.Text = value; }
    public StyledBindableValue<RgbaColor> TextColorValue => _textWidget.TextColorValue;
    public RgbaColor TextColor { set => _textWidget.TextColor = value; }
    public StyledBindableValue<float> TextSizeValue => _textWidget.TextSizeValue;
    public float TextSize { get => _textWidget.TextSize; set => _textWidget.TextSize = value; }
    /// <summary>
    /// Sets the same text size as TextSize.
    /// </summary>
    public float FontSize { set => _textWidget.TextSize = value; }
    public StyledBindableValue<IFont?> FontValue => _textWidget.FontValue;
    public IFont? Font { get => _textWidget.Font; set => _textWidget.Font = value; }
    public TextAlignment HorizontalTextAlignment { set => _textWidget.HorizontalTextAlignment = value; }

    public IImage? Icon
    {
        set
        {
            _imageWidget.Image = value;
            // Setting or clearing the icon changes which children are present.
            UpdateWidgets();
        }
    }

    public Vector2 IconSize
    {
        set
        {
            // The size goes into the image's constraints, and then Layout is rerun so that the new
            // constraint takes effect.
            _imageWidget.Constraints.Size = (value.X, value.Y);
            Layout();
        }
    }

    public readonly StyledBindableValue<double> BorderStrokeThicknessValue = new(0);
    public readonly StyledBindableValue<RgbaColor> BorderStrokeColorValue = new();
    public readonly StyledBindableValue<RgbaColor> BorderFillColorValue = new();
    public readonly StyledBindableValue<double> BorderRadiusValue = new(0);
    public double BorderStrokeThickness { get => BorderStrokeThicknessValue.Value; set => BorderStrokeThicknessValue.Value = value; }
    public RgbaColor BorderStrokeColor { set => BorderStrokeColorValue.Value = value; }
    public RgbaColor BorderFillColor { set => BorderFillColorValue.Value = value; }
    public double BorderRadius { set => BorderRadiusValue.Value = value; }

    public readonly StyledBindableValue<bool> AnimateInteractionsValue = new(true);
    public bool AnimateInteractions { get => AnimateInteractionsValue.Value; set => AnimateInteractionsValue.Value = value; }

    public ButtonWidget()
    {
        // The gesture lambdas read _animationBorder only when events arrive, which is after the
        // constructor below has assigned it.
        Gestures.Add(new DefaultButtonGesture(this)
        {
            AnimateDown = () => _animationBorder.Visible = AnimateInteractions,
            AnimateUp = () => _animationBorder.Visible = false,
            Click = () =>
            {
                ClickAction?.Invoke();
                Command.Fire();
            }
        });

        _border = new();
        // The highlight starts hidden, and a press makes it visible only while AnimateInteractions
        // is true.
        _animationBorder = new BorderWidget { Visible = false };
        _textWidget = new TextWidget
        {
            HorizontalTextAlignment = TextAlignment.Center,
            VerticalTextAlignment = TextAlignment.Center
        };
        // The highlight fill is the text color at alpha 32, so the press tint follows the text
        // color.
        _textWidget.TextColorValue.Add(v => _animationBorder.FillColor = v.WithAlpha(32));
        _imageWidget = new() { ImageAlignment = ImageAlignment.InnerCenter };
        // Both borders share the radius, so the highlight keeps the same rounded outline.
        BorderRadiusValue.Subscribe(v => _border.Radius = _animationBorder.Radius = v);
        BorderFillColorValue.Subscribe(v => _border.FillColor = v);
        BorderStrokeColorValue.Subscribe(v => _border.StrokeColor = v);
        BorderStrokeThicknessValue.Subscribe(v => _border.StrokeThickness = v);
        // Text changes rerun UpdateWidgets, so the text widget is dropped once the text becomes
        // empty.
        TextValue.Subscribe(UpdateWidgets);
    }

    void UpdateWidgets()
    {
        if (string.IsNullOrEmpty(_textWidget.Text))
        {
            // Both borders always come first; e.g. empty text with an icon gives (border,
            // highlight, image), and text with no icon gives (border, highlight, text).
            if (_imageWidget.Image == null) Widgets = (_border, _animationBorder);
            else Widgets = (_border, _animationBorder, _imageWidget);
        }
        else
        {
            if (_imageWidget.Image == null) Widgets = (_border, _animationBorder, _textWidget);
            else Widgets = (_border, _animationBorder, _textWidget, _imageWidget);
        }
    }
}
