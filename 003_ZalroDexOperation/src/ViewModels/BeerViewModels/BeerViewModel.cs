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
    /// View model for the beer editor. A new beer starts from the producer sent as
    /// "selectbeverageproducerBeer", an existing one arrives as "selectbeverageBeer"; the
    /// producer's other beverages ("selectbeveragelist") keep new names unique.
    /// </summary>
    [ExportViewModel("BeerViewModel")]
    public class BeerViewModel : StyledBeverageEditorViewModel<Beer, BeerStyle>
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(BeerViewModel));

        [ImportingConstructor]
        public BeerViewModel(IDashboardService dashboardService, IMediator mediator)
            : base(dashboardService, mediator, "Beer", "Beer")
        {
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

        protected override bool HasStyle => Beer.BeerStyle != null;

        [MediatorMessageSink("selectbeverageproducerBeer", ParameterType = typeof(Brewery))]
        public void GotoProducer(Brewery producer)
        {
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
            Edit(beverage);
        }
    }
}
