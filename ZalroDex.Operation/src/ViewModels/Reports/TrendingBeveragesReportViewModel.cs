using System.ComponentModel.Composition;
using ZalroDex.Common.Models.Reporting;
using ZalroDex.Services.ServiceInterfaces;
using log4net;
using WPF.MVVMFramework.Services.Contracts;
using WPF.MVVMFramework.ViewModelLocator;

namespace ZalroDex.Operation.ViewModels.Reports
{
    /// <summary>
    /// The trending beverages report: the beverages on tap in the dates received, the best income
    /// per hour first.
    /// </summary>
    [ExportViewModel("TrendingBeveragesReportViewModel")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class TrendingBeveragesReportViewModel : BeveragePerformanceReportViewModel
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(TrendingBeveragesReportViewModel));

        [ImportingConstructor]
        public TrendingBeveragesReportViewModel(IDashboardService dashboardService, IMediator mediator)
            : base(dashboardService, mediator)
        {
            AggregationLevel = AggregationLevels.Beverage;
            ReportMode = "AverageIncomePerHour";
        }
    }
}
