using System.Windows;
using Microsoft.Win32;

namespace ZalroDex.Operation.Controls
{
    /// <summary>
    /// Asks for an image file; the caller reads imageFileName.Text when ShowDialog returns true.
    /// </summary>
    public partial class UploadImageControl : Window
    {
        public UploadImageControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Offers every image type instead of only PNG and JPEG files.
        /// </summary>
        public bool AnyImage { get; set; }

        private void BrowseButton_OnClick(object sender, RoutedEventArgs e)
        {
            var dialog = new OpenFileDialog
            {
                Filter = AnyImage
                    ? "Image Files|*.png;*.jpg;*.jpeg;*.gif;*.bmp;*.tif;*.tiff"
                    : "Image Files|*.png;*.jpg;*.jpeg"
            };
            if (dialog.ShowDialog(this) == true)
            {
                imageFileName.Text = dialog.FileName;
            }
        }

        private void OKButton_OnClick(object sender, RoutedEventArgs e)
        {
            DialogResult = !string.IsNullOrWhiteSpace(imageFileName.Text);
        }
    }
}
