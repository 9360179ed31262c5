/*
 * Fits the CBD beverage editor into the generic style-choice editor base, which works through
 * Edited, Name and BeverageStyle; this class maps those onto the CBDBeverage's own name and style
 * fields. Mediator messages drive it: a producer message opens a fresh beverage, a beverage
 * message edits an existing one, and a style update reloads the style choices.
 */
using System.ComponentModel.Composition;
using log4net;
using WPF.MVVMFramework.Services.CommonServices;
using WPF.MVVMFramework.Services.Contracts;
using WPF.MVVMFramework.ViewModelLocator;
using ZalroDex.Services.ServiceInterfaces;
using ZalroDex.Common.Models.CBDBeverageModels;
using ZalroDex.Operation.Views.CBDBeverageViews;

namespace ZalroDex.Operation.ViewModels.CBDBeverageViewModels
{
    /// <summary>
    /// View model for the cbd beverage editor. A new cbd beverage starts from the producer sent as
    /// "selectbeverageproducerCBD Beverage", an existing one arrives as "selectbeverageCBD Beverage"; the
    /// producer's other beverages ("selectbeveragelist") keep new names unique.
    /// </summary>
    [ExportViewModel("CBDBeverageViewModel")]
    public class CBDBeverageViewModel : StyleChoiceBeverageEditorViewModel<CBDBeverage, CBDBeverageStyle, CBDBeverageStyleWindow>
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(CBDBeverageViewModel));

        [ImportingConstructor]
        public CBDBeverageViewModel(IDashboardService dashboardService, IMediator mediator)
            : base(dashboardService, mediator, "CBDBeverage", "CBD Beverage")
        {
            // Styles are loaded once at construction with no style passed; StyleUpdated later
            // passes the changed style to the same method.
            GetStyles(null);
        }

        public CBDBeverage CBDBeverage
        {
            get { return Edited; }
            set { Edited = value; }
        }

        protected override string Name
        {
            get { return CBDBeverage.CBDBeverageName; }
            set { CBDBeverage.CBDBeverageName = value; }
        }

        protected override CBDBeverageStyle BeverageStyle
        {
            get { return CBDBeverage.CBDBeverageStyle; }
            set { CBDBeverage.CBDBeverageStyle = value; }
        }

        [MediatorMessageSink("selectbeverageproducerCBD Beverage", ParameterType = typeof(CBDBeverageMaker))]
        public void GotoProducer(CBDBeverageMaker producer)
        {
            // The producer is set both as the CBD-specific maker and as the generic producer, and
            // its Id is copied into BeverageProducerId, so both views of the producer agree from
            // the start.
            Open(new CBDBeverage
            {
                CBDBeverageMaker = producer,
                BeverageProducer = producer,
                BeverageProducerId = producer.Id,
                BeverageType = "CBD Beverage"
            });
        }

        [MediatorMessageSink("selectbeverageCBD Beverage", ParameterType = typeof(CBDBeverage))]
        public void GotoCBDBeverage(CBDBeverage beverage)
        {
            Edit(beverage);
        }

        [MediatorMessageSink("updatebeveragestyle", ParameterType = typeof(CBDBeverageStyle))]
        public void StyleUpdated(CBDBeverageStyle style)
        {
            GetStyles(style);
        }
    }
}
