using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace ZalroDex.Operation.Controls
{
    /// <summary>
    /// Prompts the user to select a Menu Background to afficate (MenuSettings).
    /// </summary>
    public partial class SelectMenuBackgroundWindow : Window, INotifyPropertyChanged
    {
        private ObservableCollection<string> _menuBackgrounds;
        private string _selectedBackground;

        public SelectMenuBackgroundWindow()
        {
            this.InitializeComponent();
            // The binding source is the window itself, so XAML reaches MenuBackgrounds and
            // SelectedBackground directly.
            this.DataContext = this; // Not proper MVC, I apologize for this.            
        }

        /// <summary>
        /// a list of Menu Backgrounds to choose from.
        /// </summary>
        public ObservableCollection<string> MenuBackgrounds
        {
            get { return _menuBackgrounds; }
            set
            {
                _menuBackgrounds = value;
                // Must match the property name exactly, or bound lists keep showing the previous
                // collection.
                this.OnPropertyChanged("MenuBackgrounds");
            }
        }

        /// <summary>
        /// the chosen Menu Background.
        /// </summary>
        public string SelectedBackground
        {
            get { return _selectedBackground; }
            set
            {
                _selectedBackground = value;
                // Fires even when the same background string is assigned again.
                this.OnPropertyChanged("SelectedBackground");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private void OKButton_OnClick(object sender, RoutedEventArgs e)
        {
            if (SelectedBackground != null)
                DialogResult = true;
        }
    }
}
