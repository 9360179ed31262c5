using System.Windows.Controls;
using ZalroDex.Common.Models;

namespace ZalroDex.Controls
{
    /// <summary>
    /// One Instagram post of the social media element. 4K layout.
    /// </summary>
    public partial class InstagramControl4K : UserControl
    {
        public InstagramControl4K()
        {
            InitializeComponent();
        }

        public SocialCheckin InstagramPost
        {
            get { return DataContext as SocialCheckin; }
            set { DataContext = value; }
        }
    }
}
