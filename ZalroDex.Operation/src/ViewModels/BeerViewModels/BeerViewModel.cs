/*
 * View model for the beer editor. It maps the base's Name and BeverageStyle onto the Beer's
 * BeerName and BeerStyle. It starts a new Beer from a brewery sent as "selectbeverageproducerBeer"
 * and edits a Beer sent as "selectbeverageBeer". It calls GetStyles again whenever a style arrives
 * as "updatebeveragestyle".
 */
using System.ComponentModel.Composition;
using log4net;
using WPF.MVVMFramework.Services.CommonServices;
using WPF.MVVMFramework.Services.Contracts;
using WPF.MVVMFramework.ViewModelLocator;
using ZalroDex.Services.ServiceInterfaces;
using ZalroDex.Common.Models.BeerModels;
using ZalroDex.Operation.Views.BeerViews;

namespace ZalroDex.Operation.ViewModels.BeerViewModels
{
    /// <summary>
    /// View model for the beer editor. A new beer starts from the producer sent as
    /// "selectbeverageproducerBeer", an existing one arrives as "selectbeverageBeer"; the
    /// producer's other beverages ("selectbeveragelist") keep new names unique.
    /// </summary>
    [ExportViewModel("BeerViewModel")]
    public class BeerViewModel : StyleChoiceBeverageEditorViewModel<Beer, BeerStyle, BeerStyleWindow>
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(BeerViewModel));

        [ImportingConstructor]
        public BeerViewModel(IDashboardService dashboardService, IMediator mediator)
            : base(dashboardService, mediator, "Beer", "Beer")
        {
            // Loads the styles at construction with null, where StyleUpdated passes the style that
            // was just saved.
            GetStyles(null);
        }

        public Beer Beer
        {
            get { return Edited; }
            set { Edited = value; }
        }

        protected override string Name
        {
            get { return Beer.BeerName; }
            set { Beer.BeerName = value; }
        }

        protected override BeerStyle BeverageStyle
        {
            get { return Beer.BeerStyle; }
            set { Beer.BeerStyle = value; }
        }

        [MediatorMessageSink("selectbeverageproducerBeer", ParameterType = typeof(Brewery))]
        public void GotoProducer(Brewery producer)
        {
            // The new Beer carries no Id. The brewery fills both its Brewery and its
            // BeverageProducer, BeverageProducerId is copied from the brewery's Id, and
            // BeverageType is "Beer".
            Open(new Beer
            {
                Brewery = producer,
                BeverageProducer = producer,
                BeverageProducerId = producer.Id,
                BeverageType = "Beer"
            });
        }

        [MediatorMessageSink("selectbeverageBeer", ParameterType = typeof(Beer))]
        public void GotoBeer(Beer beverage)
        {
            // An existing beer goes to Edit as it arrives, rather than to Open, which GotoProducer
            // uses for new ones.
            Edit(beverage);
        }

        [MediatorMessageSink("updatebeveragestyle", ParameterType = typeof(BeerStyle))]
        public void StyleUpdated(BeerStyle style)
        {
            GetStyles(style);
        }
    }
}
