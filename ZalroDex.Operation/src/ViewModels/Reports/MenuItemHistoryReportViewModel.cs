/*
 * Lists every tap analytics row returned for the report dates, newest put-on first, without
 * filtering by product type. The list is rebuilt from the cumulative rows after each store
 * answers, so a regional report grows as stores respond.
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
    /// The menu history report: the items on the menu in the dates received, the latest put on
    /// first.
    /// </summary>
    [ExportViewModel("MenuItemHistoryReportViewModel")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class MenuItemHistoryReportViewModel : DateRangeReportViewModel
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(MenuItemHistoryReportViewModel));

        private ObservableCollection<MenuItem> _menuItems;

        [ImportingConstructor]
        public MenuItemHistoryReportViewModel(IDashboardService dashboardService, IMediator mediator)
            : base(dashboardService, mediator)
        {
        }

        public ObservableCollection<MenuItem> MenuItems
        {
            get { return _menuItems; }
            set
            {
                _menuItems = value;
                OnPropertyChanged(() => MenuItems);
            }
        }

        protected override void GenerateReport()
        {
            // Rows are not checked against the dates here, so the request path alone bounds them.
            // Ties on DatePutOn keep their arrival order.
            GetFromEachStore<MenuItem>((companyId, locationId) => $"MenuItemAnalytics/{companyId}/{locationId}/Tap/{StartEpoch}/{EndEpoch}",
                menuItems => MenuItems = new ObservableCollection<MenuItem>(menuItems.OrderByDescending(mi => mi.DatePutOn)));
        }
    }
}
