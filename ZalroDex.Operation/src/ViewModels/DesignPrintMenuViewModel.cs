/*
 * Backs a window for editing one printed-menu record. The "selectprintedmenu" mediator message
 * hands over the menu; the handler reads company, location, user and beverage settings from local
 * state, maps the menu's stored text fields onto enum selections, and starts an asynchronous fetch
 * of the location's events. Save maps the selections back onto those text fields, posts the menu
 * synchronously and then pulses CloseWindow. Design writes or copies the report definition to a
 * file under C:\temp, runs an external designer on it, blocks until that process exits and reads
 * the file back into MenuDesignTemplate. GotoPrintedMenu must run before either command, because
 * both use CurrentPrintedMenu and the fields it fills.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using ZalroDex.Common.Models;
using ZalroDex.Common.Models.Reporting;
using ZalroDex.Operation.LocalState;
using ZalroDex.Operation.Models;
using ZalroDex.Services.ServiceInterfaces;
using log4net;
using log4net.Config;
using WPF.MVVMFramework.Common;
using WPF.MVVMFramework.Services.CommonServices;
using WPF.MVVMFramework.Services.Contracts;
using WPF.MVVMFramework.ViewModelLocator;

namespace ZalroDex.Operation.ViewModels
{
    /// <summary>
    /// The export name lets the view model locator find this class, and registering with the
    /// mediator lets the "selectprintedmenu" message reach GotoPrintedMenu.
    /// </summary>
    [ExportViewModel("DesignPrintMenuViewModel")]
    public class DesignPrintMenuViewModel : NotifyPropertyChangedBase
    {

        private static readonly ILog Log = LogManager.GetLogger(typeof (DesignPrintMenuViewModel));

        private readonly IDashboardService _dashboardService;
        private readonly IMediator _mediator;

        /// <summary>
        /// These four fields are filled only by GotoPrintedMenu, and _userName becomes AddedBy and
        /// UpdatedBy when saving.
        /// </summary>
        private string _companyId;
        private string _locationId;
        private string _userName;
        /// <summary>
        /// Holds the location's full list; SetAvailableBeverageTypes turns only its on-tap entries
        /// into checkboxes.
        /// </summary>
        private List<SupportedBeverageType> _supportedBeverageTypes;
        private PrintedMenu _currentPrintedMenu;
        private bool _hasBottles;
        private ItemTypes _itemType;
        private PrintMenuSortOrder _sortOrder;
        private ObservableCollection<AvailableBeverageType> _availableBeverageTypes;
        private ObservableCollection<Event> _events;
        private Event _event;
        private bool _closeWindow;


        [ImportingConstructor]
        public DesignPrintMenuViewModel(IDashboardService dashboardService, IMediator mediator)
        {
            // The log4net file name is relative, so it resolves against the process's current
            // directory at construction time, which GotoPrintedMenu and DesignPrintedMenu both
            // change.
            XmlConfigurator.Configure(new System.IO.FileInfo("ZalroDex.Operation.exe.log4net"));
            _dashboardService = dashboardService;
            _mediator = mediator;

            _mediator.Register(this);
            // Passing true asks SavePrintedMenu to close the window, but only if the post
            // succeeds.
            SaveCommand = new DelegateCommand(() => SavePrintedMenu(true));
            DesignPrintedMenuCommand = new DelegateCommand(DesignPrintedMenu);

            // Created once here; SetAvailableBeverageTypes clears and refills this same instance
            // rather than replacing it.
            AvailableBeverageTypes = new ObservableCollection<AvailableBeverageType>();
            // These defaults last only until a menu arrives, because GotoPrintedMenu overwrites
            // both from the menu's text fields.
            ItemType = ItemTypes.Tap;
            SortOrder = PrintMenuSortOrder.TapNumber;                                 

        }

        public DelegateCommand SaveCommand { get; set; }
        public DelegateCommand DesignPrintedMenuCommand { get; set; }
        

        public PrintedMenu CurrentPrintedMenu
        {
            get { return _currentPrintedMenu; }
            set
            {
                _currentPrintedMenu = value;
                OnPropertyChanged(() => CurrentPrintedMenu);
            }
        }

        public bool HasBottles
        {
            get { return _hasBottles; }
            set
            {
                _hasBottles = value;
                OnPropertyChanged(() => HasBottles);
            }
        }

        public ItemTypes ItemType
        {
            get { return _itemType; }
            set
            {
                _itemType = value;
                OnPropertyChanged(() => ItemType);
            }
        }

        public PrintMenuSortOrder SortOrder
        {
            get { return _sortOrder; }
            set
            {
                _sortOrder = value;
                OnPropertyChanged(()=>SortOrder);
            }
        }

        public ObservableCollection<AvailableBeverageType> AvailableBeverageTypes
        {
            get { return _availableBeverageTypes; }
            set
            {
                _availableBeverageTypes = value; 
                OnPropertyChanged(()=>AvailableBeverageTypes);
            }
        }

        public ObservableCollection<Event> Events
        {
            get { return _events; }
            set
            {
                _events = value;
                OnPropertyChanged(()=>Events);
            }
        }

        public Event SelectedEvent
        {
            get { return _event; }
            set
            {
                _event = value; 
                OnPropertyChanged(()=>SelectedEvent);
            }
        }

        /// <summary>
        /// Used as a pulse: SavePrintedMenu sets it true and then false, so a listener sees the
        /// change while the stored value ends up false again.
        /// </summary>
        public bool CloseWindow
        {
            get { return _closeWindow; }
            set
            {
                _closeWindow = value; OnPropertyChanged(()=>CloseWindow);
            }
        }

        [MediatorMessageSink("selectprintedmenu", ParameterType = typeof(PrintedMenu))]
        public void GotoPrintedMenu(PrintedMenu thisPrintedMenu)
        {          
            // Local state is read on every selection, not once at construction, so each menu picks
            // up the current location and user.
            var currentLocalstate = CurrentLocalState.GetCurrentLocalState();
            _companyId = currentLocalstate.StoreLocation.CompanyId;
            _locationId = currentLocalstate.StoreLocation.LocationId;
            _userName = currentLocalstate.CurrentUser.DisplayName;
            HasBottles = currentLocalstate.StoreLocation.HasBottles;
            _supportedBeverageTypes = currentLocalstate.StoreLocation.SupportedBeverageTypes;
            CurrentPrintedMenu = thisPrintedMenu;
            // Must come after CurrentPrintedMenu is set, because it reads that menu's
            // SupportedBeverageTypes to decide which checkboxes start ticked.
            SetAvailableBeverageTypes();
            // Only the exact text "Tap Number" gives TapNumber; any other value, including null,
            // gives Alphabetical, and saving writes back "Alphabetical" or "Tap Number".
            SortOrder = CurrentPrintedMenu.SortOrder == "Tap Number" ? PrintMenuSortOrder.TapNumber : PrintMenuSortOrder.Alphabetical;
            // "Bottle/Can" gives BottleDisplay and anything else gives Tap; saving writes Tap back
            // as "Keg", so a stored value such as "Keg" round-trips to Tap.
            ItemType = CurrentPrintedMenu.ContainerType == "Bottle/Can" ? ItemTypes.BottleDisplay : ItemTypes.Tap;
            if (!string.IsNullOrEmpty(CurrentPrintedMenu.MenuDesignTemplate))
            {
                // A saved design is written to C:\temp\PrintMenuReportDefinition.trdx so the
                // designer later opens it; with no saved design, nothing is written here and
                // DesignPrintedMenu copies the default instead.
                string defnFilePath = "C:\\temp";
                Directory.CreateDirectory(defnFilePath);
                // Changes the current directory for the whole process, which is what lets the
                // relative file name on the next line land in C:\temp.
                Directory.SetCurrentDirectory(defnFilePath);
                TextWriter tw = new StreamWriter("PrintMenuReportDefinition.trdx");
                using (tw) { tw.Write(CurrentPrintedMenu.MenuDesignTemplate); }
            }

            // The call returns before the events arrive; SetEvents runs later in the callback,
            // with the result cast to an event sequence.
            _dashboardService.CallDashboardGetMethod($"Events/{_companyId}/{_locationId}", typeof (IEnumerable<Event>),
                o => SetEvents((IEnumerable<Event>) o));
        }

        /// <summary>
        /// Keeps only events flagged IsCurrent. The saved event is reselected by id only when the
        /// menu uses event pricing, so a saved event that is no longer current comes back as null.
        /// </summary>
        private void SetEvents(IEnumerable<Event> events)
        {
            var allEvents = events.ToList();
            Events = new ObservableCollection<Event>(allEvents.Where(e => e.IsCurrent));
            SelectedEvent = CurrentPrintedMenu.UseEventPricing
                                ? Events.FirstOrDefault(e => e.Id == CurrentPrintedMenu.EventId)
                                : null;
        }

        /// <summary>
        /// Example: the location supports A on tap and B not on tap, and the menu lists B, so only
        /// A is shown, and it is unticked because the menu does not list A.
        /// </summary>
        private void SetAvailableBeverageTypes()
        {
            AvailableBeverageTypes.Clear();
            foreach (var supportedBeverageType in _supportedBeverageTypes)
            {
                if (supportedBeverageType.OnTap)
                    AvailableBeverageTypes.Add(new AvailableBeverageType
                        {
                            BeverageType = supportedBeverageType.BeverageType,
                            Selected = CurrentPrintedMenu.SupportedBeverageTypes.Any(
                                sbt => sbt.BeverageType == supportedBeverageType.BeverageType)
                        });
            }
        }

        /// <summary>
        /// Copies the window's selections into CurrentPrintedMenu and posts it; the closeWindow
        /// argument can be cleared by a failure before the finally block reads it.
        /// </summary>
        private void SavePrintedMenu(bool closeWindow)
        {
            try
            {
                Mouse.OverrideCursor = Cursors.Wait;

                // A null Id marks a record not yet stored, so the creation stamp is set only then,
                // while the update stamp is set on every save.
                if (CurrentPrintedMenu.Id == null)
                {
                    CurrentPrintedMenu.DateAdded = DateTime.Now;
                    CurrentPrintedMenu.AddedBy = _userName;
                }

                CurrentPrintedMenu.DateUpdated = DateTime.Now;
                CurrentPrintedMenu.UpdatedBy = _userName;
                CurrentPrintedMenu.SortOrder = SortOrder == PrintMenuSortOrder.Alphabetical ? "Alphabetical" : "Tap Number";
                CurrentPrintedMenu.ContainerType = ItemType == ItemTypes.Tap ? "Keg" : "Bottle/Can";
                // The menu's beverage list is rebuilt from scratch out of the ticked checkboxes,
                // so unticking a type removes it.
                CurrentPrintedMenu.SupportedBeverageTypes.Clear();
                foreach (var availableBeverage in AvailableBeverageTypes)
                {
                    if (availableBeverage.Selected)
                        CurrentPrintedMenu.SupportedBeverageTypes.Add(
                            new Common.Models.SupportedBeverageType {BeverageType = availableBeverage.BeverageType});
                }
                // Event pricing without a selected event is switched off; in that branch EventId
                // and EventName keep whatever values they already had.
                if (CurrentPrintedMenu.UseEventPricing && SelectedEvent != null)
                {
                    CurrentPrintedMenu.EventId = SelectedEvent.Id;
                    CurrentPrintedMenu.EventName = SelectedEvent.EventName;
                }
                else
                {
                    CurrentPrintedMenu.UseEventPricing = false;
                }


                // A synchronous post, so any failure surfaces here as an exception and is handled
                // by the catch below.
                _dashboardService.CallDashboardPostMethodSync("PrintedMenu", CurrentPrintedMenu);

            }
            catch (Exception ex)
            {
                Log.Error( "Error Saving Printed Menu",ex);
                // Clearing the flag keeps the window open after an error so the user's edits are
                // not lost.
                closeWindow = false;
                MessageBox.Show("Error Saving Printed Menu: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            finally
            {
                Mouse.OverrideCursor = null;
                if (closeWindow)
                {
                    // Setting true and then false raises two change notifications and leaves the
                    // property false, ready for the next save.
                    CloseWindow = true;
                    CloseWindow = false;
                }
            }
        }

        /// <summary>
        /// Runs the external report designer on the temp definition file and loads the edited
        /// result into the menu; the result is stored only when Save is run afterwards.
        /// </summary>
        private void DesignPrintedMenu()
        {
            try
            {
                Mouse.OverrideCursor = Cursors.Wait;
                // The definitions folder sits beside the running assembly, not in the current
                // directory.
                string startupPath = Directory.GetParent(Assembly.GetExecutingAssembly().Location).FullName;
                string defnFilePath = Path.Combine(startupPath, "PrintMenuDefinitions");

                if (string.IsNullOrEmpty(CurrentPrintedMenu.MenuDesignTemplate))
                {
                    // With no saved design, the shipped default definition overwrites any temp
                    // file left from an earlier session (overwrite is true).
                    File.Copy(defnFilePath+ "\\PrintMenuReportDefinition.trdx", "c:\\temp\\PrintMenuReportDefinition.trdx",true);
                }

                Directory.SetCurrentDirectory(defnFilePath);


                var info = new ProcessStartInfo
                    {
                        CreateNoWindow = false,
                        UseShellExecute = true,
                        FileName = "Telerik.ReportDesigner.exe",
                        WindowStyle = ProcessWindowStyle.Normal,
                        Arguments = "c:\\temp\\PrintMenuReportDefinition.trdx"
                    };
               
                // Start the process with the info we specified.
                // Call WaitForExit and then the using statement will close.
                using (Process exeProcess = Process.Start(info))
                {
                  
                    // Blocks the UI thread until the designer is closed, so the file is read back
                    // only after the user has finished editing it.
                    exeProcess.WaitForExit();
                }


                string tdiDefnFilePath = "C:\\temp";
                Directory.SetCurrentDirectory(tdiDefnFilePath);
                // The relative name resolves in C:\temp because the previous line made it the
                // current directory.
                TextReader tr = new StreamReader("PrintMenuReportDefinition.trdx");
                using (tr)
                {
                    string check = tr.ReadToEnd();
                    CurrentPrintedMenu.MenuDesignTemplate = check;
                }

                // There is no finally block, so the cursor is reset separately on the success path
                // and in the catch.
                Mouse.OverrideCursor = null;
            }
            catch (Exception ex)
            {
                Mouse.OverrideCursor = null;
                Log.Error( "Error Launching Menu Designer",ex);
                MessageBox.Show("Error Launching Menu Designer: " + ex.Message, "SelnoNia", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }
    }
}
