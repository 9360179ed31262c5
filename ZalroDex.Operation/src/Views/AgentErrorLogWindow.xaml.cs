using System.Windows;

namespace ZalroDex.Operation.Views
{
    /// <summary>
    /// The errors the venue's agent reported, newest first.
    /// </summary>
    public partial class AgentErrorLogWindow : Window
    {
        public AgentErrorLogWindow()
        {
            InitializeComponent();
        }
    }
}
