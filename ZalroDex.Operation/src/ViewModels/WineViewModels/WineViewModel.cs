/*
 * Edits one wine in a WPF window, loaded by mediator messages from other views and saved back
 * through the dashboard service. GotoWinery starts a new wine for a winery, and GotoWine opens an
 * existing one; one of them must run before any command, since every handler reads Wine.
 * WineVarietal holds the editable varietal rows and has its CollectionChanged wired to recompute
 * VarietalTotal, and SaveWine validates that total before writing the rows back into Wine. The
 * grape varietal and winery lists come back through dashboard callbacks, and these are called
 * again when the varietal or winery dialogs report an update. A save sets CloseWindow true and
 * then false so the view can close.
 */
using ZalroDex.Operation.Controls;
using ZalroDex.Operation.LocalState;
using ZalroDex.Operation.Models;
using ZalroDex.Operation.Views.WineViews;
using ZalroDex.Operation.Utilities;
using ZalroDex.Common.Models;
using ZalroDex.Common.Models.WineModels;
using ZalroDex.Services.ServiceInterfaces;
using ImageProcessor;
using ImageProcessor.Imaging;
using ImageProcessor.Imaging.Formats;
using log4net;
using log4net.Config;
using Microsoft.Win32;
using MoreLinq;
using WPF.MVVMFramework.Common;
using WPF.MVVMFramework.Services.CommonServices;
using WPF.MVVMFramework.Services.Contracts;
using WPF.MVVMFramework.ViewModelLocator;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace ZalroDex.Operation.ViewModels.WineViewModels
{
    /// <summary>
    /// Exported to the view-model locator under this key, and the ImportingConstructor lets MEF
    /// supply the dashboard service and the mediator.
    /// </summary>
    [ExportViewModel("WineViewModel")]
    public class WineViewModel : NotifyPropertyChangedBase
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(WineViewModel));
        private readonly IDashboardService _dashboardService;
        private readonly IMediator _mediator;
        private readonly CurrentLocalState _currentLocalState;
        private List<Beverage> _wineProducerWines;
        private WineryWindow _wineryWindow;
        private GrapeVarietalWindow _grapeVarietalWindow;
        private Winery _selectedWinery;
        private Wine _wine;
        private Winery _winery;
        private ObservableCollection<VarietalMakeup> _wineVarietal;
        private bool _okToEditVarietal;
        private ObservableCollection<int> _whiteWineColors;
        private ObservableCollection<int> _redWineColors;
        private double _varietalTotal;
        private ObservableCollection<GrapeVarietal> _grapeVarietals;
        private VarietalMakeup _selectedWineVarietal;
        private Winery _collaboratingWinery;
        private ObservableCollection<Winery> _collaboratingWineries;
        private ObservableCollection<Winery> _wineries;
        private bool _collaboratingWineryListLoaded;
        private bool _collaboratingWineProducerEditingAllowed;
        private bool _canSave;
        private bool _companyManaged;
        private bool _closeWindow;

        [ImportingConstructor]
        public WineViewModel(IDashboardService dashboardService, IMediator mediator)                      
        {
            // The path is relative, so the log4net configuration file is looked up against the
            // process's current directory.
            XmlConfigurator.Configure(new System.IO.FileInfo("ZalroDex.Operation.exe.log4net"));
            _dashboardService = dashboardService;
            _dashboardService.IsAdminMode = true;
            _mediator = mediator;
             // Registering lets the mediator deliver messages to the MediatorMessageSink methods
             // below; without it GotoWinery, GotoWine, SetWineProducerList and the update handlers
             // would never run.
             _mediator.Register(this);

            // Supplies the user stamped on new and saved records, the company compared in GotoWine
            // and the store location read by EditCultureSpecificName.
            _currentLocalState = CurrentLocalState.GetCurrentLocalState();


            // Each command wraps a handler that reads Wine, so the commands assume GotoWinery or
            // GotoWine has already set it.
            NewWineVarietalCommand = new DelegateCommand(NewWineVarietal);
            EditWineVarietalCommand = new DelegateCommand(EditWineVarietal);
            EditCultureSpecificNameCommand = new DelegateCommand(EditCultureSpecificName);
            SaveCommand = new DelegateCommand(SaveWine);
            ChangeLogoCommand = new DelegateCommand(ChangeLogo);
            ClearLogoCommand = new DelegateCommand(ClearLogo);
            NewWineProducerCommand = new DelegateCommand(NewWinery);
            EditWineProducerCommand = new DelegateCommand(EditWinery);
            SetStandardColorCommand = new DelegateCommand<RoutedEventArgs>(SetStandardColor);
            UpdateVarietalTotalCommand = new DelegateCommand(UpdateVarietalTotal);

            // Both lists are requested with false, so their callbacks only fill GrapeVarietals and
            // Wineries and do not try to reselect anything.
            GetStyles(false);
            GetWineries(false);

            // Swatch values for the standard color buttons; SetStandardColor reads the clicked
            // value back from the element's DataContext and stores it unchanged in Wine.Color.
            WhiteWineColors = new ObservableCollection
            <int> {16776917,
                    16776840,
                    16776708,
                    16708718,
                    16637761,
                    16098566,
                    14055697,
                    14055697 };
            
            RedWineColors = new ObservableCollection<int> { 11798620,
                13697880,
                13897746,
                11022617,
                10767640,
                10107930};

            // Starts empty, so a new wine saves with an empty collaborator list; GotoWine replaces
            // it for an existing wine.
            CollaboratingWineries = new ObservableCollection
            <Winery>();
         }
        public DelegateCommand NewWineVarietalCommand { get; set; }
        public DelegateCommand EditWineVarietalCommand { get; set; }
        public DelegateCommand EditCultureSpecificNameCommand { get; set; }
        public DelegateCommand SaveCommand { get; set; }
        public DelegateCommand<RoutedEventArgs> SetStandardColorCommand { get; set; }
        public DelegateCommand ChangeLogoCommand { get; set; }
        public DelegateCommand ClearLogoCommand { get; set; }
        public DelegateCommand NewWineProducerCommand { get; set; }
        public DelegateCommand EditWineProducerCommand { get; set; }
        public DelegateCommand UpdateVarietalTotalCommand { get;  set; }
        /// <summary>
        /// Setting a wine recomputes the total from the current WineVarietal, which GotoWinery and
        /// GotoWine replace right afterwards, recomputing again.
        /// </summary>
        public Wine Wine
        {
            get { return _wine; }
            set
            {
                _wine = value;
                OnPropertyChanged(() => Wine);
                RecalculateVarietalTotal(this,null);
            }
        }
        public Winery Winery
        {
            get { return _winery; }
            set
            {
                _winery = value;
                OnPropertyChanged(() => Winery);
            }
        }
        /// <summary>
        /// The setter does not attach the CollectionChanged handler, so each caller adds
        /// RecalculateVarietalTotal itself after assigning.
        /// </summary>
        public ObservableCollection<VarietalMakeup> WineVarietal
        {
            get { return _wineVarietal; }
            set
            {
                _wineVarietal = value;
                OnPropertyChanged(() => WineVarietal);
                RecalculateVarietalTotal(this,null);
            }
        }
        public bool OkToEditVarietal
        {
            get { return _okToEditVarietal; }
            set
            {
                _okToEditVarietal = value;
                OnPropertyChanged(() => OkToEditVarietal);
            }
        }
        public ObservableCollection<int> WhiteWineColors
        {
            get { return _whiteWineColors; }
            set
            {
                _whiteWineColors = value;
                OnPropertyChanged(() => WhiteWineColors);
            }
        }
        public ObservableCollection<int> RedWineColors
        {
            get { return _redWineColors; }
            set
            {
                _redWineColors = value;
                OnPropertyChanged(() => RedWineColors);
            }
        }
        /// <summary>
        /// Derived from WineVarietal by RecalculateVarietalTotal rather than kept up to date row by
        /// row.
        /// </summary>
        public double VarietalTotal
        {
            get { return _varietalTotal; }
            set
            {
                _varietalTotal = value;
                OnPropertyChanged(() => VarietalTotal);
            }
        }
        public StyleColors StyleColors { get; private set; }
        public ObservableCollection<GrapeVarietal> GrapeVarietals
        {
            get { return _grapeVarietals; }
            set
            {
                _grapeVarietals = value;
                OnPropertyChanged(() => GrapeVarietals);
            }
        }
        public VarietalMakeup SelectedWineVarietal
        {
            get { return _selectedWineVarietal; }
            set
            {
                _selectedWineVarietal = value;
                OnPropertyChanged(() => SelectedWineVarietal);
                // True only for a selection whose name exactly matches an unlocked grape varietal;
                // a selected "Merlot" row with an unlocked "Merlot" grape gives true, while a null
                // selection, no match or a locked match gives false.
                OkToEditVarietal = _selectedWineVarietal != null && GrapeVarietals.Any(gv => gv.Name == _selectedWineVarietal.Varietal && !gv.LockedForEditing)   ;
            }
        }
        public Winery CollaboratingWinery
        {
            get { return _collaboratingWinery; }
            set
            {
                _collaboratingWinery = value;
                OnPropertyChanged(() => CollaboratingWinery);
                // Clearing the selection, or choosing a locked winery, also turns editing off.
                CollaboratingWineProducerEditingAllowed = CollaboratingWinery != null && !CollaboratingWinery.LockedForEditing;
            }
        }
        public ObservableCollection<Winery> CollaboratingWineries
        {
            get { return _collaboratingWineries; }
            set
            {
                _collaboratingWineries = value;
                OnPropertyChanged(() => CollaboratingWineries);
            }
        }
        public ObservableCollection<Winery> Wineries
        {
            get { return _wineries; }
            set
            {
                _wineries = value;
                OnPropertyChanged(() => Wineries);
            }
        }
        /// <summary>
        /// Set once the winery list has arrived, so the view can tell a loaded empty list from one
        /// still pending.
        /// </summary>
        public bool CollaboratingWineryListLoaded
        {
            get { return _collaboratingWineryListLoaded; }
            set
            {
                _collaboratingWineryListLoaded = value;
                OnPropertyChanged(() => CollaboratingWineryListLoaded);
            }
        }
        public bool CollaboratingWineProducerEditingAllowed
        {
            get { return _collaboratingWineProducerEditingAllowed; }
            set
            {
                _collaboratingWineProducerEditingAllowed = value;
                OnPropertyChanged(() => CollaboratingWineProducerEditingAllowed);
            }
        }
        /// <summary>
        /// Turned on by GotoWinery and GotoWine once a wine is loaded.
        /// </summary>
        public bool CanSave
        {
            get { return _canSave; }
            set { _canSave = value;
                OnPropertyChanged(() => CanSave);
            }
        }
        /// <summary>
        /// Set only in GotoWine, so a new wine started by GotoWinery leaves it as it was.
        /// </summary>
        public bool CompanyManaged
        {
            get { return _companyManaged; }
            set
            {
                _companyManaged = value;
                OnPropertyChanged(() => CompanyManaged);
            }
        }
        /// <summary>
        /// Pulsed by SaveWine, so each successful save raises a change to true.
        /// </summary>
        public bool CloseWindow
        {
            get { return _closeWindow; }
            set
            {
                _closeWindow = value;
                OnPropertyChanged(() => CloseWindow);
            }
        }
        /// <summary>
        /// Requests every grape varietal; the callback sorts them into GrapeVarietals and passes
        /// the flag along to SetWineVarietals.
        /// </summary>
        private void GetStyles(bool updateWineVarietal)
        {
            _dashboardService.CallDashboardGetMethod("GrapeVarietal", typeof(IEnumerable<GrapeVarietal>),
                (o) => { SetWineVarietals((IEnumerable<GrapeVarietal>)o, updateWineVarietal); },"");
        }
        private void SetWineVarietals(IEnumerable<GrapeVarietal> grapeVarietals,bool updateWineVarietal)
        {
            // A new collection is assigned rather than the old one refilled, so bindings see a
            // single property change.
            GrapeVarietals = new ObservableCollection<GrapeVarietal>(grapeVarietals.OrderBy(b=>b.Name));

}
        [MediatorMessageSink("selectbeverageproducerWine", ParameterType = typeof(Winery))]
        public void GotoWinery(Winery winery)
        {
            // Once a wine is open, this message comes from this editor's own New/Edit Winery.
            if (Wine != null) return;
            Winery = winery;
            // The new wine takes its producer and location from the winery, so it starts in the
            // same country, region, subregion and appellation; Id stays empty, which SaveWine and
            // ChangeLogo read as not yet saved.
            var wine = new Wine() {Winery = Winery, BeverageProducer = Winery, BeverageProducerId = Winery.Id, BeverageType = "Wine", Country = Winery.Country, CountryId = Winery.CountryId,
                Region = Winery.Region, RegionId = Winery.RegionId, Subregion = Winery.Subregion,
                    SubregionId = Winery.SubregionId, Appellation = Winery.Appellation, AppellationId = Winery.AppellationId};
            // Creation stamps come from the current user and the local clock.
            wine.AddedBy = _currentLocalState.CurrentUser.DisplayName;
            wine.AddedById = _currentLocalState.CurrentUser.Id;
            wine.DateAdded = DateTime.Now;
            Wine = wine;

            // Starts with no rows, so the total is 0 and the save is refused until varietals are
            // added.
            WineVarietal = new ObservableCollection<VarietalMakeup>();
            // Attached after the assignment because the WineVarietal setter does not attach it.
            WineVarietal.CollectionChanged += RecalculateVarietalTotal;
            // Clearing it also sets CollaboratingWineProducerEditingAllowed to false through its
            // setter.
            CollaboratingWinery = null;
            CanSave = true;
        }
        [MediatorMessageSink("selectbeveragelist", ParameterType = typeof(List<Beverage>))]
        public void SetWineProducerList(List<Beverage> producerBeverages)
        {
            // Holds the producer's existing beverages, which SaveWine checks new names against.
            _wineProducerWines = producerBeverages;
        }
        [MediatorMessageSink("selectbeverageWine", ParameterType = typeof(Wine))]
        public void GotoWine(Wine wine)
        {
            Wine = wine;
            // The rows are copied into a new collection, but they are the same VarietalMakeup
            // objects, so edits inside a row reach the wine's own rows at once, while adds and
            // removes wait for the save.
            WineVarietal = new ObservableCollection<VarietalMakeup>(Wine.Varietal);
            WineVarietal.CollectionChanged += RecalculateVarietalTotal;
            // Only collaborators that are Winery instances go into the editable list, and SaveWine
            // writes back exactly what this list holds.
            CollaboratingWineries = new ObservableCollection<Winery>(wine.Collaborators.OfType<Winery>());
            CanSave = true;
            // True for a super user, or when the current company owns the wine's producer.
            CompanyManaged = _currentLocalState.CurrentUser.IsSuperUser || _currentLocalState.CurrentCompanyId ==
                wine.BeverageProducer.CompanyId;
        }
        /// <summary>
        /// Lets the view ask for a fresh total after an edit inside a row, which raises no
        /// CollectionChanged.
        /// </summary>
        private void UpdateVarietalTotal()
        {
            RecalculateVarietalTotal(this,null);
        }
        /// <summary>
        /// Serves both as the CollectionChanged handler and as a direct call with null arguments;
        /// it never reads its arguments.
        /// </summary>
        private void RecalculateVarietalTotal(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Percentages without a value count as 0, e.g. rows of 60, 40 and null give 100. A
            // null collection gives 0. Rows without a varietal are left out, as the save drops them.
            VarietalTotal = WineVarietal == null ? 0 : WineVarietal.Where(wv => !string.IsNullOrEmpty(wv.Varietal)).Sum(wv => wv.Percentage.GetValueOrDefault());
         }
        private void GetWineries(bool updateWinery)
        {
            // Requests every winery; the callback sorts them and, when the flag is set, tries to
            // reselect the winery saved in the winery dialog.
            _dashboardService.CallDashboardGetMethod("Winery", typeof(IEnumerable<Winery>),
                (o) => { SetWineries((IEnumerable<Winery>)o, updateWinery); }, "");
        }
        private void SetWineries(IEnumerable<Winery> softDrinkMakers, bool updateWinery)
        {

            Wineries  = new ObservableCollection<Winery>(softDrinkMakers.OrderBy(b=> b.WineryName)  );
            CollaboratingWineryListLoaded = true;
            // try to reselect
            if (updateWinery && _selectedWinery != null)
            {
                // A saved winery that has an Id is selected as the object itself; one without an
                // Id is matched by name instead.
                if (_selectedWinery.Id != null)
                {
                    CollaboratingWinery = _selectedWinery;
                }
                else
                {
                    // Among equal names, the last one in the name-sorted list is taken; OrderBy is
                    // stable, so of two wineries with the same name this is the one the service
                    // returned later.
                    var matchingWinery = Wineries.LastOrDefault(s => s.WineryName == _selectedWinery.WineryName);
                    if (matchingWinery != null)
                    {
                        CollaboratingWinery = matchingWinery;
                    }

                }
            }

            // Once the list has been refreshed after a save, the winery dialog is closed if it is
            // still open.
            if ((_wineryWindow != null) && (_wineryWindow.IsVisible))
            {
                _wineryWindow.Close();

            }


        }
        private void EditCultureSpecificName()
        {
            var cultureSpecificValues = new ObservableCollection<CultureSpecificValue>();
            // Each translated name becomes an editable culture and value row for the dialog.
            foreach (var cultureSpecificWineName in Wine.CultureSpecificWineNames)
            {
                cultureSpecificValues.Add(new CultureSpecificValue
                {
                    Culture = cultureSpecificWineName.Key,
                    Value = cultureSpecificWineName.Value
                });
            }
            //include the override default if needed
            if (!String.IsNullOrEmpty(_currentLocalState.StoreLocation.DefaultCultureOverride) &&
                cultureSpecificValues.All(
                    en => en.Culture != _currentLocalState.StoreLocation.DefaultCultureOverride))
            {
                // A blank row for the store's default culture override is added only when no row
                // has that culture yet, so the user can fill it in.
                cultureSpecificValues.Add(new CultureSpecificValue
                {
                    Culture = _currentLocalState.StoreLocation.DefaultCultureOverride,
                    Value = string.Empty
                });
            }
            // The dialog shows the trimmed wine name as the default name.
            var dlg = new CultureSpecificNameWindow
            {
                DefaultName = Wine.WineName.Trim(),
                CultureSpecificNames = cultureSpecificValues
            };
            // ShowDialog returns a nullable bool, and only true applies the rows; cancelling or
            // closing the dialog keeps the old translations.
            var result = dlg.ShowDialog();
            if (result == true)
            {
                // Only rows with both a culture and a value are kept, so clearing a value removes
                // that translation. Of a repeated culture, the last row is kept.
                Wine.CultureSpecificWineNames = dlg.CultureSpecificNames
                    .Where(cs => !String.IsNullOrEmpty(cs.Culture) && !String.IsNullOrEmpty(cs.Value))
                    .GroupBy(cs => cs.Culture).ToDictionary(g => g.Key, g => g.Last().Value);

            }
        }


        private void SaveWine()
        {
            // Checks run in order, and the first one that fails shows a warning and stops the
            // save.
            if (string.IsNullOrWhiteSpace(Wine.WineName))
            {
                // Whitespace-only names are refused as well as empty ones.
                MessageBox.Show("A Wine must have a name", "Wine", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            else
            if (string.IsNullOrEmpty(Wine.Id) && _wineProducerWines.Any(brb => brb.BeverageName.ToLowerInvariant() == Wine.WineName.ToLowerInvariant().Trim()))
            {
                // Reached only for a new wine whose trimmed name matches a listed beverage name
                // regardless of case; " Reserve " against an existing "RESERVE" is refused.
                MessageBox.Show("A Wine with that name already exists", "Wine", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            else
            if (WineVarietal.Count == 0)
            {
                // A list made only of unnamed rows passes this check but totals 0 and fails the
                // next one.
                MessageBox.Show("A Wine must have a varietal specified", "Wine", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            // Edits within a row do not update the total, so it is worked out again here.
            RecalculateVarietalTotal(this, null);
            // The test is exact, so 60 and 40 pass, while 60 and 39.5 give 99.5 and are refused.
            if (VarietalTotal != 100.0)
            {
                MessageBox.Show("A Wine's varietals must add up to 100%", "Wine", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // The handler is detached while the rows are written back, and it is attached again
            // only if the post fails.
            WineVarietal.CollectionChanged -= RecalculateVarietalTotal;

            if (!string.IsNullOrWhiteSpace(Wine.WineName))
            {
                Wine.WineName = Wine.WineName.Trim();
                // Rows with no varietal name are dropped here; the validated total left them out.
                Wine.Varietal = WineVarietal.Where(wv => !string.IsNullOrEmpty(wv.Varietal)).ToList();
                // Collaborators are stored as a new list of the base producer type, or as an empty
                // list when there is no collection.
                Wine.Collaborators = CollaboratingWineries == null ? new List<BeverageProducer>() : CollaboratingWineries.ToList<BeverageProducer>();
                // Update stamps are set on every save, for new wines as well as existing ones.
                Wine.UpdatedBy = _currentLocalState.CurrentUser.DisplayName;
                Wine.UpdatedById = _currentLocalState.CurrentUser.Id;
                Wine.DateUpdated = DateTime.Now;
                // The post is synchronous, so the notification and close below happen only after
                // it returns.
                // A new beverage gets its Id, in the backend's form, before it is posted, so the program knows it.
                if (string.IsNullOrEmpty(Wine.Id)) Wine.Id = MongoDB.Bson.ObjectId.GenerateNewId().ToString();
                // A failed save is shown, and the window stays open.
                if (!_dashboardService.CallDashboardPostMethodSync("Wine", Wine))
                {
                    MessageBox.Show("Error Saving Wine", "Wine", MessageBoxButton.OK, MessageBoxImage.Error);
                    WineVarietal.CollectionChanged += RecalculateVarietalTotal;
                    return;
                }
                // After a successful post the view is refreshed and other views get the saved wine
                // through "updatebeverage".
                OnPropertyChanged(() => Wine);
                _mediator.NotifyColleagues("updatebeverage", Wine);
                // Setting true and then false gives the view a change on every save and leaves the
                // flag ready for the next one.
                CloseWindow = true;
                CloseWindow = false;
            }

        }
        private void ChangeLogo()
        {
            // A new wine has no Id until it is saved, and the upload below names the file after
            // that Id.
            if (Wine.Id == null)

            {
                MessageBox.Show("The Wine must be saved before a logo can be added", "Image Upload", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            var uploadImageControl = new UploadImageControl();
            var result = uploadImageControl.ShowDialog();
            if (result == true)
            {
                // The path is read from the dialog's file name text box.
                var fileName = uploadImageControl.imageFileName.Text;

                if (!System.IO.File.Exists(fileName))

                {
                    MessageBox.Show("Unknown Image File", "Events", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
                else
                {
                    // The preview name puts "x_" before the file name, so C:\img\logo.png becomes
                    // C:\img\x_logo.png; with no backslash, LastIndexOf gives -1 and the prefix
                    // goes at the start.
                    var lastSlash = fileName.LastIndexOf('\\');
                    var PreviewfileName = fileName.Insert(lastSlash + 1, "x_");
                    // The wait cursor is reset after the try block, on success and on failure
                    // alike.
                    Mouse.OverrideCursor = Cursors.Wait;
                    //resize image to fit on a menu
                    try
                    {
                        byte[] bytes = System.IO.File.ReadAllBytes(fileName);
                        // The output is a PNG at quality 100, padded into a 200 by 200 box
                        // centered on a transparent background, so the whole image fits and
                        // nothing is cropped.
                        ISupportedImageFormat format = new PngFormat { Quality = 100 };
                        System.Drawing.Size size = new System.Drawing.Size(200, 200);
                        using (MemoryStream inStream = new MemoryStream(bytes))
                        {
                            using (MemoryStream outStream = new MemoryStream())
                            {
                                using (ImageFactory imageFactory = new ImageFactory())
                                {
                                    // Load, resize, set the format and quality and save an image.
                                    imageFactory.Load(inStream)
                                        .BackgroundColor(Color.Transparent)
                                        .Resize(new ResizeLayer(size, anchorPosition: AnchorPosition.Center, resizeMode: ImageProcessor.Imaging.ResizeMode.Pad))
                                        .Format(format)
                                        .Save(outStream);
                                }
                                // The resized image is written next to the source, and
                                // File.WriteAllBytes replaces any earlier preview of the same
                                // name.
                                System.IO.File.WriteAllBytes(PreviewfileName, outStream.ToArray());
                            }
                        }

                        // The upload key is the wine's Id followed by the preview file's
                        // extension, and the value returned by the upload becomes LogoImageUrl.
                        var file = new System.IO.FileInfo(PreviewfileName);
                        var s3FileUpload = new S3FileUpload();
                        // Store in s3
                        Wine.LogoImageUrl = s3FileUpload.UploadFile(PreviewfileName, "samplebeveragelogos",
                            Wine.Id + file.Extension);


                       
                        // Raised so bindings on the wine, such as the logo, read the new URL.
                        OnPropertyChanged(() => Wine);
                    }
                    catch (Exception ex)

                    {
                        // Any failure while reading, resizing, writing or uploading is shown; an
                        // error thrown before the assignment leaves LogoImageUrl unchanged.
                        MessageBox.Show("Error uploading file:" + ex.Message, "Image Upload", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    Mouse.OverrideCursor = null;

                }

            }



        }
        private void ClearLogo()
        {
            // Only the URL on the wine is cleared, and it is stored on the next save.
            Wine.LogoImageUrl = null;
            OnPropertyChanged(() => Wine);
        }

        private void NewWineVarietal()
        {
            // A new grape varietal stamped with the current user goes to the varietal dialog by
            // mediator message; the window is created before the message is sent and shown modally
            // after it.
            var grapeVarietal = new GrapeVarietal
            { AddedBy = _currentLocalState.CurrentUser.DisplayName, AddedById = _currentLocalState.CurrentUser.Id, DateAdded = DateTime.Now };
            _grapeVarietalWindow = new GrapeVarietalWindow();
            _mediator.NotifyColleagues("selectbeveragestyle", grapeVarietal);
            _grapeVarietalWindow.ShowDialog();

        }
        private void EditWineVarietal()
        {
            // The grape is found by the selected row's name; if none matches, no dialog opens.
            var grapeVarietal = GrapeVarietals.FirstOrDefault(gv => gv.Name == SelectedWineVarietal.Varietal);
            if (grapeVarietal != null)
            {
                _grapeVarietalWindow = new GrapeVarietalWindow();
                _mediator.NotifyColleagues("selectbeveragestyle", grapeVarietal);
                _grapeVarietalWindow.ShowDialog();
            }
        }
        [MediatorMessageSink("updatebeveragestyle", ParameterType = typeof(GrapeVarietal))]
        public void StyleUpdated(GrapeVarietal grapeVarietal)
        {
            // Reloads the grape varietal list after the varietal dialog reports a save.
            GetStyles(true);
        }
        [MediatorMessageSink("updatebeverageproducer", ParameterType = typeof(Winery))]
        public void WineryUpdated(Winery winery)
        {
            // Remembered so that SetWineries can reselect this winery once the reloaded list
            // arrives.
            _selectedWinery = winery;
            GetWineries(true);
        }
        public void NewWinery()
        {
            // The dialog gets the full winery list first, then a new winery stamped with the
            // current user; this class's own GotoWinery also receives that message and returns
            // early because a wine is already open.
            var newWinery = new Winery
            { AddedBy = _currentLocalState.CurrentUser.DisplayName, AddedById = _currentLocalState.CurrentUser.Id, DateAdded = DateTime.Now };
            _wineryWindow = new WineryWindow();
            _mediator.NotifyColleagues("selectbeverageproducerlist", Wineries.ToList<BeverageProducer>());
            _mediator.NotifyColleagues("selectbeverageproducerWine", newWinery);
            _wineryWindow.ShowDialog();
        }
        public void EditWinery()
        {
            // Sends the currently selected collaborating winery, which may be null, after the full
            // list.
            _wineryWindow = new WineryWindow();
            _mediator.NotifyColleagues("selectbeverageproducerlist", Wineries.ToList<BeverageProducer>());
            _mediator.NotifyColleagues("selectbeverageproducerWine", CollaboratingWinery);
            _wineryWindow.ShowDialog();
        }

        private void SetStandardColor(RoutedEventArgs e)
        {
            // The clicked element's DataContext must be one of the swatch ints, since it is cast
            // straight to int and stored as the wine's color.
            var color = (int)((FrameworkElement)e.Source).DataContext;
            Wine.Color = color;
            OnPropertyChanged(() => Wine);
        }
    }
}
