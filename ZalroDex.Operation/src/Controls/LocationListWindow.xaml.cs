/*
 * Modal picker for one StoreLocation out of a caller-supplied collection. Both properties raise
 * PropertyChanged so the bound grid and OK button follow changes, and the caller reads
 * SelectedStoreLocation once ShowDialog returns true.
 */
using ZalroDex.Common.Models;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reflection;
using System.Windows;

namespace ZalroDex.Operation.Controls
{

    /// <summary>
    /// Interaction logic for LocationListWindow.xaml.
    /// </summary>
    public partial class LocationListWindow : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Only the grid and the OK button get the window as their DataContext; other elements keep
        /// their inherited context.
        /// </summary>
        public LocationListWindow()
        {
            this.InitializeComponent();
            this.locationGrid.DataContext = this;
            this.OKButton.DataContext = this;
            // Starts with no selection; the setter still raises PropertyChanged for the bindings.
            this.SelectedStoreLocation = null;
        }

        private ObservableCollection<StoreLocation> _storeLocations;
        /// <summary>
        /// the list of Store Locations to select from.
        /// </summary>
        public ObservableCollection<StoreLocation> StoreLocations
        {
            get { return this._storeLocations; }
            set
            {
                this._storeLocations = value;
                this.OnPropertyChanged(() => this.StoreLocations);
            }
        }

        private StoreLocation _selectedStoreLocation;
        /// <summary>
        /// the chosen Store Location.
        /// </summary>
        public StoreLocation SelectedStoreLocation
        {
            get { return this._selectedStoreLocation; }
            set
            {
                this._selectedStoreLocation = value;
                this.OnPropertyChanged(() => this.SelectedStoreLocation);
            }
        }

        /// <summary>
        /// Takes the property name from the lambda, so () =&gt; this.StoreLocations raises
        /// "StoreLocations", and a rename stays in step. A member that is not a property throws
        /// ArgumentException.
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
        /// Sets DialogResult true even when nothing is selected, so the caller must check
        /// SelectedStoreLocation for null.
        /// </summary>
        private void OKButton_OnClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
