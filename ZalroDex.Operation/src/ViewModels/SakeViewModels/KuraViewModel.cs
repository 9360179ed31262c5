/*
 * Edits a kura through the shared producer editor base. The Kura property and Name expose the
 * edited object and its name field to bindings and to the base.
 */
using System.ComponentModel.Composition;
using log4net;
using WPF.MVVMFramework.Common;
using WPF.MVVMFramework.Services.CommonServices;
using WPF.MVVMFramework.Services.Contracts;
using WPF.MVVMFramework.ViewModelLocator;
using ZalroDex.Services.ServiceInterfaces;
using ZalroDex.Common.Models.SakeModels;

namespace ZalroDex.Operation.ViewModels.SakeViewModels
{
    /// <summary>
    /// Edits one kura chosen elsewhere: the producer arrives through
    /// "selectbeverageproducerSake" and the list for the duplicate-name check through
    /// "selectbeverageproducerlist". A save is announced through "updatebeverageproducer".
    /// </summary>
    [ExportViewModel("KuraViewModel")]
    public class KuraViewModel : ProducerEditorViewModel<Kura>
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(KuraViewModel));

        [ImportingConstructor]
        public KuraViewModel(IDashboardService dashboardService, IMediator mediator)
            : base(dashboardService, mediator, "Kura", "Kura")
        {
            // The save command runs the base class's Save.
            SaveKuraCommand = new DelegateCommand(Save);
        }

        public DelegateCommand SaveKuraCommand { get; set; }

        public Kura Kura
        {
            get { return Edited; }
            set { Edited = value; }
        }

        /// <summary>
        /// Reads and writes KuraName on the edited kura, so a kura must be set first.
        /// </summary>
        protected override string Name
        {
            get { return Kura.KuraName; }
            set { Kura.KuraName = value; }
        }

        /// <summary>
        /// SakeViewModel also sinks this message name and starts a new sake from the same producer.
        /// </summary>
        [MediatorMessageSink("selectbeverageproducerSake", ParameterType = typeof(Kura))]
        public void GotoKura(Kura producer)
        {
            Edit(producer);
        }
    }
}
