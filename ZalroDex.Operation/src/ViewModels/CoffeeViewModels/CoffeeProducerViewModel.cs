/*
 * Edits one coffee producer record chosen elsewhere in the application and writes it back through
 * the dashboard service. The mediator delivers the producer to edit and the list of all beverage
 * producers. That list is used only on save, to reject a new producer whose name already exists.
 * Saving normalizes the name and the handle, stamps the current user and the time, posts
 * synchronously, and then announces the update over the mediator. A logo change needs a producer
 * with an Id: the picked image is shrunk to a padded 200 by 200 PNG and uploaded, and the returned
 * URL is stored on the producer.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Input;
using ZalroDex.Common.Models;
using ZalroDex.Common.Models.CoffeeModels;
using ZalroDex.Operation.Controls;
using ZalroDex.Operation.LocalState;
using ZalroDex.Operation.Models;
using ZalroDex.Operation.Utilities;
using ZalroDex.Services.ServiceInterfaces;
using WPF.MVVMFramework.Common;
using WPF.MVVMFramework.Services.CommonServices;
using WPF.MVVMFramework.Services.Contracts;
using WPF.MVVMFramework.ViewModelLocator;
using Size = System.Drawing.Size;
using ImageProcessor;
using ImageProcessor.Imaging;
using ImageProcessor.Imaging.Formats;
using System.Windows;
using log4net;
using log4net.Config;

namespace ZalroDex.Operation.ViewModels.CoffeeViewModels
{
    [ExportViewModel("CoffeeProducerViewModel")]
    public class CoffeeProducerViewModel : NotifyPropertyChangedBase
    {
        private readonly IDashboardService _dashboardService;
        private readonly IMediator _mediator;
        private readonly CurrentLocalState _currentLocalState;
        private List<BeverageProducer> _coffeeProducers;
        private CoffeeProducer _coffeeProducer;
        private bool _canSave;
        private static readonly ILog Log = LogManager.GetLogger(typeof(CoffeeProducerViewModel));

        [ImportingConstructor]
        public CoffeeProducerViewModel(IDashboardService dashboardService, IMediator mediator)
        {
            // Loads log4net settings from the named file, resolved against the current working
            // directory, each time an instance is built.
            XmlConfigurator.Configure(new System.IO.FileInfo("ZalroDex.Operation.exe.log4net"));
            _dashboardService = dashboardService;
            // Building this view model switches the injected dashboard service into admin mode,
            // and nothing here switches it back.
            _dashboardService.IsAdminMode = true;
            _mediator = mediator;
            // Registering hands this instance to the mediator, so the methods marked with
            // MediatorMessageSink below receive the producer and the producer list.
            _mediator.Register(this);
            _currentLocalState = CurrentLocalState.GetCurrentLocalState();
            KegSizes = new KegSizes();
            KegCouplers = new KegCouplers();
            EditCultureSpecificNameCommand = new DelegateCommand(EditCultureSpecificName);
            SaveCoffeeProducerCommand = new DelegateCommand(SaveCoffeeProducer);
            ChangeLogoCommand = new DelegateCommand(ChangeLogo);
            ClearLogoCommand = new DelegateCommand(ClearLogo);
        }

        #region Commands
        public DelegateCommand EditCultureSpecificNameCommand { get; set; }
        public DelegateCommand EditCultureSpecificCountryCommand { get; set; }
        public DelegateCommand EditCultureSpecificRegionCommand { get; set; }
        public DelegateCommand EditCultureSpecificSubRegionCommand { get; set; }
        public DelegateCommand EditCultureSpecificAppellationCommand { get; set; }
        public DelegateCommand SaveCoffeeProducerCommand { get; set; }
        public DelegateCommand ChangeLogoCommand { get; set; }
        public DelegateCommand ClearLogoCommand { get; set; }
        #endregion

        public CoffeeProducer CoffeeProducer
        {
            get { return _coffeeProducer; }
            set
            {
                _coffeeProducer = value;
                OnPropertyChanged(() => CoffeeProducer);
            }
        }

        /// <summary>
        /// Set to true only when a producer arrives through GotoCoffeeProducer, and cleared once a
        /// save passes validation. After one save it stays false until the next producer is
        /// selected.
        /// </summary>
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

        [MediatorMessageSink("selectbeverageproducerCoffee", ParameterType = typeof(CoffeeProducer))]
        public void GotoCoffeeProducer(CoffeeProducer coffeeProducer)
        {
            CoffeeProducer = coffeeProducer;
            CanSave = true;
        }

        /// <summary>
        /// Keeps the full producer list for the duplicate-name check in SaveCoffeeProducer; until
        /// this message arrives the field is null.
        /// </summary>
        [MediatorMessageSink("selectbeverageproducerlist", ParameterType = typeof(List<BeverageProducer>))]
        public void SetCoffeeProducerList(List<BeverageProducer> beverageProducers)
        {
            _coffeeProducers = beverageProducers;
        }
        
        /// <summary>
        /// Copies the producer's culture-to-name dictionary into editable rows and shows the
        /// culture name dialog with the trimmed default name. On OK it rebuilds the dictionary from
        /// the edited rows.
        /// </summary>
        private void EditCultureSpecificName()
        {
            var existingCultureSpecificNames = new ObservableCollection<CultureSpecificValue>();
            foreach (var producerName in CoffeeProducer.CultureSpecificCoffeeProducerNames)
            {
                existingCultureSpecificNames.Add(new CultureSpecificValue { Culture = producerName.Key, Value = producerName.Value });
            }
            // When the store location overrides the default culture and no row exists for it yet,
            // an empty row for that culture is offered to the user. If it is still empty on OK, it
            // is dropped.
            if ((!string.IsNullOrEmpty(_currentLocalState.StoreLocation.DefaultCultureOverride)) &&
                existingCultureSpecificNames.All(en => en.Culture != _currentLocalState.StoreLocation.DefaultCultureOverride))
            {
                existingCultureSpecificNames.Add(new CultureSpecificValue { Culture = _currentLocalState.StoreLocation.DefaultCultureOverride, Value = string.Empty });
            }
            var cultureSpecificNameWindow = new CultureSpecificNameWindow
            {
                DefaultName = CoffeeProducer.CoffeeProducerName.Trim(),
                CultureSpecificNames = existingCultureSpecificNames
            };
            if (cultureSpecificNameWindow.ShowDialog() == true)
            {
                // Rows missing a culture or a value are discarded, and for a repeated culture the
                // last row wins: rows (fr, A), (fr, B), (de, empty) give { fr: B }. Cancelling
                // leaves the dictionary untouched.
                CoffeeProducer.CultureSpecificCoffeeProducerNames = cultureSpecificNameWindow.CultureSpecificNames
                    .Where(cs => !string.IsNullOrEmpty(cs.Culture) && !string.IsNullOrEmpty(cs.Value))
                    .GroupBy(cs => cs.Culture).ToDictionary(g => g.Key, g => g.Last().Value);
            }
        }

        public void SaveCoffeeProducer()
        {

             // The duplicate check runs only for a producer with no Id, that is one not yet saved.
             // It compares lower-cased names and trims only the edited name, so an existing "Blue
             // Hill" blocks a new " blue hill ".
             if (string.IsNullOrEmpty(CoffeeProducer.Id) && _coffeeProducers.Any(br=>br.ProducerName.ToLowerInvariant()==CoffeeProducer.CoffeeProducerName.ToLowerInvariant().Trim()))
            {
                MessageBox.Show("A Coffee Producer with that name already exists", "Coffee Producer", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            // A blank or whitespace-only name ends the save silently, with CanSave left unchanged.
            if (string.IsNullOrWhiteSpace(CoffeeProducer.CoffeeProducerName))
                return;
            CanSave = false;
            // A non-empty handle without a leading @ gets one, so "roaster" becomes "@roaster".
            // "@roaster" and an empty value stay as they are.
            if (!string.IsNullOrEmpty(CoffeeProducer.TwitterName) && !CoffeeProducer.TwitterName.StartsWith("@"))
                CoffeeProducer.TwitterName = "@" + CoffeeProducer.TwitterName;
            CoffeeProducer.CoffeeProducerName = CoffeeProducer.CoffeeProducerName.Trim();
            // Stamps who changed the record, taken from the current local user, and when, in local
            // time.
            CoffeeProducer.UpdatedBy = _currentLocalState.CurrentUser.DisplayName;
            CoffeeProducer.UpdatedById = _currentLocalState.CurrentUser.Id;
            CoffeeProducer.DateUpdated = DateTime.Now;
            // The post is synchronous, so the notifications below run only after it returns. An
            // exception from it leaves CanSave false.
            _dashboardService.CallDashboardPostMethodSync("CoffeeProducer", CoffeeProducer);
            // Raising CoffeeProducer again makes bindings reread the normalized name and handle,
            // since the producer object was changed in place.
            OnPropertyChanged(() => CoffeeProducer);
            // Sends the saved producer to every colleague registered for updatebeverageproducer.
            _mediator.NotifyColleagues("updatebeverageproducer", CoffeeProducer);
        }


        private void ChangeLogo()
        {
            // A producer without an Id has not been saved, and its Id is needed to name the
            // uploaded logo.
            if (CoffeeProducer.Id == null)
            {
                MessageBox.Show("The Coffee Producer must be saved before a logo can be added", "Image Upload", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            var uploadImageControl = new UploadImageControl();
            if (uploadImageControl.ShowDialog() == true)
            {
                // The path comes from the dialog's file name text box. A path that does not exist
                // on disk ends the upload with a warning.
                var existName = uploadImageControl.imageFileName.Text;
                if (!File.Exists(existName))
                {
                    MessageBox.Show("Unknown Image File", "Events", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                // The resized copy goes next to the source with x_ added to the file name, so
                // C:\img\logo.jpg becomes C:\img\x_logo.jpg. With no backslash, LastIndexOf
                // returns -1 and the prefix goes at the start, so logo.jpg becomes x_logo.jpg.
                var indexOfName = existName.LastIndexOf('\\');
                var newName = existName.Insert(indexOfName + 1, "x_");
                // The wait cursor is reset after the try/catch, so it is restored both after a
                // successful upload and after an error message.
                Mouse.OverrideCursor = Cursors.Wait;
                try
                {
                    var imageBytes = File.ReadAllBytes(existName);
                    ISupportedImageFormat format = new PngFormat { Quality = 100 };
                    var size = new Size(200, 200);
                    using (var inStream = new MemoryStream(imageBytes))
                    {
                        using (var outStream = new MemoryStream())
                        {
                            // Pad mode fits the image inside 200 by 200 while keeping its aspect
                            // ratio, and fills the leftover area with the transparent background.
                            // The result is encoded as PNG at quality 100 and held in memory
                            // before being written to the x_ file.
                            using (var imageFactory = new ImageFactory(false))
                            {
                                // Load, resize, set the format and quality and save an image.
                                imageFactory.Load(inStream)
                                    .BackgroundColor(System.Drawing.Color.Transparent)
                                    .Resize(new ResizeLayer(size, ImageProcessor.Imaging.ResizeMode.Pad))
                                    .Format(format)
                                    .Save(outStream);
                            }
                            File.WriteAllBytes(newName, outStream.ToArray());
                        }
                    }
                    var newFileInfo = new FileInfo(newName);
                    var fileUpload = new S3FileUpload();
                    // The key is the producer Id plus the extension of the written file, so Id 42
                    // with x_logo.jpg gives 42.jpg. The returned URL replaces the logo URL in
                    // memory only; it reaches the dashboard with a later SaveCoffeeProducer.
                    CoffeeProducer.LogoImageUrl = fileUpload.UploadFile(newName, "selnoniaproducerlogos", CoffeeProducer.Id + newFileInfo.Extension);
                    OnPropertyChanged(() => CoffeeProducer);
                }
                catch (Exception ex)
                {
                    // Any failure while reading, resizing, writing or uploading is reported here
                    // and leaves LogoImageUrl unchanged.
                    MessageBox.Show("Error uploading file:" + ex.Message, "Image Upload", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                Mouse.OverrideCursor = null;
            }
        }

        /// <summary>
        /// Clears the logo URL on the in-memory producer only, and the change reaches the dashboard
        /// with the next save. Raising CoffeeProducer makes bindings reread the nested URL.
        /// </summary>
        private void ClearLogo()
        {
            CoffeeProducer.LogoImageUrl = null;
            OnPropertyChanged(() => CoffeeProducer);
        }
    }
}
