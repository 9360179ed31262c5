/*
 * Exports the regional variant of the sales summary report under its own contract name, with a new
 * instance per import. All report logic is inherited, and the constructor only turns on ForRegion
 * so the report is built for a region rather than the current store.
 */
using System.ComponentModel.Composition;
using ZalroDex.Services.ServiceInterfaces;
using log4net;
using WPF.MVVMFramework.Services.Contracts;
using WPF.MVVMFramework.ViewModelLocator;

namespace ZalroDex.Operation.ViewModels.RegionalReports
{
    /// <summary>
    /// The sales summary report over the stores of the region it is sent.
    /// </summary>
    [ExportViewModel("RegionalSalesSummaryReportViewModel")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class SalesSummaryReportViewModel : Reports.SalesSummaryReportViewModel
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(SalesSummaryReportViewModel));

        [ImportingConstructor]
        public SalesSummaryReportViewModel(IDashboardService dashboardService, IMediator mediator)
            : base(dashboardService, mediator)
        {
            // This is the one setting that separates this export from the store-level report.
            ForRegion = true;
        }
    }
}
