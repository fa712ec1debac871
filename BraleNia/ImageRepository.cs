/*
 * Supplies UI images and a fixed colour palette. Bundled images are found by matching the end of
 * embedded manifest resource names, decoded once through the injected image factory, and cached.
 * Web images are downloaded with at most five requests at a time and cached by URL. The
 * constructor resolves every named icon up front, so a missing resource makes construction fail,
 * but it wraps each one in a Lazy that decodes it through GetImage on first use. Vendor logos try
 * the web first, then a bundled copy, then the unavailable placeholder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Services;
using Widgets.Core;
using System.Threading.Tasks;

namespace BraleNia;

public class ImageRepository
{
    private static readonly Logger Log = BraleNiaLoggerBuilder.Get();

    public static readonly RgbaColor ColorWhite1 = RgbaColor.FromRgb(0xF5F7F8);
    public static readonly RgbaColor ColorBG = RgbaColor.FromRgb(0xF5F7F8);
    public static readonly RgbaColor ColorBlack1 = RgbaColor.FromRgb(0x0D0C0C);
    public static readonly RgbaColor ColorBlack2 = RgbaColor.FromRgb(0x5D5C5C);
    /// <summary>
    /// Built by shifting the 24-bit RGB value up one byte and putting the alpha in the low byte, so
    /// 0x5D5C5C becomes 0x5D5C5CFF, fully opaque.
    /// </summary>
    public static readonly RgbaColor ColorBlack_5D5C5C = (RgbaColor)((0x5D5C5Cu << 8) | 0xFF);
    public static readonly RgbaColor ColorRed1 = RgbaColor.FromRgb(0xED5121);
    public static readonly RgbaColor ColorRed_ED5121 = (RgbaColor)((0xED5121u << 8) | 0xff);
    /// <summary>
    /// Same packing with low byte 0x33, which is 51 of 255, or 20 percent alpha.
    /// </summary>
    public static readonly RgbaColor ColorRed_ED5121_20P = (RgbaColor)((0xED5121u << 8) | 0x33);
    public static readonly RgbaColor ColorBlue1 = RgbaColor.FromRgb(0x50B5C3);
    public static readonly RgbaColor ColorBlue2 = RgbaColor.FromRgb(0x3E5C6D);
    public static readonly RgbaColor ColorBlue3 = RgbaColor.FromRgb(0xEFFAFF);
    public static readonly RgbaColor ColorGray1 = RgbaColor.FromRgb(0x84A2B3);
    public static readonly RgbaColor ColorWhite80 = (RgbaColor)((byte)204, (byte)204, (byte)204);

    private readonly IImageFactory _imageFactory;
    /// <summary>
    /// Keyed by both the requested name and the resolved full manifest name, so different suffixes
    /// that resolve to one resource share a single decoded image.
    /// </summary>
    private readonly Dictionary<string, IImage> _resourceImageCache = new Dictionary<string, IImage>();
    /// <summary>
    /// Keyed by URL, and only successful downloads are stored, so failures are retried on the next
    /// call.
    /// </summary>
    private readonly Dictionary<string, IImage> _webImageCache = new Dictionary<string, IImage>();
    /// <summary>
    /// Keyed by vendor name, and holds only logos that came from the web.
    /// </summary>
    private readonly Dictionary<string, IImage> _vendorImageCache = new Dictionary<string, IImage>();
    /// <summary>
    /// Caps concurrent downloads in LoadImageAsync at five, and each wait is paired with a Release
    /// in that method's finally block.
    /// </summary>
    private readonly SemaphoreSlim _webImageSemaphore = new SemaphoreSlim(5, 5);

    public readonly Lazy<IImage> HeaderArrowBack;
    public readonly Lazy<IImage> HeaderSwitchKeyboard;
    public readonly Lazy<IImage> HeaderGoBackArrow;
    public readonly Lazy<IImage> HeaderGoForwardArrow;
    public readonly Lazy<IImage> HeaderReloadArrow;
    public readonly Lazy<IImage> HeaderPrint;
    public readonly Lazy<IImage> HeaderLogo;

    public readonly Lazy<IImage> ImageUnavailable;
    public readonly Lazy<IImage> IconCopy;
    public readonly Lazy<IImage> IconTrash;
    public readonly Lazy<IImage> IconCamera;
    public readonly Lazy<IImage> IconCameraWhite;
    public readonly Lazy<IImage> IconFlashlightOn;
    public readonly Lazy<IImage> IconFlashlightOff;
    public readonly Lazy<IImage> IconSearch;
    public readonly Lazy<IImage> IconHeartEmpty;
    public readonly Lazy<IImage> IconHeartFull;
    public readonly Lazy<IImage> IconGreenCircle;
    public readonly Lazy<IImage> IconScanBarcode;
    public readonly Lazy<IImage> IconScanBarcodeWhite;
    public readonly Lazy<IImage> IconScanNumber;
    public readonly Lazy<IImage> IconScanNumberWhite;
    public readonly Lazy<IImage> IconKeyboard;
    public readonly Lazy<IImage> IconKeyboardWhite;
    public readonly Lazy<IImage> IconKeyboard123;
    public readonly Lazy<IImage> IconKeyboard123White;

    public readonly Lazy<IImage> ContactFacebook;
    public readonly Lazy<IImage> ContactTwitter;
    public readonly Lazy<IImage> ContactYouTube;
    public readonly Lazy<IImage> ContactTiktok;
    public readonly Lazy<IImage> ContactInstagram;
    public readonly Lazy<IImage> FooterMyBookshelf;
    public readonly Lazy<IImage> FooterMyBookshelfFocus;
    public readonly Lazy<IImage> FooterFaqs;
    public readonly Lazy<IImage> FooterFaqsFocus;
    public readonly Lazy<IImage> FooterContact;
    public readonly Lazy<IImage> FooterContactFocus;
    public readonly Lazy<IImage> FooterLogin;
    public readonly Lazy<IImage> FooterLoginFocus;
    public readonly Lazy<IImage> FooterMyAccount;
    public readonly Lazy<IImage> FooterMyAccountFocus;
    public readonly Lazy<IImage> FooterProAccount;
    public readonly Lazy<IImage> FooterProAccountFocus;
    public readonly Lazy<IImage> ButtonDelete;
    public readonly Lazy<IImage> CheckboxOn;
    public readonly Lazy<IImage> CheckboxOff;
    public readonly Lazy<IImage> NoticeInfo;
    public readonly Lazy<IImage> ShowPasswordEye;
    public readonly Lazy<IImage> HidePasswordEye;

    public readonly Lazy<IImage> Tutorial1;
    public readonly Lazy<IImage> Tutorial2;
    public readonly Lazy<IImage> Tutorial3;
    public readonly Lazy<IImage> Tutorial4;

    /// <summary>
    /// Each LoadImage call scans the manifest names now and throws FileNotFoundException if none
    /// matches, but decoding waits until the Lazy's Value is first read.
    /// </summary>
    public ImageRepository(IImageFactory imageFactory)
    {
        _imageFactory = imageFactory;
        HeaderArrowBack = LoadImage($".v2.HeaderArrowBack.png");
        HeaderSwitchKeyboard = LoadImage($".v2.HeaderSwitchKeyboard.png");
        HeaderGoBackArrow = LoadImage($".v2.HeaderGoBackArrow.png");
        HeaderGoForwardArrow = LoadImage($".v2.HeaderGoForwardArrow.png");
        HeaderReloadArrow = LoadImage($".v2.HeaderReloadArrow.png");
        HeaderPrint = LoadImage($".v2.HeaderPrint.png");
        HeaderLogo = LoadImage($".v2.HeaderLogo.png");
        ImageUnavailable = LoadImage($".v2.ImageUnavailable.png");
        IconCopy = LoadImage($".v2.IconCopy.png");
        IconTrash = LoadImage($".v2.IconTrash.png");
        IconCamera = LoadImage($".v2.IconCamera.png");
        IconCameraWhite = LoadImage($".v2.IconCameraWhite.png");
        IconFlashlightOn = LoadImage($".v2.IconFlashlightOn.png");
        IconFlashlightOff = LoadImage($".v2.IconFlashlightOff.png");
        IconSearch = LoadImage($".v2.IconSearch.png");
        IconHeartEmpty = LoadImage($".v2.IconHeartEmpty.png");
        IconHeartFull = LoadImage($".v2.IconHeartFull.png");
        IconGreenCircle = LoadImage($".v2.IconGreenCircle.png");
        IconScanBarcode = LoadImage($".v2.IconScanBarcode.png");
        IconScanBarcodeWhite = LoadImage($".v2.IconScanBarcodeWhite.png");
        IconScanNumber = LoadImage($".v2.IconScanNumber.png");
        IconScanNumberWhite = LoadImage($".v2.IconScanNumberWhite.png");
        IconKeyboard = LoadImage($".v2.IconKeyboard.png");
        IconKeyboardWhite = LoadImage($".v2.IconKeyboardWhite.png");
        IconKeyboard123 = LoadImage($".v2.IconKeyboard123.png");
        IconKeyboard123White = LoadImage($".v2.IconKeyboard123White.png");

        ContactFacebook = LoadImage($".v2.ContactFacebook.png");
        ContactTwitter = LoadImage($".v2.ContactTwitter.png");
        ContactYouTube = LoadImage($".v2.ContactYouTube.png");
        ContactTiktok = LoadImage($".v2.ContactTiktok.png");
        ContactInstagram = LoadImage($".v2.ContactInstagram.png");
        FooterMyBookshelf = LoadImage($".v2.FooterMyBookshelf.png");
        FooterMyBookshelfFocus = LoadImage($".v2.FooterMyBookshelfFocus.png");
        FooterFaqs = LoadImage($".v2.FooterFaqs.png");
        FooterFaqsFocus = LoadImage($".v2.FooterFaqsFocus.png");
        FooterLogin = LoadImage($".v2.FooterLogin.png");
        FooterLoginFocus = LoadImage($".v2.FooterLoginFocus.png");
        FooterMyAccount = LoadImage($".v2.FooterMyAccount.png");
        FooterMyAccountFocus = LoadImage($".v2.FooterMyAccountFocus.png");
        FooterContact = LoadImage($".v2.FooterContact.png");
        FooterContactFocus = LoadImage($".v2.FooterContactFocus.png");
        FooterProAccount = LoadImage($".v2.FooterProAccount.png");
        FooterProAccountFocus = LoadImage($".v2.FooterProAccountFocus.png");
        ButtonDelete = LoadImage($".v2.ButtonDelete.png");
        CheckboxOn = LoadImage($".v2.CheckboxOn.png");
        CheckboxOff = LoadImage($".v2.CheckboxOff.png");
        NoticeInfo = LoadImage($".v2.NoticeInfo.png");
        // These two names lack the .v2 segment, so they match the first manifest resource ending
        // in that file name, in whatever folder it sits.
        ShowPasswordEye = LoadImage($".ShowPasswordEye.png");
        HidePasswordEye = LoadImage($".HidePasswordEye.png");

        Tutorial1 = LoadImage($".v2.Tutorial1.png");
        Tutorial2 = LoadImage($".v2.Tutorial2.png");
        Tutorial3 = LoadImage($".v2.Tutorial3.png");
        Tutorial4 = LoadImage($".v2.Tutorial4.png");
    }

    /// <summary>
    /// Looks up the given name first. On a miss it resolves the full manifest name and reuses any
    /// image already cached under it before it opens and decodes the resource stream, then stores
    /// the result under the given name too. If no resource matches, image stays null from the
    /// failed TryGetValue and that null is cached under the name, so later calls return null
    /// without scanning again.
    /// </summary>
    public IImage GetImage(string name)
    {
        if (!_resourceImageCache.TryGetValue(name, out var image))
        {
            var fullName = CompleteResourceName(name, out var assembly);

            if (fullName != null && !_resourceImageCache.TryGetValue(fullName, out image))
            {
                // The stream is disposed as soon as the factory returns, so FromStream has to
                // finish reading it within the call.
                using (var stream = assembly.GetManifestResourceStream(fullName)!)
                {
                    image = _imageFactory.FromStream(stream);
                }

                _resourceImageCache[fullName] = image;
            }

            _resourceImageCache[name] = image;
        }

        return image;
    }

    /// <summary>
    /// Turns a missing resource into an exception at construction time, for the images the
    /// constructor requires.
    /// </summary>
    private Lazy<IImage> LoadImage(string name)
    {
        return LoadImageOrNull(name) ?? throw new FileNotFoundException(name);
    }

    /// <summary>
    /// Returns null instead of throwing, for optional resources such as vendor logos. The Lazy
    /// captures the full manifest name, so GetImage's first cache lookup hits on every use after
    /// the first.
    /// </summary>
    private Lazy<IImage>? LoadImageOrNull(string name)
    {
        var completeManifestResourcePath = CompleteResourceName(name, out _);
        if (completeManifestResourcePath == null)
            return null;

        return new Lazy<IImage>(() => GetImage(completeManifestResourcePath));
    }

    /// <summary>
    /// Returns the first manifest resource name, in the order the assembly lists them, that ends
    /// with the given text, and passes the assembly out so the caller can open the stream. The
    /// leading dot in the callers' names ties the match to a whole name segment, so
    /// ".CheckboxOn.png" does not match a resource ending in "MyCheckboxOn.png".
    /// </summary>
    private static string? CompleteResourceName(string name, out System.Reflection.Assembly assembly)
    {
        assembly = typeof(ImageRepository).Assembly;
        var resourceNames = assembly.GetManifestResourceNames();
        foreach (var resourceName in resourceNames)
            if (resourceName.EndsWith(name))
                return resourceName;

        return null;
    }

    /// <summary>
    /// Returns null for an empty URL, for any download or decode exception (which is logged), or
    /// when the factory yields null, and none of these outcomes is cached. The cache is checked
    /// before the semaphore wait, so a cache hit never waits behind downloads in progress.
    /// </summary>
    public async Task<IImage?> LoadImageAsync(string url)
    {
        if (string.IsNullOrEmpty(url))
            return null;

        if (_webImageCache.TryGetValue(url, out var image))
            return image;

        try
        {
            await _webImageSemaphore.WaitAsync();

            using (var client = new System.Net.WebClient())
            {
                byte[]? data;
                Log.Debug($"[downloading...] {url}");
                data = await client.DownloadDataTaskAsync(url);

                var ms = new MemoryStream(data);
                image = _imageFactory.FromStream(ms);
                Log.Debug($"[complete] {url}");
            }

            if (image == null)
                return null;

            _webImageCache[url] = image;
            return image;
        }
        catch (Exception e)
        {
            Log.Error(e);
            return null;
        }
        finally
        {
            _webImageSemaphore.Release();
        }
    }

    /// <summary>
    /// Never yields null, because any failure from LoadImageAsync falls back to the bundled
    /// placeholder, which is decoded on first use.
    /// </summary>
    public async Task<IImage> LoadImageOrUnavailableAsync(string url)
    {
        return await LoadImageAsync(url) ?? ImageUnavailable.Value;
    }

    /// <summary>
    /// Tries the vendor cache, then the web icon, then a bundled resource ending in
    /// ".vendors.{vendor}.png" (for vendor "acme", ".vendors.acme.png"), then the placeholder. An
    /// empty vendor yields null. Only a web result is cached here, and it also sits in the web
    /// cache by URL. Bundled and placeholder results are not cached, so every call after a failed
    /// download tries the network again.
    /// </summary>
    public async Task<IImage> LoadVendorImageAsync(string vendor)
    {
        if (string.IsNullOrEmpty(vendor))
            return null;

        if (_vendorImageCache.TryGetValue(vendor, out var image))
            return image;

        var vendorIconUrl = GetVendorIconUrl(vendor);
        var webImage = await LoadImageAsync(vendorIconUrl);
        if (webImage == null)
        {
            var lazy = LoadImageOrNull($".vendors.{vendor}.png");
            return lazy == null ? ImageUnavailable.Value : lazy.Value;
        }

        _vendorImageCache[vendor] = webImage;
        return webImage;
    }

    /// <summary>
    /// Builds an image-proxy URL whose url parameter is the percent-encoded logo path, where %2F
    /// stands for '/', ending in icon-{vendor}.png, followed by fixed width and quality parameters.
    /// </summary>
    private static string GetVendorIconUrl(string vendor)
    {
        return $"https://www.shop.example/_next/image?url=%2Fimages%2Flogos%2Fvendors%2Ficon-{vendor}.png&w=1080&q=75";
    }
}
