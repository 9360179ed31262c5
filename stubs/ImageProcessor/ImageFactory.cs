// A stand-in for the outside library ImageProcessor (not served by any registry), holding only the
// members the project calls: a fluent load, pad-resize and save that hands the work on to
// System.Drawing.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using ImageProcessor.Imaging;
using ImageProcessor.Imaging.Formats;

namespace ImageProcessor
{
    /// <summary>
    /// Holds one image: Load, then BackgroundColor, Resize and Format in any order, then Save.
    /// </summary>
    public class ImageFactory : IDisposable
    {
        private readonly bool _preserveExifData;
        private Bitmap _image;
        private ImageFormat _loadedFormat;
        private PropertyItem[] _exifData = new PropertyItem[0];
        private Color _backgroundColor = Color.Transparent;
        private ISupportedImageFormat _format;

        public ImageFactory()
            : this(false)
        {
        }

        /// <summary>
        /// preserveExifData: keep the loaded image's EXIF items in the saved image.
        /// </summary>
        public ImageFactory(bool preserveExifData)
        {
            _preserveExifData = preserveExifData;
        }

        public ImageFactory Load(Stream stream)
        {
            using (var loaded = Image.FromStream(stream))
            {
                _image?.Dispose();
                _image = new Bitmap(loaded);
                _loadedFormat = loaded.RawFormat;
                _exifData = _preserveExifData ? loaded.PropertyItems : new PropertyItem[0];
            }
            return this;
        }

        /// <summary>
        /// The colour Resize pads with.
        /// </summary>
        public ImageFactory BackgroundColor(Color color)
        {
            _backgroundColor = color;
            return this;
        }

        /// <summary>
        /// Scales the image to fit inside the layer's size, keeping its aspect ratio, centres it
        /// on a canvas of that size filled with the background colour.
        /// </summary>
        public ImageFactory Resize(ResizeLayer resizeLayer)
        {
            var size = resizeLayer.Size;
            var scale = Math.Min((double)size.Width / _image.Width, (double)size.Height / _image.Height);
            var width = Math.Max(1, (int)Math.Round(_image.Width * scale));
            var height = Math.Max(1, (int)Math.Round(_image.Height * scale));
            var target = new Rectangle((size.Width - width) / 2, (size.Height - height) / 2, width, height);

            var canvas = new Bitmap(size.Width, size.Height, PixelFormat.Format32bppArgb);
            using (var graphics = Graphics.FromImage(canvas))
            using (var attributes = new ImageAttributes())
            {
                graphics.Clear(_backgroundColor);
                graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;
                graphics.CompositingQuality = CompositingQuality.HighQuality;
                // Keeps the border pixels from blending with the transparent outside.
                attributes.SetWrapMode(WrapMode.TileFlipXY);
                graphics.DrawImage(_image, target, 0, 0, _image.Width, _image.Height, GraphicsUnit.Pixel, attributes);
            }
            _image.Dispose();
            _image = canvas;
            return this;
        }

        public ImageFactory Format(ISupportedImageFormat format)
        {
            _format = format;
            return this;
        }

        /// <summary>
        /// Writes the image in the chosen format (else the format it was loaded in).
        /// </summary>
        public ImageFactory Save(Stream stream)
        {
            foreach (var item in _exifData)
            {
                _image.SetPropertyItem(item);
            }
            _image.Save(stream, _format != null ? _format.ImageFormat : _loadedFormat);
            return this;
        }

        public void Dispose()
        {
            _image?.Dispose();
            _image = null;
        }
    }
}
