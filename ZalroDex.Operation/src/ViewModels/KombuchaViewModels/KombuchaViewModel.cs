/*
 * Edits one kombucha record in a WPF dialog: it creates or loads the record, checks and saves it
 * through the dashboard service, and uploads a resized logo image. The view model talks to other
 * windows only through mediator messages. Opening a record ("selectbeverageproducerKombucha" or
 * "selectbeverageKombucha") fills Kombucha, and "selectbeveragelist" supplies the maker's existing
 * beverages that the duplicate-name check needs. Style and maker editors are opened as modal
 * windows and report back with "updatebeveragestyle" or "updatebeverageproducer". Each report
 * reloads the matching list, reselects the edited item and closes the editor window that is still
 * open.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.IO;
using System.Windows;
using System.Windows.Input;
using ZalroDex.Common;
using ZalroDex.Common.Models;
using ZalroDex.Common.Models.KombuchaModels;
using ZalroDex.Operation.LocalState;
using ZalroDex.Operation.Models;
using ZalroDex.Operation.Views.KombuchaViews;
using log4net;
using WPF.MVVMFramework.Common;
using WPF.MVVMFramework.Services.CommonServices;
using WPF.MVVMFramework.Services.Contracts;
using WPF.MVVMFramework.ViewModelLocator;
using ZalroDex.Operation.Controls;
using ZalroDex.Operation.Utilities;
using ZalroDex.Services.ServiceInterfaces;
using ImageProcessor;
using ImageProcessor.Imaging;
using ImageProcessor.Imaging.Formats;

namespace ZalroDex.Operation.ViewModels.KombuchaViewModels
{
    /// <summary>
    /// Exported under the key "KombuchaViewModel" so the view-model locator can find it; the
    /// constructor arguments are supplied through the importing constructor.
    /// </summary>
    [ExportViewModel("KombuchaViewModel")]
    public class KombuchaViewModel : NotifyPropertyChangedBase
    {
        private readonly IDashboardService _dashboardService;
        private readonly IMediator _mediator;
        private readonly CurrentLocalState _currentLocalState;
        private ObservableCollection<KombuchaStyle> _styles;
        private List<Beverage> _kombuchaMakerKombuchas;
        /// <summary>
        /// Kept so that SetKombuchaMakers can close the maker editor once the reloaded list
        /// arrives.
        /// </summary>
        private KombuchaMakerWindow _kombuchaMakerWindow;
        /// <summary>
        /// Kept so that SetKombuchaStyles can close the style editor once the reloaded list
        /// arrives.
        /// </summary>
        private KombuchaStyleWindow _kombuchaStyleWindow;
        /// <summary>
        /// Holds the maker from the last "updatebeverageproducer" message until the reloaded maker
        /// list can reselect it.
        /// </summary>
        private KombuchaMaker _selectedKombuchaMaker;
        /// <summary>
        /// Holds the style from the last "updatebeveragestyle" message until the reloaded style
        /// list can reselect it.
        /// </summary>
        private KombuchaStyle _selectedKombuchaStyle;
        private Kombucha _kombucha;
        private KombuchaMaker _kombuchaMaker;
        private KombuchaStyle _beerStyle;
        /// <summary>
        /// Backing value for SRM; its setter also writes the matching color into the current style.
        /// </summary>
        private int _srm;
        private KombuchaMaker _collaboratingKombuchaMaker;
        private ObservableCollection<KombuchaMaker> _collaboratingKombuchaMakers;
        private ObservableCollection<KombuchaMaker> _kombuchaMakers;
        private bool _styleEditingAllowed;
        private bool _collaboratingKombuchaMakerListLoaded;
        private bool _collaboratingKombuchaMakerEditingAllowed;
        private bool _companyManaged;
        private bool _closeWindow;
        private bool _canSave;
        /// <summary>
        /// Lookup table indexed by SRM value, read only in the SRM setter.
        /// </summary>
        private readonly SRMColors _srmColors = new SRMColors();

        /// <summary>
        /// Configures log4net from a file next to the executable, then wires the commands and
        /// requests the style and maker lists.
        /// </summary>
        [ImportingConstructor]
        public KombuchaViewModel(IDashboardService dashboardService, IMediator mediator)
        {
            log4net.Config.XmlConfigurator.Configure(new FileInfo("ZalroDex.Operation.exe.log4net"));

            _dashboardService = dashboardService;
            // The flag is set on the shared service instance, not on this view model.
            _dashboardService.IsAdminMode = true;
            _mediator = mediator;
            // Registration lets the MediatorMessageSink methods below receive messages; without it
            // no record would ever be loaded.
            _mediator.Register(this);

            _currentLocalState = CurrentLocalState.GetCurrentLocalState();

            NewKombuchaStyleCommand = new DelegateCommand(NewKombuchaStyle);
            EditKombuchaStyleCommand = new DelegateCommand(EditKombuchaStyle);
            EditCultureSpecificNameCommand = new DelegateCommand(EditCultureSpecificName);
            SaveCommand = new DelegateCommand(SaveKombucha);
            ChangeLogoCommand = new DelegateCommand(ChangeLogo);
            ClearLogoCommand = new DelegateCommand(ClearLogo);
            NewKombuchaMakerCommand = new DelegateCommand(NewKombuchaMaker);
            EditKombuchaMakerCommand = new DelegateCommand(EditKombuchaMaker);

            // The false flags mean the first load only fills the lists, and no style or maker is
            // reselected.
            GetStyles(false);
            GetKombuchaMakers(false);

            StyleColors = new StyleColors();
            // Starts empty so SaveKombucha has a list to copy even when no record with
            // collaborators was loaded.
            CollaboratingKombuchaMakers = new ObservableCollection<KombuchaMaker>();
        }

        public DelegateCommand NewKombuchaStyleCommand { get; set; }
        
        public DelegateCommand EditKombuchaStyleCommand { get; set; }
        
        public DelegateCommand EditCultureSpecificNameCommand { get; set; }
        
        public DelegateCommand SaveCommand { get; set; }
        
        public DelegateCommand ChangeLogoCommand { get; set; }
        
        public DelegateCommand ClearLogoCommand { get; set; }
        
        public DelegateCommand NewKombuchaMakerCommand { get; set; }
        
        public DelegateCommand EditKombuchaMakerCommand { get; set; }
        
        public DelegateCommand ClearAttribute1Command { get; set; }
        
        public DelegateCommand ClearAttribute2Command { get; set; }
        
        public DelegateCommand ClearAttribute3Command { get; set; }
        
        public DelegateCommand SetSRMColorCommand { get; set; }

        public Kombucha Kombucha
        {
            get => _kombucha;
            set
            {
                _kombucha = value;
                OnPropertyChanged(() => Kombucha);
            }
        }

        public KombuchaMaker KombuchaMaker
        {
            get => _kombuchaMaker;
            set
            {
                _kombuchaMaker = value;
                OnPropertyChanged(() => KombuchaMaker);
            }
        }

        public KombuchaStyle KombuchaStyle
        {
            get => _beerStyle;
            set
            {
                _beerStyle = value;
                OnPropertyChanged(() => KombuchaStyle);
                // Locked or missing styles turn editing off; this value is computed again on every
                // assignment.
                StyleEditingAllowed = KombuchaStyle != null && !KombuchaStyle.LockedForEditing;
            }
        }

        public int SRM
        {
            get => _srm;
            set
            {
                _srm = value;
                OnPropertyChanged(() => SRM);
                // The color is written into the style object itself, so the same object in Styles
                // and on Kombucha shows it. The second notification makes bindings re-read the
                // style's Color.
                KombuchaStyle.Color = _srmColors[_srm];
                OnPropertyChanged(() => KombuchaStyle);
            }
        }

        public StyleColors StyleColors { get; private set; }

        public ObservableCollection<KombuchaStyle> Styles
        {
            get => _styles;
            set
            {
                _styles = value;
                OnPropertyChanged(()=>Styles);
            }
        }

        public KombuchaMaker CollaboratingKombuchaMaker
        {
            get => _collaboratingKombuchaMaker;
            set
            {
                _collaboratingKombuchaMaker = value;
                OnPropertyChanged(() => CollaboratingKombuchaMaker);
                // Same rule as for styles: editing is off when no maker is selected or the maker
                // is locked.
                CollaboratingKombuchaMakerEditingAllowed =
                    CollaboratingKombuchaMaker != null && !CollaboratingKombuchaMaker.LockedForEditing;
            }
        }

        public ObservableCollection<KombuchaMaker> CollaboratingKombuchaMakers
        {
            get => _collaboratingKombuchaMakers;
            set
            {
                _collaboratingKombuchaMakers = value;
                OnPropertyChanged(() => CollaboratingKombuchaMakers);
            }
        }

        public ObservableCollection<KombuchaMaker> KombuchaMakers
        {
            get => _kombuchaMakers;
            set
            {
                _kombuchaMakers = value;
                OnPropertyChanged(() => KombuchaMakers);
            }
        }

        public bool StyleEditingAllowed
        {
            get => _styleEditingAllowed;
            set
            {
                _styleEditingAllowed = value;
                OnPropertyChanged(() => StyleEditingAllowed);
            }
        }

        public bool CollaboratingKombuchaMakerListLoaded
        {
            get => _collaboratingKombuchaMakerListLoaded;
            set
            {
                _collaboratingKombuchaMakerListLoaded = value;
                OnPropertyChanged(() => CollaboratingKombuchaMakerListLoaded);
            }
        }

        public bool CollaboratingKombuchaMakerEditingAllowed
        {
            get => _collaboratingKombuchaMakerEditingAllowed;
            set
            {
                _collaboratingKombuchaMakerEditingAllowed = value;
                OnPropertyChanged(() => CollaboratingKombuchaMakerEditingAllowed);
            }
        }

        public bool CompanyManaged
        {
            get => _companyManaged;
            set
            {
                _companyManaged = value;
                OnPropertyChanged(() => CompanyManaged);
            }
        }

        public bool CloseWindow
        {
            get => _closeWindow;
            set
            {
                _closeWindow = value;
                OnPropertyChanged(() => CloseWindow);
            }
        }

        public bool CanSave
        {
            get => _canSave;
            set
            {
                _canSave = value;
                OnPropertyChanged(() => CanSave);
            }
        }

        private void GetStyles(bool updateKombuchaStyle)
        {
            // The result arrives as object, and the dynamic cast binds it at run time to
            // SetKombuchaStyles' IEnumerable parameter. The flag is passed through so the handler
            // knows whether to reselect a style.
            _dashboardService.CallDashboardGetMethod("KombuchaStyle", typeof(IEnumerable<KombuchaStyle>), o => SetKombuchaStyles((dynamic)o, updateKombuchaStyle), "");
        }

        private void SetKombuchaStyles(IEnumerable<KombuchaStyle> kombuchaStyles, bool updateKombuchaStyle)
        {
            // The list is rebuilt sorted by name each time, so any edit made in the style window
            // shows up in its sorted place.
            Styles = new ObservableCollection<KombuchaStyle>(kombuchaStyles.OrderBy(b => b.StyleName));
            if(updateKombuchaStyle && _selectedKombuchaStyle != null)
            {
                // A style that already has an Id is used as it came in the message.
                if(_selectedKombuchaStyle.Id != null)
                {
                    KombuchaStyle = _selectedKombuchaStyle;
                }
                else
                {
                    // A style without an Id is found again by name in the reloaded list. Among
                    // equal names, LastOrDefault picks the later entry, so with two styles named
                    // "Jun", the second one in sorted order is chosen.
                    var mbs = Styles.LastOrDefault(s => s.StyleName == _selectedKombuchaStyle.StyleName);
                    if(mbs != null)
                    {
                        KombuchaStyle = mbs;
                    }
                }
                OnPropertyChanged(() => Kombucha);
            }
            // Closes the style editor only if it is still shown, so a reload that nobody waits on
            // does nothing here.
            if (_kombuchaStyleWindow != null && _kombuchaStyleWindow.IsVisible)
                _kombuchaStyleWindow.Close();
        }

        [MediatorMessageSink("selectbeverageproducerKombucha", ParameterType = typeof(KombuchaMaker))]
        public void GotoKombuchaMaker(KombuchaMaker kombuchaMaker)
        {
            // Once a kombucha is open, this message comes from this editor's own New/Edit maker.
            if (Kombucha != null) return;
            KombuchaMaker = kombuchaMaker;
            // The maker is set as both KombuchaMaker and BeverageProducer. Attributes starts as an
            // empty list rather than null.
            var brb = new Kombucha{KombuchaMaker = KombuchaMaker, BeverageProducer = KombuchaMaker, BeverageProducerId = KombuchaMaker.Id, BeverageType = "Kombucha", Attributes = new List<string>()};
            brb.AddedBy = _currentLocalState.CurrentUser.DisplayName;
            brb.AddedById = _currentLocalState.CurrentUser.Id;
            brb.DateAdded = DateTime.Now;
            Kombucha = brb;
            CollaboratingKombuchaMaker = null;
            CanSave = true;
        }

        [MediatorMessageSink("selectbeveragelist", ParameterType = typeof(List<Beverage>))]
        public void SetKombuchaMakerList(List<Beverage> producerBeverages)
        {
            // Saved for SaveKombucha, which compares new names against these beverages.
            _kombuchaMakerKombuchas = producerBeverages;
        }

        [MediatorMessageSink("selectbeverageKombucha", ParameterType = typeof(Kombucha))]
        public void GotoKombucha(Kombucha kombucha)
        {
            Kombucha = kombucha;
            KombuchaStyle = Kombucha.KombuchaStyle;
            // OfType keeps only collaborators that are KombuchaMaker instances and drops nulls.
            CollaboratingKombuchaMakers = new ObservableCollection<KombuchaMaker>(kombucha.Collaborators.OfType<KombuchaMaker>());
            CanSave = true;
            // The record is company-managed for super users, or when the producer's company
            // matches the current company.
            CompanyManaged = _currentLocalState.CurrentUser.IsSuperUser || _currentLocalState.CurrentCompanyId == kombucha.BeverageProducer.CompanyId;
        }

        private void GetKombuchaMakers(bool updateKombuchaMaker)
        {
            // The maker list is passed on the same way as the styles.
            _dashboardService.CallDashboardGetMethod("KombuchaMaker", typeof(IEnumerable<KombuchaMaker>), o => SetKombuchaMakers((dynamic)o, updateKombuchaMaker), "");
        }

        private void SetKombuchaMakers(IEnumerable<KombuchaMaker> breweries, bool updateKombuchaMaker)
        {
            KombuchaMakers = new ObservableCollection<KombuchaMaker>(breweries.OrderBy(b => b.KombuchaMakerName));
            // Set on every reload, not only the first one.
            CollaboratingKombuchaMakerListLoaded = true;
            if(updateKombuchaMaker && _selectedKombuchaMaker != null)
            {
                if (_selectedKombuchaMaker.Id != null)
                {
                    CollaboratingKombuchaMaker = _selectedKombuchaMaker;
                }
                else
                {
                    // Same name lookup as for styles: with equal names, the later maker in name
                    // order is chosen.
                    var mbp = KombuchaMakers.LastOrDefault(s => s.KombuchaMakerName == _selectedKombuchaMaker.KombuchaMakerName);
                    if (mbp != null)
                    {
                        CollaboratingKombuchaMaker = mbp;
                    }
                }
            }

            if (_kombuchaMakerWindow != null && _kombuchaMakerWindow.IsVisible)
                _kombuchaMakerWindow.Close();
        }

        private void EditCultureSpecificName()
        {
            // Turns the culture-to-name dictionary into editable rows for the dialog.
            var cultureSpecificValues = new ObservableCollection<CultureSpecificValue>();
            foreach (var culturalName in Kombucha.CultureSpecificKombuchaNames)
            {
                cultureSpecificValues.Add(new CultureSpecificValue {Culture = culturalName.Key, Value = culturalName.Value});
            }

            // Adds an empty row for the store's default culture override if that culture has no
            // row yet. With names {"de": "X"} and override "fr", the rows are de = "X" and fr =
            // "".
            if (!string.IsNullOrEmpty(_currentLocalState.StoreLocation.DefaultCultureOverride) &&
               cultureSpecificValues.All(en => en.Culture != _currentLocalState.StoreLocation.DefaultCultureOverride))
            {
                cultureSpecificValues.Add(new CultureSpecificValue {Culture = _currentLocalState.StoreLocation.DefaultCultureOverride, Value = string.Empty});
            }

            var editCultureNameWindow = new CultureSpecificNameWindow 
                { DefaultName = Kombucha.KombuchaName.Trim(), CultureSpecificNames = cultureSpecificValues };
            // If the dialog is cancelled, the dictionary stays as it was.
            if (editCultureNameWindow.ShowDialog() == true)
            {
                // Rows with an empty culture or value are dropped. Of two rows with the same
                // culture, the last one is kept.
                Kombucha.CultureSpecificKombuchaNames = editCultureNameWindow.CultureSpecificNames
                    .Where(cs => !string.IsNullOrEmpty(cs.Culture) && !string.IsNullOrEmpty(cs.Value))
                    .GroupBy(cs => cs.Culture).ToDictionary(g => g.Key, g => g.Last().Value);
            }
        }

        /// <summary>
        /// Checks run in order (name, then duplicate, then style), and only the first failing one
        /// is reported. The duplicate check applies only to records without an Id. It compares
        /// lower-cased names and trims only the new name, so an existing "Ginger Jun" blocks "
        /// ginger jun ".
        /// </summary>
        private void SaveKombucha()
        {
            // Make sure the beer fields are completed
            if (string.IsNullOrWhiteSpace(Kombucha.KombuchaName))
            {
                MessageBox.Show("A Kombucha must have a name", "Kombucha", MessageBoxButton.OK,
                    MessageBoxImage.Exclamation);
            }
            else if (string.IsNullOrEmpty(Kombucha.Id) && _kombuchaMakerKombuchas.Any(brb => brb.BeverageName.ToLowerInvariant() == Kombucha.KombuchaName.ToLowerInvariant().Trim()))
            {
                // Check if the Beverage already exists and if so, issue an error
                MessageBox.Show("A Kombucha with that name already exists", "Kombucha", MessageBoxButton.OK,
                    MessageBoxImage.Exclamation);
            }
            else if (KombuchaStyle == null)
            {
                MessageBox.Show("A Kombucha must have a style specified", "Kombucha", MessageBoxButton.OK,
                    MessageBoxImage.Exclamation);
            }
            else
            {
                if (!string.IsNullOrWhiteSpace(Kombucha.KombuchaName))
                {
                    // The name is trimmed before posting, so stored names have no outer spaces.
                    Kombucha.KombuchaName = Kombucha.KombuchaName.Trim();
                    Kombucha.KombuchaStyle = KombuchaStyle;
                    // Collaborators are copied into a new List of BeverageProducer, so later edits
                    // to the observable list do not change the saved record.
                    Kombucha.Collaborators = CollaboratingKombuchaMakers != null ? CollaboratingKombuchaMakers.ToList<BeverageProducer>() : new List<BeverageProducer>();
                    Kombucha.UpdatedBy = _currentLocalState.CurrentUser.DisplayName;
                    Kombucha.UpdatedById = _currentLocalState.CurrentUser.Id;
                    Kombucha.DateUpdated = DateTime.Now;
                    // The post is synchronous, so "updatebeverage" below goes out only after the
                    // save call returns.
                    // A new beverage gets its Id, in the backend's form, before it is posted, so the program knows it.
                    if (string.IsNullOrEmpty(Kombucha.Id)) Kombucha.Id = MongoDB.Bson.ObjectId.GenerateNewId().ToString();
                    // A failed save is shown, and the window stays open.
                    if (!_dashboardService.CallDashboardPostMethodSync("Kombucha", Kombucha))
                    {
                        MessageBox.Show("Error Saving Kombucha", "Kombucha", MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }
                    // Tells bindings to re-read the record, which now has its Id and updated
                    // fields.
                    OnPropertyChanged(() => Kombucha);

                    // Other windows learn about the saved record only after the post has
                    // succeeded.
                    _mediator.NotifyColleagues("updatebeverage", Kombucha);
                    // Setting true and then false at once lets the bound view react to the change.
                    // The property is false again afterwards, so the next save raises it once
                    // more.
                    CloseWindow = true;
                    CloseWindow = false;
                }
            }
        }

        private void ChangeLogo()
        {
            // The Id is needed because it becomes the name of the uploaded file.
            if (Kombucha.Id == null)
            {
                MessageBox.Show("The Kombucha must be saved before a logo can be added", "Image Upload", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
            else
            {
                var fileUploadControl = new UploadImageControl();

                if (fileUploadControl.ShowDialog() != true) return;

                var fileName = fileUploadControl.imageFileName.Text;

                if (!File.Exists(fileName))
                {
                    MessageBox.Show("Unknown Image File", "Events",
                        MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
                else
                {
                    // Adds "x_" in front of the file name: C:\img\logo.jpg becomes
                    // C:\img\x_logo.jpg. If there is no backslash, LastIndexOf gives -1 and the
                    // prefix goes at the start.
                    var index = fileName.LastIndexOf('\\');
                    var newFileName = fileName.Insert(index + 1, "x_");
                    // The wait cursor is cleared after the try/catch, so it is reset on success
                    // and on a caught error alike.
                    Mouse.OverrideCursor = Cursors.Wait;
                    try
                    {
                        // Read the image.
                        byte[] photoBytes = File.ReadAllBytes(fileName);
                        // The output is PNG. Pad mode fits the image inside 200 by 200 and keeps
                        // its aspect ratio; the leftover area gets the transparent background set
                        // below.
                        var format = new PngFormat { Quality = 100 };
                        var size = new System.Drawing.Size(200,200);

                        ISupportedImageFormat jsonFormat = format;
                        using (var inStream = new MemoryStream(photoBytes))
                        {
                            using (var outStream = new MemoryStream())
                            {
                                // Load, resize, set the format and quality and save an image.
                                using (var imageFactory = new ImageFactory(preserveExifData: false))
                                {
                                    imageFactory.Load(inStream)
                                        .BackgroundColor(System.Drawing.Color.Transparent)
                                        .Resize(new ResizeLayer(size, ImageProcessor.Imaging.ResizeMode.Pad))
                                        .Format(jsonFormat)
                                        .Save(outStream);
                                }
                                // The resized image is written next to the source file under the
                                // "x_" name, and the upload reads that copy.
                                File.WriteAllBytes(newFileName, outStream.ToArray());
                            }
                        }


                        var fileInfo = new FileInfo(newFileName);
                        var fileUpload = new S3FileUpload();
                        // The upload key is the record's Id plus the copy's extension, which comes
                        // from the original file name. The returned value becomes LogoImageUrl.
                        Kombucha.LogoImageUrl = fileUpload.UploadFile(newFileName, "selnoniabeveragelogos",
                            Kombucha.Id + fileInfo.Extension);

                        OnPropertyChanged(() => Kombucha);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("Error uploading file:" + ex.Message, "Image Upload", MessageBoxButton.OK,
                            MessageBoxImage.Error);
                    }
                    // Reached after both success and a caught error.
                    Mouse.OverrideCursor = null;
                }

            }
        }

        private void ClearLogo()
        {
            // The logo is only cleared on the record here; nothing is saved until SaveKombucha
            // runs.
            Kombucha.LogoImageUrl = null;
            OnPropertyChanged(() => Kombucha);
        }
        private void NewKombuchaStyle()
        {
            var beerStyle = new KombuchaStyle
            {
                AddedBy = _currentLocalState.CurrentUser.DisplayName,
                AddedById = _currentLocalState.CurrentUser.Id,
                DateAdded = DateTime.Now
            };
            _kombuchaStyleWindow = new KombuchaStyleWindow();
            // The message goes out before ShowDialog, so the style window's view model has the new
            // style before the modal window opens.
            _mediator.NotifyColleagues("selectbeveragestyle", beerStyle);
            _kombuchaStyleWindow.ShowDialog();
        }

        private void EditKombuchaStyle()
        {
            _kombuchaStyleWindow = new KombuchaStyleWindow();
            // Sends the current style for editing; the answer comes back through StyleUpdated.
            _mediator.NotifyColleagues("selectbeveragestyle", KombuchaStyle);
            _kombuchaStyleWindow.ShowDialog();
        }

        [MediatorMessageSink("updatebeveragestyle", ParameterType = typeof(KombuchaStyle))]
        public void StyleUpdated(KombuchaStyle beerStyle)
        {
            _selectedKombuchaStyle = beerStyle;
            // The editing flag is set from the message right away, before the reloaded list
            // reselects the style.
            StyleEditingAllowed = _selectedKombuchaStyle != null && !_selectedKombuchaStyle.LockedForEditing;
            // The true flag makes SetKombuchaStyles reselect this style and then close the editor
            // window.
            GetStyles(true);
        }

        [MediatorMessageSink("updatebeverageproducer", ParameterType = typeof(KombuchaMaker))]
        public void KombuchaMakerUpdated(KombuchaMaker kombuchaMaker)
        {
            _selectedKombuchaMaker = kombuchaMaker;
            // The true flag makes SetKombuchaMakers reselect this maker as the collaborating maker
            // and close the editor.
            GetKombuchaMakers(true);
        }

        public void NewKombuchaMaker()
        {
            var kombuchaMaker = new KombuchaMaker
            {
                AddedBy = _currentLocalState.CurrentUser.DisplayName,
                AddedById = _currentLocalState.CurrentUser.Id,
                DateAdded = DateTime.Now
            };
            _kombuchaMakerWindow = new KombuchaMakerWindow();
            // The full maker list is sent first, then the new maker, both before the modal window
            // opens. The second message also reaches GotoKombuchaMaker here, which returns at once
            // because a record is already open.
            _mediator.NotifyColleagues("selectbeverageproducerlist", KombuchaMakers.ToList<BeverageProducer>());
            _mediator.NotifyColleagues("selectbeverageproducerKombucha", kombuchaMaker);
            _kombuchaMakerWindow.ShowDialog();
        }

        public void EditKombuchaMaker()
        {
            _kombuchaMakerWindow = new KombuchaMakerWindow();
            _mediator.NotifyColleagues("selectbeverageproducerlist", KombuchaMakers.ToList<BeverageProducer>());
            // Sends the selected collaborating maker for editing; KombuchaMakerUpdated gets the
            // result back.
            _mediator.NotifyColleagues("selectbeverageproducerKombucha", CollaboratingKombuchaMaker);

            _kombuchaMakerWindow.ShowDialog();
        }

        private static readonly ILog Log = LogManager.GetLogger(typeof(KombuchaViewModel));
    }
}
