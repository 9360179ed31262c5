/*
 * Backs an admin screen for editing one meadery. The mediator delivers both the meadery to edit
 * and the list of existing producers, and bound commands edit the meadery's per-culture names and
 * locations, save it, or replace or clear its logo. All edits change the received Meadery object
 * in place, so dialog results and logo uploads alter it before any save. Saving posts the whole
 * object synchronously through the dashboard service and then broadcasts it over the mediator. A
 * meadery needs an Id before a logo upload, because the Id names the uploaded file.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using ZalroDex.Common.Models;
using ZalroDex.Common.Models.MeadModels;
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
using WPF.MVVMFramework.Common;
using WPF.MVVMFramework.Services.CommonServices;
using WPF.MVVMFramework.Services.Contracts;
using WPF.MVVMFramework.ViewModelLocator;

namespace ZalroDex.Operation.ViewModels.MeadViewModels
{
    /// <summary>
    /// Exported under a string key for lookup by the view model locator; the importing
    /// constructor's two services are supplied by the composition container.
    /// </summary>
    [ExportViewModel("MeaderyViewModel")]
    public class MeaderyViewModel: NotifyPropertyChangedBase
    {
        private readonly IDashboardService _dashboardService;
        private readonly IMediator _mediator;
        private readonly CurrentLocalState _currentLocalState;
        /// <summary>
        /// Filled by the "selectbeverageproducerlist" message and read only by SaveMeadery, to
        /// reject a new meadery whose name matches an existing producer, so that message must
        /// arrive before a new meadery is saved.
        /// </summary>
        private List<BeverageProducer> _meaderies;
        private Meadery _meadery;
        /// <summary>
        /// Set to true when a meadery is selected and cleared at the start of a save; nothing in
        /// this class sets it back to true until another meadery is selected.
        /// </summary>
        private bool _canSave;
        private static readonly ILog Log = LogManager.GetLogger(typeof(MeaderyViewModel));

        [ImportingConstructor()]
        public MeaderyViewModel(IDashboardService dashboardService, IMediator mediator)
        {
            // log4net reads its settings from this file, found relative to the working directory,
            // each time an instance is built.
            XmlConfigurator.Configure(new FileInfo("ZalroDex.Operation.exe.log4net"));
            _dashboardService = dashboardService;
            _dashboardService.IsAdminMode = true;
            _mediator = mediator;
            // Registering lets the mediator reach GotoMeadery and SetMeaderyList through their
            // MediatorMessageSink attributes.
            _mediator.Register(this);
            _currentLocalState = CurrentLocalState.GetCurrentLocalState();
            KegSizes = new KegSizes();
            KegCouplers = new KegCouplers();

            EditCultureSpecificNameCommand = new DelegateCommand(EditCultureSpecificName);
            EditCultureSpecificLocationCommand = new DelegateCommand(EditCultureSpecificLocation);
            SaveMeaderyCommand = new DelegateCommand(SaveMeadery);
            ChangeLogoCommand = new DelegateCommand(ChangeLogo);
            ClearLogoCommand = new DelegateCommand(ClearLogo);
        }
        #region commands
        public DelegateCommand EditCultureSpecificNameCommand { get; set; }
        public DelegateCommand EditCultureSpecificLocationCommand { get; set; }
        public DelegateCommand SaveMeaderyCommand { get; set; }
        public DelegateCommand ChangeLogoCommand { get; set; }
        public DelegateCommand ClearLogoCommand { get; set; }
        #endregion commands

        #region public properties
        public Meadery Meadery {
            get { return _meadery; }
            set
            {
                _meadery = value;
                OnPropertyChanged(() => Meadery);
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
        #endregion public properties

        #region mediator callbacks
        [MediatorMessageSink("selectbeverageproducerMead", ParameterType = typeof(Meadery))]
        public void GotoMeadery(Meadery meadery) 
        {
            // The received object itself is kept, so every later edit changes the sender's
            // instance.
            Meadery = meadery;
            CanSave = true;
        }

        [MediatorMessageSink("selectbeverageproducerlist", ParameterType = typeof(List<BeverageProducer>))]
        public void SetMeaderyList(List<BeverageProducer> beverageProducers)
        {
            _meaderies = beverageProducers;
        }
        #endregion mediator callbacks
        #region control logic
        private void EditCultureSpecificName()
        {
            var values = new ObservableCollection<CultureSpecificValue>();
            foreach (var en in Meadery.CultureSpecificMeaderyNames)
            {
                values.Add(
                    new CultureSpecificValue
                        {
                            Culture = en.Key, Value = en.Value
                        });
            }

            // If the store has a default culture override with no row yet, an empty row for it is
            // offered; empty rows are dropped again when the dialog is accepted.
            if (!string.IsNullOrEmpty(_currentLocalState.StoreLocation.DefaultCultureOverride) && 
                    values.All(en => en.Culture != _currentLocalState.StoreLocation.DefaultCultureOverride))
            {
                values.Add(
                    new CultureSpecificValue
                    {
                        Culture = _currentLocalState.StoreLocation.DefaultCultureOverride,
                        Value = string.Empty
                    });                
            }

            // The dialog gets the trimmed meadery name as DefaultName and edits the rows in its
            // own collection.
            var window = new CultureSpecificNameWindow
                             {
                                DefaultName = Meadery.MeaderyName.Trim(),
                                 CultureSpecificNames = values
                             };

            var res = window.ShowDialog();
            // ShowDialog returns a nullable bool, and only an explicit true replaces the
            // dictionary, so cancelling or closing keeps the old names.
            if (res != null && res.Value)
            {
                // Only rows with both a culture and a value are kept. When two rows share a
                // culture, the last one is kept.
                this.Meadery.CultureSpecificMeaderyNames = window.CultureSpecificNames
                    .Where(cs => !string.IsNullOrEmpty(cs.Culture) && !string.IsNullOrEmpty(cs.Value))
                    .GroupBy(cs => cs.Culture).ToDictionary(g => g.Key, g => g.Last().Value);
            }
        }
        /// <summary>
        /// Same flow as EditCultureSpecificName, applied to the location and its per-culture
        /// values.
        /// </summary>
        private void EditCultureSpecificLocation()
        {
            var values = new ObservableCollection<CultureSpecificValue>();
            foreach (var en in Meadery.CultureSpecificLocationNames)
            {
                values.Add(
                    new CultureSpecificValue
                    {
                        Culture = en.Key,
                        Value = en.Value
                    });
            }

            if (!string.IsNullOrEmpty(_currentLocalState.StoreLocation.DefaultCultureOverride) &&
                    values.All(en => en.Culture != _currentLocalState.StoreLocation.DefaultCultureOverride))
            {
                values.Add(
                    new CultureSpecificValue
                    {
                        Culture = _currentLocalState.StoreLocation.DefaultCultureOverride,
                        Value = string.Empty
                    });
            }

            var window = new CultureSpecificNameWindow
            {
                DefaultName = Meadery.Location.Trim(),
                CultureSpecificNames = values
            };

            var res = window.ShowDialog();
            if (res != null && res.Value)
            {
                // Example: rows fr-FR "Ville", de-DE "" and fr-FR "Stadt" give one entry, fr-FR
                // "Stadt"; the empty row is filtered out and the later duplicate wins.
                this.Meadery.CultureSpecificLocationNames = window.CultureSpecificNames
                    .Where(cs => !string.IsNullOrEmpty(cs.Culture) && !string.IsNullOrEmpty(cs.Value))
                    .GroupBy(cs => cs.Culture).ToDictionary(g => g.Key, g => g.Last().Value);
            }
        }
        public void SaveMeadery()
        {
            // Only new meaderies (empty Id) are checked, case-insensitively, with the new name
            // trimmed but producer names not trimmed; "  Oak Hall " matches "oak hall". This check
            // runs before the blank-name check.
            if (string.IsNullOrEmpty(Meadery.Id) && _meaderies.Any(br => br.ProducerName.ToLowerInvariant() == Meadery.MeaderyName.ToLowerInvariant().Trim()))
            {
                MessageBox.Show("A Meadery with that name already exists", 
                    "Meaderies", 
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning);
                return;                
            }
            // A blank or whitespace-only name makes the save do nothing, with no message.
            if (!string.IsNullOrWhiteSpace(Meadery.MeaderyName))
            {
                CanSave = false;
                // Example: "meadworks" becomes "@meadworks", while "@meadworks" is kept as is.
                if (!string.IsNullOrEmpty(Meadery.TwitterName) && !Meadery.TwitterName.StartsWith("@"))
                    Meadery.TwitterName = "@" + Meadery.TwitterName;

                Meadery.MeaderyName = Meadery.MeaderyName.Trim();

                Meadery.UpdatedBy = _currentLocalState.CurrentUser.DisplayName;
                Meadery.UpdatedById = _currentLocalState.CurrentUser.Id;
                // Local time, not UTC.
                Meadery.DateUpdated = DateTime.Now;

                // The call blocks the UI thread until it returns, and the object is sent with the
                // audit fields set just above.
                _dashboardService.CallDashboardPostMethodSync("Meadery", Meadery);

                // Refreshes bindings for the trimmed name and prefixed handle, then the update
                // message hands the changed producer to other subscribers.
                OnPropertyChanged(() => Meadery);
                _mediator.NotifyColleagues("updatebeverageproducer", Meadery);
            }
        }

        private void ChangeLogo()
        {
            // The Id becomes part of the uploaded file's name.
            if (Meadery.Id == null)
            {
                MessageBox.Show("The Meadery must be saved before a logo can be added",
                    "Image Upload",
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning);
                return;
            }
            var dlg = new UploadImageControl();
            var res = dlg.ShowDialog();
            if (res.HasValue && res.Value)
            {
                string filepath = dlg.imageFileName.Text;
                if (!File.Exists(filepath))
                {
                    MessageBox.Show("Unknown Image File", "Events", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                // Example: C:\logos\hive.jpg gives C:\logos\x_hive.jpg, so the resized copy lands
                // beside the source; with no backslash, LastIndexOf returns -1 and the prefix goes
                // at the start of the path.
                int index = filepath.LastIndexOf('\\');
                string newName = filepath.Insert(index + 1, "x_");

                Mouse.OverrideCursor = Cursors.Wait;
                try
                {
                    var buffer = File.ReadAllBytes(filepath);
                    ISupportedImageFormat format = new PngFormat { Quality = 100 };
                    // With ResizeMode.Pad the image keeps its aspect ratio inside the 200 by 200
                    // box, and the leftover area takes the transparent background set in the
                    // chain.
                    var size = new System.Drawing.Size(200, 200);
                    using (var inStream = new MemoryStream(buffer))
                    {
                        using (var outStream = new MemoryStream())
                        {
                            using (var imageFactory = new ImageFactory(false))
                            {
                                // Load, resize, set the format and quality and save an image.
                                imageFactory.Load(inStream)
                                            .BackgroundColor(Color.Transparent)
                                            .Resize(new ResizeLayer(size, ImageProcessor.Imaging.ResizeMode.Pad))
                                            .Format(format)
                                            .Save(outStream);
                            }
                            // REsave the file to the temporary place
                            File.WriteAllBytes(newName, outStream.ToArray());
                        }
                    }

                    // The object name is the meadery Id plus the extension of the renamed file,
                    // which is the source file's extension.
                    var fileInfo = new FileInfo(newName);
                    var s3 = new S3FileUpload();
                    // Whatever UploadFile returns becomes the logo URL, and the notification makes
                    // the view rebind it.
                    Meadery.LogoImageUrl = s3.UploadFile(newName,
                                                "selnoniaproducerlogos",
                                                Meadery.Id + fileInfo.Extension);
                    OnPropertyChanged(() => Meadery);
                }
                catch (Exception ex)
                {
                    // An exception from reading, resizing, writing or uploading is shown here, and
                    // LogoImageUrl keeps its earlier value because it is only assigned after the
                    // upload returns.
                    MessageBox.Show("Error uploading file:" + ex.Message,
                        "Image Upload",
                        MessageBoxButton.OK,
                        MessageBoxImage.Error);
                }
                // Reached after both the successful path and the handled error, so the wait cursor
                // is cleared in either case.
                Mouse.OverrideCursor = null;
            }          
        }

        private void ClearLogo()
        {
            // Only clears the value on the local object; the server sees the change once
            // SaveMeadery posts it.
            Meadery.LogoImageUrl = null;
            OnPropertyChanged(() => Meadery);
        }
        #endregion control logic
    }
}
