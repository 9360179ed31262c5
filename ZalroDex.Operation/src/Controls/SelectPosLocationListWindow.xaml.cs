/*
 * Modal picker for one POS location name from a caller-supplied list of strings. Property setters
 * raise PropertyChanged with names taken from lambdas, keeping the grid and OK button bindings
 * current. The caller reads SelectedStoreLocation once ShowDialog returns true.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reflection;
using System.Windows;

namespace ZalroDex.Operation.Controls
{
    /// <summary>
    /// Interaction logic for SelectPosLocationListWindow.xaml.
    /// </summary>
    public partial class SelectPosLocationListWindow : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Only the grid and the OK button get the window as their DataContext; other elements keep
        /// their inherited context.
        /// </summary>
        public SelectPosLocationListWindow()
        {
            this.InitializeComponent();
            this.locationGrid.DataContext = this;
            this.OKButton.DataContext = this;
            // Starts with no selection; the setter still raises PropertyChanged.
            this.SelectedStoreLocation = null;
        }

        private ObservableCollection<string> _storeLocations;
        /// <summary>
        /// the list of Store Locations to select from.
        /// </summary>
        public ObservableCollection<string> StoreLocations
        {
            get { return this._storeLocations; }
            set
            {
                this._storeLocations = value;
                this.OnPropertyChanged(() => this.StoreLocations);
            }
        }

        private string _selectedStoreLocation;
        /// <summary>
        /// the chosen Store Location.
        /// </summary>
        public string SelectedStoreLocation
        {
            get { return this._selectedStoreLocation; }
            set
            {
                this._selectedStoreLocation = value;
                this.OnPropertyChanged(() => this.SelectedStoreLocation);
            }
        }

        /// <summary>
        /// For example, () =&gt; this.SelectedStoreLocation raises "SelectedStoreLocation". A
        /// member that is not a property throws ArgumentException.
        /// </summary>
        protected void OnPropertyChanged<T>(Expression<Func<T>> property)
        {
            var memberExpression = property.Body as MemberExpression;
            var prop = memberExpression.Member as PropertyInfo;
            if (prop == null)
            {
                throw new ArgumentException("The lambda expression 'property' should point to a valid Property");
            }
            if (this.PropertyChanged != null) this.PropertyChanged(this, new PropertyChangedEventArgs(prop.Name));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Sets DialogResult true even with no selection, so the caller must handle a null
        /// SelectedStoreLocation.
        /// </summary>
        private void OKButton_OnClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
