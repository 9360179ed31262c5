using System.Windows.Controls;
using ZalroDex.Common.Models;

namespace ZalroDex.Controls
{
    /// <summary>
    /// One Instagram post of the social media element.
    /// </summary>
    public partial class InstagramControl : UserControl
    {
        public InstagramControl()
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
