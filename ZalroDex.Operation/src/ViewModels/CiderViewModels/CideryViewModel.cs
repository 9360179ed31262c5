/*
 * Edits one cidery record for its bound view. The cidery arrives through the
 * "selectbeverageproducerCider" mediator message and the list of existing producers through
 * "selectbeverageproducerlist". SaveCidery needs that list and does nothing until it has been
 * received. Per-culture names and locations are edited in dialogs, and a logo is resized to PNG,
 * written next to the source file and uploaded. The value the upload returns is stored as
 * LogoImageUrl but is posted only by a later SaveCidery. Saving posts the cidery through the
 * synchronous call and sends "updatebeverageproducer" to other colleagues.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using ZalroDex.Common.Models;
using ZalroDex.Common.Models.CiderModels;
using ZalroDex.Operation.Controls;
using ZalroDex.Operation.LocalState;
using ZalroDex.Operation.Models;
using ZalroDex.Operation.Utilities;
using ZalroDex.Services.ServiceInterfaces;
using ImageProcessor;
using ImageProcessor.Imaging;
using ImageProcessor.Imaging.Formats;
using log4net;
using log4net.Config;
using WPF.MVVMFramework;
using WPF.MVVMFramework.Common;
using WPF.MVVMFramework.Services.CommonServices;
using WPF.MVVMFramework.Services.Contracts;
using WPF.MVVMFramework.ViewModelLocator;
#endregion

namespace ZalroDex.Operation.ViewModels.CiderViewModels
{
    [ExportViewModel("CideryViewModel")]
    public class CideryViewModel : NotifyPropertyChangedBase
    {
        static readonly ILog Log = LogManager.GetLogger(typeof(CideryViewModel));
        private readonly IDashboardService _dashboardService;
        private readonly IMediator _mediator;
        private readonly CurrentLocalState _currentLocalState;

        /// <summary>
        /// Set only by SetCideryList; while it is null, SaveCidery returns at once.
        /// </summary>
        private List<BeverageProducer> _cideries;
        private Cidery _cidery;
        private bool _canSave;
 
        [ImportingConstructor]
        public CideryViewModel(IDashboardService dashboardService, IMediator mediator)
        {
            XmlConfigurator.Configure(new FileInfo("ZalroDex.Operation.exe.log4net"));
            _dashboardService = dashboardService;
            // Turns on admin mode on the injected dashboard service as soon as this view model is
            // built.
            _dashboardService.IsAdminMode = true;
            _mediator = mediator;
            _mediator.Register(this);

            _currentLocalState = CurrentLocalState.GetCurrentLocalState();

            // Created once and exposed read-only for the view to bind to.
            KegSizes = new KegSizes();
            KegCouplers = new KegCouplers();
            EditCultureSpecificNameCommand = new DelegateCommand(EditCultureSpecificName);
            EditCultureSpecificLocationCommand = new DelegateCommand(EditCultureSpecificLocation);
            SaveCideryCommand = new DelegateCommand(SaveCidery);
            ChangeLogoCommand = new DelegateCommand(ChangeLogo);
            ClearLogoCommand = new DelegateCommand(ClearLogo);
        }

        public DelegateCommand EditCultureSpecificNameCommand { get; set; }
        public DelegateCommand EditCultureSpecificLocationCommand { get; set; }
        public DelegateCommand SaveCideryCommand { get; set; }
        public DelegateCommand ChangeLogoCommand { get; set; }
        public DelegateCommand ClearLogoCommand { get; set; }

        public Cidery Cidery
        {
            get { return _cidery;}
            set
            {
                _cidery = value;
                OnPropertyChanged(() => Cidery);
            }
        }

        public bool CanSave
        {
            get { return _canSave; }
            set
            {
                _canSave = value;
                OnPropertyChanged(() => CanSave);
            }
        }

        public KegSizes KegSizes { get; private set; }
        public KegCouplers KegCouplers { get; private set; }

       
        [MediatorMessageSink("selectbeverageproducerCider", ParameterType = typeof(Cidery))]
        public void GotoCidery(Cidery cidery)
        {
            Cidery = cidery;

            // Selecting a cidery re-enables saving after SaveCidery cleared CanSave.
            CanSave = true;
        }

        [MediatorMessageSink("selectbeverageproducerlist", ParameterType = typeof(List<BeverageProducer>))]
        public void SetCideryList(List<BeverageProducer> beverageProducers)
        {
            // Keeps the list reference as given, so later duplicate-name checks see its contents
            // as they are at save time.
            _cideries = beverageProducers;
        }
     
        /// <summary>
        /// Shows the per-culture names in a dialog. The store's default override culture gets a
        /// blank row when it has no entry yet. On OK, rows with an empty culture or value are
        /// dropped, so an untouched blank row is not saved. Of two rows with the same culture,
        /// the last one is kept. Cancel leaves the names unchanged.
        /// </summary>
        private void EditCultureSpecificName()
        {
            ObservableCollection<CultureSpecificValue> cvalues =
                new ObservableCollection<CultureSpecificValue>();

            foreach (KeyValuePair<string, string> item in Cidery.CultureSpecificCideryNames)
            {
                cvalues.Add(new CultureSpecificValue {Culture = item.Key, Value = item.Value});
            }

            if (!string.IsNullOrEmpty(_currentLocalState.StoreLocation.DefaultCultureOverride) &&
                cvalues.All(en => en.Culture != _currentLocalState.StoreLocation.DefaultCultureOverride))
            {
                cvalues.Add(new CultureSpecificValue
                {
                    Culture = _currentLocalState.StoreLocation.DefaultCultureOverride,
                    Value = string.Empty
                });
            }

            var cultureSpecificCideryName = new CultureSpecificNameWindow
            {
                DefaultName = Cidery.CideryName.Trim(),
                CultureSpecificNames = cvalues
            };

            if (cultureSpecificCideryName.ShowDialog() == true)
            {
                Cidery.CultureSpecificCideryNames = cultureSpecificCideryName.CultureSpecificNames
                        .Where(cs => !String.IsNullOrEmpty(cs.Culture) && !String.IsNullOrEmpty(cs.Value))
                        .GroupBy(cs=>cs.Culture).ToDictionary(g=>g.Key, g=>g.Last().Value);
            }
        }

        /// <summary>
        /// Same dialog flow as EditCultureSpecificName, applied to CultureSpecificLocationNames,
        /// with the trimmed Location as the default text.
        /// </summary>
        private void EditCultureSpecificLocation()
        {
            ObservableCollection<CultureSpecificValue> cvalues =
                new ObservableCollection<CultureSpecificValue>();
            foreach (KeyValuePair<string, string> item in Cidery.CultureSpecificLocationNames)
            {
                cvalues.Add(new CultureSpecificValue {Culture = item.Key, Value = item.Value});
            }

            if (!String.IsNullOrEmpty(_currentLocalState.StoreLocation.DefaultCultureOverride) &&
                cvalues.All(en => en.Culture != _currentLocalState.StoreLocation.DefaultCultureOverride))
            {
                cvalues.Add(new CultureSpecificValue
                {
                    Culture = _currentLocalState.StoreLocation.DefaultCultureOverride,
                    Value = String.Empty
                });
            }

            var cultureSpecificCideryLocation = new CultureSpecificNameWindow
                                                    {
                                                        DefaultName = Cidery.Location.Trim(),
                                                        CultureSpecificNames = cvalues
                                                    };

            if (cultureSpecificCideryLocation.ShowDialog() == true)
            {
                Cidery.CultureSpecificLocationNames = cultureSpecificCideryLocation.CultureSpecificNames
                        .Where(cs => !String.IsNullOrEmpty(cs.Culture) && !String.IsNullOrEmpty(cs.Value))
                        .GroupBy(cs=>cs.Culture).ToDictionary(g=>g.Key, g=>g.Last().Value);
            }
        }

        public void SaveCidery()
        {
            // Returns without any message when no producer list has been received.
            if (_cideries == null) return;
            // Only new cideries, those with an empty Id, are checked for a clashing name. Case is
            // ignored and the entered name is trimmed but stored names are not, so "  North
            // Orchard " matches an existing "north orchard".
            if (String.IsNullOrEmpty(Cidery.Id) &&
                _cideries.Any(cr => cr.ProducerName.ToLowerInvariant() == Cidery.CideryName.ToLowerInvariant().Trim()))
            {
                MessageBox.Show("A Cidery with that name already exists", "Cideries", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }
            // An empty or whitespace-only name skips the save without a message.
            if (!string.IsNullOrWhiteSpace(Cidery.CideryName))
            {
                CanSave = false;
                // For example, "myhandle" becomes "@myhandle"; an empty handle or one already
                // starting with "@" is left as is.
                if (!String.IsNullOrEmpty(Cidery.TwitterName) && !Cidery.TwitterName.StartsWith("@"))
                    Cidery.TwitterName = "@" + Cidery.TwitterName;
                // Trimmed before posting so the saved name carries no surrounding spaces.
                Cidery.CideryName = Cidery.CideryName.Trim();
                Cidery.UpdatedBy = _currentLocalState.CurrentUser.DisplayName;
                Cidery.UpdatedById = _currentLocalState.CurrentUser.Id;
                Cidery.DateUpdated = DateTime.Now;
                _dashboardService.CallDashboardPostMethodSync("Cidery", Cidery);
                OnPropertyChanged(() => Cidery);

                _mediator.NotifyColleagues("updatebeverageproducer", Cidery);
            }
        }

        private void ChangeLogo()
        {
            // Only a null Id blocks the upload, because the Id is used below as the uploaded
            // file's name.
            if (Cidery.Id == null)
            {
                MessageBox.Show("The Cidery must be saved before a logo can be added", "Image Upload",
                                     MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            var dialog = new UploadImageControl();

            if (dialog.ShowDialog() == true)
            {
                string fileName = dialog.imageFileName.Text;
                string directory;
                // A missing file only shows a message and leaves the logo unchanged.
                if (!File.Exists(fileName))
                {
                    MessageBox.Show("Unknown Image File", "Events", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
                else  // file is valid, get it
                {
                    // The resized copy is written beside the source with "x_" before its file
                    // name, e.g. C:\logos\farm.jpg gives C:\logos\x_farm.jpg. With no backslash
                    // the index is -1, so the prefix goes at the start. The variable named
                    // directory holds this full file path.
                    int index = fileName.LastIndexOf('\\');
                    directory = fileName.Insert(index + 1, "x_");

                    // The wait cursor is reset after the try/catch, so it is cleared after both
                    // success and failure.
                    Mouse.OverrideCursor = Cursors.Wait;
                    try
                    {
                        byte[] photoBytes = File.ReadAllBytes(fileName);

                        // The output is encoded as PNG at quality 100 whatever the input format.
                        ISupportedImageFormat format = new PngFormat {Quality = 100};

                        // Resize it to fit a 200x200 square
                        var size = new System.Drawing.Size(200, 200);

                        // Load, resize, set the format and quality and save an image.
                        using (var inStream = new MemoryStream(photoBytes))
                        {
                            using (var outStream = new MemoryStream())
                            {
                                // EXIF data from the source is not carried into the resized image.
                                using (var imageFactory = new ImageFactory(preserveExifData: false))
                                {
                                    // Load, resize, set the format and quality and save an image.
                                    imageFactory.Load(inStream)
                                        .BackgroundColor(System.Drawing.Color.Transparent)
                                        .Resize(new ResizeLayer(size))
                                        .Format(format)
                                        .Save(outStream);
                                }

                                File.WriteAllBytes(directory, outStream.ToArray());
                            }
                        }

                        var finfo = new FileInfo(directory);

                        var s3FileUpload = new S3FileUpload();

                        // The upload key is the cidery Id plus the extension of the written path,
                        // which keeps the source file's extension; Id "c42" with farm.jpg gives
                        // "c42.jpg". The value UploadFile returns becomes LogoImageUrl.
                        Cidery.LogoImageUrl = s3FileUpload.
                            UploadFile(directory, "selnoniaproducerlogos", Cidery.Id + finfo.Extension);

                        OnPropertyChanged(() => Cidery);
                       
                    }
                    catch (Exception ex)
                    {
                        // A failure while reading, resizing, writing or uploading is reported
                        // here, and LogoImageUrl keeps its previous value.
                        MessageBox.Show("Error uploading file:" + ex.Message, "Image Upload",
                                        MessageBoxButton.OK, MessageBoxImage.Hand);
                    }

                    Mouse.OverrideCursor = null;
                }
            }
        }

        private void ClearLogo()
        {
            // Clears the logo only on the local object; the service sees the change with the next
            // SaveCidery.
            Cidery.LogoImageUrl = null;
            OnPropertyChanged(() => Cidery);

        }
    }
}
