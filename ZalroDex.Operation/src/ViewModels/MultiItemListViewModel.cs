/*
 * Drives the list of multi items for the current store. The mediator message "getmultiitemlist"
 * starts a background load from the dashboard service, and commands add, edit or delete entries.
 * The load copies company, location and store values from CurrentLocalState into fields that
 * NewMultiItem later puts on new items. Add and edit send an item to MultiItemWindow via the
 * "selectmultiitem" message, show it modally, and restart the load when it returns true. Delete
 * confirms, calls the delete endpoint for items that have an Id, and removes the entry from the
 * collection.
 */
using ZalroDex.Common.Models;
using ZalroDex.Operation.Views;
using WPF.MVVMFramework.Common;
using WPF.MVVMFramework.Services.CommonServices;
using WPF.MVVMFramework.Services.Contracts;
using WPF.MVVMFramework.ViewModelLocator;
using ZalroDex.Operation.LocalState;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using ZalroDex.Common;
using ZalroDex.Services.ServiceInterfaces;
using System.IO;
using log4net;
using log4net.Config;
using System.Windows;
using System.Windows.Input;

namespace ZalroDex.Operation.ViewModels
{
   [ExportViewModel("MultiItemListViewModel")]
   public class MultiItemListViewModel : NotifyPropertyChangedBase
   {
   private static readonly ILog Log = LogManager.GetLogger(typeof(MultiItemListViewModel));

   private readonly IDashboardService _dashboardService;
   private readonly IMediator _mediator;
   private readonly CurrentLocalState _currentLocalState;
   /// <summary>
   /// These fields stay null until the first GetMultiItem run, and a new item created before then
   /// carries null company and location values.
   /// </summary>
   private string _companyId = null;
   private string _companyName = null;
   private string _locationId = null;
   private string _storeName = null;
   private string _storeTimeZone = null;

   [ImportingConstructor]
   public MultiItemListViewModel(IDashboardService dashboardService, IMediator mediator)
   {
      XmlConfigurator.Configure(new FileInfo("ZalroDex.Operation.exe.log4net"));
      _dashboardService = dashboardService;
      _mediator = mediator;
      _mediator.Register(this);

      _currentLocalState = CurrentLocalState.GetCurrentLocalState();

      // Starts true, and no other member of this class changes it.
      ShowPreviousMultiItem = true;

      NewMultiItemCommand = new DelegateCommand(NewMultiItem);
      MultiItemDetailCommand = new DelegateCommand(EditMultiItem);
      DeleteMultiItemCommand = new DelegateCommand(DeleteMultiItem);
   }

    public DelegateCommand NewMultiItemCommand { get; set; }
    public DelegateCommand DeleteMultiItemCommand { get; set; }
    public DelegateCommand MultiItemDetailCommand { get; set; }

   private MultiItem _currentMultiItem;
   public MultiItem CurrentMultiItem
   {
      get { return _currentMultiItem; }
      set
      {
         _currentMultiItem = value;
         OnPropertyChanged(() => CurrentMultiItem);
      }
   }

   private ObservableCollection<MultiItem> _multiItems;
   public ObservableCollection<MultiItem> MultiItems
   {
      get { return _multiItems; }
      set
      {
         _multiItems = value;
         OnPropertyChanged(() => MultiItems);
      }
   }

   private bool _showPreviousMultiItem;
   public bool ShowPreviousMultiItem
   {
      get { return _showPreviousMultiItem; }
      set
      {
         _showPreviousMultiItem = value;
         OnPropertyChanged(() => ShowPreviousMultiItem);
      }
   }

   private bool _isLoadingMultiItem;

   public bool IsLoadingMultiItem
   {
      get { return _isLoadingMultiItem; }
      set
      {
         _isLoadingMultiItem = value;
         OnPropertyChanged(() => IsLoadingMultiItem);
      }
   }

   [MediatorMessageSink("getmultiitemlist")]
   public void GetMultiItem()
   {
      // StartNew with an async lambda returns once the work is queued and does not wait for the
      // awaited request. Callers such as NewMultiItem therefore only start a reload and carry on
      // before MultiItems is replaced.
      Task.Factory.StartNew(async () =>
      {
         IsLoadingMultiItem = true;

         try
         {
            _companyId = _currentLocalState.StoreLocation.CompanyId;
            _companyName = _currentLocalState.StoreLocation.CompanyName;
            _locationId = _currentLocalState.StoreLocation.LocationId;
            _storeName = _currentLocalState.StoreLocation.StoreName;
            _storeTimeZone = _currentLocalState.StoreLocation.TimeZone;
                // The route is MultiItem/{companyId}/{locationId}, so company "c1" and location
                // "l7" give "MultiItem/c1/l7".
                var result = await _dashboardService.DashboardGetMethodAsync(string.Format("MultiItem/{0}/{1}",
                            _companyId, _locationId), typeof(IEnumerable<MultiItem>));
                    var multiItems = ((IEnumerable<MultiItem>)result);
                    MultiItems = new ObservableCollection<MultiItem>(multiItems);
            }
            catch (Exception e)
            {
                // The failure is logged and not rethrown, and MultiItems keeps its previous
                // contents.
                Log.Error("Error Getting Multi Items", e);
            }

         // This sits outside the try, so the loading flag clears after both success and failure.
         IsLoadingMultiItem = false;
      });
   }

   

   private void NewMultiItem()
   {
      try
      {
         // The finally block resets the cursor even when building the item or showing the dialog
         // throws.
         Mouse.OverrideCursor = Cursors.Wait;

         // TapOrMenuIds starts as an empty list, so a new item carries no tap or menu ids.
         var newMultiItem = new MultiItem
                            {
                                CompanyId = _companyId,
                                CompanyName = _companyName,
                                LocationId = _locationId,
                                LocationName = _storeName,
                                MultiItemName = "(New MultiItem)",
                                TapOrMenuIds = new List<string>()
                            };

         var multiItemWindow = new MultiItemWindow();
         _mediator.NotifyColleagues<MultiItem>("selectmultiitem", newMultiItem);
         var result = multiItemWindow.ShowDialog();

         // Only an explicit true from ShowDialog triggers a reload. False or null leaves the list
         // as it is.
         if (result == true)
         {
            GetMultiItem();
         }
      }
      catch (Exception e)
      {
         Log.Error("Error Creating Multi Item",e);
      }
      finally
      {
         Mouse.OverrideCursor = null;
      }
   }

   

   private void EditMultiItem()
   {
      if (CurrentMultiItem != null)
      {
         var multiItemWindow = new MultiItemWindow();
         _mediator.NotifyColleagues<MultiItem>("selectmultiitem", CurrentMultiItem);
         var result = multiItemWindow.ShowDialog();

         if (result == true)
         {
            GetMultiItem();
         }
      }
   }

    private void DeleteMultiItem()
    {
        if (CurrentMultiItem != null && MessageBox.Show("Are you sure you want to delete this Multi Item?", "Delete Multi Item", MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.Yes)
        {
            // An item with no Id has nothing to delete on the server, so only the local entry is
            // removed.
            if (!string.IsNullOrEmpty(CurrentMultiItem.Id))
            {
                _dashboardService.CallDashboardDeleteMethod($"MultiItem/{CurrentMultiItem.Id}");
            }
            // Removal happens whatever the delete call does, since its outcome is not checked.
            MultiItems.Remove(CurrentMultiItem);
        }
    }
  }
}
