/*
 * Lists a store's menu page images and opens the single-image editor for new or existing ones. The
 * "getmenupageimagelist" message loads the list in the background and also captures the company
 * and location fields that NewMenuPageImage copies into its placeholder record, so the list must
 * load before a new image is created. Both the create path and the edit path open
 * MenuPageImageWindow and send it the selected record through "selectadimage". They reload the
 * list when the dialog returns true.
 */
using ZalroDex.Common.Models;
using ZalroDex.Operation.LocalState;
using ZalroDex.Operation.Views;
using ZalroDex.Services.ServiceInterfaces;
using log4net;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using WPF.MVVMFramework.Common;
using WPF.MVVMFramework.Services.CommonServices;
using WPF.MVVMFramework.Services.Contracts;
using WPF.MVVMFramework.ViewModelLocator;

namespace ZalroDex.Operation.ViewModels
{
  [ExportViewModel("MenuPageImagesListViewModel")]
  public class MenuPageImagesListViewModel : NotifyPropertyChangedBase
  {
    #region Declarations

    private static readonly ILog Log = LogManager.GetLogger(typeof (MenuPageImagesListViewModel));

    private readonly IMediator _mediator;
    private readonly IDashboardService _dashboardService;
    private readonly CurrentLocalState _currentLocalState;
    private string _companyId;
    private string _companyName;
    private string _locationId;
    private string _storeName;
    
    #endregion

    #region Constructors

    [System.ComponentModel.Composition.ImportingConstructor]
    public MenuPageImagesListViewModel(IDashboardService dashboardService, IMediator mediator)
    {
      log4net.Config.XmlConfigurator.Configure(new System.IO.FileInfo("ZalroDex.Operation.exe.log4net"));

      _dashboardService = dashboardService;
      _mediator = mediator;
      _mediator.Register(this);
      // The local state object is kept and read again on every list load, so a changed store
      // location is picked up the next time the list is fetched.
      _currentLocalState = CurrentLocalState.GetCurrentLocalState();

      ShowPreviousMenuPageImages = true;

      NewMenuPageImageCommand = new DelegateCommand(NewMenuPageImage);
      MenuPageImageDetailCommand = new DelegateCommand(EditMenuPageImage);
      DeleteMenuPageImageCommand = new DelegateCommand(DeleteMenuPageImage);
    }

    #endregion

    #region Commands

    public DelegateCommand NewMenuPageImageCommand { get; set; }
    public DelegateCommand DeleteMenuPageImageCommand { get; set; }
    public DelegateCommand MenuPageImageDetailCommand { get; set; }

    #endregion

    #region Public Properties

    public MenuPageImage CurrentMenuPageImage
    {
      get => _currentMenuPageImage;
      set
      {
        _currentMenuPageImage = value;
        OnPropertyChanged(() => CurrentMenuPageImage);
      }
    }
    private MenuPageImage _currentMenuPageImage;

    public ObservableCollection<MenuPageImage> MenuPageImages
    {
      get => _menuPageImages;
      set
      {
        _menuPageImages = value;
        OnPropertyChanged(() => MenuPageImages);
      }
    }
    private ObservableCollection<MenuPageImage> _menuPageImages;

    public bool ShowPreviousMenuPageImages
    {
      get => _showPreviousMenuPageImages;
      set
      {
        _showPreviousMenuPageImages = value;
        OnPropertyChanged(() => ShowPreviousMenuPageImages);
      }
    }
    private bool _showPreviousMenuPageImages;


    public bool IsLoadingMenuPageImages
    {
      get => _isLoadingMenuPageImages;
      set
      {
        _isLoadingMenuPageImages = value;
        OnPropertyChanged(() => IsLoadingMenuPageImages);
      }
    }
    private bool _isLoadingMenuPageImages;


    #endregion

    #region Mediator Events

    #region Receivers

