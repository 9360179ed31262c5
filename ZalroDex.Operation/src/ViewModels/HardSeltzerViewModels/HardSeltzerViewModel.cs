/*
 * Fits the style-choosing beverage editor to HardSeltzer, its HardSeltzerStyle and the
 * HardSeltzerStyleWindow. It maps Name and BeverageStyle onto the hard seltzer's own properties.
 * Three mediator sinks drive it: a producer starts a new hard seltzer through Open, an existing
 * one goes to Edit, and an updated style reloads the styles through GetStyles. The constructor
 * loads the styles once, passing no style.
 */
using System.ComponentModel.Composition;
using log4net;
using WPF.MVVMFramework.Services.CommonServices;
using WPF.MVVMFramework.Services.Contracts;
using WPF.MVVMFramework.ViewModelLocator;
using ZalroDex.Services.ServiceInterfaces;
using ZalroDex.Common.Models.HardSeltzerModels;
using ZalroDex.Operation.Views.HardSeltzerViews;

namespace ZalroDex.Operation.ViewModels.HardSeltzerViewModels
{
    /// <summary>
    /// View model for the hard seltzer editor. A new hard seltzer starts from the producer sent as
    /// "selectbeverageproducerHard Seltzer", an existing one arrives as "selectbeverageHard Seltzer"; the
    /// producer's other beverages ("selectbeveragelist") keep new names unique.
    /// </summary>
    [ExportViewModel("HardSeltzerViewModel")]
    public class HardSeltzerViewModel : StyleChoiceBeverageEditorViewModel<HardSeltzer, HardSeltzerStyle, HardSeltzerStyleWindow>
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(HardSeltzerViewModel));

        [ImportingConstructor]
        public HardSeltzerViewModel(IDashboardService dashboardService, IMediator mediator)
            : base(dashboardService, mediator, "HardSeltzer", "Hard Seltzer")
        {
            // The first style load passes null; StyleUpdated later passes the style that was
            // updated.
            GetStyles(null);
        }

        public HardSeltzer HardSeltzer
        {
            get { return Edited; }
            set { Edited = value; }
        }

        /// <summary>
        /// Both overrides read and write through HardSeltzer, so they need an item to be set first.
        /// </summary>
        protected override string Name
        {
            get { return HardSeltzer.HardSeltzerName; }
            set { HardSeltzer.HardSeltzerName = value; }
        }

        protected override HardSeltzerStyle BeverageStyle
        {
            get { return HardSeltzer.HardSeltzerStyle; }
            set { HardSeltzer.HardSeltzerStyle = value; }
        }

        [MediatorMessageSink("selectbeverageproducerHard Seltzer", ParameterType = typeof(HardSeltzerMaker))]
        public void GotoProducer(HardSeltzerMaker producer)
        {
            // The new hard seltzer carries the producer twice, once as its HardSeltzerMaker and
            // once as the general BeverageProducer, along with its Id and the type "Hard Seltzer".
            // A null producer throws when its Id is read.
            Open(new HardSeltzer
            {
                HardSeltzerMaker = producer,
                BeverageProducer = producer,
                BeverageProducerId = producer.Id,
                BeverageType = "Hard Seltzer"
            });
        }

        [MediatorMessageSink("selectbeverageHard Seltzer", ParameterType = typeof(HardSeltzer))]
        public void GotoHardSeltzer(HardSeltzer beverage)
        {
            Edit(beverage);
        }

        [MediatorMessageSink("updatebeveragestyle", ParameterType = typeof(HardSeltzerStyle))]
        public void StyleUpdated(HardSeltzerStyle style)
        {
            // Each style update reloads the list, so the editor's choices include the changed
            // style.
            GetStyles(style);
        }
    }
}
