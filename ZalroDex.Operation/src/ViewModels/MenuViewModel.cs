/*
 * Backs a menu settings editor: GotoMenu receives a MenuSettings object through the mediator
 * message "selectmenu" and exposes its elements as an observable collection for editing. The
 * commands then change that same MenuSettings object. They can replace its layout from a template
 * or a saved design, save a copy of it as a named design, set its background from a bucket
 * listing, add or remove elements, and post it back through the dashboard service. GotoMenu must
 * run before any command that touches MenuSettings or MenuElementsCollection, because both stay
 * null until it does. The first advertisement element's Parameters text "on,off" is split into two
 * durations on load and rebuilt from them on save.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Input;
using ZalroDex.Common;
using ZalroDex.Common.Models;
using ZalroDex.Operation.Controls;
using ZalroDex.Operation.LocalState;
using ZalroDex.Operation.Utilities;
using ZalroDex.Services.ServiceInterfaces;
using log4net;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using WPF.MVVMFramework.Common;
using WPF.MVVMFramework.Services.CommonServices;
using WPF.MVVMFramework.Services.Contracts;
using WPF.MVVMFramework.ViewModelLocator;

#endregion Using directives

namespace ZalroDex.Operation.ViewModels
{
    /// <summary>
    /// Exported under the key "MenuViewModel" so the framework's view model locator can find it by
    /// that name.
    /// </summary>
    [ExportViewModel("MenuViewModel")]
    public class MenuViewModel : NotifyPropertyChangedBase
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(MenuViewModel));

        private readonly IMediator _mediator;
        private readonly IDashboardService _dashboardService;
        /// <summary>
        /// Read once in the constructor; supplies the current user, store location, company id and
        /// company name used by the methods below.
        /// </summary>
        private readonly CurrentLocalState _currentLocalState;

        private MenuSettings _menuSettings;
        private User _currentUser;
        private bool _canAccessTechnicalSettings;
        private string _storeName;
        /// <summary>
        /// Both durations are null until GotoMenu parses them; while either is null, SaveMenu
        /// leaves the advertisement element's Parameters untouched.
        /// </summary>
        private int? _adImageOnDuartion;
        private int? _adImageOffDuartion;
        /// <summary>
        /// Working copy of MenuSettings.MenuElements; adds and removes land here and reach
        /// MenuSettings.MenuElements only in SaveMenu or MenuDesigns.
        /// </summary>
        private ObservableCollection<MenuElement> _menuElementsCollection;
        /// <summary>
        /// The element DeleteMenuElement removes; it is cleared after each delete.
        /// </summary>
        private MenuElement _currentMenuElement;

        #region Construction

        /// <summary>
        /// The two services are supplied by the composition container; the current user in local
        /// state must already be set, since its flags are read here.
        /// </summary>
        [ImportingConstructor]
        public MenuViewModel(IDashboardService dashboardService, IMediator mediator)
        {
            _dashboardService = dashboardService;
            _currentLocalState = CurrentLocalState.GetCurrentLocalState();
            // Worked out once, so a later change of user in local state does not update it; super
            // users and users with AreTechSavvy set both get access.
            CanAccessTechnicalSettings = _currentLocalState.CurrentUser.IsSuperUser || _currentLocalState.CurrentUser.AreTechSavvy;

            _mediator = mediator;
            // Registering this instance lets messages tagged by MediatorMessageSink attributes,
            // such as "selectmenu", reach GotoMenu.
            _mediator.Register(this);

            // A fixed list of four type names offered as choices; nothing else in this class reads
            // it.
            MenuTypes = new List<string> { "Draft", "Bottle", "Master", "Slave" };
            UseTemplateCommand = new DelegateCommand(UseTemplate);
            ExtractMenuDesignCommand = new DelegateCommand(ExtractMenuDesign);
            MenuDesignsCommand = new DelegateCommand(MenuDesigns);
            GetBackgroundsCommand = new DelegateCommand(GetBackgrounds);
            NewMenuElementCommand = new DelegateCommand(NewMenuElement);
            DeleteMenuElementCommand = new DelegateCommand(DeleteMenuElement);
            SaveCommand = new DelegateCommand(SaveMenu);
        }
        #endregion Construction

        #region Properties

        public DelegateCommand UseTemplateCommand { get; set; }
        public DelegateCommand ExtractMenuDesignCommand { get; set; }
        public DelegateCommand MenuDesignsCommand { get; set; }
        public DelegateCommand GetBackgroundsCommand { get; set; }
        public DelegateCommand NewMenuElementCommand { get; set; }
        public DelegateCommand DeleteMenuElementCommand { get; set; }
        public DelegateCommand SaveCommand { get; set; }

        /// <summary>
        /// The setter is the only place the change event fires on its own, so methods that change
        /// properties inside the same object raise OnPropertyChanged for it by hand.
        /// </summary>
        public MenuSettings MenuSettings
        {
            get { return _menuSettings; }
            set
            {
                _menuSettings = value;
                OnPropertyChanged(() => MenuSettings);
            }
        }

        public User CurrentUser
        {
            get { return _currentUser; }
            set
            {
                _currentUser = value;
                OnPropertyChanged(() => CurrentUser);
            }
        }

        public bool CanAccessTechnicalSettings
        {
            get { return _canAccessTechnicalSettings; }
            set
            {
                _canAccessTechnicalSettings = value;
                OnPropertyChanged(() => CanAccessTechnicalSettings);
            }
        }

        public string StoreName
        {
            get { return _storeName; }
            set
            {
                _storeName = value;
                OnPropertyChanged(() => StoreName);
            }
        }

        /// <summary>
        /// Filled by GotoMenu from the first number of the advertisement element's Parameters and
        /// written back there by SaveMenu.
        /// </summary>
        public int? AdImageOnDuration
        {
            get { return _adImageOnDuartion; }
            set
            {
                _adImageOnDuartion = value;
                OnPropertyChanged(() => AdImageOnDuration);
            }
        }

        /// <summary>
        /// Filled from the second number of the same Parameters text.
        /// </summary>
        public int? AdImageOffDuration
        {
            get { return _adImageOffDuartion; }
            set
            {
                _adImageOffDuartion = value;
                OnPropertyChanged(() => AdImageOffDuration);
            }
        }

        public ObservableCollection<MenuElement> MenuElementsCollection
        {
            get { return _menuElementsCollection; }
            set
            {
                _menuElementsCollection = value;
                OnPropertyChanged(() => MenuElementsCollection);
            }
        }

        public MenuElement CurrentMenuElement
        {
            get { return _currentMenuElement; }
            set
            {
                _currentMenuElement = value;
                OnPropertyChanged(() => CurrentMenuElement);
            }
        }

        public List<string> MenuTypes { get; set; }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Runs when the mediator delivers "selectmenu"; it loads the given settings, resets and
        /// re-parses the ad durations, and sets the store name and user shown with them.
        /// </summary>
        [MediatorMessageSink("selectmenu", ParameterType = typeof(MenuSettings))]
        public void GotoMenu(MenuSettings menuSettings)
        {
            StoreName = _currentLocalState.StoreLocation.StoreName;
            MenuSettings = menuSettings;
            // Cleared first so values from a previously loaded menu do not stay when the new one
            // has no advertisement element or a Parameters text with fewer than two parts.
            AdImageOnDuration = null;
            AdImageOffDuration = null;
            // A null list is replaced on the settings object itself so the collection constructor
            // below gets a list, since ObservableCollection throws on a null source.
            if (MenuSettings.MenuElements == null)
            {
                MenuSettings.MenuElements = new List<MenuElement>();
            }
            // The collection holds its own copy of the list, but the elements are the same
            // objects, so edits to an element's fields show in MenuSettings at once while adds and
            // removes do not.
            MenuElementsCollection = new ObservableCollection<MenuElement>(menuSettings.MenuElements);
            // Only the first advertisement element is read; SaveMenu uses the same first-match
            // rule, so load and save touch the same element.
            var adDisplay = MenuElementsCollection.FirstOrDefault(mec => mec.ElementType == MenuElements.Advertisements);
            if (adDisplay != null)
            {
                // A null Parameters falls back to "10,120", giving 10 and 120; "15,90" gives 15
                // and 90, a third part is ignored, and "15" alone leaves both null.
                var parts = (adDisplay.Parameters ?? "10,120").Split(',');
                if (parts.Length >= 2)
                {
                    AdImageOnDuration = int.Parse(parts[0]);
                    AdImageOffDuration = int.Parse(parts[1]);
                }
            }
            CurrentUser = _currentLocalState.CurrentUser;
        }

        /// <summary>
        /// Offers all templates sorted by name; on OK it replaces the element collection and copies
        /// eight layout and background fields into the current MenuSettings. Nothing is posted
        /// here; the change is saved only when SaveMenu runs.
        /// </summary>
        private async void UseTemplate()
        {
            try
            {
                Mouse.OverrideCursor = Cursors.Wait;
                // The service returns an object, which is cast to the type passed in with the
                // request.
                var menuTemplates = (IEnumerable<MenuSettings>)await _dashboardService.DashboardGetMethodAsync("MenuTemplates", typeof(IEnumerable<MenuSettings>));
                var selectMenuTemplateWindow = new SelectMenuTemplateWindow
                {
                    MenuTemplates =
                        new ObservableCollection<MenuSettings>(menuTemplates.OrderBy
                            (mt => mt.MenuName))
                };
                // Cleared before the modal dialog so the wait cursor does not show while the user
                // chooses.
                Mouse.OverrideCursor = null;
                // ShowDialog returns a nullable bool; comparing with true treats both false and
                // null as a cancel.
                if (selectMenuTemplateWindow.ShowDialog() == true)
                {
                    var selectedTemplate = selectMenuTemplateWindow.SelectedTemplate;
                    // A template without an element list gives an empty collection.
                    MenuElementsCollection =
                        new ObservableCollection<MenuElement>(selectedTemplate.MenuElements ?? new List<MenuElement>());
                    // Clearing the durations keeps the previous menu's timing off the template's ad
                    // element, which keeps its own when saved.
                    AdImageOnDuration = null;
                    AdImageOffDuration = null;
                    MenuSettings.MenuItemLayout = selectedTemplate.MenuItemLayout;
                    MenuSettings.MenuResourceDictionary = selectedTemplate.MenuResourceDictionary;
                    MenuSettings.Orientation = selectedTemplate.Orientation;
                    MenuSettings.UseFlexLayout = selectedTemplate.UseFlexLayout;
                    MenuSettings.Is4K = selectedTemplate.Is4K;
                    MenuSettings.SingleColumn = selectedTemplate.SingleColumn;
                    MenuSettings.MenuBackgroundColor = selectedTemplate.MenuBackgroundColor;
                    MenuSettings.MenuBackgroundUrl = selectedTemplate.MenuBackgroundUrl;
                    // Raised by hand because the fields changed inside the existing MenuSettings
                    // object and its setter never ran.
                    OnPropertyChanged(() => MenuSettings);
                }
            }
            catch (Exception)
            {
                // On any exception the catch only restores the cursor.
                Mouse.OverrideCursor = null;
            }
        }

        /// <summary>
        /// Asks for a design name, prefilled with a placeholder, and on OK copies the current
        /// MenuSettings fields, with company and location stamps from local state, into a new
        /// MenuDesign that is posted to "MenuDesign".
        /// </summary>
        private void ExtractMenuDesign()
        {
            try
            {
                var menuDesignNameWindow = new MenuDesignNameWindow();
                menuDesignNameWindow.menuDesignName.Text = "(New Menu Design)";
                if (menuDesignNameWindow.ShowDialog() == true)
                {
                    Mouse.OverrideCursor = Cursors.Wait;
                    // Rebuilt from MenuSettings.MenuElements, so element adds or removes, or a
                    // template's elements, not yet saved with SaveMenu are dropped from the view
                    // and left out of the design.
                    MenuElementsCollection =
                        new ObservableCollection<MenuElement>(MenuSettings.MenuElements ?? new List<MenuElement>());

                    // LastUpdate is the local time now; company and location ids and names come
                    // from local state rather than from MenuSettings.
                    var menuDesign = new MenuDesign
                    {
                        MenuDesignName = menuDesignNameWindow.menuDesignName.Text,
                        MenuType = MenuSettings.MenuType,
                        MenuTheme = MenuSettings.MenuTheme,
                        MenuGroup = MenuSettings.MenuGroup,
                        RunsOnDedicatedMachine = MenuSettings.RunsOnDedicatedMachine,
                        PreferredMonitorNumber = MenuSettings.PreferredMonitorNumber,
                        DisplayResolution = MenuSettings.DisplayResolution,
                        MonitorDPI = MenuSettings.MonitorDPI,
                        DisplaySort = MenuSettings.DisplaySort,
                        DisplayBottleSort = MenuSettings.DisplayBottleSort,
                        DisplayRange = MenuSettings.DisplayRange,
                        DisplayCulture = MenuSettings.DisplayCulture,
                        BeverageCategories = MenuSettings.BeverageCategories,
                        MenuUpdateFrequency = MenuSettings.MenuUpdateFrequency,
                        EventRotationFrequency = MenuSettings.EventRotationFrequency,
                        HorizontalPosition = MenuSettings.HorizontalPosition,
                        VerticalPosition = MenuSettings.VerticalPosition,
                        Orientation = MenuSettings.Orientation,
                        SingleColumn = MenuSettings.SingleColumn,
                        BottlesSingleColumn = MenuSettings.BottlesSingleColumn,
                        LeftOffset = MenuSettings.LeftOffset,
                        TopOffset = MenuSettings.TopOffset,
                        BottomOffset = MenuSettings.BottomOffset,
                        MenuItemsTopOffset = MenuSettings.MenuItemsTopOffset,
                        DisplayKegLevels = MenuSettings.DisplayKegLevels,
                        DisplayTwitter = MenuSettings.DisplayTwitter,
                        DisplaySocialCheckins = MenuSettings.DisplaySocialCheckins,
                        DisplayUpcoming = MenuSettings.DisplayUpcoming,
                        DisplayEvents = MenuSettings.DisplayEvents,
                        DisplayTemperature = MenuSettings.DisplayTemperature,
                        DisplayClock = MenuSettings.DisplayClock,
                        ClockOffset = MenuSettings.ClockOffset,
                        DisplayHopMeters = MenuSettings.DisplayHopMeters,
                        ShowEmptyTaps = MenuSettings.ShowEmptyTaps,
                        AlwaysDisplayBarLogo = MenuSettings.AlwaysDisplayBarLogo,
                        AlwaysDisplayDPLogo = MenuSettings.AlwaysDisplayDPLogo,
                        ForceDPLogoToBottom = MenuSettings.ForceDPLogoToBottom,
                        ShowMenuWhenClosed = MenuSettings.ShowMenuWhenClosed,
                        LimitUpcomingToSpecificBeverageTypes = MenuSettings.LimitUpcomingToSpecificBeverageTypes,
                        LimitUpcomingToSpecificStorageLocations = MenuSettings.LimitUpcomingToSpecificStorageLocations,
                        Is4K = MenuSettings.Is4K,
                        UseFlexLayout = MenuSettings.UseFlexLayout,
                        DisplayByBeverageCategory = MenuSettings.DisplayByBeverageCategory,
                        MenuElements = MenuElementsCollection.ToList(),
                        ItemDisplayOrder = MenuSettings.ItemDisplayOrder,
                        MenuTypeChangeFrequency = MenuSettings.MenuTypeChangeFrequency,
                        LastMenuTypeChange = MenuSettings.LastMenuTypeChange,
                        MasterCurrentMenuType = MenuSettings.MasterCurrentMenuType,
                        NewTapFadeOutHours = MenuSettings.NewTapFadeOutHours,
                        ShowHappyHourCountdown = MenuSettings.ShowHappyHourCountdown,
                        HappyHourCountdownLength = MenuSettings.HappyHourCountdownLength,
                        MenuBackgroundColor = MenuSettings.MenuBackgroundColor,
                        MenuBackgroundUrl = MenuSettings.MenuBackgroundUrl,
                        MenuBackgroundVideoUrl = MenuSettings.MenuBackgroundVideoUrl,
                        BackgroundIsVideo = MenuSettings.BackgroundIsVideo,
                        MenuLogoUrl = MenuSettings.MenuLogoUrl,
                        MenuItemLayout = MenuSettings.MenuItemLayout,
                        MenuItemBottleLayout = MenuSettings.MenuItemBottleLayout,
                        MenuBeverageCategoryLayout = MenuSettings.MenuBeverageCategoryLayout,
                        MenuResourceDictionary = MenuSettings.MenuResourceDictionary,
                        BeverageItemHeight = MenuSettings.BeverageItemHeight,
                        BeverageCategoryHeight = MenuSettings.BeverageCategoryHeight,
                        LastUpdate = DateTime.Now,
                        CompanyId = _currentLocalState.CurrentCompanyId,
                        LocationId = _currentLocalState.StoreLocation.LocationId,
                        CompanyName = _currentLocalState.CurrentCompanyName,
                        LocationName = _currentLocalState.StoreLocation.StoreName
                    };
                    // Runs synchronously, so the window waits until the post finishes with the
                    // wait cursor showing.
                    _dashboardService.CallDashboardPostMethodSync("MenuDesign", menuDesign);
                    Mouse.OverrideCursor = null;
                }
            }
            catch (Exception ex)
            {
                // Any failure, including in the dialog or the post, restores the cursor, logs the
                // exception and shows a message.
                Mouse.OverrideCursor = null;
                Log.Error("Saving the menu design failed.", ex);
                System.Windows.MessageBox.Show("The menu design could not be saved.");
            }
        }

        /// <summary>
        /// Loads the designs stored for the current company and location, lets the user pick one,
        /// copies its fields onto MenuSettings and posts the settings at once, unlike UseTemplate,
        /// which waits for SaveMenu.
        /// </summary>
        private async void MenuDesigns()
        {
            try
            {
                Mouse.OverrideCursor = Cursors.Wait;
                // The company id and location id form the path; company 7 and location 3 give
                // "MenuDesigns/7/3".
                var menuDesigns =
                    (IEnumerable<MenuDesign>)
                        await
                            _dashboardService.DashboardGetMethodAsync(
                                $"MenuDesigns/{_currentLocalState.CurrentCompanyId}/{_currentLocalState.StoreLocation.LocationId}", typeof(IEnumerable<MenuDesign>));

                Mouse.OverrideCursor = null;
                var selectMenuDesignWindow = new SelectMenuDesignWindow
                {
                    MenuDesigns =
                        new ObservableCollection<MenuDesign>(menuDesigns.OrderBy
                            (mt => mt.MenuDesignName))
                };
                Mouse.OverrideCursor = null;
                // A confirmed dialog is applied only when a design is also selected; otherwise
                // nothing changes.
                if (selectMenuDesignWindow.ShowDialog() == true && selectMenuDesignWindow.SelectedDesign != null)
                {
                    // Set again because the copy and the synchronous post below can take time.
                    Mouse.OverrideCursor = Cursors.Wait;
                    var selectedDesign = selectMenuDesignWindow.SelectedDesign;
                    MenuElementsCollection =
                        new ObservableCollection<MenuElement>(selectedDesign.MenuElements ?? new List<MenuElement>());
                    // As with a template, the design's ad element keeps its own timing.
                    AdImageOnDuration = null;
                    AdImageOffDuration = null;
                    MenuSettings.MenuType = selectedDesign.MenuType;
                    MenuSettings.MenuTheme = selectedDesign.MenuTheme;
                    MenuSettings.MenuGroup = selectedDesign.MenuGroup;
                    MenuSettings.RunsOnDedicatedMachine = selectedDesign.RunsOnDedicatedMachine;
                    MenuSettings.PreferredMonitorNumber = selectedDesign.PreferredMonitorNumber;
                    MenuSettings.DisplayResolution = selectedDesign.DisplayResolution;
                    MenuSettings.MonitorDPI = selectedDesign.MonitorDPI;
                    MenuSettings.DisplaySort = selectedDesign.DisplaySort;
                    MenuSettings.DisplayBottleSort = selectedDesign.DisplayBottleSort;
                    MenuSettings.DisplayRange = selectedDesign.DisplayRange;
                    MenuSettings.DisplayCulture = selectedDesign.DisplayCulture;
                    MenuSettings.BeverageCategories = selectedDesign.BeverageCategories;
                    MenuSettings.MenuUpdateFrequency = selectedDesign.MenuUpdateFrequency;
                    MenuSettings.EventRotationFrequency = selectedDesign.EventRotationFrequency;
                    MenuSettings.HorizontalPosition = selectedDesign.HorizontalPosition;
                    MenuSettings.VerticalPosition = selectedDesign.VerticalPosition;
                    MenuSettings.Orientation = selectedDesign.Orientation;
                    MenuSettings.SingleColumn = selectedDesign.SingleColumn;
                    MenuSettings.BottlesSingleColumn = selectedDesign.BottlesSingleColumn;
                    MenuSettings.LeftOffset = selectedDesign.LeftOffset;
                    MenuSettings.TopOffset = selectedDesign.TopOffset;
                    MenuSettings.BottomOffset = selectedDesign.BottomOffset;
                    MenuSettings.MenuItemsTopOffset = selectedDesign.MenuItemsTopOffset;
                    MenuSettings.DisplayKegLevels = selectedDesign.DisplayKegLevels;
                    MenuSettings.DisplayTwitter = selectedDesign.DisplayTwitter;
                    MenuSettings.DisplaySocialCheckins = selectedDesign.DisplaySocialCheckins;
                    MenuSettings.DisplayUpcoming = selectedDesign.DisplayUpcoming;
                    MenuSettings.DisplayEvents = selectedDesign.DisplayEvents;
                    MenuSettings.DisplayTemperature = selectedDesign.DisplayTemperature;
                    MenuSettings.DisplayClock = selectedDesign.DisplayClock;
                    MenuSettings.ClockOffset = selectedDesign.ClockOffset;
                    MenuSettings.DisplayHopMeters = selectedDesign.DisplayHopMeters;
                    MenuSettings.ShowEmptyTaps = selectedDesign.ShowEmptyTaps;
                    MenuSettings.AlwaysDisplayBarLogo = selectedDesign.AlwaysDisplayBarLogo;
                    MenuSettings.AlwaysDisplayDPLogo = selectedDesign.AlwaysDisplayDPLogo;
                    MenuSettings.ForceDPLogoToBottom = selectedDesign.ForceDPLogoToBottom;
                    MenuSettings.ShowMenuWhenClosed = selectedDesign.ShowMenuWhenClosed;
                    MenuSettings.LimitUpcomingToSpecificBeverageTypes = selectedDesign.LimitUpcomingToSpecificBeverageTypes;
                    MenuSettings.LimitUpcomingToSpecificStorageLocations = selectedDesign.LimitUpcomingToSpecificStorageLocations;
                    MenuSettings.Is4K = selectedDesign.Is4K;
                    MenuSettings.UseFlexLayout = selectedDesign.UseFlexLayout;
                    MenuSettings.DisplayByBeverageCategory = selectedDesign.DisplayByBeverageCategory;
                    // Taken from the rebuilt collection so the posted settings carry the design's
                    // elements; a design with no elements gives an empty list.
                    MenuSettings.MenuElements = MenuElementsCollection.ToList();
                    MenuSettings.ItemDisplayOrder = selectedDesign.ItemDisplayOrder;
                    MenuSettings.MenuTypeChangeFrequency = selectedDesign.MenuTypeChangeFrequency;
                    MenuSettings.LastMenuTypeChange = selectedDesign.LastMenuTypeChange;
                    MenuSettings.MasterCurrentMenuType = selectedDesign.MasterCurrentMenuType;
                    MenuSettings.NewTapFadeOutHours = selectedDesign.NewTapFadeOutHours;
                    MenuSettings.ShowHappyHourCountdown = selectedDesign.ShowHappyHourCountdown;
                    MenuSettings.HappyHourCountdownLength = selectedDesign.HappyHourCountdownLength;
                    MenuSettings.MenuBackgroundColor = selectedDesign.MenuBackgroundColor;
                    MenuSettings.MenuBackgroundUrl = selectedDesign.MenuBackgroundUrl;
                    MenuSettings.MenuBackgroundVideoUrl = selectedDesign.MenuBackgroundVideoUrl;
                    MenuSettings.BackgroundIsVideo = selectedDesign.BackgroundIsVideo;
                    MenuSettings.MenuLogoUrl = selectedDesign.MenuLogoUrl;
                    MenuSettings.MenuItemLayout = selectedDesign.MenuItemLayout;
                    MenuSettings.MenuItemBottleLayout = selectedDesign.MenuItemBottleLayout;
                    MenuSettings.MenuBeverageCategoryLayout = selectedDesign.MenuBeverageCategoryLayout;
                    MenuSettings.MenuResourceDictionary = selectedDesign.MenuResourceDictionary;
                    MenuSettings.BeverageItemHeight = selectedDesign.BeverageItemHeight;
                    MenuSettings.BeverageCategoryHeight = selectedDesign.BeverageCategoryHeight;
                    // Stamped with the current time, and a layout refresh is flagged before the
                    // settings are posted.
                    MenuSettings.LastUpdate = DateTime.Now;
                    MenuSettings.NeedsLayoutRefresh = true;
                    _dashboardService.CallDashboardPostMethodSync("MenuSetting", MenuSettings);
                    OnPropertyChanged(() => MenuSettings);
                }
            }
            catch (Exception ex)
            {
                Mouse.OverrideCursor = null;
                Log.Error("Loading or applying the menu design failed.", ex);
                System.Windows.MessageBox.Show("The menu design could not be loaded or applied.");
            }
            // Sits outside the try so the cursor is restored on success, cancel and any caught
            // exception alike.
            Mouse.OverrideCursor = null;
        }

        /// <summary>
        /// Lists the file names in the backgrounds bucket, sorts them with the default string
        /// comparer and offers them in a dialog.
        /// </summary>
        private void GetBackgrounds()
        {
            const string backgroundBucket = "selnoniamenubackgrounds";
            var s3FileUpload = new S3FileUpload();
            var backgrounds = s3FileUpload.GetBucketFileList(backgroundBucket);
            backgrounds.Sort();
            var selectMenuBackgroundWindow = new SelectMenuBackgroundWindow
            {
                MenuBackgrounds =
                    new ObservableCollection<string>(backgrounds)
            };
            Mouse.OverrideCursor = null;
            if (selectMenuBackgroundWindow.ShowDialog() == true)
            {
                // Builds a URL from the bucket name and the chosen file name; only the background
                // URL changes, and it is posted when SaveMenu runs.
                MenuSettings.MenuBackgroundUrl = $"https://s3.amazonaws.com/{backgroundBucket}/{selectMenuBackgroundWindow.SelectedBackground}";
                OnPropertyChanged(() => MenuSettings);
            }
        }

        /// <summary>
        /// The new element gets ElementType 0 and goes to the end of the collection; it reaches
        /// MenuSettings only on save.
        /// </summary>
        private void NewMenuElement()
        {
            var newMenuElement = new MenuElement
            {
                ElementType = 0
            };
            MenuElementsCollection.Add(newMenuElement);
        }

        /// <summary>
        /// Remove returns false and changes nothing when no element is selected or the element is
        /// not in the collection; the selection is cleared either way.
        /// </summary>
        private void DeleteMenuElement()
        {
            MenuElementsCollection.Remove(CurrentMenuElement);
            CurrentMenuElement = null;
        }

        /// <summary>
        /// Writes the durations into the advertisement element, copies the collection back into
        /// MenuSettings.MenuElements and posts the settings to "MenuSetting" synchronously.
        /// </summary>
        private void SaveMenu()
        {
            // Without a loaded menu nothing is stamped or posted.
            if (MenuSettings == null) return;
            MenuSettings.LastUpdate = DateTime.Now;
            // The same first-match rule as GotoMenu, so with durations 15 and 90 the first
            // advertisement element's Parameters becomes "15,90".
            var adImageMenuElement = MenuElementsCollection.FirstOrDefault(mec => mec.ElementType == MenuElements.Advertisements);
            // Both durations must be set; if either is null, the element keeps the Parameters it
            // already has, such as a template's or design's own.
            if (adImageMenuElement != null && AdImageOnDuration.HasValue && AdImageOffDuration.HasValue)
            {
                adImageMenuElement.Parameters = $"{AdImageOnDuration.ToString()},{AdImageOffDuration}";
            }
            // ToList makes a new list, so later edits to the collection do not reach MenuSettings
            // until the next save.
            MenuSettings.MenuElements = MenuElementsCollection.ToList();
            _dashboardService.CallDashboardPostMethodSync("MenuSetting", MenuSettings);
            OnPropertyChanged(() => MenuSettings);
        }

        #endregion Methods
    }
}
