/*
 * Modal picker for one MenuSettings template from a caller-supplied collection, with the window as
 * its own binding source. PropertyChanged notifications keep the bound list and selection current.
 * OK closes the dialog only when a template is selected.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace ZalroDex.Operation.Controls
{
    /// <summary>
    /// Prompts the user to select a Menu Template to apply (Operation.MenuSettings).
    /// </summary>
    public partial class SelectMenuTemplateWindow : Window, INotifyPropertyChanged
    {
        private ObservableCollection<Common.Models.MenuSettings> _menuTemplates;
        private Common.Models.MenuSettings _selectedTemplate;

        public SelectMenuTemplateWindow()
        {
            this.InitializeComponent();
            // Makes the XAML bind straight to this window's properties.
            this.DataContext = this; // I apologize for this.            
        }

        /// <summary>
        /// a list of Menu Templates to choose from.
        /// </summary>
        public ObservableCollection<Common.Models.MenuSettings> MenuTemplates
        {
            get { return _menuTemplates; }
            set
            {
                _menuTemplates = value;
                this.OnPropertyChanged("MenuTemplates");
            }
        }

        /// <summary>
        /// the chosen Menu Template.
        /// </summary>
        public Common.Models.MenuSettings SelectedTemplate
        {
            get { return _selectedTemplate; }
            set
            {
                _selectedTemplate = value;
                this.OnPropertyChanged("SelectedTemplate");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Names are plain strings, so a misspelt or renamed property would stop its binding from
        /// refreshing.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Ignores the click while nothing is selected, so a true ShowDialog result always comes
        /// with a non-null SelectedTemplate.
        /// </summary>
        private void OKButton_OnClick(object sender, RoutedEventArgs e)
        {
            if (SelectedTemplate != null)
                DialogResult = true;
        }
    }
}
