using System.Windows.Controls;

namespace ZalroDex.Controls
{
    /// <summary>
    /// An advertisement or menu page picture, loaded through the image cache.
    /// </summary>
    public partial class AdImageControl : UserControl
    {
        public AdImageControl()
        {
            InitializeComponent();
        }

        public string ImageUrl
        {
            get { return AdImage.ImageUrl; }
            set { AdImage.ImageUrl = value; }
        }
    }
}
