/*
 * Fits the shared producer editor to HardSeltzerMaker: it exposes the edited item as
 * HardSeltzerMaker, maps Name onto HardSeltzerMakerName, and starts an edit when the mediator
 * delivers a maker.
 */
using System.ComponentModel.Composition;
using log4net;
using WPF.MVVMFramework.Common;
using WPF.MVVMFramework.Services.CommonServices;
using WPF.MVVMFramework.Services.Contracts;
using WPF.MVVMFramework.ViewModelLocator;
using ZalroDex.Services.ServiceInterfaces;
using ZalroDex.Common.Models.HardSeltzerModels;

namespace ZalroDex.Operation.ViewModels.HardSeltzerViewModels
{
    /// <summary>
    /// Edits one hard seltzer maker chosen elsewhere: the producer arrives through
    /// "selectbeverageproducerHard Seltzer" and the list for the duplicate-name check through
    /// "selectbeverageproducerlist". A save is announced through "updatebeverageproducer".
    /// </summary>
    [ExportViewModel("HardSeltzerMakerViewModel")]
    public class HardSeltzerMakerViewModel : ProducerEditorViewModel<HardSeltzerMaker>
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(HardSeltzerMakerViewModel));

        [ImportingConstructor]
        public HardSeltzerMakerViewModel(IDashboardService dashboardService, IMediator mediator)
            : base(dashboardService, mediator, "HardSeltzerMaker", "Hard Seltzer Maker")
        {
            // The save command runs the base class's Save; the view binds to this command.
            SaveHardSeltzerMakerCommand = new DelegateCommand(Save);
        }

        public DelegateCommand SaveHardSeltzerMakerCommand { get; set; }

        public HardSeltzerMaker HardSeltzerMaker
        {
            get { return Edited; }
            set { Edited = value; }
        }

        /// <summary>
        /// Name reads and writes through HardSeltzerMaker, so it needs an item to be set first;
        /// with none, the property access throws a NullReferenceException.
        /// </summary>
        protected override string Name
        {
            get { return HardSeltzerMaker.HardSeltzerMakerName; }
            set { HardSeltzerMaker.HardSeltzerMakerName = value; }
        }

        /// <summary>
        /// The message name is "selectbeverageproducer" followed by the beverage type "Hard
        /// Seltzer". HardSeltzerViewModel sinks the same message and starts a new hard seltzer from
        /// the producer, so one send reaches both.
        /// </summary>
        [MediatorMessageSink("selectbeverageproducerHard Seltzer", ParameterType = typeof(HardSeltzerMaker))]
        public void GotoHardSeltzerMaker(HardSeltzerMaker producer)
        {
            Edit(producer);
        }
    }
}
