/*
 * Loads four fonts from resources embedded in this assembly during construction and exposes them
 * as fields. Normal and Bold are aliases for the 400 and 700 weights. Each stream is found by
 * file-name suffix, passed to the image factory, and disposed right after loading.
 */
using Widgets.Core;

namespace BraleNia;

public class FontRepository
{
    private readonly IImageFactory _imageFactory;
    public readonly IFont Shrink;
    public readonly IFont Roboto400;
    public readonly IFont Roboto500;
    public readonly IFont Roboto700;
    public IFont Normal => Roboto400;
    public IFont Bold => Roboto700;

    public FontRepository(IImageFactory imageFactory)
    {
        _imageFactory = imageFactory;
        using (Stream stream = GetStream("Oswald-Regular.ttf")) Shrink = _imageFactory.LoadFont(stream);
        using (Stream stream = GetStream("Roboto-Regular-400.ttf")) Roboto400 = _imageFactory.LoadFont(stream);
        using (Stream stream = GetStream("Roboto-Medium-500.ttf")) Roboto500 = _imageFactory.LoadFont(stream);
        using (Stream stream = GetStream("Roboto-Bold-700.ttf")) Roboto700 = _imageFactory.LoadFont(stream);
    }

    private static Stream GetStream(string filename)
    {
        System.Reflection.Assembly assembly = typeof(FontRepository).Assembly;
        // Matches by suffix because manifest resource names carry a namespace prefix. The first
        // match wins, and if nothing matches, null is returned and handed to LoadFont.
        foreach (string name in assembly.GetManifestResourceNames()) if (name.EndsWith(filename)) return assembly.GetManifestResourceStream(name);

        return null;
    }
}
