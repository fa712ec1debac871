using System;
using Widgets.Core;
using Widgets.Ext;

namespace BraleNia
{
    /// <summary>
    /// Used to display logo of several different vendors. 
    /// </summary>
    public class VendorImageWidget : ImageWidget
    {
        readonly ImageRepository _imageRepository;
        string _vendorSlug;

        public string VendorSlug
        {
            get { return _vendorSlug; }
            set
            {
                _vendorSlug = value;
                UpdateIcon();
            }
        }

        public VendorImageWidget(ImageRepository imageRepository) 
        {
            _imageRepository = imageRepository;
        }

        /// <summary>
        /// Clears the current logo right away so an outdated one is not shown while loading. A null
        /// slug leaves the image empty.
        /// </summary>
        async void UpdateIcon()
        {
            // Copied before the await so the result can be compared with the slug that is current
            // when loading finishes. Loads that finish late are ignored when the slug changed
            // meanwhile.
            var vendorSlug = _vendorSlug;
            Image = null;
            if (vendorSlug != null)
            {
                var img = await _imageRepository.LoadVendorImageAsync(vendorSlug);
                if (vendorSlug == _vendorSlug)//only assign if it has not changed since calling load
                    Image = img;
            }
        }
    }
}
