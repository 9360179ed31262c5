// A stand-in for the outside library ImageProcessor (not served by any registry), holding only the
// members the project calls: the output formats, handed on to System.Drawing's encoders.
using System.Drawing.Imaging;

namespace ImageProcessor.Imaging.Formats
{
    /// <summary>
    /// A format an image can be saved in.
    /// </summary>
    public interface ISupportedImageFormat
    {
        /// <summary>
        /// The System.Drawing format that encodes it.
        /// </summary>
        ImageFormat ImageFormat { get; }
    }

    /// <summary>
    /// PNG output (lossless: Quality is kept but changes nothing).
    /// </summary>
    public class PngFormat : ISupportedImageFormat
    {
        public int Quality { get; set; }

        public ImageFormat ImageFormat
        {
            get { return ImageFormat.Png; }
        }
    }
}
