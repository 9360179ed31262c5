/*
 * Lets staff add copies of a keg that is already in the on-deck queue. The "selectmenuitem" sink
 * keeps only items whose product is a Keg. OK runs AddKegs, which notes the batch once in the
 * activity history, posts NumberToAdd new records copied from that item, puts the item's own ids
 * and date back, and has the taps and queue reload.
 */
using System;
using System.ComponentModel.Composition;
using ZalroDex.Common.Models;
using ZalroDex.Services.ServiceInterfaces;
using log4net;
using WPF.MVVMFramework.Common;
using WPF.MVVMFramework.Services.CommonServices;
using WPF.MVVMFramework.Services.Contracts;
using WPF.MVVMFramework.ViewModelLocator;

namespace ZalroDex.Operation.ViewModels
{
    /// <summary>
    /// Adds more kegs of an on-deck beverage to the queue. The queued keg arrives through the
    /// "selectmenuitem" message; OK posts NumberToAdd copies of it as new queue entries.
    /// </summary>
    [ExportViewModel("AddMoreKegsViewModel")]
    public class AddMoreKegsViewModel : BarScreenViewModel
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(AddMoreKegsViewModel));

        private int _numberToAdd;
        private MenuItem _menuItem;

        [ImportingConstructor]
        public AddMoreKegsViewModel(IDashboardService dashboardService, IMediator mediator)
            : base(dashboardService, mediator)
        {
            // Starts at one keg; AddKegs does nothing when this is below one.
            NumberToAdd = 1;
            OKCommand = new DelegateCommand(AddKegs);
        }

        public DelegateCommand OKCommand { get; set; }

        public int NumberToAdd
        {
            get { return _numberToAdd; }
            set
            {
                _numberToAdd = value;
                OnPropertyChanged(() => NumberToAdd);
            }
        }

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
            // An item of any other product leaves the item already held in place.
            if (menuItem.MenuItemProductDetail is Keg)
            {
                MenuItem = menuItem;
            }
        }

        public void AddKegs()
        {
            if (MenuItem == null || NumberToAdd < 1)
            {
                return;
            }

            // The loop rewrites this same object, so its ids and date are kept here. The cleanup
            // puts them back, and Run calls it in its finally, so this happens even when a post
            // throws.
            var id = MenuItem.Id;
            var productId = MenuItem.MenuItemProductDetail.Id;
            var datePutOn = MenuItem.DatePutOn;
            Run("Adding Kegs to On Deck", () =>
            {
                // This is logged once for the batch, before the loop, so it carries the queued
                // product's own id. For example, NumberToAdd 3 gives "Add 3 Kegs To On Deck".
                PostActivity(MenuItem.MenuItemProductDetail, string.Format("Add {0} {1} To On Deck", NumberToAdd, "Keg" + ((NumberToAdd > 1) ? "s" : "")));

                // Each copy is the queued keg posted as a new record: no Id and a product id of its own.
                for (var i = 0; i < NumberToAdd; i++)
                {
                    // A null Id and a new product Guid make each post a new record. A throw ends
                    // the loop, and posts already made are not undone here.
                    MenuItem.Id = null;
                    MenuItem.MenuItemProductDetail.Id = Guid.NewGuid();
                    MenuItem.DatePutOn = DateTime.UtcNow;
                    _dashboardService.CallDashboardPostMethodSync("MenuItem", MenuItem);
                }
            }, () =>
            {
                MenuItem.Id = id;
                MenuItem.MenuItemProductDetail.Id = productId;
                MenuItem.DatePutOn = datePutOn;
            });

            // This runs whether the posts succeeded or not, so the taps and the on-deck queue
            // reload either way.
            TapsChanged();
        }
    }
}
