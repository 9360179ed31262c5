// Stand-in for the outside library that saves a part of a window as a PDF (ExportUIElement.ExportPdf):
// draws the element as it is shown, asks where to save and writes a one-page PDF of that picture
// through PDFsharp.
using System;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Microsoft.Win32;
using PdfSharp.Drawing;
using PdfSharp.Pdf;

namespace ExportUIElement
{
    public class ExportPdf
    {
        /// <summary>
        /// Saves the element, at its size on screen, as a PDF file the user picks.
        /// </summary>
        public void Export(UIElement element)
        {
            var dialog = new SaveFileDialog { Filter = "PDF (*.pdf)|*.pdf", DefaultExt = ".pdf" };
            if (dialog.ShowDialog() != true) return;

            var size = element.RenderSize;
            var bitmap = new RenderTargetBitmap(Math.Max(1, (int)Math.Ceiling(size.Width)), Math.Max(1, (int)Math.Ceiling(size.Height)), 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(element);
            var encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(bitmap));

            using (var png = new MemoryStream())
            using (var document = new PdfDocument())
            {
                encoder.Save(png);
                png.Position = 0;
                var page = document.AddPage();
                // 96 pixels to the inch on screen, 72 points to the inch on paper.
                page.Width = XUnit.FromPoint(bitmap.PixelWidth * 0.75);
                page.Height = XUnit.FromPoint(bitmap.PixelHeight * 0.75);
                using (var graphics = XGraphics.FromPdfPage(page))
                using (var image = XImage.FromStream(png))
                {
                    graphics.DrawImage(image, 0, 0, page.Width.Point, page.Height.Point);
                }
                document.Save(dialog.FileName);
            }
        }
    }
}
