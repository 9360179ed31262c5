/*
 * Edits one CBD beverage maker record on a WPF admin screen. The record and the list of known
 * producers arrive through mediator message sinks. Commands then let the user edit translated
 * names and locations, save the record, and replace or clear its logo. GotoCBDBeverageMaker must
 * have run before any command, since every command reads CBDBeverageMaker. SetCBDBeverageMakerList
 * must have run before saving a new record, because the duplicate-name check reads that list.
 * Saving posts the record to the dashboard service and then broadcasts it to the other mediator
 * colleagues.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Input;
using WPF.MVVMFramework.Common;
using WPF.MVVMFramework.Services.CommonServices;
using WPF.MVVMFramework.Services.Contracts;
using WPF.MVVMFramework.ViewModelLocator;
using ZalroDex.Common.Models;
using ZalroDex.Common.Models.CBDBeverageModels;
using ZalroDex.Operation.Models;
using ZalroDex.Operation.Utilities;
using log4net;
using ZalroDex.Services.ServiceInterfaces;
using System.ComponentModel.Composition;
using ZalroDex.Operation.LocalState;

namespace ZalroDex.Operation.ViewModels.CBDBeverageViewModels
{
    [ExportViewModel("CBDBeverageMakerViewModel")]
    public class CBDBeverageMakerViewModel : NotifyPropertyChangedBase
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(CBDBeverageMakerViewModel));
        private readonly IDashboardService _dashboardService;
        private readonly IMediator _mediator;
        private readonly CurrentLocalState _currentLocalState;
        /// <summary>
        /// Producer list received from "selectbeverageproducerlist"; SaveCBDBeverageMaker reads it
        /// only to reject a name that is already taken by another producer.
        /// </summary>
        private List<BeverageProducer> _cbdBeverageMakers;
        private CBDBeverageMaker _CBDBeverageMaker;
        /// <summary>
        /// Set to true when a record arrives and to false once a save starts; in this code only a
        /// newly received record sets it back to true.
        /// </summary>
        private bool _canSave;

        #region - Command Properties

        public DelegateCommand EditCultureSpecificNameCommand
        {
            get;
            set;
        }

        public DelegateCommand EditCultureSpecificLocationCommand
        {
            get;
            set;
        }

        public DelegateCommand SaveCBDBeverageMakerCommand
        {
            get;
            set;
        }

        public DelegateCommand ChangeLogoCommand
        {
            get;
            set;
        }

        public DelegateCommand ClearLogoCommand
        {
            get;
            set;
        }

        #endregion

        #region - Properties

        public CBDBeverageMaker CBDBeverageMaker
        {
            get { return _CBDBeverageMaker; }
            set
            {
                _CBDBeverageMaker = value;
                OnPropertyChanged(() => CBDBeverageMaker);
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

        public KegSizes KegSizes { get; private set;}

        public KegCouplers KegCouplers { get; private set; }

        #endregion

        #region - Constructors

        [ImportingConstructor]
        public CBDBeverageMakerViewModel(IDashboardService dashboardService,
            IMediator mediator)
        {
            // The log4net configuration file is resolved against the current working directory and
            // is reloaded every time this view model is constructed.
            log4net.Config.XmlConfigurator.Configure(new FileInfo("ZalroDex.Operation.exe.log4net"));

            _dashboardService = dashboardService;
            // Constructing this view model switches the shared dashboard service into admin mode.
            _dashboardService.IsAdminMode = true;

            _mediator = mediator;
            // Registration is what routes the mediator messages to the MediatorMessageSink methods
            // below.
            _mediator.Register(this);
            _currentLocalState = CurrentLocalState.GetCurrentLocalState();
            

            KegSizes = new KegSizes();
            KegCouplers = new KegCouplers();

            EditCultureSpecificNameCommand = new DelegateCommand(EditCultureSpecificName);
            EditCultureSpecificLocationCommand = new DelegateCommand(EditCultureSpecificLocation);
            SaveCBDBeverageMakerCommand = new DelegateCommand(SaveCBDBeverageMaker);

            ChangeLogoCommand = new DelegateCommand(ChangeLogo);
            ClearLogoCommand = new DelegateCommand(ClearLogo);
        }

        #endregion

        #region - Message Sinks

        /// <summary>
        /// Receives the record to edit and enables saving for it.
        /// </summary>
        [MediatorMessageSink("selectbeverageproducerCBD Beverage", ParameterType = typeof(CBDBeverageMaker))]
        public void GotoCBDBeverageMaker(CBDBeverageMaker cbdBeverageMaker)
        {
            CBDBeverageMaker = cbdBeverageMaker;
            CanSave = true;
        }

        [MediatorMessageSink("selectbeverageproducerlist", ParameterType = typeof(List<BeverageProducer>))]
        public void SetCBDBeverageMakerList(List<BeverageProducer> beverageProducers)
        {
            _cbdBeverageMakers = beverageProducers;
        }

        #endregion

        #region - CBD Beverage Maker Methods

        /// <summary>
        /// Copies the stored culture-to-name pairs into editable rows and shows them in a dialog
        /// next to the trimmed default name. When the store's default culture override is set and
        /// has no row yet, an empty row is added for it. For example, stored {"fr": "X"} with
        /// override "de" gives rows fr="X" and de="". If "de" is left empty, the filter on OK drops
        /// it again.
        /// </summary>
        private void EditCultureSpecificName()
        {
            var cultures = new ObservableCollection<CultureSpecificValue>();
            foreach (var cultureSpecificName in CBDBeverageMaker.CultureSpecificCBDBeverageMakerNames)
            {
                cultures.Add(new CultureSpecificValue { Culture = cultureSpecificName.Key, Value = cultureSpecificName.Value });
            }

            if (!string.IsNullOrEmpty(_currentLocalState.StoreLocation.DefaultCultureOverride) && cultures.All(en => en.Culture != _currentLocalState.StoreLocation.DefaultCultureOverride))
            {
                cultures.Add(new CultureSpecificValue { Culture = _currentLocalState.StoreLocation.DefaultCultureOverride, Value = string.Empty });
            }

            var win = new Controls.CultureSpecificNameWindow
                      {
                          DefaultName = CBDBeverageMaker.CBDBeverageMakerName.Trim(),
                          CultureSpecificNames = cultures
                      };
            if(win.ShowDialog() == true)
            {
                // Only rows with both a culture and a value are kept, the last of two rows that
                // share a culture. Cancelling leaves the existing translations
                // untouched.
                CBDBeverageMaker.CultureSpecificCBDBeverageMakerNames = win.CultureSpecificNames.Where(cs => !string.IsNullOrEmpty(cs.Culture) && !string.IsNullOrEmpty(cs.Value)).GroupBy(cs => cs.Culture).ToDictionary(g => g.Key, g => g.Last().Value);
            }
        }

        /// <summary>
        /// Works the same way as EditCultureSpecificName, but on the location text and its
        /// per-culture translations.
        /// </summary>
        private void EditCultureSpecificLocation()
        {
            var cultures = new ObservableCollection<CultureSpecificValue>();
            foreach (var cultureSpecificName in CBDBeverageMaker.CultureSpecificLocationNames)
            {
                cultures.Add(new CultureSpecificValue { Culture = cultureSpecificName.Key, Value = cultureSpecificName.Value });
            }

            if (!string.IsNullOrEmpty(_currentLocalState.StoreLocation.DefaultCultureOverride) && cultures.All(en => en.Culture != _currentLocalState.StoreLocation.DefaultCultureOverride))
            {
                cultures.Add(new CultureSpecificValue { Culture = _currentLocalState.StoreLocation.DefaultCultureOverride, Value = string.Empty });
            }

            var win = new Controls.CultureSpecificNameWindow
                      {
                          DefaultName = CBDBeverageMaker.Location.Trim(),
                          CultureSpecificNames = cultures
                      };
            if(win.ShowDialog() == true)
            {
                // Uses the same rule as the name dialog: blank rows are dropped, and of two rows
                // with the same culture the last one wins.
                CBDBeverageMaker.CultureSpecificLocationNames = win.CultureSpecificNames.Where(cs => !string.IsNullOrEmpty(cs.Culture) && !string.IsNullOrEmpty(cs.Value)).GroupBy(cs => cs.Culture).ToDictionary(g => g.Key, g => g.Last().Value);
            }
        }

        public void SaveCBDBeverageMaker()
        {
            // The check runs only for records without an Id, meaning new ones. It compares
            // lowercase names, trimming only the new one, so a new "Acme " is rejected when "acme"
            // exists.
            if (string.IsNullOrEmpty(CBDBeverageMaker.Id) && _cbdBeverageMakers.Any(br => br.ProducerName.ToLowerInvariant() == CBDBeverageMaker.CBDBeverageMakerName.ToLowerInvariant().Trim()))
            {
                MessageBox.Show("A CBD Beverage Maker with that name already exists", "CBD Beverage Maker", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            // A name that is empty or only whitespace skips the save without any message.
            if (!string.IsNullOrWhiteSpace(CBDBeverageMaker.CBDBeverageMakerName))
            {
                CanSave = false;
                // Adds the handle prefix when it is missing, so "brewer" becomes "@brewer"; an
                // empty handle is left as it is.
                if (!string.IsNullOrEmpty(CBDBeverageMaker.TwitterName) && !CBDBeverageMaker.TwitterName.StartsWith("@")) CBDBeverageMaker.TwitterName = "@" + CBDBeverageMaker.TwitterName;
                CBDBeverageMaker.CBDBeverageMakerName = CBDBeverageMaker.CBDBeverageMakerName.Trim();

                // Stamps the current user and local time on the record just before posting, so the
                // posted copy carries the audit fields.
                CBDBeverageMaker.UpdatedBy = _currentLocalState.CurrentUser.DisplayName;
                CBDBeverageMaker.UpdatedById = _currentLocalState.CurrentUser.Id;
                CBDBeverageMaker.DateUpdated = DateTime.Now;
                _dashboardService.CallDashboardPostMethodSync("CBDBeverageMaker", CBDBeverageMaker);
                // Raised because fields inside the record changed while the reference stayed the
                // same, so bindings would not refresh otherwise.
                OnPropertyChanged(() => CBDBeverageMaker);
                // Other colleagues receive the updated record only after the post call has
                // returned.
                _mediator.NotifyColleagues("updatebeverageproducer", CBDBeverageMaker);
            }
        }

        #endregion

        #region - Beverage Maker Logo

        private void ChangeLogo()
        {
            // The upload key is built from the Id, so a record that has never been saved cannot
            // receive a logo.
            if(CBDBeverageMaker.Id == null)
            {
                MessageBox.Show("The CBD Beverage Maker must be saved before a logo can be added", "Image Upload", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            var browseDialog = new Controls.UploadImageControl();
            if(browseDialog.ShowDialog() == true)
            {
                var fileName = browseDialog.imageFileName.Text;

                if(!File.Exists(fileName))
                {
                    MessageBox.Show("Unknown Image File", "Events", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return;
                }

                // Inserts "x_" after the last backslash, so "C:\img\logo.png" becomes
                // "C:\img\x_logo.png". Without a backslash, LastIndexOf returns -1 and the prefix
                // goes at index 0, giving "x_logo.png" relative to the working directory.
                var transformFileName = fileName.LastIndexOf('\\');
                var resultFileName = fileName.Insert(transformFileName + 1, "x_");
                // Shows the wait cursor during the upload; it is reset after the try/catch whether
                // the upload succeeds or fails.
                Mouse.OverrideCursor = Cursors.Wait;
                try
                {
                    var imageFile = File.ReadAllBytes(fileName);
                    ImageProcessor.Imaging.Formats.ISupportedImageFormat format = new ImageProcessor.Imaging.Formats.PngFormat { Quality = 100 };
                    var size = new System.Drawing.Size(200, 200);

                    using (var inStream = new MemoryStream(imageFile))
                    {
                        using (var outStream = new MemoryStream())
                        {
                            using (ImageProcessor.ImageFactory imageFactory = new ImageProcessor.ImageFactory())
                            {
                                // Pad mode fits the image inside 200 by 200 while keeping its
                                // aspect ratio, and fills the leftover area with the transparent
                                // background.
                                imageFactory.Load(inStream)
                                    .BackgroundColor(System.Drawing.Color.Transparent)
                                    .Resize(new ImageProcessor.Imaging.ResizeLayer(size, ImageProcessor.Imaging.ResizeMode.Pad))
                                    .Format(format)
                                    .Save(outStream);
                            }
                            // The resized PNG bytes are written to the "x_" file beside the
                            // source, and that file, not the original, is what gets uploaded.
                            File.WriteAllBytes(resultFileName, outStream.ToArray());
                        }
                    }
                    var fileToUpload = new FileInfo(resultFileName);

                    var s3Uploader = new S3FileUpload();
                    // The object key is the record Id plus the extension of the written file, so
                    // each upload for the same record and extension targets the same key. The URL
                    // is assigned only once UploadFile returns.
                    CBDBeverageMaker.LogoImageUrl = s3Uploader.UploadFile(resultFileName, "selnoniaproducerlogos", CBDBeverageMaker.Id + fileToUpload.Extension);
                    OnPropertyChanged(() => CBDBeverageMaker);
                }
                catch(Exception ex)
                {
                    // A failure in reading, resizing, writing or uploading lands here, and
                    // LogoImageUrl keeps its previous value.
                    MessageBox.Show("Error uploading file:" + ex.Message, "Image Upload", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                Mouse.OverrideCursor = null;
            }
        }

        /// <summary>
        /// Clears the logo URL on the record in memory only; posting happens only through
        /// SaveCBDBeverageMaker.
        /// </summary>
        private void ClearLogo()
        {
            CBDBeverageMaker.LogoImageUrl = null;
            OnPropertyChanged(() => CBDBeverageMaker);
        }

        #endregion
    }
}
