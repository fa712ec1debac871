/*
 * A horizontal row holding an image followed by a label; clicking anywhere on it flips Checked.
 * ImageOn, ImageOff and Checked all feed UpdateImage, so the shown image follows whichever of them
 * changes. Font and the write-only Text, TextColor and ImageSize properties forward straight to
 * the inner widgets.
 */
using System;
using Widgets.Core;
using Widgets.Ext;

namespace BraleNia;

internal class CheckboxWidget : HorizontalStackWidget
{
  public readonly StyledBindableValue<IFont> Font = new((IFont) null);
  public readonly StyledBindableValue<IImage> ImageOn = new((IImage) null);
  public readonly StyledBindableValue<IImage> ImageOff = new((IImage) null);
  /// <summary>
  /// Declared as a plain BindableValue, though the instance is a styled one.
  /// </summary>
  public readonly BindableValue<bool> Checked = new StyledBindableValue<bool>(false);
  private readonly ImageWidget _image;
  private readonly TextWidget _text;

  public CheckboxWidget()
  {
    Spacing = 8f;
    _image = new ImageWidget()
    {
      Size = (Vector2) (22f, 22f),
      ImageAlignment = ImageAlignment.TopLeft
    };
    _text = new TextWidget()
    {
      FontSize = 15f,
      TextColor = (RgbaColor) (byte.MaxValue, byte.MaxValue, byte.MaxValue)
    };
    _text.AutoHug();
    Font.Subscribe(it => _text.Font = it);
    ImageOn.Subscribe(UpdateImage);
    ImageOff.Subscribe(UpdateImage);
    // Checked is subscribed along with both images, so a toggle or a later image assignment
    // redraws the image without further calls.
    Checked.Subscribe(UpdateImage);
    Gestures.Add(new DefaultButtonGesture(this)
    {
      Click = Toggle
    });
    // The image comes before the text, 8 units apart.
    Widgets = (_image, _text);
  }

  public string Text
  {
    set => _text.Text = value;
  }

  public RgbaColor TextColor
  {
    set => _text.TextColor = value;
  }

  public (float, float) ImageSize
  {
    set => _image.Size = value;
  }

  protected override bool PropogateTheme => false;

  private void Toggle() => Checked.Value = !Checked.Value;

  private void UpdateImage() => _image.Image = Checked.Value ? ImageOn.Value : ImageOff.Value;
}
