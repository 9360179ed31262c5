using System.Windows;
using System.Xml.Serialization;
using ZalroDex.Common;
using log4net;

namespace ZalroDex.Operation.Views
{
    /// <summary>
    /// Interaction logic for RemoveBottleWindow.xaml
    /// </summary>
    public partial class RemoveBottleWindow
    {
        public RemoveBottleWindow()
        {
            InitializeComponent();
            
            // Set after InitializeComponent, so it overrides any XAML value: 10 units below the
            // screen top.
            Top = 10;      
        }
    }
}
