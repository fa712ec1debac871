/*
 * Loads a widget's image from a URL through an image repository, with up to three tries 500 ms
 * apart. A URL set while loading is paused is remembered, and unpausing loads it. Each try
 * compares the current URL with its own after awaiting, so a result for a replaced URL is dropped.
 */
namespace BraleNia;

class ImageWithAutoLoadWidget : Widgets.Ext.ImageWidget
{
    private readonly ImageRepository _imageRepository;

    private string _imageUrl = null!;

    private bool _loadImagePaused = false;

    public string ImageUrl { set => LoadImage(value); }

    public bool LoadImagePaused
    {
        set
        {
            if (_loadImagePaused != value)
            {
                _loadImagePaused = value;
                if (!_loadImagePaused)
                {
                    ResumeLoadImage();
                }
            }
        }
    }

    public ImageWithAutoLoadWidget(ImageRepository imageRepository)
    {
        _imageRepository = imageRepository;
    }

    void ResumeLoadImage()
    {
        LoadImage(_imageUrl);
    }

    async void LoadImage(string url)
    {
        // Clears the image only when the URL changes, so setting the same URL again keeps the
        // shown image.
        if (url != _imageUrl)
        {
            Image = null;
        }

        _imageUrl = url;

        if (_loadImagePaused) return;

        for (int i = 0; i < 3; i++)
        {
            var image = await _imageRepository.LoadImageAsync(url);

            // A newer URL was set while this load waited, so this result is dropped.
            if (_imageUrl != url) return;

            if (image == null)
            {
                await Task.Delay(500);
            }
            else
            {
                Image = image;
                break;
            }
        }
    }
}
