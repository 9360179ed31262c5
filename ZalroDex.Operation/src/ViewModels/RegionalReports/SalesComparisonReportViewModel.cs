/*
 * Exports the regional variant of the sales comparison report under its own contract name, with a
 * new instance per import. The whole report comes from the inherited class, and this type only
 * switches on ForRegion in its constructor.
 */
using System.ComponentModel.Composition;
using ZalroDex.Services.ServiceInterfaces;
using log4net;
using WPF.MVVMFramework.Services.Contracts;
using WPF.MVVMFramework.ViewModelLocator;

namespace ZalroDex.Operation.ViewModels.RegionalReports
{
    /// <summary>
    /// The sales comparison report over the stores of the region it is sent.
    /// </summary>
    [ExportViewModel("RegionalSalesComparisonReportViewModel")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class SalesComparisonReportViewModel : Reports.SalesComparisonReportViewModel
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(SalesComparisonReportViewModel));

        [ImportingConstructor]
        public SalesComparisonReportViewModel(IDashboardService dashboardService, IMediator mediator)
            : base(dashboardService, mediator)
        {
            // This is the only difference from the inherited report, and it is set before the
            // instance is handed out.
            ForRegion = true;
        }
    }
}
