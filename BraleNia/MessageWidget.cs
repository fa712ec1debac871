/*
 * Shows a rounded, translucent white toast with an icon and a line of text for two seconds, then
 * hides it. Each Show replaces the text and picks the positive or negative icon, and overlapping
 * calls coordinate through _cts.
 */
using Widgets.Core;
using Widgets.Ext;
using RgbaColors = Widgets.Core.RgbaColors;

namespace BraleNia;

class MessageWidget: OverflowWidget
{
  public readonly StyledBindableValue<IFont?> Font = new(null);
  
  public readonly StyledBindableValue<IImage?> PositiveIcon = new(null);
  public readonly StyledBindableValue<IImage?> NegativeIcon = new(null);

  private readonly ImageWidget _icon;
  private readonly TextWidget _text;

  protected override bool PropogateTheme => false;

  private CancellationTokenSource? _cts;

  public MessageWidget()
  {
    Visible = false;
    
    Constraints.Height = 176;
    Constraints.LeftRight = 16;
    Padding = new (0, 0, 0, 120);
    
    // Alpha 204 of 255 makes the backdrop about 80% opaque.
    var bg = new BorderWidget(){ FillColor = new (255, 255, 255, 204), Radius = 14 };
    
    _icon = new ImageWidget()
    {
      Constraints = { Size = new (24, 24) },
      ImageAlignment = ImageAlignment.Center,
    };

    _text = new TextWidget()
    {
      TextColor = ImageRepository.ColorBlue2, 
      Multiline = true, 
    }.AutoHug();
    
    var stack = new HorizontalStackWidget()
    {
      Spacing = 4,
      Widgets = [_icon, _text],
    };
    
    Font.Subscribe(x => _text.Font = x);
    
    Widgets = [bg, stack];
  }

  public async void Show(String message, bool positive)
  {
    var token = Utils.Cts.NewCts(ref _cts).Token;
    
    _text.Text = message;
    _icon.Image = positive ? PositiveIcon.Value : NegativeIcon.Value; 
    
    Visible = true;
    await Task.Delay(2000);
    // If this call's token was cancelled during the delay, it returns without touching _cts or
    // Visible.
    if (token.IsCancellationRequested)
    {
      return;
    }
    Utils.Cts.DeleteCts(ref _cts);
    
    Visible = false;
  }

}
