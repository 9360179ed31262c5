/*
 * The tile's EventMessage property is its DataContext, so reading it gives null when the context
 * holds another type.
 */
using System.Windows.Controls;
using ZalroDex.Models;

namespace ZalroDex.Controls
{
    /// <summary>
    /// One event of the events element.
    /// </summary>
    public partial class EventControl : UserControl
    {
        public EventControl()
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
