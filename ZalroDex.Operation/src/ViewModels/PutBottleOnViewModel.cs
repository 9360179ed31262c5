/*
 * Shows the beverages waiting in the bottle queue and moves the selected one onto the store's
 * bottle display. The queue is read once from the shared local state when the view model is built.
 * The move runs inside Run under a label: the bottle gets its display, is put on, and an activity
 * is posted for its product. BottlesChanged follows once Run returns.
 */
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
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
    /// Moves a bottle supply from the bottle queue onto the bottle display.
    /// </summary>
    [ExportViewModel("PutBottleOnViewModel")]
    public class PutBottleOnViewModel : BarScreenViewModel
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(PutBottleOnViewModel));

        private ObservableCollection<MenuItem> _beveragesInBottleQueue;
        private MenuItem _selectedBottle;

        [ImportingConstructor]
        public PutBottleOnViewModel(IDashboardService dashboardService, IMediator mediator)
            : base(dashboardService, mediator)
        {
            // A null queue gives an empty list.
            BeveragesInBottleQueue = new ObservableCollection<MenuItem>(_currentLocalState.BeveragesInBottleQueue ?? Enumerable.Empty<MenuItem>());
            PutBottleOnCommand = new DelegateCommand(PutBottleOn);
        }

        public DelegateCommand PutBottleOnCommand { get; set; }

        public ObservableCollection<MenuItem> BeveragesInBottleQueue
        {
            get { return _beveragesInBottleQueue; }
            set
            {
                _beveragesInBottleQueue = value;
                OnPropertyChanged(() => BeveragesInBottleQueue);
            }
        }

        public MenuItem SelectedBottle
        {
            get { return _selectedBottle; }
            set
            {
                _selectedBottle = value;
                OnPropertyChanged(() => SelectedBottle);
            }
        }

        private void PutBottleOn()
        {
            // With no bottle chosen, the command does nothing and shows no message.
            if (SelectedBottle == null)
            {
                return;
            }

            Run("Putting Bottle On", () =>
            {
                // The display is assigned before PutOn, so PutOn receives the bottle with it
                // already set.
                SelectedBottle.MenuItemDisplayDetail = StoreDisplay("BottleDisplay", "Bottles");
                PutOn(SelectedBottle);
                PostActivity(SelectedBottle.MenuItemProductDetail, "Put Bottle On");
            });

            BottlesChanged();
        }
    }
}
