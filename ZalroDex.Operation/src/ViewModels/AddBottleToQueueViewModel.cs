using System.ComponentModel.Composition;
using ZalroDex.Common.Models;
using ZalroDex.Services.ServiceInterfaces;
using log4net;
using WPF.MVVMFramework.Services.Contracts;
using WPF.MVVMFramework.ViewModelLocator;

namespace ZalroDex.Operation.ViewModels
{
    /// <summary>
    /// Shows and edits one bottle supply (its beverage, container, inventory, case price, distributor
    /// and prices). It arrives through "selectmenuitem": a supply without an Id is new and Save adds
    /// it to the bottle queue; one with an Id is saved as it is.
    /// </summary>
    [ExportViewModel("AddBottleToQueueViewModel")]
    public class AddBottleToQueueViewModel : AddToQueueViewModel<BottleSupply>
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(AddBottleToQueueViewModel));

        [ImportingConstructor]
        public AddBottleToQueueViewModel(IDashboardService dashboardService, IMediator mediator)
            : base(dashboardService, mediator, "BottleSupply", "Saving Bottle")
        {
        }

        public BottleSupply BottleSupply
        {
            get { return Detail; }
            set { Detail = value; }
        }

        protected override void AddToQueue()
        {
            MenuItem.MenuItemDisplayDetail = StoreDisplay("BottleQueue", "Bottle Queue", MenuItem.MenuItemDisplayDetail?.StorageLocation);
            _dashboardService.CallDashboardPostMethodSync("MenuItem", MenuItem);
            PostActivity(BottleSupply, "Add Bottle To Queue");
        }

        protected override void Saved()
        {
            BottlesChanged();
        }
    }
}
