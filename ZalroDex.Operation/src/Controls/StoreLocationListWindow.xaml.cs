/*
 * Dialog listing StoreLocation items, with locationGrid and the OK button bound to this window and
 * the user's pick held in SelectedStoreLocation, which starts out null. Property change notices
 * take the property name from a lambda, so renaming a property also renames its notice.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reflection;
using System.Windows;
using ZalroDex.Common.Models;

namespace ZalroDex.Operation.Controls
{
	/// <summary>
	/// Interaction logic for StoreLocationListWindow.xaml
	/// </summary>
	public partial class StoreLocationListWindow : Window, INotifyPropertyChanged
	{
		public StoreLocationListWindow()
		{
			InitializeComponent();

			locationGrid.DataContext = this;

			OKButton.DataContext = this;

			SelectedStoreLocation = null;
		}

		private ObservableCollection<StoreLocation> _storeLocations;
		public ObservableCollection<StoreLocation> StoreLocations
		{
			get { return _storeLocations; }
			set
			{
				_storeLocations = value;
				OnPropertyChanged(() => StoreLocations);
			}
		}

		private StoreLocation _selectedStoreLocation;
		public StoreLocation SelectedStoreLocation
		{
			get { return _selectedStoreLocation; }
			set
			{
				_selectedStoreLocation = value;
				OnPropertyChanged(() => SelectedStoreLocation);
			}
		}

		protected void OnPropertyChanged<T>(Expression<Func<T>> property)
		{
			// Reads the member from a lambda such as () => StoreLocations; a lambda naming a
			// field, not a property, throws ArgumentException.
			var propertyInfo = (property.Body as MemberExpression).Member as PropertyInfo;

			if (propertyInfo == null) { throw new ArgumentException("The lambda expression 'property' should point to a valid Property"); }

			if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propertyInfo.Name));
		}
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// DialogResult true closes the window and returns true from ShowDialog;
		/// SelectedStoreLocation can still be null if nothing was picked.
		/// </summary>
		private void OKButton_OnClick(object sender, RoutedEventArgs e)
		{
			DialogResult = true;
		}
	}
}
