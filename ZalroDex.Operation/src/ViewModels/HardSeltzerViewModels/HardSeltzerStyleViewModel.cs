/*
 * Fits the shared style editor to HardSeltzerStyle, with the type name "HardSeltzerStyle" and the
 * label "Hard Seltzer Styles". It opens whatever style the mediator delivers as
 * "selectbeveragestyle".
 */
using System.ComponentModel.Composition;
using log4net;
using WPF.MVVMFramework.Services.CommonServices;
using WPF.MVVMFramework.Services.Contracts;
using WPF.MVVMFramework.ViewModelLocator;
using ZalroDex.Services.ServiceInterfaces;
using ZalroDex.Common.Models.HardSeltzerModels;

namespace ZalroDex.Operation.ViewModels.HardSeltzerViewModels
{
    /// <summary>
    /// Edits the hard seltzer style sent by the hard seltzer editor as "selectbeveragestyle".
    /// </summary>
    [ExportViewModel("HardSeltzerStyleViewModel")]
    public class HardSeltzerStyleViewModel : StyleEditorViewModel<HardSeltzerStyle>
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(HardSeltzerStyleViewModel));

        [ImportingConstructor]
        public HardSeltzerStyleViewModel(IDashboardService dashboardService, IMediator mediator)
            : base(dashboardService, mediator, "HardSeltzerStyle", "Hard Seltzer Styles")
        {
        }

        /// <summary>
        /// The sink hands the delivered style to the base class's Open, the same entry
        /// HardSeltzerViewModel uses for a new beverage.
        /// </summary>
        [MediatorMessageSink("selectbeveragestyle", ParameterType = typeof(HardSeltzerStyle))]
        public void GotoStyle(HardSeltzerStyle style)
        {
            Open(style);
        }
    }
}
