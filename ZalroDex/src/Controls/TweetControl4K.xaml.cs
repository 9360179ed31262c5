using System.Windows.Controls;
using ZalroDex.Common.Models;

namespace ZalroDex.Controls
{
    /// <summary>
    /// One tweet of the social media element. 4K layout.
    /// </summary>
    public partial class TweetControl4K : UserControl
    {
        public TweetControl4K()
        {
            InitializeComponent();
        }

        public SocialCheckin TweetStatus
        {
            get { return DataContext as SocialCheckin; }
            set { DataContext = value; }
        }
    }
}
