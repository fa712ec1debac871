/*
 * Builds a widget theme whose constructor registers styles for buttons, segments, text, inputs,
 * the header, a border, checkboxes and messages. Each style maps a widget property, picked by a
 * lambda, to a value from the font repository, static ImageRepository colors, RgbaColors or the
 * image repository. Several named button styles take another style as a second constructor
 * argument and list only what they change. Those parent styles are kept in locals and must exist
 * before the styles built on them.
 */
using Widgets.Core;
using Widgets.Ext;

namespace BraleNia;

/// <summary>
/// All registration goes through the inherited Add method; the constructor is the only member.
/// </summary>
public class BraleniaTheme : Theme
{
    /// <summary>
    /// Both repositories are read only here: fonts supplies every font, images supplies the
    /// checkbox and message icons. Palette colors come from static ImageRepository members, not the
    /// images instance.
    /// </summary>
    public BraleniaTheme(FontRepository fonts, ImageRepository images)
    {
        // Kept as a local because only the header style uses it.
        var colorMainToolbar = RgbaColor.FromRgb(0x3e5c6d);

        ///Base button style
        var baseButtonStyle = new Style<ButtonWidget>();
        // Unnamed style that sets only the font; it is still registered through Add like the named
        // ones.
        baseButtonStyle.Add(w => w.FontValue, fonts.Normal);
        Add(baseButtonStyle);

        // Add returns the style, which is stored and passed as the parent of PrimaryCyan, so this
        // one must be added first. The cast on null tells the compiler which constructor overload
        // to call.
        var primaryButtonStyle1 = Add(new Style<ButtonWidget>("Primary1", (Style<ButtonWidget>)null)
        {
            { w => w.BorderRadiusValue, 6 },
            { w => w.BorderFillColorValue, ImageRepository.ColorRed1 },
            { w => w.FontValue, fonts.Normal },
            { w => w.TextColorValue, RgbaColors.White },
            { w => w.TextSizeValue, 16 }
        });
        

        // Lists only the fill color and leaves radius, font and text settings to Primary1.
        Add(new Style<ButtonWidget>("PrimaryCyan", primaryButtonStyle1)
        {
            { w => w.BorderFillColorValue, ImageRepository.ColorBlue1 }
        });
        
        //Secondary button 1
        var secondaryButtonStyle1 = new Style<ButtonWidget>("Secondary1", (Style<ButtonWidget>)null)
        {
            { w => w.BorderRadiusValue, 6 },
            { w => w.BorderFillColorValue, RgbaColors.White },
            { w => w.BorderStrokeColorValue, ImageRepository.ColorRed1 },
            { w => w.BorderStrokeThicknessValue, 1.1 },
            { w => w.FontValue, fonts.Normal },
            { w => w.TextColorValue, ImageRepository.ColorRed1 },
            { w => w.TextSizeValue, 16 }
        };
        // Added after its initializer runs; both styles below take it as their parent.
        Add(secondaryButtonStyle1);

        // Swaps the red stroke and text of Secondary1 for gray.
        Add(new Style<ButtonWidget>("SecondaryGrey1", secondaryButtonStyle1)
        {
            { w => w.BorderStrokeColorValue, ImageRepository.ColorGray1 },
            { w => w.TextColorValue, ImageRepository.ColorGray1 }
        });
        
        // Besides recoloring to blue, also replaces the parent's white fill with a transparent
        // one.
        Add(new Style<ButtonWidget>("SecondaryBlue3", secondaryButtonStyle1)
        {
            { w => w.BorderStrokeColorValue, ImageRepository.ColorBlue3 },
            { w => w.TextColorValue, ImageRepository.ColorBlue3 },
            { w => w.BorderFillColorValue, RgbaColors.WhiteTransparent }
        });
        
        
        //Additional Keyboard elements
        Add(new Style<ButtonWidget>("AdditionalKeyboard", (Style<ButtonWidget>)null)
        {
            { w => w.BorderRadiusValue, 7 },
            { w => w.BorderFillColorValue, RgbaColors.White },
            { w => w.BorderStrokeColorValue, ImageRepository.ColorRed1 },
            { w => w.BorderStrokeThicknessValue, 1.1 },
            { w => w.FontValue, fonts.Normal },
            { w => w.TextColorValue, ImageRepository.ColorRed1 },
            { w => w.TextSizeValue, 14 }
        });

        // Active segments get a red background with white text, inactive ones a transparent
        // background with blue text.
        Add(new Style<SegmentWidget>()
        {
            { w => w.BackgroundColorValue, ImageRepository.ColorWhite1 },
            { w => w.ActiveBackColorValue, ImageRepository.ColorRed1 },
            { w => w.ActiveForeColorValue, RgbaColors.White },
            { w => w.InactiveBackColorValue, RgbaColors.BlackTransparent },
            { w => w.InactiveForeColorValue, ImageRepository.ColorBlue2 }
        });
        
        // Passes null as its parent and sets no foreground colors.
        Add(new Style<SegmentWidget>("Icons", (Style<SegmentWidget>)null)
        {
            { w => w.BackgroundColorValue, RgbaColors.White.WithAlpha(127) },
            { w => w.ActiveBackColorValue, ImageRepository.ColorWhite1 },
            { w => w.InactiveBackColorValue, RgbaColors.BlackTransparent }
        });

        
        Add(new Style<TextWidget>() { { w => w.FontValue, fonts.Normal } });

        // Built with a name only, no parent argument.
        Add(new Style<TextWidget>("Roboto500")
        {
            { w => w.FontValue, fonts.Roboto500 }
        });
        
        // Size 20 on one line: multiline is off and ellipsize is on.
        Add(new Style<TextWidget>("BookTitle")
        {
            { w => w.FontValue, fonts.Shrink },
            { w => w.TextColorValue, ImageRepository.ColorBlue2 },
            { w => w.TextSizeValue, 20f },
            { w => w.HorizontalTextAlignmentValue, TextAlignment.Near },
            { w => w.VerticalTextAlignmentValue, TextAlignment.Center },
            { w => w.MultilineValue, false },
            { w => w.EllipsizeValue, true }
        });    
        
                
        // Same font and color as BookTitle, but size 24 with multiline on.
        Add(new Style<TextWidget>("BigMessage")
        {
            { w => w.FontValue, fonts.Shrink },
            { w => w.TextSizeValue, 24f },
            { w => w.TextColorValue, ImageRepository.ColorBlue2 },
            { w => w.MultilineValue, true }
        });  
                
      
        // This widget uses FontSizeValue where the multiline input uses TextSizeValue; both get
        // 16.
        Add(new Style<TextInputWidget>()
        {
            { w => w.FontValue, fonts.Normal },
            { w => w.FontSizeValue, 16 },
            { w => w.TextColorValue, ImageRepository.ColorBlack1 }
        });

        Add(new Style<TextMultilineInputWidget>()
        {
            { w => w.FontValue, fonts.Normal },
            { w => w.TextSizeValue, 16 },
            { w => w.TextColorValue, ImageRepository.ColorBlack1 }
        });

        // header
        Add(new Style<HeaderWidget>()
        {
            { w => w.BackgroundColorValue, colorMainToolbar }
        });

        // Uses the same radius 6 as the button styles.
        Add(new Style<BorderWidget>("InputBorder")
        {
            { w => w.FillColorValue, RgbaColors.White },
            { w => w.StrokeColorValue, ImageRepository.ColorBlue2 },
            { w => w.StrokeThicknessValue, 1 },
            { w => w.RadiusValue, 6 }
        });
        
        // These properties lack the Value suffix used above; the image .Value reads happen while
        // the theme is built.
        Add(new Style<CheckboxWidget>()
        {
            { w => w.Font, fonts.Normal },
            { w => w.ImageOn, images.CheckboxOn.Value },
            { w => w.ImageOff, images.CheckboxOff.Value }
        });

        Add(new Style<MessageWidget>()
        {
            { w => w.Font, fonts.Normal },
            { w => w.PositiveIcon, images.IconGreenCircle.Value }
        });

        // Only the font is set.
        Add(new Style<MultilineMessageWidget>()
        {
            { w => w.Font, fonts.Normal }
        });
    }
}
