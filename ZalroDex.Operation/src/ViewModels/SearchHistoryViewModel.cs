/*
 * Backs a WPF search screen for menu items at the current store location. The search text goes to
 * the dashboard service, and the returned items fill an observable list that the view binds to,
 * with the item put on most recently first. The selected result then drives three actions, and
 * each one opens a modal window after handing it data through the mediator: opening the queue
 * window with the item as it is, queuing a fresh copy of it, or adding it to a pending distributor
 * order. Copies are made by a JSON round trip, so resetting ids and counters on them leaves the
 * shown results unchanged. Store, user, order and distributor data all come from the shared local
 * state that the constructor fetches.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Web;
using Newtonsoft.Json;
using ZalroDex.Operation.LocalState;
using WPF.MVVMFramework.Common;
using WPF.MVVMFramework.ViewModelLocator;
using System.Collections.ObjectModel;
using System.ComponentModel;
using ZalroDex.Services.ServiceInterfaces;
using ZalroDex.Common.Models;
using ZalroDex.Operation.Views;
using WPF.MVVMFramework.Services.Contracts;
using System.Windows.Input;
using System.Runtime.Remoting;

namespace ZalroDex.Operation.ViewModels
{
    [ExportViewModel("SearchHistoryViewModel")]
    public class SearchHistoryViewModel : NotifyPropertyChangedBase
    {
        #region members
        /// <summary>
        /// Set once in the constructor. Every store, user, order and distributor value read below
        /// comes from this shared local state. The service is used only to fetch data, and the
        /// mediator only to hand items to the windows opened here.
        /// </summary>
        private readonly CurrentLocalState _currentLocalState;
        private readonly IDashboardService _dashboardService;
        private readonly IMediator _mediator;

        /// <summary>
        /// Raw text typed by the user. It is URL-encoded only when Search builds the query, so it
        /// may hold spaces or symbols.
        /// </summary>
        private string _searchCriteria;
        private MenuItem _selectedMenuItem;
        private ObservableCollection<MenuItem> _searchResults;
        /// <summary>
        /// True from the moment a request is sent until its callback runs, so it stays true if no
        /// callback arrives.
        /// </summary>
        private bool _isSearching;
        private string _literal;

        #endregion
        #region constructors
        [ImportingConstructor]
        public SearchHistoryViewModel(IDashboardService dashboardService,
            IMediator mediator)
        {
            // Reads the log4net configuration from a file named relative to the current working
            // directory, and does so again for every instance constructed.
            log4net.Config.XmlConfigurator.Configure(new System.IO.FileInfo("ZalroDex.Operation.exe.log4net"));

            _dashboardService = dashboardService;
            _mediator = mediator;
            _currentLocalState = CurrentLocalState.GetCurrentLocalState();

            // The key handler receives the event arguments so it can inspect the key and mark the
            // event handled. The other commands take no parameter and act on SelectedMenuItem.
            GridKeyDownCommand = new DelegateCommand<KeyEventArgs>(EnterPressed);
            KegHistoryCommand = new DelegateCommand(KegHistory);
            SearchCommand = new DelegateCommand(Search);
            AddKegToQueueCommand = new DelegateCommand(AddKegToQueue);
            AddKegToDistributorOrderCommand = new DelegateCommand(AddKegToDistributorOrder);

            OnPropertyChanged(() => Literal);
        }
        #endregion
        #region public properties
        public DelegateCommand<KeyEventArgs> GridKeyDownCommand { get; set; }
        public DelegateCommand SearchCommand { get; set; }
        public DelegateCommand KegHistoryCommand { get; set; }
        public DelegateCommand AddKegToQueueCommand { get; set; }
        public DelegateCommand AddKegToDistributorOrderCommand { get; set; }
        /// <summary>
        /// Each setter here stores the value and raises the change notification unconditionally,
        /// even when the new value equals the old one.
        /// </summary>
        public string SearchCriteria
        {
            get
            {
                return _searchCriteria;
            }

            set
            {
                _searchCriteria = value;
                OnPropertyChanged(() => SearchCriteria);
            }
        }
        public MenuItem SelectedMenuItem
        {
            get
            {
                return _selectedMenuItem;
            }

            set
            {
                _selectedMenuItem = value;
                OnPropertyChanged(() => SelectedMenuItem);
            }
        }
        public ObservableCollection<MenuItem> SearchResults
        {
            get
            {
                return _searchResults;
            }

            set
            {
                _searchResults = value;
                OnPropertyChanged(() => SearchResults);
            }
        }
        public bool IsSearching
        {
            get
            {
                return _isSearching;
            }

            set
            {
                _isSearching = value;
                OnPropertyChanged(() => IsSearching);
            }
        }
        public string Literal
        {
            get
            {
                return _literal;
            }
            set
            {
                _literal = value;
                OnPropertyChanged(() => Literal);
            }
        }
        #endregion
        #region private functions
        private void Search()
        {
            string companyId = _currentLocalState.StoreLocation.CompanyId;
            string locationId = _currentLocalState.StoreLocation.LocationId;

            IsSearching = true;

            // The request path carries the company and location ids, and the search text travels
            // only in the query string: 'pale ale' becomes searchCriteria=pale+ale, and a null
            // criteria gives an empty value. The result is cast to dynamic, so the call binds to
            // SetSearchResults at run time and throws if the result is not an
            // IEnumerable<MenuItem>.
            _dashboardService.CallDashboardGetMethod(
                String.Format("Search/{0}/{1}/", companyId, locationId),
                typeof(IEnumerable<MenuItem>),
                o => { this.SetSearchResults((dynamic)o); },
                String.Format("searchCriteria={0}", HttpUtility.UrlEncode(SearchCriteria)));
        }

        private void SetSearchResults(IEnumerable<MenuItem> searchResults)
        {
            // Replaces the whole collection instead of editing it, so the view rebinds through the
            // property change. Newer items sort first: an item put on yesterday comes above one
            // put on last month.
            SearchResults = new ObservableCollection<MenuItem>(searchResults.OrderByDescending(sr => sr.DatePutOn));
            IsSearching = false;
        }

        private void KegHistory()
        {
            if (SelectedMenuItem != null)
            {
                // Only the exact type 'Tap' opens the keg window. Every other type, KegQueue
                // included, opens the bottle window. Unlike the queue action, this sends the
                // selected item itself, not a copy, to the window.
                if (SelectedMenuItem.MenuItemDisplayDetail.ItemType == "Tap")
                {
                    AddKegToQueueWindow addKegWindow = new AddKegToQueueWindow();
                    // The notification goes out after the window is constructed and before
                    // ShowDialog blocks until the window closes.
                    _mediator.NotifyColleagues("selectmenuitem", SelectedMenuItem);
                    addKegWindow.ShowDialog();
                }
                else
                {
                    AddBottleToQueueWindow addBottleWindow = new AddBottleToQueueWindow();
                    _mediator.NotifyColleagues("selectmenuitem", SelectedMenuItem);
                    addBottleWindow.ShowDialog();
                }
            }
        }

        private void AddKegToQueue()
        {
            if (SelectedMenuItem != null)
            {
                // Items of any other type leave the method without opening a window.
                if (new List<string> { "Tap", "KegQueue" }.Contains(SelectedMenuItem.MenuItemDisplayDetail.ItemType))
                {
                    // A copy of the selected result, so resetting its id and counters leaves the
                    // search result as it was. The cast throws if the product detail is not a Keg.
                    var copy = JsonConvert.DeserializeObject<MenuItem>(JsonConvert.SerializeObject(SelectedMenuItem));
                    // Starts the copy as a full keg. A keg with 0.4 of its volume left and 620
                    // ounces poured comes out with PercentFull 1, every consumption, income, time
                    // and sample counter at 0, and a new Id.
                    Keg k = (Keg)copy.MenuItemProductDetail;
                    k.Id = Guid.NewGuid();
                    k.ProductFinished = false;
                    k.OuncesConsumed = 0;
                    k.GeneratedIncome = 0;
                    k.InitialOuncesConsumed = 0;
                    k.InitialGeneratedIncome = 0;
                    k.PercentFull = 1;
                    k.TimeOn = 0;
                    k.DaysOn = 0;
                    k.SamplesPoured = 0;


                    // The new entry is active, stamped with the current UTC time and the current
                    // user, and flagged for adding to the POS and measuring systems. Only the
                    // notes are taken straight from the selected result.
                    MenuItem mi = new MenuItem
                    {
                        MenuItemProductDetail = k,
                        MenuItemDisplayDetail = copy.MenuItemDisplayDetail,
                        Active = true,
                        DatePutOn = DateTime.UtcNow,
                        PutOnById = _currentLocalState.CurrentUser.Id,
                        PutOnBy = _currentLocalState.CurrentUser.DisplayName,
                        Notes = SelectedMenuItem.Notes,
                        NeedAddToPos = true,
                        NeedAddToMeauringSystem = true
                    };

                    // Changes only the copied display detail, so the result in the list keeps its
                    // original type.
                    mi.MenuItemDisplayDetail.ItemType = "KegQueue";

                    AddKegToQueueWindow addKeg = new AddKegToQueueWindow();
                    _mediator.NotifyColleagues("selectmenuitem", mi);
                    addKeg.ShowDialog();
                }
            }
        }
        private void AddKegToDistributorOrder()
        {
            if(SelectedMenuItem != null)
            {
                // Reuses the pending order for the item's distributor that has the earliest
                // expected date. Of two pending orders expected in three and in ten days, the
                // three-day one is taken. Orders with any other status are ignored.
                Order o = _currentLocalState.CurrentOrders.Where(ord => ord.DistributorId == SelectedMenuItem.MenuItemProductDetail.FromDistributorId
                    && ord.OrderStatus == "Pending").OrderBy(ord => ord.ExpectedDate).FirstOrDefault();

                // A new order is only built here and passed to the dialog; this method does not
                // add it to the current orders list.
                if(o == null)
                {
                    o = new Order
                    {
                        CompanyId = _currentLocalState.StoreLocation.CompanyId,
                        CompanyName = _currentLocalState.StoreLocation.CompanyName,
                        LocationId = _currentLocalState.StoreLocation.LocationId,
                        LocationName = _currentLocalState.StoreLocation.StoreName,
                        CreatedDate = DateTime.Now,
                        CreatedBy = _currentLocalState.CurrentUser.DisplayName,
                        CreatedById = _currentLocalState.CurrentUser.Id,
                        DistributorId = SelectedMenuItem.MenuItemProductDetail.FromDistributorId,
                        DistributorName = SelectedMenuItem.MenuItemProductDetail.FromDistributor,
                        OrderStatus = "Pending",
                        OrderItems = new List<ZalroDex.Common.Models.OrderItem>()
                    };
                }

                if (new List<string> { "Tap", "KegQueue" }.Contains(SelectedMenuItem.MenuItemDisplayDetail.ItemType))
                {
                    // A beverage that already has a keg line on the order is not added again and
                    // the deposit is left unchanged, but the order dialog still opens.
                    if (!o.OrderItems.Any(oi => oi.MenuItemProductDetail is Keg
                    && oi.MenuItemProductDetail.Beverage.Id == SelectedMenuItem.MenuItemProductDetail.Beverage.Id))
                    {
                        // A copy of the selected result's Keg, so the resets below leave the search
                        // result as it was. The cast throws if the product detail is not a Keg.
                        Keg k = (Keg)JsonConvert.DeserializeObject<MenuItem>(JsonConvert.SerializeObject(SelectedMenuItem)).MenuItemProductDetail;
                        k.Id = Guid.NewGuid();
                        k.ProductFinished = false;
                        k.OuncesConsumed = 0;
                        k.GeneratedIncome = 0;
                        k.InitialOuncesConsumed = 0;
                        k.InitialGeneratedIncome = 0;
                        k.PercentFull = 1;
                        k.TimeOn = 0;
                        k.DaysOn = 0;
                        k.SamplesPoured = 0;

                        ZalroDex.Common.Models.OrderItem oi = new ZalroDex.Common.Models.OrderItem
                        {
                            MenuItemProductDetail = k,
                            OrderItemId = Guid.NewGuid(),
                            QuantityOrdered = 1
                        };

                        o.OrderItems.Add(oi);

                        // The deposit fee comes from the store's own record for the item's
                        // distributor. Without such a record, no deposit line is touched.
                        StoreLocationDistributor sld = _currentLocalState.LocalDistributors.FirstOrDefault(d => d.Distributor.Id ==
                            SelectedMenuItem.MenuItemProductDetail.FromDistributorId);

                        // Kegs whose coupler is 'KeyKeg' add no deposit.
                        if (sld != null && k.Coupler != "KeyKeg")
                        {
                            // Credit lines are excluded from this match. The first non-credit line
                            // of type 'Keg Deposit' has its quantity raised by one for each keg
                            // added. If there is none, a new line at quantity 1 and the
                            // distributor's fee is made.
                            ZalroDex.Common.Models.OrderItem depositItem = o.OrderItems.FirstOrDefault(item => item.ItemType == "Keg Deposit" && !item.IsCredit);

                            if (depositItem == null)
                            {
                                depositItem = new ZalroDex.Common.Models.OrderItem
                                {
                                    MenuItemProductDetail = new KegDeposit
                                    {
                                        Description = "Keg Deposit",
                                        Price = sld.KegDepositFee
                                    },
                                    Price = sld.KegDepositFee,
                                    QuantityOrdered = 1
                                };

                                o.OrderItems.Add(depositItem);
                            }
                            else
                            {
                                depositItem.QuantityOrdered += 1;
                            }
                        }

                    }
                }
                else if (new List<string> { "BottleDisplay", "BottleQueue" }.Contains(SelectedMenuItem.MenuItemDisplayDetail.ItemType))
                {
                    // A beverage already on the order as a bottle supply is not added again. A copy,
                    // as for a keg, so the new Id leaves the search result as it was. The cast throws
                    // if the product detail is not a BottleSupply.
                    if (!o.OrderItems.Any(oi => oi.MenuItemProductDetail is BottleSupply
                    && oi.MenuItemProductDetail.Beverage.Id == SelectedMenuItem.MenuItemProductDetail.Beverage.Id))
                    {
                        BottleSupply b = (BottleSupply)JsonConvert.DeserializeObject<MenuItem>(JsonConvert.SerializeObject(SelectedMenuItem)).MenuItemProductDetail;
                        b.Id = Guid.NewGuid();

                        ZalroDex.Common.Models.OrderItem oi = new ZalroDex.Common.Models.OrderItem
                        {
                            MenuItemProductDetail = b,
                            OrderItemId = Guid.NewGuid(),
                            QuantityOrdered = 1
                        };

                        o.OrderItems.Add(oi);
                    }
                }

                // Reached for every selected item, including types that neither branch adds and
                // duplicates that were skipped, so the dialog always shows the found or new order.
                // Only a true dialog result sends the request to reload current orders.
                OrderDetailWindow odw = new OrderDetailWindow();
                _mediator.NotifyColleagues<Order>("selectorder", o);
                if(odw.ShowDialog() == true)
                {
                    _mediator.NotifyColleagues("getcurrentorders");
                }

            }
        }
        #endregion
        #region public functions
        public void GetCurrentFavorites()
        {
            IsSearching = true;

            string companyId = _currentLocalState.StoreLocation.CompanyId;
            string locationId = _currentLocalState.StoreLocation.LocationId;

            // Follows the same request pattern as Search, with an empty query string and the
            // result expected as favorites.
            _dashboardService.CallDashboardGetMethod(String.Format("Favorite/{0}/{1}", companyId, locationId),
                typeof(IEnumerable<Favorite>), o => { this.SetCurrentFavorites((dynamic)o); }, "");
        }
        /// <summary>
        /// Clears the busy flag that GetCurrentFavorites set.
        /// </summary>
        private void SetCurrentFavorites(IEnumerable<Favorite> favorites)
        {
            IsSearching = false;
        }

        #endregion
        #region private static var
        private static readonly log4net.ILog Log
        = log4net.LogManager.GetLogger(typeof(SearchHistoryViewModel));
        #endregion

        /// <summary>
        /// Only the Return key starts a search. Marking the event handled keeps later handlers that
        /// skip handled events from also acting on that Enter press.
        /// </summary>
        private void EnterPressed(KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                Search();
                e.Handled = true;
            }
        }
    }
}
