using System.Windows.Controls;
using ZalroDex.Common.Models;

namespace ZalroDex.Controls
{
    /// <summary>
    /// One tweet of the social media element.
    /// </summary>
    public partial class TweetControl : UserControl
    {
        public TweetControl()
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
