/*
 * Backs the editor for one menu page image. A "selectadimage" mediator message hands it the
 * record, and it then loads the store's flex-layout menus and builds one AssignedMenu row per
 * menu, showing whether the image appears on that menu and on which page. The record keeps two
 * parallel lists, MenusToDisplayOn and MenuPageToDisplayOn, where the same index pairs a menu id
 * with its page number. Loading, checking and saving all depend on that pairing. Saving posts the
 * record, recovers a server id for new records and pulses CloseWindow, while uploading and
 * clearing change only ImageUrl.
 */
using ZalroDex.Common.Models;
using ZalroDex.Operation.LocalState;
using ZalroDex.Operation.Models;
using ZalroDex.Operation.Utilities;
using ZalroDex.Services.ServiceInterfaces;
using log4net;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using WPF.MVVMFramework.Common;
using WPF.MVVMFramework.Services.CommonServices;
using WPF.MVVMFramework.Services.Contracts;
using WPF.MVVMFramework.ViewModelLocator;

namespace ZalroDex.Operation.ViewModels
{
  [ExportViewModel("MenuPageImageViewModel")]
  public class MenuPageImageViewModel : NotifyPropertyChangedBase
  {
    #region Declarations

    private static readonly ILog Log = LogManager.GetLogger(typeof(MenuPageImageViewModel));

    private readonly IMediator _mediator;
    private readonly IDashboardService _dashboardService;
    private readonly string _companyId;
    private readonly string _locationId;
    private readonly string _userName;

    #endregion

    #region Constructors

    [System.ComponentModel.Composition.ImportingConstructor]
    public MenuPageImageViewModel(IDashboardService dashboardService, IMediator mediator)
    {
      log4net.Config.XmlConfigurator.Configure(new System.IO.FileInfo("ZalroDex.Operation.exe.log4net"));

      _dashboardService = dashboardService;
      _mediator = mediator;
      _mediator.Register(this);

      // Company, location and user are read once here, so every later service call and the
      // UpdatedBy stamp use the values current when this view model was built.
      var currentLocalState = CurrentLocalState.GetCurrentLocalState();

      _companyId = currentLocalState.StoreLocation.CompanyId;
      _locationId = currentLocalState.StoreLocation.LocationId;
      _userName = currentLocalState.CurrentUser.DisplayName;

      // Save always asks for the window to close, and SaveMenuPageImage cancels that when the save
      // throws.
      SaveCommand = new DelegateCommand(() => SaveMenuPageImage(true));
      IsAssignedMenuCheckedCommand = new DelegateCommand<RoutedEventArgs>(IsAssignedMenuChecked);
      ChangeMenuPageImageCommand = new DelegateCommand(ChangeMenuPageImage);
      ClearMenuPageImageCommand = new DelegateCommand(ClearMenuPageImage);
    }

    #endregion

    #region Commands

    public DelegateCommand SaveCommand { get; set; }
    public DelegateCommand MenuPageImageInstanceCommand { get; set; }
    public DelegateCommand CalculatePricingCommand { get; set; }
    public DelegateCommand ChangeMenuPageImageCommand { get; set; }
    public DelegateCommand ClearMenuPageImageCommand { get; set; }
    public DelegateCommand<RoutedEventArgs> IsAssignedMenuCheckedCommand { get; set; }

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

    public ObservableCollection<MenuSettings> StoreMenus
    {
      get => _storeMenus;
      set
      {
        _storeMenus = value;
        OnPropertyChanged(() => StoreMenus);
      }
    }
    private ObservableCollection<MenuSettings> _storeMenus;

    public ObservableCollection<AssignedMenu> AssignedMenus
    {
      get => _assignedMenus;
      set
      {
        _assignedMenus = value;
        OnPropertyChanged(() => AssignedMenus);
      }
    }
    private ObservableCollection<AssignedMenu> _assignedMenus;

