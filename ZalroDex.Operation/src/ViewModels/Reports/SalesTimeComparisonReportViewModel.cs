using System.ComponentModel.Composition;
using ZalroDex.Services.ServiceInterfaces;
using log4net;
using WPF.MVVMFramework.Services.Contracts;
using WPF.MVVMFramework.ViewModelLocator;

namespace ZalroDex.Operation.ViewModels.Reports
{
    /// <summary>
    /// The store's sales by weekday and hour: the regional window's view model already reads the
    /// current store, so the store's window uses the same one under its own name.
    /// </summary>
    [ExportViewModel("SalesTimeComparisonReportViewModel")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class SalesTimeComparisonReportViewModel : RegionalReports.SalesTimeComparisonReportViewModel
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(SalesTimeComparisonReportViewModel));

        [ImportingConstructor]
        public SalesTimeComparisonReportViewModel(IDashboardService dashboardService, IMediator mediator)
            : base(dashboardService, mediator)
        {
        }
    }
}
