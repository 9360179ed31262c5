using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using ZalroDex.Common;
using ZalroDex.Views;
using log4net;
using ILog = log4net.ILog;

namespace ZalroDex {
    /// <summary>
    /// Interaction logic for MainWindow
    /// </summary>
    public partial class MainWindow : Window {

        static  readonly ILog Log = LogManager.GetLogger(typeof(MainWindow));

        /// <summary>
        /// The language metadata is overridden before InitializeComponent so XAML elements format
        /// with the current culture rather than the default language.
        /// </summary>
        public MainWindow() {
            // Set default language culture/localization for Xaml elements 
            FrameworkElement.LanguageProperty.OverrideMetadata(
                typeof(FrameworkElement),
                new FrameworkPropertyMetadata(
                    XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.IetfLanguageTag)));

            // Initialize all XAML elements that is specified in the MainWindow.xaml
            InitializeComponent();
        }

        /// <summary>
        /// Closes this window only when the bound text becomes exactly "True", the string form of a
        /// boolean. The close waits for the dispatcher: the view model may load the menu while
        /// this window is still being built.
        /// </summary>
        void CloseWindowTextChanged(object sender, TextChangedEventArgs e)
        {
            if (txtCloseWindow.Text == "True")
            {
                Dispatcher.BeginInvoke(new System.Action(this.Close));
            }
        }
    }
}
