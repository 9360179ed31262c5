using System.Windows.Controls;
using ZalroDex.Models;

namespace ZalroDex.Controls
{
    /// <summary>
    /// One event of the events element. 4K layout.
    /// </summary>
    public partial class EventControl4K : UserControl
    {
        public EventControl4K()
        {
            InitializeComponent();
        }

        public EventMessage EventMessage
        {
            get { return DataContext as EventMessage; }
            set { DataContext = value; }
        }
    }
}
