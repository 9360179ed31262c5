using System.Windows.Controls;
using ZalroDex.Common.Models;

namespace ZalroDex.Controls
{
    /// <summary>
    /// The song now playing, in the social media element. 4K layout.
    /// </summary>
    public partial class SpotifyControl4K : UserControl
    {
        public SpotifyControl4K()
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
