/*
 * Exports the regional variant of the inventory report under its own contract name, with a new
 * instance per import. It inherits everything and only sets ForRegion, so the inherited
 * GetFromEachStore queries each location of the received region.
 */
using System.ComponentModel.Composition;
using ZalroDex.Services.ServiceInterfaces;
using log4net;
using WPF.MVVMFramework.Services.Contracts;
using WPF.MVVMFramework.ViewModelLocator;

namespace ZalroDex.Operation.ViewModels.RegionalReports
{
    /// <summary>
    /// The inventory report over the stores of the region it is sent.
    /// </summary>
    [ExportViewModel("RegionalInventoryReportViewModel")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class InventoryReportViewModel : Reports.InventoryReportViewModel
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(InventoryReportViewModel));

        [ImportingConstructor]
        public InventoryReportViewModel(IDashboardService dashboardService, IMediator mediator)
            : base(dashboardService, mediator)
        {
            // The flag is read when the dates message triggers the fetch, not at construction.
            ForRegion = true;
        }
    }
}
