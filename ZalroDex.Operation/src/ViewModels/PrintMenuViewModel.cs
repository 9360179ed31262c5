/*
 * Lists the printed-menu templates for the current store and turns the selected template into a
 * report shown in a viewer window. GetPrintedMenuDesigns runs when the mediator sends
 * "getprintedmenulist". It records the company and location ids, loads the templates and selects
 * the first one. PrintMenu needs those ids and a selected template. It fetches the template's menu
 * items and can reprice them through the event's JavaScript formula in EventPricing and
 * MergeEventPrices. It then flattens each item into a PrintMenuItem row, sorts the rows, and binds
 * them to the Telerik report deserialized from the template's XML.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using ZalroDex.Common.Models;
using ZalroDex.Common.Models.CiderModels;
using ZalroDex.Common.Models.MeadModels;
using ZalroDex.Operation.LocalState;
using ZalroDex.Operation.Views;
using ZalroDex.Operation.Views.Reports;
using ZalroDex.Services.ServiceInterfaces;
using Jint;
using log4net;
using log4net.Config;
using Newtonsoft.Json;
using Telerik.Reporting;
using Telerik.Reporting.XmlSerialization;
using WPF.MVVMFramework.Common;
using WPF.MVVMFramework.Services.Contracts;
using WPF.MVVMFramework.Services.CommonServices;
using WPF.MVVMFramework.ViewModelLocator;
using System.ComponentModel.Composition;

namespace ZalroDex.Operation.ViewModels
{
    /// <summary>
    /// The view model locator finds this class under the name "PrintMenuViewModel". With a
    /// NonShared policy, each import gets its own instance.
    /// </summary>
    [ExportViewModel("PrintMenuViewModel")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class PrintMenuViewModel : NotifyPropertyChangedBase
    {
        private readonly IDashboardService _dashboardService;
        private readonly IMediator _mediator;
        private readonly CurrentLocalState _currentLocalState;
        private static readonly ILog Log = LogManager.GetLogger(typeof(PrintMenuViewModel));

        /// <summary>
        /// Set only by GetPrintedMenuDesigns and used in the PrintMenu request paths. They stay
        /// null until that handler has run at least once.
        /// </summary>
        private string _locationId;
        private string _companyId;
        private string _exportFileName;

        /// <summary>
        /// The log4net file is read from the working directory. Registering with the mediator is
        /// what lets the "getprintedmenulist" sink below receive messages.
        /// </summary>
        [ImportingConstructor]
        public PrintMenuViewModel(IDashboardService dashboardService, IMediator mediator)
        {
            XmlConfigurator.Configure(new FileInfo("ZalroDex.Operation.exe.log4net"));

            _dashboardService = dashboardService;
            _mediator = mediator;

            _mediator.Register(this);

            _currentLocalState = CurrentLocalState.GetCurrentLocalState();

            PrintMenuCommand = new DelegateCommand(PrintMenu);
            DesignMenuCommand = new DelegateCommand(DesignMenu);
        }


        /// <summary>
        /// Reads the ids and the role's design permission before the request. When the callback
        /// later runs PrintMenu, it uses the ids from this latest call.
        /// </summary>
        [MediatorMessageSink("getprintedmenulist")]
        public void GetPrintedMenuDesigns()
        {
            _companyId = _currentLocalState.StoreLocation.CompanyId;
            _locationId = _currentLocalState.StoreLocation.LocationId;
            UserCanDesignMenus = _currentLocalState.CurrentUserRole.CanDesignPrintMenus;

            // The result is cast to dynamic, so the call to SetPrintedMenus is bound at run time
            // against the actual type of the returned object.
            _dashboardService.CallDashboardGetMethod($"PrintedMenu/{_companyId}/{_locationId}", typeof(IEnumerable<PrintedMenu>),
                o => { SetPrintedMenus((dynamic)o); }, "");
        }

        /// <summary>
        /// Holds the sorted rows from the last PrintMenu run. The report's ObjectDataSource points
        /// at this same list.
        /// </summary>
        private List<PrintMenuItem> _printMenuItems;

        private bool _reportCreated;

        private Event _eventForPricing;

        

        /// <summary>
        /// Sorts templates by name and selects the first. For example, "Taps" and "Bottles" become
        /// ["Bottles", "Taps"] with "Bottles" current. An empty list sets NoTemplates but leaves
        /// CurrentPrintedMenu at its earlier value.
        /// </summary>
        private void SetPrintedMenus(IEnumerable<PrintedMenu> printedMenus)
        {
            PrintedMenus = new ObservableCollection<PrintedMenu>(printedMenus.OrderBy(pm => pm.PrintedMenuName));
            NoTemplates = PrintedMenus.Count == 0;
            if (PrintedMenus.Count > 0)
                CurrentPrintedMenu = PrintedMenus[0];
        }


        private bool _noTemplates;


        private PrintedMenu _currentPrintedMenu;


        private ObservableCollection<PrintedMenu> _printedMenus;


        private bool _userCanDesignMenus;


        /// <summary>
        /// Both commands are created in the constructor, bound to PrintMenu and DesignMenu.
        /// </summary>
        public DelegateCommand PrintMenuCommand { get; set; }
        public DelegateCommand DesignMenuCommand { get; set; }

        public bool NoTemplates
        {
            get { return _noTemplates; }
            set
            {
                _noTemplates = value;
                OnPropertyChanged(() => NoTemplates);
            }
        }

        public PrintedMenu CurrentPrintedMenu
        {
            get { return _currentPrintedMenu; }
            set
            {
                _currentPrintedMenu = value;
                OnPropertyChanged(() => CurrentPrintedMenu);
            }
        }

        public ObservableCollection<PrintedMenu> PrintedMenus
        {
            get { return _printedMenus; }
            set
            {
                _printedMenus = value;
                OnPropertyChanged(() => PrintedMenus);
            }
        }

        public bool UserCanDesignMenus
        {
            get { return _userCanDesignMenus; }
            set
            {
                _userCanDesignMenus = value;
                OnPropertyChanged(() => UserCanDesignMenus);
            }
        }

        /// <summary>
        /// True from the start of PrintMenu until its finally block, so a view can show progress
        /// during the awaited requests.
        /// </summary>
        public bool GeneratingReport
        {
            get { return _generatingReport; }
            set
            {
                _generatingReport = value;
                OnPropertyChanged(() => GeneratingReport);
            }
        }

        public string ReportYValue
        {
            get { return _reportYValue; }
            set
            {
                _reportYValue = value;
                OnPropertyChanged(() => ReportYValue);
            }
        }



        private bool _generatingReport;

        private string _reportYValue;






        /// <summary>
        /// This is async void because a command invokes it. Every failure inside is caught below,
        /// so nothing escapes to the caller. The steps run in this order: load the event if needed,
        /// load the items, filter, price, build rows, sort, fill the report, show the window.
        /// </summary>
        private async void PrintMenu()
        {
            // The busy state is set before the first await so it shows at once. The finally block
            // clears both.
            Mouse.OverrideCursor = Cursors.Wait;
            GeneratingReport = true;

            Event pricingEvent = null;

            try
            {

                // The event is fetched once and reused for every item. It stays null when the
                // template does not use event pricing.
                if (CurrentPrintedMenu.UseEventPricing)
                    pricingEvent =
                        (Event) (await _dashboardService.DashboardGetMethodAsync(
                            $"Event/{CurrentPrintedMenu.EventId}", typeof(Event)));


                IEnumerable<MenuItem> menuItems;

                // A "Keg" template reads only tap items. Any other container type reads both
                // bottle lists.
                if (CurrentPrintedMenu.ContainerType == "Keg")
                {
                    menuItems =
                        (IEnumerable<MenuItem>) (await _dashboardService.DashboardGetMethodAsync(
                            $"MenuItems/{_companyId}/{_locationId}/{"Tap"}", typeof(IEnumerable<MenuItem>)));
                }
                else

                {
                    var bottleQueueItems =
                        (IEnumerable<MenuItem>) (await _dashboardService.DashboardGetMethodAsync(
                            $"MenuItems/{_companyId}/{_locationId}/{"BottleQueue"}",
                            typeof(IEnumerable<MenuItem>)));


                    menuItems =
                        (IEnumerable<MenuItem>) (await _dashboardService.DashboardGetMethodAsync(
                            $"MenuItems/{_companyId}/{_locationId}/{"BottleDisplay"}",
                            typeof(IEnumerable<MenuItem>)));


                    // Union drops items that MenuItem's equality treats as equal. Display items
                    // come first, then queue items not already present. The final sort below
                    // decides the printed order anyway.
                    menuItems = menuItems.Union(bottleQueueItems);
                }

                // The group filter is an exact, case-sensitive match. A null or empty filter keeps
                // every item.
                if (!string.IsNullOrEmpty(CurrentPrintedMenu.DisplayGroupFilter))
                {
                    menuItems =
                        menuItems.Where(mi => mi.MenuItemDisplayDetail.DisplayGroup == CurrentPrintedMenu.DisplayGroupFilter);
                }


                var initialPrintMenuItemList = new List<PrintMenuItem>();
                // Items without product detail are skipped, since every row field below reads from
                // it.
                foreach (var menuItem in menuItems.Where(mi => mi.MenuItemProductDetail != null))
                {
                    // An item is kept only if its beverage type matches at least one supported
                    // type. If SupportedBeverageTypes is empty, All returns true for every item,
                    // so every item is skipped.
                    if (CurrentPrintedMenu.SupportedBeverageTypes.All(sbt =>
                            sbt.BeverageType != menuItem.MenuItemProductDetail.BeverageType))
                        continue;
                    var beverageCategory =
                        _currentLocalState.BeverageCategories.FirstOrDefault(bc =>
                            bc.CategoryName == menuItem.MenuItemProductDetail.BeverageCategory);

                    // A category name that has no match in local state gets display order 0.
                    var beverageCategoryDisplayOrder = beverageCategory?.DisplayOrder ?? 0;

                    // EventPricing writes EventPrices and may set EventPricesActive on the product
                    // detail. The prices choice just below reads both, so this call must come
                    // first.
                    if (CurrentPrintedMenu.UseEventPricing)
                    {
                        EventPricing(menuItem, pricingEvent);
                    }


                    // Event prices are used only when the template wants them and the detail is
                    // flagged active. Otherwise the regular prices are used.
                    var prices = menuItem.MenuItemProductDetail.EventPricesActive && CurrentPrintedMenu.UseEventPricing
                        ? menuItem.MenuItemProductDetail.EventPrices
                        : menuItem.MenuItemProductDetail.Prices;

                    // A null display order becomes TapOrder 0, so such items sort ahead of
                    // numbered taps when sorting by tap order.
                    var printMenuItem = new PrintMenuItem()
                    {
                        TapOrder = menuItem.MenuItemDisplayDetail.DisplayOrder ?? 0,
                        TapName = menuItem.MenuItemDisplayDetail.DisplayName,
                        TapGroup = menuItem.MenuItemDisplayDetail.DisplayGroup,
                        FullBeverageName = menuItem.MenuItemProductDetail.FullBeverageName,
                        ProducerName = menuItem.MenuItemProductDetail.FullProducerList,
                        BeverageName = menuItem.MenuItemProductDetail.BeverageNameWithVintage,
                        BeverageStyle = menuItem.MenuItemProductDetail.OverrideableFullStyleName,
                        ShortBeverageStyle = menuItem.MenuItemProductDetail.Beverage.BeverageStyle?.StyleName,
                        BeverageCategory = menuItem.MenuItemProductDetail.BeverageCategory,
                        BeverageCategoryDisplayOrder = beverageCategoryDisplayOrder,
                        BeverageType = menuItem.MenuItemProductDetail.BeverageType,
                        LogoImageUrl = menuItem.MenuItemProductDetail.Beverage.ResolvedLogoImageUrl,
                        Location = menuItem.MenuItemProductDetail.Beverage.BeverageProducer.Location,
                        CustomBeverageDescription = menuItem.MenuItemProductDetail.Beverage.CustomDescription ?? string.Empty,
                        ItemDescription = menuItem.Notes,
                        Prices = prices
                    };

                    // For ciders and meads, dryness is put in front of the style. For example,
                    // Dryness "Dry" and style "Cider" give "Dry Cider". The cast throws if the
                    // beverage object is not a Cider (or Mead), and the outer catch handles that.
                    if (menuItem.MenuItemProductDetail.BeverageType == "Cider")
                    {
                        var cider = (Cider)menuItem.MenuItemProductDetail.Beverage;
                        if (!string.IsNullOrEmpty(cider.Dryness))
                        {
                            printMenuItem.BeverageStyle = cider.Dryness + " " + printMenuItem.BeverageStyle;
                        }
                    }
                    if (menuItem.MenuItemProductDetail.BeverageType == "Mead")
                    {
                        var mead = (Mead)menuItem.MenuItemProductDetail.Beverage;
                        if (!string.IsNullOrEmpty(mead.Dryness))
                        {
                            printMenuItem.BeverageStyle = mead.Dryness + " " + printMenuItem.BeverageStyle;
                        }
                    }



                    // Prices marked for the menu come first, then each group goes by DisplaySize
                    // ascending. For example, shown sizes 16 and 10 plus a hidden size 5 give slot
                    // 1 = 10, slot 2 = 16, slot 3 = 5. Only nine slots exist: extra prices are
                    // dropped, and unused slots keep their defaults.
                    var itemPrices = prices.OrderByDescending(p => p.DisplayOnMenu).ThenBy(p => p.DisplaySize).ToList();
                    if (itemPrices.Count > 0)
                    {
                        printMenuItem.Price1 = itemPrices[0].Price;
                        printMenuItem.Size1 = itemPrices[0].DisplayName;
                    }

                    if (itemPrices.Count > 1)
                    {
                        printMenuItem.Price2 = itemPrices[1].Price;
                        printMenuItem.Size2 = itemPrices[1].DisplayName;
                    }

                    if (itemPrices.Count > 2)
                    {
                        printMenuItem.Price3 = itemPrices[2].Price;
                        printMenuItem.Size3 = itemPrices[2].DisplayName;
                    }

                    if (itemPrices.Count > 3)
                    {
                        printMenuItem.Price4 = itemPrices[3].Price;
                        printMenuItem.Size4 = itemPrices[3].DisplayName;
                    }

                    if (itemPrices.Count > 4)
                    {
                        printMenuItem.Price5 = itemPrices[4].Price;
                        printMenuItem.Size5 = itemPrices[4].DisplayName;
                    }

                    if (itemPrices.Count > 5)
                    {
                        printMenuItem.Price6 = itemPrices[5].Price;
                        printMenuItem.Size6 = itemPrices[5].DisplayName;
                    }

                    if (itemPrices.Count > 6)
                    {
                        printMenuItem.Price7 = itemPrices[6].Price;
                        printMenuItem.Size7 = itemPrices[6].DisplayName;
                    }

                    if (itemPrices.Count > 7)
                    {
                        printMenuItem.Price8 = itemPrices[7].Price;
                        printMenuItem.Size8 = itemPrices[7].DisplayName;
                    }

                    if (itemPrices.Count > 8)
                    {
                        printMenuItem.Price9 = itemPrices[8].Price;
                        printMenuItem.Size9 = itemPrices[8].DisplayName;
                    }

                    // Abv and Ibu are looked up by name on the runtime type because not every
                    // beverage type declares them. A type without one leaves that row field at its
                    // default. A found member is cast to PropertyInfo and its value to double?.
                    var t = menuItem.MenuItemProductDetail.Beverage.GetType();
                    var memberInfos = t.GetMembers();
                    var abvMemberInfo = memberInfos.FirstOrDefault(mi => mi.Name == "Abv");
                    if (abvMemberInfo != null)
                    {
                        printMenuItem.Abv = (double?) ((PropertyInfo) abvMemberInfo).GetValue(menuItem
                            .MenuItemProductDetail.Beverage);
                    }

                    var ibuMemberInfo = memberInfos.FirstOrDefault(mi => mi.Name == "Ibu");
                    if (ibuMemberInfo != null)
                    {
                        printMenuItem.Ibu = (double?) ((PropertyInfo) ibuMemberInfo).GetValue(menuItem
                            .MenuItemProductDetail.Beverage);
                    }


                    initialPrintMenuItemList.Add(printMenuItem);
                }

                // Any sort order other than "Alphabetical" sorts by tap order. OrderBy is stable,
                // so items with equal keys keep their list order.
                if (CurrentPrintedMenu.SortOrder == "Alphabetical")
                    _printMenuItems =
                        initialPrintMenuItemList.OrderBy(mi => mi.FullBeverageName).ToList();
                else
                {
                    _printMenuItems =
                        initialPrintMenuItemList.OrderBy(mi => mi.TapOrder).ToList();
                }


                // The template XML is deserialized fresh on each print. Changes made below, such
                // as filling in the logo, do not touch the stored template.
                var xmlSerializer = new ReportXmlSerializer();
                Report report;
                using (TextReader reader = new StringReader(CurrentPrintedMenu.MenuDesignTemplate))
                {
                    report = (Report) xmlSerializer.Deserialize(reader);
                }

                // Only the direct children of each report section are checked. A picture box named
                // "pbStoreLogo" with no value gets the store's bar logo URL. Deeper nested items
                // are not visited.
                foreach (var sectionItem in report.Items)
                {
                    foreach (var item in sectionItem.Items)
                    {
                        if (item is PictureBox)
                        {
                            var pictureBox = (PictureBox) item;
                            if (pictureBox.Name == "pbStoreLogo" && pictureBox.Value == null)
                            {
                                pictureBox.Value = _currentLocalState.StoreLocation.BarLogoUrl;
                            }
                        }
                    }
                }


                // Report fields bind to PrintMenuItem property names through this data source.
                var objectDataSource = new ObjectDataSource {DataSource = _printMenuItems};

                report.DataSource = objectDataSource;

                var reportSource = new InstanceReportSource
                {
                    ReportDocument = report
                };

                // Show is non-modal, so PrintMenu finishes and clears the busy state while the
                // report stays open.
                var displayReportWindow = new DisplayReportWindow {ReportViewer1 = {ReportSource = reportSource}};
                displayReportWindow.Show();
            }
            catch (Exception e)
            {
                // Any failure, from a request, a cast, a script or the XML, is logged and shown to
                // the user. The finally block then resets the cursor and the flag.
                Log.Error("Error Printing Menu", e);
                MessageBox.Show("Error Printing Menu: " + e.Message, "SelnoNia", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {

                GeneratingReport = false;
                Mouse.OverrideCursor = null;
            }

        }

        /// <summary>
        /// An item is repriced only when OverrideExistingPrices is set and one of two conditions
        /// holds. One is the event's beverage list: kegs are checked against
        /// AssociatedMenuItemBeverageIds and bottles against AssociatedBottleBeverageIds.
        /// Membership is required, or forbidden when the list is exclusionary, and a null beverage
        /// fails this list check. The other is that the matching ApplyToCurrent flag covers the
        /// whole tap or bottle list. Details that are neither Keg nor BottleSupply are never
        /// included.
        /// </summary>
        private void EventPricing(MenuItem menuItem, Event currentEvent)
        {
            var pricingEventIncludesMenuItem = currentEvent.OverrideExistingPrices && ((menuItem.MenuItemProductDetail.Beverage != null &&
                                                  ((!currentEvent.BeverageListIsExclusionary
                                                   && menuItem.MenuItemProductDetail is Keg
                                                   && currentEvent.AssociatedMenuItemBeverageIds.Contains(menuItem
                                                       .MenuItemProductDetail.Beverage.Id)) ||
                                                  (currentEvent.BeverageListIsExclusionary
                                                   && menuItem.MenuItemProductDetail is Keg
                                                   && !currentEvent.AssociatedMenuItemBeverageIds.Contains(menuItem
                                                       .MenuItemProductDetail.Beverage.Id)) ||
                                                  (!currentEvent.BeverageListIsExclusionary
                                                   && menuItem.MenuItemProductDetail is BottleSupply
                                                   && currentEvent.AssociatedBottleBeverageIds.Contains(menuItem
                                                       .MenuItemProductDetail.Beverage.Id)) ||
                                                  (currentEvent.BeverageListIsExclusionary
                                                   && menuItem.MenuItemProductDetail is BottleSupply
                                                   && !currentEvent.AssociatedBottleBeverageIds.Contains(menuItem
                                                       .MenuItemProductDetail.Beverage.Id))))
                                                 || (currentEvent.ApplyToCurrentOnTapList &&
                                                     menuItem.MenuItemProductDetail is Keg
                                                     || currentEvent.ApplyToCurrentBottleList &&
                                                     menuItem.MenuItemProductDetail is BottleSupply));


            // A new Jint engine per item keeps one item's script globals from carrying over to the
            // next.
            if (pricingEventIncludesMenuItem)
            {
                var eventPrices = new List<ItemPrice>();
                var eventJsEngine = new Engine();
                var eventPricingFormula = currentEvent.EventPricingFormula;
                if (menuItem.MenuItemProductDetail is Keg)
                {
                    var keg = (Keg) menuItem.MenuItemProductDetail;
                    Log.DebugFormat("Calculating Event pricing for {0}", keg.FullBeverageName);
                    dynamic beverage = keg.Beverage;

                    // These values become script globals. beverageName is set twice, and the
                    // script sees the later value, FullBeverageName.
                    eventJsEngine.SetValue("beverageType", keg.BeverageType ?? "Beer");
                    eventJsEngine.SetValue("beverageName", beverage.BeverageName);
                    eventJsEngine.SetValue("beverageProducer", beverage.FullProducerList);
                    eventJsEngine.SetValue("beverageCategory", keg.BeverageCategory);
                    eventJsEngine.SetValue("beverageStyle", beverage.FullStyleName);
                    eventJsEngine.SetValue("beverageLocation", beverage.BeverageProducer.Location ?? "");
                    eventJsEngine.SetValue("beverageName", keg.FullBeverageName);
                    eventJsEngine.SetValue("eventPosId", currentEvent.PosId);
                    eventJsEngine.SetValue("kegPrice", keg.KegPrice);
                    eventJsEngine.SetValue("totalOunces", keg.KegSize);
                    eventJsEngine.SetValue("kegType", keg.KegType);
                    eventJsEngine.SetValue("tapNumber", menuItem.MenuItemDisplayDetail.DisplayName);
                    eventJsEngine.SetValue("tapGroup", menuItem.MenuItemDisplayDetail.DisplayGroup);
                    // Abv is read through dynamic. Beverage types without it throw, the catch
                    // swallows that, and abv is left undefined for the script.
                    try
                    {
                        eventJsEngine.SetValue("abv", beverage.Abv);
                    }
                    catch (Exception e)
                    {
                    }

                    if (keg.BeverageType == "Wine")
                    {
                        eventJsEngine.SetValue("wineType", beverage.Type ?? "");
                    }

                    eventJsEngine.SetValue("currentPrices", keg.Prices.ToArray());
                    // After running, the script must leave a global prices, which is converted to
                    // string and parsed as a JSON list of ItemPrice, and a global
                    // applyEventPrices, which is read as a boolean.
                    eventJsEngine.Execute(eventPricingFormula);
                    var eventPricesString = Convert.ToString(eventJsEngine.GetValue("prices"));
                    var applyEventPrices = eventJsEngine.GetValue("applyEventPrices").AsBoolean();
                    // When the script declines, eventPrices stays empty and the detail is not
                    // marked as carrying event prices.
                    if (applyEventPrices)
                    {
                        eventPrices.AddRange(JsonConvert.DeserializeObject<List<ItemPrice>>(eventPricesString));
                        keg.EventName = currentEvent.EventName;
                        keg.EventId = currentEvent.Id;
                        keg.EventPricesActive = true;
                    }
                }

                else if (menuItem.MenuItemProductDetail is BottleSupply)
                {
                    // The bottle branch mirrors the keg branch. It passes case price, case count
                    // and container type instead of keg price, size and type, and it sends no
                    // location or wine type.
                    var bottleSupply = (BottleSupply) menuItem.MenuItemProductDetail;
                    Log.DebugFormat("Calculating Event pricing for {0}", bottleSupply.FullBeverageName);
                    dynamic beverage = bottleSupply.Beverage;

                    eventJsEngine.SetValue("beverageType", bottleSupply.BeverageType ?? "Beer");
                    eventJsEngine.SetValue("beverageName", beverage.BeverageName);
                    eventJsEngine.SetValue("beverageProducer", beverage.FullProducerList);
                    eventJsEngine.SetValue("beverageCategory", bottleSupply.BeverageCategory);
                    eventJsEngine.SetValue("beverageStyle", beverage.FullStyleName);
                    eventJsEngine.SetValue("beverageName", bottleSupply.FullBeverageName);
                    eventJsEngine.SetValue("eventPosId", currentEvent.PosId);
                    eventJsEngine.SetValue("containerType", bottleSupply.ContainerType);
                    eventJsEngine.SetValue("casePrice", bottleSupply.CasePrice);
                    eventJsEngine.SetValue("nbrPerCase", bottleSupply.NbrPerCase);
                    eventJsEngine.SetValue("tapNumber", menuItem.MenuItemDisplayDetail.DisplayName);
                    eventJsEngine.SetValue("tapGroup", menuItem.MenuItemDisplayDetail.DisplayGroup);
                    try
                    {
                        eventJsEngine.SetValue("abv", beverage.Abv);
                    }
                    catch (Exception e)
                    {
                    }

                    eventJsEngine.SetValue("currentPrices", bottleSupply.Prices);
                    eventJsEngine.Execute(eventPricingFormula);

                    var eventPricesString = Convert.ToString(eventJsEngine.GetValue("prices"));

                    var applyEventPrices = eventJsEngine.GetValue("applyEventPrices").AsBoolean();

                    if (applyEventPrices)
                    {
                        eventPrices.AddRange(JsonConvert.DeserializeObject<List<ItemPrice>>(eventPricesString));
                        bottleSupply.EventName = currentEvent.EventName;
                        bottleSupply.EventId = currentEvent.Id;
                        bottleSupply.EventPricesActive = true;
                    }
                }

                // This runs for every included item, even when the script declined. With no event
                // prices, the merge returns the regular prices unchanged.
                menuItem.MenuItemProductDetail.EventPrices =
                    MergeEventPrices(menuItem.MenuItemProductDetail.Prices, eventPrices);
            }
        }

        /// <summary>
        /// Keeps one entry per regular price, in regular order. A matching event price replaces it
        /// and is flagged Discounted; event prices matching no regular price are dropped. An event
        /// price with an Id matches on Id; one with an empty Id matches on DisplayName. For
        /// example, regular [id1 "Pint" 7, id2 "Half" 4] with event [{Id "", "Pint", 5}] gives
        /// [Pint 5 discounted, Half 4].
        /// </summary>
        private List<ItemPrice> MergeEventPrices(IEnumerable<ItemPrice> regularPrices, List<ItemPrice> eventPrices)
        {
            var mergedPrices = new List<ItemPrice>();
            foreach (var itemPrice in regularPrices)
            {
                var eventPrice = eventPrices.FirstOrDefault(p =>
                    !string.IsNullOrEmpty(p.Id) && p.Id == itemPrice.Id ||
                    string.IsNullOrEmpty(p.Id) && p.DisplayName == itemPrice.DisplayName);
                if (eventPrice != null)
                    eventPrice.Discounted = true;
                mergedPrices.Add(eventPrice ?? itemPrice);
            }

            return mergedPrices;
        }


        /// <summary>
        /// Creates the list window, then broadcasts "getprintedmenulist" through the mediator to
        /// every registered sink, including this one. It then pulses CloseWindow and finally opens
        /// the list window modally.
        /// </summary>
        private void DesignMenu()
        {
            var printedMenuListWindow = new PrintedMenuListWindow();
            _mediator.NotifyColleagues("getprintedmenulist");
            // Setting true and then false makes each call raise a fresh change to true, even after
            // earlier calls.
            CloseWindow = true;
            CloseWindow = false;
            printedMenuListWindow.ShowDialog();
        }


        private bool _closeWindow;

        public bool CloseWindow
        {
            get { return _closeWindow; }
            set
            {
                _closeWindow = value;
                OnPropertyChanged(() => CloseWindow);
            }
        }
    }
}
