using System.Windows.Controls;
using ZalroDex.Common.Models;

namespace ZalroDex.Controls
{
    /// <summary>
    /// The song now playing, in the social media element.
    /// </summary>
    public partial class SpotifyControl : UserControl
    {
        public SpotifyControl()
        {
            InitializeComponent();
        }

        public SpotifyNowPlaying SpotifyNowPlaying
        {
            get { return DataContext as SpotifyNowPlaying; }
            set { DataContext = value; }
        }
    }
}
