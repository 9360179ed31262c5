/*
 * Lists the tap analytics rows whose put-on or pulled-off time falls within the report dates.
 * After each store answers, SetMovement rebuilds both lists from the cumulative rows, so the lists
 * fill in as stores respond. An item both put on and pulled off in range appears in both lists.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using ZalroDex.Common.Models;
using ZalroDex.Services.ServiceInterfaces;
using log4net;
using WPF.MVVMFramework.Services.Contracts;
using WPF.MVVMFramework.ViewModelLocator;

namespace ZalroDex.Operation.ViewModels.Reports
{
    /// <summary>
    /// The inventory movement report: the kegs put on and the kegs pulled off in the dates
    /// received.
    /// </summary>
    [ExportViewModel("InventoryMovementReportViewModel")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class InventoryMovementReportViewModel : DateRangeReportViewModel
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(InventoryMovementReportViewModel));

        private ObservableCollection<MenuItem> _itemsPutOn;
        private ObservableCollection<MenuItem> _itemsPulledOff;

        [ImportingConstructor]
        public InventoryMovementReportViewModel(IDashboardService dashboardService, IMediator mediator)
            : base(dashboardService, mediator)
        {
        }

        public ObservableCollection<MenuItem> ItemsPutOn
        {
            get { return _itemsPutOn; }
            set
            {
                _itemsPutOn = value;
                OnPropertyChanged(() => ItemsPutOn);
            }
        }

        public ObservableCollection<MenuItem> ItemsPulledOff
        {
            get { return _itemsPulledOff; }
            set
            {
                _itemsPulledOff = value;
                OnPropertyChanged(() => ItemsPulledOff);
            }
        }

        protected override void GenerateReport()
        {
            // One request per covered store. Each event time is still checked separately by
            // InRange.
            GetFromEachStore<MenuItem>((companyId, locationId) => $"MenuItemAnalytics/{companyId}/{locationId}/Tap/{StartEpoch}/{EndEpoch}", SetMovement);
        }

        private void SetMovement(List<MenuItem> menuItems)
        {
            // Each list is ordered oldest first by its own event time.
            ItemsPutOn = new ObservableCollection<MenuItem>(menuItems.Where(mi => InRange(mi.DatePutOn)).OrderBy(mi => mi.DatePutOn));
            ItemsPulledOff = new ObservableCollection<MenuItem>(menuItems.Where(mi => InRange(mi.DatePulledOff)).OrderBy(mi => mi.DatePulledOff));
        }

        /// <summary>
        /// Converts the event to local time and compares it with the received start and end dates,
        /// both inclusive. Example: a keg pulled off exactly at the end date is listed.
        /// </summary>
        private bool InRange(System.DateTime date)
        {
            return date.ToLocalTime() >= ReportStartDate && date.ToLocalTime() <= ReportEndDate;
        }
    }
}
