/*
 * Modal picker for one EventPricingTemplate from a caller-supplied collection. The window is its
 * own DataContext, and both properties raise PropertyChanged so the XAML bindings follow them; the
 * caller reads SelectedTemplate after ShowDialog returns true.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace ZalroDex.Operation.Controls
{
    /// <summary>
    /// Prompts the user to select an Event Pricing Template to apply.
    /// </summary>
    public partial class SelectEventPricingTemplateWindow : Window, INotifyPropertyChanged
    {
        private ObservableCollection<Common.Models.EventPricingTemplate> _eventPricingTemplates;
        private Common.Models.EventPricingTemplate _selectedTemplate;

        public SelectEventPricingTemplateWindow()
        {
            this.InitializeComponent();
            // Makes the XAML bind straight to this window's properties.
            this.DataContext = this; // I apologize for this.            
        }

        /// <summary>
        /// a list of Event Pricing Templates to choose from.
        /// </summary>
        public ObservableCollection<Common.Models.EventPricingTemplate> EventPricingTemplates
        {
            get { return _eventPricingTemplates; }
            set
            {
                _eventPricingTemplates = value;
                this.OnPropertyChanged("EventPricingTemplates");
            }
        }

        /// <summary>
        /// the chosen Event Pricing Template.
        /// </summary>
        public Common.Models.EventPricingTemplate SelectedTemplate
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
        /// The string passed in must match the property name exactly, or bindings on that property
        /// will not refresh.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Accepts OK even when no template is selected, so SelectedTemplate can be null when
        /// ShowDialog returns true.
        /// </summary>
        private void OKButton_OnClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
