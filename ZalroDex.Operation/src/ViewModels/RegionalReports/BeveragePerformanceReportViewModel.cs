/*
 * Exports the regional variant of the beverage performance report under its own contract name,
 * with a new instance per import. All report behavior is inherited. Only ForRegion is switched on,
 * so the base GetFromEachStore asks every included location of the received region instead of the
 * current store.
 */
using System.ComponentModel.Composition;
using ZalroDex.Services.ServiceInterfaces;
using log4net;
using WPF.MVVMFramework.Services.Contracts;
using WPF.MVVMFramework.ViewModelLocator;

namespace ZalroDex.Operation.ViewModels.RegionalReports
{
    /// <summary>
    /// The beverage performance report over the stores of the region it is sent.
    /// </summary>
    [ExportViewModel("RegionalBeveragePerformanceReportViewModel")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class BeveragePerformanceReportViewModel : Reports.BeveragePerformanceReportViewModel
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(BeveragePerformanceReportViewModel));

        [ImportingConstructor]
        public BeveragePerformanceReportViewModel(IDashboardService dashboardService, IMediator mediator)
            : base(dashboardService, mediator)
        {
            // GetFromEachStore reads this flag when the dates arrive, so every fetch of this
            // instance covers the region's locations.
            ForRegion = true;
        }
    }
}
