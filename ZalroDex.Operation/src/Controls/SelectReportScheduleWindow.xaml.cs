/*
 * Dialog that binds to itself to show a list of ReportSchedule items and the one the user picks.
 * OK closes it with DialogResult true. Setting ReportSchedules also refreshes HasReportSchedules,
 * which is true only for a non-null, non-empty collection.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using ZalroDex.Common.Models.Reporting;

namespace ZalroDex.Operation.Controls
{
	/// <summary>
	/// Interaction logic for SelectReportScheduleWindow.xaml
	/// </summary>
	public partial class SelectReportScheduleWindow : Window, INotifyPropertyChanged
	{
		public SelectReportScheduleWindow()
		{
			InitializeComponent();
			DataContext = this;
		}

		private bool _hasReportSchedules;

		public bool HasReportSchedules
		{
			get { return _hasReportSchedules; }
			set
			{
				_hasReportSchedules = value;
				OnPropertyChanged("HasReportSchedules");
			}
		}

		private ObservableCollection<ReportSchedule> _reportSchedules;

		public ObservableCollection<ReportSchedule> ReportSchedules
		{
			get { return _reportSchedules; }
			set
			{
				_reportSchedules = value;
				OnPropertyChanged("ReportSchedules");

				// Computed only when the collection is replaced, so adding or removing items later
				// leaves the flag unchanged.
				HasReportSchedules = _reportSchedules != null && _reportSchedules.Count > 0;
			}
		}

		private ReportSchedule _selectedReportSchedule;

		public ReportSchedule SelectedReportSchedule
		{
			get { return _selectedReportSchedule; }
			set
			{
				_selectedReportSchedule = value;
				OnPropertyChanged("SelectedReportSchedule");
			}
		}
		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		/// <summary>
		/// Setting DialogResult closes a window opened with ShowDialog and makes ShowDialog return
		/// true; the caller reads the choice from SelectedReportSchedule.
		/// </summary>
		private void OKButton_OnClick(object sender, RoutedEventArgs e)
		{
			DialogResult = true;
		}
	}
}
