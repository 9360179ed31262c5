/*
 * Backs a screen for editing one winery. The selected winery and the full producer list arrive as
 * mediator messages, handled by GotoWinery and SetWineryList. Five dialogs edit per-culture
 * translations of the name, country, region, subregion and appellation. SaveWinery posts the
 * winery through the dashboard service and broadcasts it to other colleagues. ChangeLogo pads the
 * chosen image to a 200x200 PNG, uploads it and stores the returned URL. GotoWinery needs to have
 * set Winery before any command runs, and SetWineryList needs to have arrived before a new winery
 * is saved.
 */
using ZalroDex.Common;
using ZalroDex.Common.Models;
using ZalroDex.Common.Models.WineModels;
using ZalroDex.Operation.Controls;
using ZalroDex.Operation.LocalState;
using ZalroDex.Operation.Models;
using ZalroDex.Operation.Utilities;
using ZalroDex.Services.ServiceInterfaces;
using log4net;
using log4net.Config;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using WPF.MVVMFramework.Common;
using WPF.MVVMFramework.Services.CommonServices;
using WPF.MVVMFramework.Services.Contracts;
using WPF.MVVMFramework.ViewModelLocator;

namespace ZalroDex.Operation.ViewModels.WineViewModels
{
    /// <summary>
    /// Exported under the string key WineryViewModel, so the framework's locator can resolve it by
    /// that name.
    /// </summary>
    [ExportViewModel("WineryViewModel")]
    public class WineryViewModel : NotifyPropertyChangedBase
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(WineryViewModel));

        private readonly IDashboardService _dashboardService;

        private readonly IMediator _mediator;

        private readonly CurrentLocalState _currentLocalState;

        /// <summary>
        /// Every producer known to the screen, from the "selectbeverageproducerlist" message;
        /// SaveWinery reads it only to reject a duplicate name for a winery that has no Id yet.
        /// </summary>
        private List<BeverageProducer> _wineries;

        private Winery _winery;

        /// <summary>
        /// Set to true when a winery is selected and to false as soon as a save starts; nothing
        /// else in this class sets it back to true.
        /// </summary>
        private bool _canSave;

        /// <summary>
        /// The composition container supplies both services; the mediator registration below is
        /// what connects the message sink methods.
        /// </summary>
        [ImportingConstructor]
        public WineryViewModel(IDashboardService dashboardService, IMediator mediator)
        {
            // Loads the log4net settings from a file named after the executable, resolved against
            // the process's current directory.
            XmlConfigurator.Configure(new FileInfo("ZalroDex.Operation.exe.log4net"));
            _dashboardService = dashboardService;
            // Puts the injected dashboard service into admin mode before this view model makes any
            // call through it.
            _dashboardService.IsAdminMode = true;
            _mediator = mediator;
            // Registering this instance lets the mediator route messages to the methods tagged
            // with MediatorMessageSink.
            _mediator.Register(this);

            // Supplies the store location, whose DefaultCultureOverride the edit dialogs read, and
            // the current user, whose name and Id SaveWinery stamps.
            _currentLocalState = CurrentLocalState.GetCurrentLocalState();

            KegSizes = new KegSizes();
            KegCouplers = new KegCouplers();

            EditCultureSpecificNameCommand = new DelegateCommand(EditCultureSpecificName);
            EditCultureSpecificCountryCommand = new DelegateCommand(EditCultureSpecificCountry);
            EditCultureSpecificRegionCommand = new DelegateCommand(EditCultureSpecificRegion);
            EditCultureSpecificSubRegionCommand = new DelegateCommand(EditCultureSpecificSubRegion);
            EditCultureSpecificAppellationCommand = new DelegateCommand(EditCultureSpecificAppellation);
            SaveWineryCommand = new DelegateCommand(SaveWinery);
            ChangeLogoCommand = new DelegateCommand(ChangeLogo);
            ClearLogoCommand = new DelegateCommand(ClearLogo);
        }

        public DelegateCommand EditCultureSpecificNameCommand { get; set; }

        public DelegateCommand EditCultureSpecificCountryCommand { get; set; }

        public DelegateCommand EditCultureSpecificRegionCommand { get; set; }

        public DelegateCommand EditCultureSpecificSubRegionCommand { get; set; }

        public DelegateCommand EditCultureSpecificAppellationCommand { get; set; }

        public DelegateCommand SaveWineryCommand { get; set; }

        public DelegateCommand ChangeLogoCommand { get; set; }

        public DelegateCommand ClearLogoCommand { get; set; }

        /// <summary>
        /// Setting this raises a change for the whole object; methods that only change nested
        /// fields raise the same notification by hand so bindings re-read them.
        /// </summary>
        public Winery Winery
        {
            get
            {
                return _winery;
            }

            set
            {
                _winery = value;
                OnPropertyChanged(() => Winery);
            }
        }

        public bool CanSave
        {
            get
            {
                return _canSave;
            }

            set
            {
                _canSave = value;
                OnPropertyChanged(() => CanSave);
            }
        }

        public KegSizes KegSizes { get; private set; }

        public KegCouplers KegCouplers { get; private set; }

        /// <summary>
        /// Receives the winery picked elsewhere under the "selectbeverageproducerWine" key and
        /// enables saving for it.
        /// </summary>
        [MediatorMessageSink("selectbeverageproducerWine", ParameterType = typeof(Winery))]
        public void GotoWinery(Winery winery)
        {
            Winery = winery;

            CanSave = true;
        }

        [MediatorMessageSink("selectbeverageproducerlist", ParameterType = typeof(List<BeverageProducer>))]
        public void SetWineryList(List<BeverageProducer> beverageProducers)
        {
            _wineries = beverageProducers;
        }

        /// <summary>
        /// Copies the stored name translations into editable rows, shows them in a dialog and, on
        /// OK, writes the filtered rows back; the other four edit methods follow the same steps for
        /// their own dictionaries.
        /// </summary>
        private void EditCultureSpecificName()
        {
            var names = new System.Collections.ObjectModel.ObservableCollection<CultureSpecificValue>();
            foreach (var oName in Winery.CultureSpecificWineryNames)
            {
                names.Add(new CultureSpecificValue { Culture = oName.Key, Value = oName.Value });
            }

            // Adds a blank row for the store's default culture override when no row has that
            // culture yet. Example: stored {fr: X} with override "de" gives rows fr=X and
            // de=(empty). If the user leaves de empty, the filter below drops it again.
            if (!string.IsNullOrEmpty(_currentLocalState.StoreLocation.DefaultCultureOverride) && names.All(en => en.Culture != _currentLocalState.StoreLocation.DefaultCultureOverride))
            {
                names.Add(new CultureSpecificValue { Culture = _currentLocalState.StoreLocation.DefaultCultureOverride, Value = string.Empty });
            }

            // The trimmed base name is passed to the dialog alongside the rows; only the rows are
            // read back.
            var nameWindow = new CultureSpecificNameWindow { DefaultName = Winery.WineryName.Trim(), CultureSpecificNames = names };
            if (nameWindow.ShowDialog() == true)
            {
                // Rows with an empty culture or value are discarded. When two rows share a
                // culture, the later row's value is kept. Closing the dialog without OK leaves the stored
                // names unchanged.
                Winery.CultureSpecificWineryNames = nameWindow.CultureSpecificNames.Where(cs => !string.IsNullOrEmpty(cs.Culture) && !string.IsNullOrEmpty(cs.Value))
                                            .GroupBy(cs => cs.Culture).ToDictionary(g => g.Key, g => g.Last().Value);
            }
        }

        /// <summary>
        /// Same steps as EditCultureSpecificName, applied to the country translations, with the
        /// trimmed Country passed as the default.
        /// </summary>
        private void EditCultureSpecificCountry()
        {
            var names = new System.Collections.ObjectModel.ObservableCollection<CultureSpecificValue>();
            foreach (var oName in Winery.CultureSpecificCountryNames)
            {
                names.Add(new CultureSpecificValue { Culture = oName.Key, Value = oName.Value });
            }

            if (!string.IsNullOrEmpty(_currentLocalState.StoreLocation.DefaultCultureOverride) && names.All(en => en.Culture != _currentLocalState.StoreLocation.DefaultCultureOverride))
            {
                names.Add(new CultureSpecificValue { Culture = _currentLocalState.StoreLocation.DefaultCultureOverride, Value = string.Empty });
            }

            var nameWindow = new CultureSpecificNameWindow { DefaultName = Winery.Country.Trim(), CultureSpecificNames = names };
            if (nameWindow.ShowDialog() == true)
            {
                Winery.CultureSpecificCountryNames = nameWindow.CultureSpecificNames.Where(cs => !string.IsNullOrEmpty(cs.Culture) && !string.IsNullOrEmpty(cs.Value))
                                            .GroupBy(cs => cs.Culture).ToDictionary(g => g.Key, g => g.Last().Value);
            }
        }

        /// <summary>
        /// Same steps for region translations, with the trimmed Region passed as the default.
        /// </summary>
        private void EditCultureSpecificRegion()
        {
            var names = new System.Collections.ObjectModel.ObservableCollection<CultureSpecificValue>();
            foreach (var oName in Winery.CultureSpecificRegionNames)
            {
                names.Add(new CultureSpecificValue { Culture = oName.Key, Value = oName.Value });
            }

            if (!string.IsNullOrEmpty(_currentLocalState.StoreLocation.DefaultCultureOverride) && names.All(en => en.Culture != _currentLocalState.StoreLocation.DefaultCultureOverride))
            {
                names.Add(new CultureSpecificValue { Culture = _currentLocalState.StoreLocation.DefaultCultureOverride, Value = string.Empty });
            }

            var nameWindow = new CultureSpecificNameWindow { DefaultName = Winery.Region.Trim(), CultureSpecificNames = names };
            if (nameWindow.ShowDialog() == true)
            {
                Winery.CultureSpecificRegionNames = nameWindow.CultureSpecificNames.Where(cs => !string.IsNullOrEmpty(cs.Culture) && !string.IsNullOrEmpty(cs.Value))
                                            .GroupBy(cs => cs.Culture).ToDictionary(g => g.Key, g => g.Last().Value);
            }
        }

        /// <summary>
        /// Same steps for subregion translations, with the trimmed Subregion passed as the default.
        /// </summary>
        private void EditCultureSpecificSubRegion()
        {
            var names = new System.Collections.ObjectModel.ObservableCollection<CultureSpecificValue>();
            foreach (var oName in Winery.CultureSpecificSubregionNames)
            {
                names.Add(new CultureSpecificValue { Culture = oName.Key, Value = oName.Value });
            }

            if (!string.IsNullOrEmpty(_currentLocalState.StoreLocation.DefaultCultureOverride) && names.All(en => en.Culture != _currentLocalState.StoreLocation.DefaultCultureOverride))
            {
                names.Add(new CultureSpecificValue { Culture = _currentLocalState.StoreLocation.DefaultCultureOverride, Value = string.Empty });
            }

            var nameWindow = new CultureSpecificNameWindow { DefaultName = Winery.Subregion.Trim(), CultureSpecificNames = names };
            if (nameWindow.ShowDialog() == true)
            {
                Winery.CultureSpecificSubregionNames = nameWindow.CultureSpecificNames.Where(cs => !string.IsNullOrEmpty(cs.Culture) && !string.IsNullOrEmpty(cs.Value))
                                            .GroupBy(cs => cs.Culture).ToDictionary(g => g.Key, g => g.Last().Value);
            }
        }

        /// <summary>
        /// Same steps for appellation translations, with the trimmed Appellation passed as the
        /// default.
        /// </summary>
        private void EditCultureSpecificAppellation()
        {
            var names = new System.Collections.ObjectModel.ObservableCollection<CultureSpecificValue>();
            foreach (var oName in Winery.CultureSpecificAppelationNames)
            {
                names.Add(new CultureSpecificValue { Culture = oName.Key, Value = oName.Value });
            }

            if (!string.IsNullOrEmpty(_currentLocalState.StoreLocation.DefaultCultureOverride) && names.All(en => en.Culture != _currentLocalState.StoreLocation.DefaultCultureOverride))
            {
                names.Add(new CultureSpecificValue { Culture = _currentLocalState.StoreLocation.DefaultCultureOverride, Value = string.Empty });
            }

            var nameWindow = new CultureSpecificNameWindow { DefaultName = Winery.Appellation.Trim(), CultureSpecificNames = names };
            if (nameWindow.ShowDialog() == true)
            {
                Winery.CultureSpecificAppelationNames = nameWindow.CultureSpecificNames.Where(cs => !string.IsNullOrEmpty(cs.Culture) && !string.IsNullOrEmpty(cs.Value))
                                            .GroupBy(cs => cs.Culture).ToDictionary(g => g.Key, g => g.Last().Value);
            }
        }

        /// <summary>
        /// A winery with no Id is rejected if its trimmed name matches an existing producer name,
        /// ignoring case. Example: new "  Oak Hill " against existing "oak hill" shows the warning
        /// and nothing is saved. A blank or whitespace name falls through both branches silently.
        /// Otherwise the winery is normalised, stamped, posted and broadcast.
        /// </summary>
        public void SaveWinery()
        {
            if (string.IsNullOrEmpty(Winery.Id) && _wineries.Any(br => br.ProducerName.ToLowerInvariant() == Winery.WineryName.ToLowerInvariant().Trim()))
            {
                MessageBox.Show("A Winery with that name already exists", "Wineries", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            else if (!string.IsNullOrWhiteSpace(Winery.WineryName))
            {
                // Cleared before the post, so a second save on the same winery stays disabled
                // until GotoWinery runs again.
                CanSave = false;
                // Example: "acme" becomes "@acme"; "@acme" and an empty handle are left as they
                // are.
                if (!string.IsNullOrEmpty(Winery.TwitterName) && !Winery.TwitterName.StartsWith("@"))
                    Winery.TwitterName = "@" + Winery.TwitterName;

                Winery.WineryName = Winery.WineryName.Trim();

                // The audit fields record the current local user and the local machine time.
                Winery.UpdatedBy = _currentLocalState.CurrentUser.DisplayName;
                Winery.UpdatedById = _currentLocalState.CurrentUser.Id;
                Winery.DateUpdated = DateTime.Now;

                // The post runs synchronously on the calling thread, so the notifications below
                // are sent only after it returns.
                _dashboardService.CallDashboardPostMethodSync("Winery", Winery);

                OnPropertyChanged(() => Winery);
                // Other colleagues receive the updated winery under the "updatebeverageproducer"
                // key.
                _mediator.NotifyColleagues("updatebeverageproducer", Winery);
            }
        }

        /// <summary>
        /// The Id becomes part of the uploaded file's key, so a winery that was never saved is
        /// stopped here.
        /// </summary>
        private void ChangeLogo()
        {
            if (Winery.Id == null)
            {
                MessageBox.Show("The Winery must be saved before a logo can be added", "Image Upload", MessageBoxButton.OK,
                               MessageBoxImage.Warning);
                return;
            }

            var uploadImageControl = new UploadImageControl();
            if (uploadImageControl.ShowDialog() == true)
            {
                var fileName = uploadImageControl.imageFileName.Text;
                // The path comes from the dialog's text box as typed, so it is checked before any
                // reading starts.
                if (!File.Exists(fileName))
                {
                    MessageBox.Show("Unknown Image File", "Events", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
                else
                {
                    // Inserts "x_" after the last backslash, placing the resized copy beside the
                    // source. Example: C:\img\logo.png gives C:\img\x_logo.png; a name with no
                    // backslash gives idx -1, so "logo.png" becomes "x_logo.png".
                    var idx = fileName.LastIndexOf('\\');
                    var resizedFile = fileName.Insert(idx + 1, "x_");

                    // The wait cursor is cleared after the try/catch, whether the upload succeeded
                    // or an exception was caught.
                    Mouse.OverrideCursor = Cursors.Wait;
                    try
                    {
                        var bytes = File.ReadAllBytes(fileName);

                        // Pad mode fits the image inside 200x200 while keeping its aspect ratio
                        // and fills the spare area with the transparent background, then encodes
                        // it as PNG.
                        var format = new ImageProcessor.Imaging.Formats.PngFormat() { Quality = 100 };
                        var dimensions = new System.Drawing.Size(200, 200);
                        using (var inStream = new MemoryStream(bytes))
                        {
                            using (var outStream = new MemoryStream())
                            {
                                using (var imageFactory = new ImageProcessor.ImageFactory(false))
                                {
                                    imageFactory.Load(inStream)
                                                .BackgroundColor(Color.Transparent)
                                                .Resize(new ImageProcessor.Imaging.ResizeLayer(dimensions, ImageProcessor.Imaging.ResizeMode.Pad))
                                                .Format(format)
                                                .Save(outStream);
                                }
                                // File.WriteAllBytes overwrites any earlier x_ file at the same
                                // path.
                                File.WriteAllBytes(resizedFile, outStream.ToArray());
                            }
                        }

                        // The extension is taken from the chosen file's name, not from the PNG
                        // output. Example: a .jpg source for Id 42 is uploaded under the key
                        // 42.jpg.
                        var objFileInfo = new FileInfo(resizedFile);
                        var uploader = new S3FileUpload();
                        // The URL returned by the upload replaces the stored logo URL; it is not
                        // persisted until SaveWinery posts the winery.
                        Winery.LogoImageUrl = uploader.UploadFile(resizedFile, "exampleproducerlogos", Winery.Id + objFileInfo.Extension);
                        OnPropertyChanged(() => Winery);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("Error uploading file:" + ex.Message, "Image Upload", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    Mouse.OverrideCursor = null;
                }
            }
        }

        /// <summary>
        /// Only clears the URL on the in-memory winery; the dashboard service sees the change only
        /// through a later SaveWinery.
        /// </summary>
        private void ClearLogo()
        {
            Winery.LogoImageUrl = null;
            OnPropertyChanged(() => Winery);
        }
    }
}