    public bool CloseWindow
    {
      get => _closeWindow;
      set
      {
        _closeWindow = value;
        OnPropertyChanged(() => CloseWindow);
      }
    }
    private bool _closeWindow;

    #endregion

    #region Mediator Events

    #region Receivers

    [MediatorMessageSink("selectadimage", ParameterType = typeof(MenuPageImage))]
    public void GotoMenuPageImage(MenuPageImage thisMenuPageImage)
    {
      // CurrentMenuPageImage has to be set before GetMenus runs, because building the rows reads
      // its menu lists.
      CurrentMenuPageImage = thisMenuPageImage;
      GetMenus();
    }
    #endregion
    #endregion

    #region Methods

    /// <summary>
    /// Runs as async void, so callers do not wait for it and failures show up only in the log; both
    /// collections are replaced with new ones when the fetch completes.
    /// </summary>
    private async void GetMenus()
    {
      try
      {
        IEnumerable<MenuSettings> storeMenuList = (IEnumerable<MenuSettings>)await _dashboardService.DashboardGetMethodAsync($"StoreMenuSettings/{_companyId}/{_locationId}", typeof(IEnumerable<MenuSettings>));

        // Only menus with UseFlexLayout are listed, sorted by name; menu ids in the record that
        // are not among them get no row and saving leaves them untouched.
        StoreMenus = new ObservableCollection<MenuSettings>(storeMenuList.Where(sml => sml.UseFlexLayout).OrderBy(sm => sm.MenuName));
        AssignedMenus = new ObservableCollection<AssignedMenu>();

        foreach (MenuSettings menu in StoreMenus)
        {
          // For MenusToDisplayOn [A, B] with MenuPageToDisplayOn [1, 3], menu B gives index 1, so
          // its row is selected with page 3; a menu not found gives -1, stays unselected and keeps
          // a null page.
          var pageIndex = CurrentMenuPageImage.MenusToDisplayOn.IndexOf(menu.Id);
          AssignedMenu assignedMenu = new AssignedMenu() { MenuId = menu.Id, MenuName = menu.MenuName, Selected = pageIndex >= 0 };
          if (pageIndex >= 0) assignedMenu.PageNumber = CurrentMenuPageImage.MenuPageToDisplayOn[pageIndex];
          AssignedMenus.Add(assignedMenu);
        }
      }
      catch (Exception ex)
      {
        Log.Error("Error Getting Menus for Menu Page Image", ex);
      }
    }

