/*
 * A button built from three children: a background border, an overlay border that is hidden at
 * first, and an image. Each styled or bindable value is passed on to the matching child through a
 * subscription. A DefaultButtonGesture shows the overlay while the button is pressed and fires
 * Command on a click.
 */
using System;
using Widgets.Core;

namespace Widgets.Ext;

public class ImageButtonWidget : OverflowWidget
{
    private readonly ImageWidget _imageWidget;
    private readonly BorderWidget _border;
    private readonly BorderWidget _animationBorder;

    public readonly BindableCallback Command;
    public readonly BindableValue<IImage?> ImageValue;
    public readonly BindableValue<ImageAlignment> ImageAlignmentValue;
    public readonly StyledBindableValue<double> BorderStrokeThicknessValue;
    public readonly StyledBindableValue<RgbaColor> BorderStrokeColorValue;
    public readonly StyledBindableValue<RgbaColor> BorderFillColorValue;
    public readonly StyledBindableValue<double> BorderRadiusValue;
    public readonly StyledBindableValue<bool> AnimateInteractionsValue;
    public readonly StyledBindableValue<RgbaColor> AnimationBorderFillColorValue;

    protected override bool PropogateTheme => false;

    /// <summary>
    /// The property can only be set; it writes ImageValue, which the subscription below passes on
    /// to the image widget.
    /// </summary>
    public IImage? Image
    {
        set => ImageValue.Value = value;
    }

    public bool AnimateInteractions => AnimateInteractionsValue.Value;

    public ImageButtonWidget()
    {
        Command = new BindableCallback();
        ImageValue = new BindableValue<IImage?>(null);
        ImageAlignmentValue = new BindableValue<ImageAlignment>(ImageAlignment.InnerCenter);
        BorderStrokeThicknessValue = new StyledBindableValue<double>(0);
        BorderStrokeColorValue = new StyledBindableValue<RgbaColor>(new RgbaColor());
        BorderFillColorValue = new StyledBindableValue<RgbaColor>(new RgbaColor());
        BorderRadiusValue = new StyledBindableValue<double>(0);
        AnimateInteractionsValue = new StyledBindableValue<bool>(false);
        AnimationBorderFillColorValue = new StyledBindableValue<RgbaColor>(new RgbaColor());
        _border = new BorderWidget();
        _animationBorder = new BorderWidget { Visible = false };
        _imageWidget = new ImageWidget();
        ImageValue.Subscribe(v => _imageWidget.Image = v);
        ImageAlignmentValue.Subscribe(v => _imageWidget.ImageAlignment = v);
        AnimationBorderFillColorValue.Subscribe(v => _animationBorder.FillColor = v);
        // Both borders share the radius, so the press overlay matches the shape of the background.
        BorderRadiusValue.Subscribe(v => _border.Radius = _animationBorder.Radius = v);
        BorderFillColorValue.Subscribe(v => _border.FillColor = v);
        BorderStrokeColorValue.Subscribe(v => _border.StrokeColor = v);
        BorderStrokeThicknessValue.Subscribe(v => _border.StrokeThickness = v);
        // The tuple order puts the overlay between the background border and the image.
        Widgets = (_border, _animationBorder, _imageWidget); //make background
        // AnimateDown reads AnimateInteractions at each press, so a change takes effect on the
        // next press; AnimateUp always hides the overlay.
        Gestures.Add(new DefaultButtonGesture(this)
        {
            AnimateDown = () => _animationBorder.Visible = AnimateInteractions,
            AnimateUp = () => _animationBorder.Visible = false,
            Click = Command.Fire
        });
    }
}
