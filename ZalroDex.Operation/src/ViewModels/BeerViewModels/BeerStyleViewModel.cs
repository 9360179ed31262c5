/*
 * Editor view model for one beer style. The constructor hands the base the strings "BeerStyle" and
 * "Beer Styles", and each style sent as "selectbeveragestyle" goes to the base's Open.
 */
using System.ComponentModel.Composition;
using log4net;
using WPF.MVVMFramework.Services.CommonServices;
using WPF.MVVMFramework.Services.Contracts;
using WPF.MVVMFramework.ViewModelLocator;
using ZalroDex.Services.ServiceInterfaces;
using ZalroDex.Common.Models.BeerModels;

namespace ZalroDex.Operation.ViewModels.BeerViewModels
{
    /// <summary>
    /// Edits the beer style sent by the beer editor as "selectbeveragestyle".
    /// </summary>
    [ExportViewModel("BeerStyleViewModel")]
    public class BeerStyleViewModel : StyleEditorViewModel<BeerStyle>
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(BeerStyleViewModel));

        [ImportingConstructor]
        public BeerStyleViewModel(IDashboardService dashboardService, IMediator mediator)
            : base(dashboardService, mediator, "BeerStyle", "Beer Styles")
        {
        }

        [MediatorMessageSink("selectbeveragestyle", ParameterType = typeof(BeerStyle))]
        public void GotoStyle(BeerStyle style)
        {
            // The style object received is passed on as it is, with no check or copy here.
            Open(style);
        }
    }
}
