using Android.Content;
using Android.Content.Res;
using Widgets.Core;

namespace Widgets.Droid;

/// <summary>
/// this class creates a representation of an image 
/// </summary>
public class ImageFactory : IImageFactory
{
    private readonly string _cacheDir;
    private readonly AssetManager _assets;
    private readonly Font _defaultFont;
    private readonly Context _context;

    /// <summary>
    /// done around origin context to avoid fonts are too big on devices with setted high font scaling
    /// </summary>
    public Context ConfiguredContext => _context;

    /// <summary>
    /// this class creates a representation of an image 
    /// </summary>
    /// <param name="context">object of Context for pixel calculations</param>
    public ImageFactory(Context context) {
        // Fonts created by LoadFont use this reconfigured context, with a font scale of 1.
        _context = ReconfigureContext(context);
        _cacheDir = context.CacheDir.AbsolutePath;
        _assets = context.Assets;
        // A null typeface makes the TextView keep its default typeface.
        _defaultFont = new Font(null, context);
    }

    /// <summary>
    /// returns a context whose configuration has the font scale set to 1; the original context's
    /// configuration is copied, not changed
    /// </summary>
    /// <param name="context">the original context</param>
    public static Context ReconfigureContext(Context context) {
        Android.Content.Res.Configuration configuration = new Android.Content.Res.Configuration(context.Resources.Configuration);
        configuration.FontScale = 1f;
        return context.CreateConfigurationContext(configuration);
    }

    /// <summary>
    /// create an image from stream
    /// </summary>
    /// <param name="stream">a stream that contains image data</param>
    public IImage FromStream(System.IO.Stream stream)
    {
        // Returns null when the stream cannot be decoded, and callers must handle that.
        Android.Graphics.Bitmap bitmap = Android.Graphics.BitmapFactory.DecodeStream(stream);
        if (bitmap == null)
        {
            return null;
        }
        return new Image(bitmap);
    }

    /// <summary>
    /// create a font from stream
    /// </summary>
    /// <param name="stream">a stream that contains font data</param>
    public IFont LoadFont(System.IO.Stream stream)
    {
        // Every call uses one fixed file name, so two loads running at once would overwrite each
        // other's file.
        string filePath = this._cacheDir + "/font-8738rtgfksdgof23478.ttf";
        try
        {
            // Clears any file left behind by an earlier run; failures are ignored because the
            // write below reports real errors.
            File.Delete(filePath);
        } catch {  }
        Android.Graphics.Typeface typeface;
        // The stream is closed before CreateFromFile so the whole font is on disk when it is read.
        using (FileStream fileStream = File.OpenWrite(filePath))
        {
            stream.CopyTo(fileStream);
        }
        typeface = Android.Graphics.Typeface.CreateFromFile(filePath);
        try
        {
            // The typeface has already been created from the file, so the file is removed only to
            // free space; failures are ignored.
            File.Delete(filePath);
        }
        catch { }

        return new Font(typeface, this._context);
    }
}
