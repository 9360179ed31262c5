/*
 * Modal picker for one MenuDesign from a caller-supplied collection, with the window as its own
 * binding source. PropertyChanged keeps the bound list and selection in step. OK closes the dialog
 * only once a design is chosen.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace ZalroDex.Operation.Controls
{
    /// <summary>
    /// Prompts the user to select a Menu Design to afficate (Operation.MenuSettings).
    /// </summary>
    public partial class SelectMenuDesignWindow : Window, INotifyPropertyChanged
    {
        private ObservableCollection<Common.Models.MenuDesign> _menuDesigns;
        private Common.Models.MenuDesign _selectedDesign;

        public SelectMenuDesignWindow()
        {
            this.InitializeComponent();
            // Makes the XAML bind straight to this window's properties.
            this.DataContext = this; // I apologize for this.            
        }

        /// <summary>
        /// a list of Menu Designs to choose from.
        /// </summary>
        public ObservableCollection<Common.Models.MenuDesign> MenuDesigns
        {
            get { return _menuDesigns; }
            set
            {
                _menuDesigns = value;
                this.OnPropertyChanged("MenuDesigns");
            }
        }

        /// <summary>
        /// the chosen Menu Design.
        /// </summary>
        public Common.Models.MenuDesign SelectedDesign
        {
            get { return _selectedDesign; }
            set
            {
                _selectedDesign = value;
                this.OnPropertyChanged("SelectedDesign");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Names are passed as strings, so they must match the property names exactly for bindings
        /// to refresh.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// With no selection the click does nothing and the window stays open. This means a true
        /// ShowDialog result always comes with a non-null SelectedDesign.
        /// </summary>
        private void OKButton_OnClick(object sender, RoutedEventArgs e)
        {
            if (SelectedDesign != null)
                DialogResult = true;
        }
    }
}
