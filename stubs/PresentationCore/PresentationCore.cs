// Stand-in for WPF's PresentationCore image types, which Mono does not have. The ribbon code builds
// button images as BitmapImage; Mono compiles a whole method at its first call, so those methods
// need the types even where no image file exists. Nothing is drawn: an image only keeps its Uri.
using System;

namespace System.Windows.Media
{
    public abstract class ImageSource
    {
    }
}

namespace System.Windows.Media.Imaging
{
    public class BitmapImage : ImageSource
    {
        public BitmapImage(Uri uriSource)
        {
            UriSource = uriSource;
        }

        public Uri UriSource { get; private set; }
    }
}
