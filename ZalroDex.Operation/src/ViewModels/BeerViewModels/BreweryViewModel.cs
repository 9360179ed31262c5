/*
 * View model for the brewery editor. A Brewery sent as "selectbeverageproducerBeer" is put in the
 * editor through the base's Edit, Name reads and writes its BreweryName, and SaveBreweryCommand
 * runs Save.
 */
using System.ComponentModel.Composition;
using log4net;
using WPF.MVVMFramework.Common;
using WPF.MVVMFramework.Services.CommonServices;
using WPF.MVVMFramework.Services.Contracts;
using WPF.MVVMFramework.ViewModelLocator;
using ZalroDex.Services.ServiceInterfaces;
using ZalroDex.Common.Models.BeerModels;

namespace ZalroDex.Operation.ViewModels.BeerViewModels
{
    /// <summary>
    /// Edits one brewery chosen elsewhere: the producer arrives through
    /// "selectbeverageproducerBeer" and the list for the duplicate-name check through
    /// "selectbeverageproducerlist". A save is announced through "updatebeverageproducer".
    /// </summary>
    [ExportViewModel("BreweryViewModel")]
    public class BreweryViewModel : ProducerEditorViewModel<Brewery>
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(BreweryViewModel));

        [ImportingConstructor]
        public BreweryViewModel(IDashboardService dashboardService, IMediator mediator)
            : base(dashboardService, mediator, "Brewery", "Brewery")
        {
            // Wraps Save in a command exposed under a brewery name for the window to bind.
            SaveBreweryCommand = new DelegateCommand(Save);
        }

        public DelegateCommand SaveBreweryCommand { get; set; }

        public Brewery Brewery
        {
            get { return Edited; }
            set { Edited = value; }
        }

        protected override string Name
        {
            get { return Brewery.BreweryName; }
            set { Brewery.BreweryName = value; }
        }

        /// <summary>
        /// BeerViewModel sinks the same message name and starts a new beer from the brewery. Here
        /// the brewery object itself is edited, through Edit, with no new object made.
        /// </summary>
        [MediatorMessageSink("selectbeverageproducerBeer", ParameterType = typeof(Brewery))]
        public void GotoBrewery(Brewery producer)
        {
            Edit(producer);
        }
    }
}