    /// <summary>
    /// closeWindow is a local copy, so the catch can turn the close off without affecting the
    /// caller.
    /// </summary>
    private void SaveMenuPageImage(bool closeWindow)
    {
      try
      {
        Mouse.OverrideCursor = Cursors.Wait;

        foreach (AssignedMenu assignedMenu in AssignedMenus)
        {
          // Only rows whose menu is already in MenusToDisplayOn are written back, because
          // selection itself is changed by IsAssignedMenuChecked; a blank page number is saved as
          // 1.
          var pageIndex = CurrentMenuPageImage.MenusToDisplayOn.IndexOf(assignedMenu.MenuId);
          if (pageIndex >= 0) CurrentMenuPageImage.MenuPageToDisplayOn[pageIndex] = assignedMenu.PageNumber ?? 1;
        }

        CurrentMenuPageImage.DateUpdated = DateTime.Now;
        CurrentMenuPageImage.UpdatedBy = _userName;

        _dashboardService.CallDashboardPostMethodSync("MenuPageImage", CurrentMenuPageImage);
        OnPropertyChanged(() => CurrentMenuPageImage);

        // A record still without an Id after the post is treated as new, and the callback copies
        // the id of its stored match, which ChangeMenuPageImage requires before it allows an
        // upload.
        if (CurrentMenuPageImage.Id == null)
        {
          _dashboardService.CallDashboardGetMethodSync($"MenuPageImages/{_companyId}/{_locationId}", typeof(IEnumerable<MenuPageImage>),
              (o) => { SetMenuPageImages((IEnumerable<MenuPageImage>)o); });

        }
      }
      catch (Exception ex)
      {
        Log.Error("Error Saving MenuPageImage", ex);
        MessageBox.Show("Error Saving MenuPageImage: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
        closeWindow = false;
      }
      finally
      {
        Mouse.OverrideCursor = null;
        if (closeWindow)
        {
          // Pulsed true then false so every save is seen as a change by the view and the flag is
          // ready for the next one. A failed save clears closeWindow, so the window stays open.
          CloseWindow = true;
          CloseWindow = false;
        }
      }
    }

    private void SetMenuPageImages(IEnumerable<MenuPageImage> menuPageImages)
    {
      // When several images share the name, the one added most recently wins; with no match the Id
      // stays null.
      MenuPageImage existing = menuPageImages.Where(e => e.ImageName == CurrentMenuPageImage.ImageName).OrderByDescending(mpi => mpi.DateAdded).FirstOrDefault();

      if (existing != null)
      {
        CurrentMenuPageImage.Id = existing.Id;
      }
    }

    private void ChangeMenuPageImage()
    {
      // The upload key is built from the Id, so an unsaved record is refused with a warning.
      if (CurrentMenuPageImage.Id == null)
      {
        MessageBox.Show("The MenuPageImage must be saved before an image can be added", "Image Upload", MessageBoxButton.OK, MessageBoxImage.Warning);
        return;
      }

      var uploadImageControl = new Controls.UploadImageControl() { AnyImage = true };
      var result = uploadImageControl.ShowDialog();

      if (result == true)
      {
        string file = uploadImageControl.imageFileName.Text;
        Mouse.OverrideCursor = Cursors.Wait;
        try
        {
          System.IO.FileInfo fi = new System.IO.FileInfo(file);
          S3FileUpload uploader = new S3FileUpload();
          // The file is stored under the record id plus the file's extension, so id 42 and
          // photo.png give 42.png; the returned URL becomes ImageUrl.
          CurrentMenuPageImage.ImageUrl = uploader.UploadFile(file, "selnoniamenupageimages", CurrentMenuPageImage.Id + fi.Extension);
          OnPropertyChanged(() => CurrentMenuPageImage);
        }
        catch (Exception ex)
        {
          MessageBox.Show("Error uploading file:" + ex.Message, "Menu Page Image Upload", MessageBoxButton.OK, MessageBoxImage.Error);
        }
        Mouse.OverrideCursor = null;
      }
    }

    private void ClearMenuPageImage()
    {
      // Only the in-memory URL is cleared, and nothing is posted until Save runs.
      CurrentMenuPageImage.ImageUrl = null;
      OnPropertyChanged(() => CurrentMenuPageImage);
    }

    private void IsAssignedMenuChecked(RoutedEventArgs e)
    {
      // The clicked element's DataContext must be an AssignedMenu row; the handler flips Selected
      // itself instead of reading the check box state.
      AssignedMenu assignedMenu = ((AssignedMenu)((FrameworkElement)e.Source).DataContext);

      if (assignedMenu.Selected == false) // was not selected
      {
        assignedMenu.Selected = true;
        // A newly selected menu is appended to both lists together, starting on page 1, so the
        // indexes stay paired.
        CurrentMenuPageImage.MenusToDisplayOn.Add(assignedMenu.MenuId);
        CurrentMenuPageImage.MenuPageToDisplayOn.Add(1);
      }
      else
      {
        // The index is taken before Remove, so RemoveAt drops the page at the menu's old position;
        // for [A, B, C] with pages [1, 3, 2], unchecking B leaves [A, C] and [1, 2].
        int itemIndex = CurrentMenuPageImage.MenusToDisplayOn.IndexOf(assignedMenu.MenuId);
        assignedMenu.Selected = false;
        CurrentMenuPageImage.MenusToDisplayOn.Remove(assignedMenu.MenuId);
        CurrentMenuPageImage.MenuPageToDisplayOn.RemoveAt(itemIndex);
      }
    }

    #endregion

  }
}
