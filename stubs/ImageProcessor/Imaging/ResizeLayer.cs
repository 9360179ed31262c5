// A stand-in for the outside library ImageProcessor (not served by any registry), holding only the
// members the project calls: how an image is to be resized.
using System.Drawing;

namespace ImageProcessor.Imaging
{
    /// <summary>
    /// Pad: fit the whole image inside the size, keeping its aspect ratio, and fill the rest with
    /// the background colour.
    /// </summary>
    public enum ResizeMode
    {
        Pad
    }

    /// <summary>
    /// Where the resized image sits inside the size.
    /// </summary>
    public enum AnchorPosition
    {
        Center
    }

    /// <summary>
    /// The target size and how the image is put into it.
    /// </summary>
    public class ResizeLayer
    {
        public ResizeLayer(Size size, ResizeMode resizeMode = ResizeMode.Pad, AnchorPosition anchorPosition = AnchorPosition.Center)
        {
            Size = size;
            ResizeMode = resizeMode;
            AnchorPosition = anchorPosition;
        }

        public Size Size { get; private set; }

        public ResizeMode ResizeMode { get; private set; }

        public AnchorPosition AnchorPosition { get; private set; }
    }
}
