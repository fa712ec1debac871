/*
 * Shows a wrapped multi-line message on a translucent rounded backdrop for two seconds, using the
 * same _cts pattern as the single-line toast but with no icon. Its height tracks the padded text
 * stack, so longer messages make the widget taller.
 */
using Widgets.Core;
using Widgets.Ext;
using RgbaColors = Widgets.Core.RgbaColors;

namespace BraleNia;

class MultilineMessageWidget: OverflowWidget
{
  public readonly StyledBindableValue<IFont?> Font = new(null);
  private readonly TextWidget _text;

  protected override bool PropogateTheme => false;

  private CancellationTokenSource? _cts;

  public MultilineMessageWidget()
  {
    Visible = false;
    
    Constraints.UseActualHeight = true;
    Constraints.LeftRight = 16;
    
    var bg = new BorderWidget(){ FillColor = new (255, 255, 255, 204), Radius = 14 };
    
    _text = new TextWidget()
    {
      Multiline = true, 
      TextColor = ImageRepository.ColorBlue2, 
    }.AutoWrap();
    
    var host = new VerticalStackWidget()
    {
      Padding = 16,
      Widgets = _text,
    };
    
    Font.Subscribe(x => _text.Font = x);
    
    Widgets = [bg, host];
    
    // Each size change of the host copies its height to the widget, keeping the backdrop as tall
    // as the padded text.
    host.SizeValue.Subscribe(_ => Height = host.Height);
  }

  public async void Show(String message)
  {
    var token = Utils.Cts.NewCts(ref _cts).Token;
    
    _text.Text = message;
   
    Visible = true;
    await Task.Delay(2000);
    if (token.IsCancellationRequested)
    {
      return;
    }
    Utils.Cts.DeleteCts(ref _cts);
    
    Visible = false;
  }
  
}
