/*
 * Holds a bottle menu item chosen elsewhere and removes it when OK is pressed. The mediator's
 * "selectmenuitem" broadcast sets MenuItem, but only for BottleSupply details. OKCommand then
 * pulls the item off and posts a "Remove Bottle" activity inside the inherited Run wrapper, and
 * afterwards calls BottlesChanged. OK does nothing until a matching message has arrived.
 */
using System.ComponentModel.Composition;
using ZalroDex.Common.Models;
using ZalroDex.Services.ServiceInterfaces;
using log4net;
using WPF.MVVMFramework.Common;
using WPF.MVVMFramework.Services.CommonServices;
using WPF.MVVMFramework.Services.Contracts;
using WPF.MVVMFramework.ViewModelLocator;
using MenuItem = ZalroDex.Common.Models.MenuItem;

namespace ZalroDex.Operation.ViewModels
{
    /// <summary>
    /// Takes a bottle supply off the display or out of the bottle queue. The bottle arrives
    /// through the "selectmenuitem" message.
    /// </summary>
    [ExportViewModel("RemoveBottleViewModel")]
    public class RemoveBottleViewModel : BarScreenViewModel
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(RemoveBottleViewModel));

        private MenuItem _menuItem;

        [ImportingConstructor]
        public RemoveBottleViewModel(IDashboardService dashboardService, IMediator mediator)
            : base(dashboardService, mediator)
        {
            OKCommand = new DelegateCommand(RemoveBottle);
        }

        public DelegateCommand OKCommand { get; set; }

        public MenuItem MenuItem
        {
            get { return _menuItem; }
            set
            {
                _menuItem = value;
                OnPropertyChanged(() => MenuItem);
            }
        }

        [MediatorMessageSink("selectmenuitem", ParameterType = typeof(MenuItem))]
        public void GotoMenuItem(MenuItem menuItem)
        {
            // The same message also carries kegs, for example from the performance report's keg
            // detail. Those are ignored and leave any earlier selection unchanged.
            if (menuItem.MenuItemProductDetail is BottleSupply)
            {
                MenuItem = menuItem;
            }
        }

        public void RemoveBottle()
        {
            // Without a prior bottle selection there is nothing to pull off or log.
            if (MenuItem == null)
            {
                return;
            }

            // Pull-off and the activity post run as one labeled step, and the activity records the
            // product detail rather than the menu item.
            Run("Removing Bottle", () =>
            {
                PullOff(MenuItem);
                PostActivity(MenuItem.MenuItemProductDetail, "Remove Bottle");
            });

            BottlesChanged();
        }
    }
}