    [MediatorMessageSink("getmenupageimagelist")]
    public void GetMenuPageImages()
    {
      // The async lambda is started without being awaited, so this call returns at once; the outer
      // task ends at the first await and the rest, including the property updates, finishes later.
      Task.Factory.StartNew(async () =>
      {
        IsLoadingMenuPageImages = true;
        try
        {
          // These fields are filled only here, and NewMenuPageImage relies on them.
          _companyId = _currentLocalState.StoreLocation.CompanyId;
          _companyName = _currentLocalState.StoreLocation.CompanyName;
          _locationId = _currentLocalState.StoreLocation.LocationId;
          _storeName = _currentLocalState.StoreLocation.StoreName;

          IEnumerable<MenuPageImage> menuPageImages = (IEnumerable<MenuPageImage>)await _dashboardService.DashboardGetMethodAsync($"MenuPageImages/{_companyId}/{_locationId}", typeof(IEnumerable<MenuPageImage>));

          // The whole collection is replaced, sorted by ImageName; on failure the old collection
          // stays and the error is only logged.
          MenuPageImages = new ObservableCollection<MenuPageImage>(menuPageImages.OrderBy(mp => mp.ImageName));
        }
        catch (Exception ex)
        {
          Log.Error("Error Getting Page Images", ex);
        }

        // Sits outside the try, so the loading flag is cleared after a failure too.
        IsLoadingMenuPageImages = false;
      });
    }
    #endregion
    #endregion

    #region Methods

    /// <summary>
    /// Posts a placeholder record, reloads the list to find the stored copy, then opens the editor
    /// on that copy.
    /// </summary>
    private async void NewMenuPageImage()
    {
      try
      {
        Mouse.OverrideCursor = Cursors.Wait;
        // Create the 'dummy record for the site'
        MenuPageImage newMenuPageImage = new MenuPageImage()
        {
          CompanyId = _companyId,
          CompanyName = _companyName,
          LocationId = _locationId,
          LocationName = _storeName,
          Active = true,
          ImageName = "(New Page Image)"
        };

        _dashboardService.CallDashboardPostMethodSync("MenuPageImage", newMenuPageImage);
        // The posted object is current only briefly, so that its ImageName can drive the lookup
        // below.
        CurrentMenuPageImage = newMenuPageImage;

                IEnumerable<MenuPageImage> menuPageImages = (IEnumerable<MenuPageImage>)await _dashboardService.DashboardGetMethodAsync($"MenuPageImages/{_companyId}/{_locationId}", typeof(IEnumerable<MenuPageImage>));
                // Kept in the order the service returns, unlike the sorted list built by
                // GetMenuPageImages.
                MenuPageImages = new ObservableCollection<MenuPageImage>(menuPageImages);
                IsLoadingMenuPageImages = false;
                // Takes the newest record named "(New Page Image)" by DateAdded, so older
                // placeholders that were never renamed are passed over; with no match
                // CurrentMenuPageImage becomes null.
                CurrentMenuPageImage = MenuPageImages.Where(e => e.ImageName == CurrentMenuPageImage.ImageName).OrderByDescending(mp => mp.DateAdded).FirstOrDefault();

                MenuPageImageWindow menuPageImageWindow = new MenuPageImageWindow();
                // The record goes out after the window is created and before the modal dialog
                // opens; the cursor is reset first because ShowDialog blocks until the window
                // closes.
                _mediator.NotifyColleagues("selectadimage", CurrentMenuPageImage);
                Mouse.OverrideCursor = null;
                bool? refreshData = menuPageImageWindow.ShowDialog();

                // Only a true result reloads; false or null leaves the list as it is.
                if (refreshData == true) // Refresh Ad list
                {
                    GetMenuPageImages();
                }
            }
            catch (Exception ex)
            {
                Log.Error("Error Creating Menu Page Image", ex);
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }

    private void EditMenuPageImage()
    {
      // Nothing happens when no row is selected.
      if (CurrentMenuPageImage != null)
      {
        Mouse.OverrideCursor = Cursors.Wait;

        MenuPageImageWindow menuPageImageWindow = new MenuPageImageWindow();
        _mediator.NotifyColleagues("selectadimage", CurrentMenuPageImage);
        Mouse.OverrideCursor = null;
        bool? refreshData = menuPageImageWindow.ShowDialog();

        if(refreshData == true) // Refresh Ad list
        {
          GetMenuPageImages();
        }
      }
    }

    private void DeleteMenuPageImage()
    {
      // Make sure staff member wants to do this
      if (MessageBox.Show("Are you sure you want to delete this Ad Image?", "Delete Ad Image", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
      {
        // The server delete is sent only for records that have an Id, while the row is removed
        // from the local list either way; removing an item that is not in the list does nothing.
        if (!string.IsNullOrEmpty(CurrentMenuPageImage?.Id))
        {
          _dashboardService.CallDashboardDeleteMethod($"MenuPageImage/{CurrentMenuPageImage.Id}");
        }

        MenuPageImages.Remove(CurrentMenuPageImage);
      }
    }

    #endregion
  }
}
