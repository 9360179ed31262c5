using System;
using System.ComponentModel.Composition;
using ZalroDex.Common.Models;
using ZalroDex.Operation.Controls;
using ZalroDex.Services.ServiceInterfaces;
using log4net;
using WPF.MVVMFramework.Common;
using WPF.MVVMFramework.Services.Contracts;
using WPF.MVVMFramework.ViewModelLocator;

namespace ZalroDex.Operation.ViewModels
{
    /// <summary>
    /// Shows and edits one keg (its beverage, size, type, coupler, price, deposit, distributor and
    /// prices). The keg arrives through "selectmenuitem": a keg without an Id is new and Save adds
    /// NumberOfKegs of it to the on-deck queue; a keg with an Id is saved as it is.
    /// </summary>
    [ExportViewModel("AddKegToQueueViewModel")]
    public class AddKegToQueueViewModel : AddToQueueViewModel<Keg>
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(AddKegToQueueViewModel));

        private int _numberOfKegs;

        [ImportingConstructor]
        public AddKegToQueueViewModel(IDashboardService dashboardService, IMediator mediator)
            : base(dashboardService, mediator, "Keg", "Saving Keg")
        {
            NumberOfKegs = 1;
            KegSizeChartCommand = new DelegateCommand(() => new KegSizeChartWindow().ShowDialog());
        }

        public DelegateCommand KegSizeChartCommand { get; set; }

        public Keg Keg
        {
            get { return Detail; }
            set { Detail = value; }
        }

        public int NumberOfKegs
        {
            get { return _numberOfKegs; }
            set
            {
                _numberOfKegs = value;
                OnPropertyChanged(() => NumberOfKegs);
            }
        }

        protected override void AddToQueue()
        {
            MenuItem.MenuItemDisplayDetail = StoreDisplay("KegQueue", "On Deck", MenuItem.MenuItemDisplayDetail?.StorageLocation);
            // Each keg is its own record with a product id of its own.
            for (var i = 0; i < Math.Max(1, NumberOfKegs); i++)
            {
                MenuItem.Id = null;
                Keg.Id = Guid.NewGuid();
                _dashboardService.CallDashboardPostMethodSync("MenuItem", MenuItem);
            }
            PostActivity(Keg, string.Format("Add {0} {1} To On Deck", NumberOfKegs, "Keg" + ((NumberOfKegs > 1) ? "s" : "")));
        }

        protected override void Saved()
        {
            TapsChanged();
        }
    }
}
