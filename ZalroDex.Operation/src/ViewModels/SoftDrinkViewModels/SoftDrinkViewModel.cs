/*
 * Drives the window that creates or edits one soft drink record: message handlers either start a
 * new record for a chosen maker or load an existing one, and command handlers edit its names,
 * style, collaborators and logo before posting it back. Style and maker lists come from the
 * dashboard service through callbacks, and a refreshed list can reselect the style or maker that a
 * child editor window just saved. Child style and maker windows are opened modally. They are fed
 * their data through mediator messages, and their save messages trigger a list reload that closes
 * them. Saving validates the record, posts it synchronously, broadcasts "updatebeverage" and
 * pulses CloseWindow.
 */
namespace ZalroDex.Operation.ViewModels.SoftDrinkViewModels
{
    using ZalroDex.Common.Models;
    using ZalroDex.Common.Models.SoftDrinkModels;
    using ZalroDex.Operation.Controls;
    using ZalroDex.Operation.LocalState;
    using ZalroDex.Operation.Models;
    using ZalroDex.Operation.Utilities;
    using ZalroDex.Operation.Views.SoftDrinkViews;
    using ZalroDex.Services.ServiceInterfaces;
    using ImageProcessor;
    using ImageProcessor.Imaging;
    using ImageProcessor.Imaging.Formats;
    using log4net;
    using log4net.Config;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel.Composition;
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;
    using System;
    using WPF.MVVMFramework.Common;
    using WPF.MVVMFramework.Services.CommonServices;
    using WPF.MVVMFramework.Services.Contracts;
    using WPF.MVVMFramework.ViewModelLocator;

    /// <summary>
    /// Exported under this name for the view model locator; the importing constructor receives the
    /// dashboard service and mediator.
    /// </summary>
    [ExportViewModel("SoftDrinkViewModel")]
    public class SoftDrinkViewModel : NotifyPropertyChangedBase
    {
        private readonly IDashboardService _dashboardService;
        private readonly IMediator _mediator;
        /// <summary>
        /// Holds the current user, company and store location, which supply the audit fields, the
        /// default culture and the CompanyManaged check.
        /// </summary>
        private readonly CurrentLocalState _currentLocalState;

        private SoftDrink _softDrink;
        private ObservableCollection<SoftDrinkStyle> _styles;
        /// <summary>
        /// The beverages of the current maker, received through "selectbeveragelist"; SaveSoftDrink
        /// checks new names against them.
        /// </summary>
        private List<Beverage> _softDrinkMakerSoftDrinks;
        /// <summary>
        /// Kept so the list refresh that follows a maker save can close the dialog.
        /// </summary>
        private SoftDrinkMakerWindow _softDrinkMakerWindow;
        private SoftDrinkStyleWindow _softDrinkStyleWindow;
        /// <summary>
        /// The maker last reported through "updatebeverageproducer", held until the maker list
        /// reloads and it can be reselected.
        /// </summary>
        private SoftDrinkMaker _selectedSoftDrinkMaker;
        /// <summary>
        /// The style last reported through "updatebeveragestyle", held until the style list reloads
        /// and it can be reselected.
        /// </summary>
        private SoftDrinkStyle _selectedSoftDrinkStyle;

        private SoftDrinkMaker _softDrinkMaker;
        private SoftDrinkStyle _softDrinkStyle;
        /// <summary>
        /// Index into _srmColors; the SRM setter maps it to the style colour.
        /// </summary>
        private int _srm;
        private SoftDrinkMaker _collaboratingSoftDrinkMaker;
        private ObservableCollection<SoftDrinkMaker> _collaboratingSoftDrinkMakers;
        private ObservableCollection<SoftDrinkMaker> _softDrinkMakers;
        private bool _styleEditingAllowed;
        private bool _collaboratingSoftDrinkMakerListLoaded;
        private bool _collaboratingSoftDrinkMakerEditingAllowed;
        private readonly SRMColors _srmColors = new SRMColors();
        private bool _companyManaged;
        private bool _closeWindow;
        private bool _canSave;

        [ImportingConstructor]
        public SoftDrinkViewModel(IDashboardService dashboardService, IMediator mediator)
        {
            // Loads the log4net settings from a file looked up relative to the current directory
            // before anything is logged.
            XmlConfigurator.Configure(new FileInfo("ZalroDex.Operation.exe.log4net"));
            _dashboardService = dashboardService;
            // Switches the shared dashboard service into admin mode before any call made from
            // here.
            _dashboardService.IsAdminMode = true;
            _mediator = mediator;
            // Registration is what lets the MediatorMessageSink methods below receive messages.
            _mediator.Register(this);
            _currentLocalState = CurrentLocalState.GetCurrentLocalState();

            NewSoftDrinkStyleCommand = new DelegateCommand(NewSoftDrinkStyle);
            EditSoftDrinkStyleCommand = new DelegateCommand(EditSoftDrinkStyle);
            EditCultureSpecificNameCommand = new DelegateCommand(EditCultureSpecificName);
            SaveCommand = new DelegateCommand(SaveSoftDrink);
            ChangeLogoCommand = new DelegateCommand(ChangeLogo);
            ClearLogoCommand = new DelegateCommand(ClearLogo);
            NewSoftDrinkMakerCommand = new DelegateCommand(NewSoftDrinkMaker);
            EditSoftDrinkMakerCommand = new DelegateCommand(EditSoftDrinkMaker);

            // Both loads pass false, so their callbacks only fill the lists and close no window
            // and change no selection.
            GetStyles(false);
            GetSoftDrinkMakers(false);

            StyleColors = new StyleColors();
            // Starts empty so the collaborator list has a collection to bind to before any soft
            // drink is opened.
            CollaboratingSoftDrinkMakers = new ObservableCollection<SoftDrinkMaker>();
        }

        private static readonly ILog Log = LogManager.GetLogger(typeof(SoftDrinkViewModel));

        public DelegateCommand NewSoftDrinkStyleCommand { get; set; }
        public DelegateCommand EditSoftDrinkStyleCommand { get; set; }
        public DelegateCommand EditCultureSpecificNameCommand { get; set; }
        public DelegateCommand SaveCommand { get; set; }
        public DelegateCommand ChangeLogoCommand { get; set; }
        public DelegateCommand ClearLogoCommand { get; set; }
        public DelegateCommand NewSoftDrinkMakerCommand { get; set; }
        public DelegateCommand EditSoftDrinkMakerCommand { get; set; }
        public DelegateCommand SetSRMColorCommand { get; set; }

        public SoftDrink SoftDrink
        {
            get
            {
                return _softDrink;
            }
            set
            {
                _softDrink = value;
                OnPropertyChanged(() => SoftDrink);
            }
        }

        public SoftDrinkMaker SoftDrinkMaker
        {
            get
            {
                return _softDrinkMaker;
            }
            set
            {
                _softDrinkMaker = value;
                OnPropertyChanged(() => SoftDrinkMaker);
            }
        }

        public SoftDrinkStyle SoftDrinkStyle
        {
            get
            {
                return _softDrinkStyle;
            }
            set
            {
                _softDrinkStyle = value;
                OnPropertyChanged(() => SoftDrinkStyle);
                // Editing is allowed only for a set style that is not locked, so setting null also
                // disables editing.
                StyleEditingAllowed = SoftDrinkStyle != null && !SoftDrinkStyle.LockedForEditing;
            }
        }

        public int SRM
        {
            get { return _srm; }
            set
            {
                _srm = value;
                OnPropertyChanged(() => SRM);
                // SoftDrinkStyle must be set before SRM is, since the setter writes its Color; the
                // second notification refreshes bindings to that colour.
                SoftDrinkStyle.Color = _srmColors[_srm];
                OnPropertyChanged(() => SoftDrinkStyle);
            }
        }

        public StyleColors StyleColors { get; private set; }

        public ObservableCollection<SoftDrinkStyle> Styles
        {
            get
            {
                return _styles;
            }
            set
            {
                _styles = value;
                OnPropertyChanged(() => Styles);
            }
        }

        public SoftDrinkMaker CollaboratingSoftDrinkMaker
        {
            get { return _collaboratingSoftDrinkMaker; }
            set
            {
                _collaboratingSoftDrinkMaker = value;
                OnPropertyChanged(() => CollaboratingSoftDrinkMaker);
                // As with styles, a null or locked collaborator disables the edit command's state.
                CollaboratingSoftDrinkMakerEditingAllowed = CollaboratingSoftDrinkMaker != null && !CollaboratingSoftDrinkMaker.LockedForEditing;
            }
        }

        public ObservableCollection<SoftDrinkMaker> CollaboratingSoftDrinkMakers
        {
            get
            {
                return _collaboratingSoftDrinkMakers;
            }
            set
            {
                _collaboratingSoftDrinkMakers = value;
                OnPropertyChanged(() => CollaboratingSoftDrinkMakers);
            }
        }

        public ObservableCollection<SoftDrinkMaker> SoftDrinkMakers
        {
            get
            {
                return _softDrinkMakers;
            }
            set
            {
                _softDrinkMakers = value;
                OnPropertyChanged(() => SoftDrinkMakers);
            }
        }

        public bool StyleEditingAllowed
        {
            get { return _styleEditingAllowed; }
            set
            {
                _styleEditingAllowed = value;
                OnPropertyChanged(() => StyleEditingAllowed);
            }
        }

        public bool CollaboratingSoftDrinkMakerListLoaded
        {
            get { return _collaboratingSoftDrinkMakerListLoaded; }
            set
            {
                _collaboratingSoftDrinkMakerListLoaded = value;
                OnPropertyChanged(() => CollaboratingSoftDrinkMakerListLoaded);
            }
        }

        public bool CollaboratingSoftDrinkMakerEditingAllowed
        {
            get { return _collaboratingSoftDrinkMakerEditingAllowed; }
            set
            {
                _collaboratingSoftDrinkMakerEditingAllowed = value;
                OnPropertyChanged(() => CollaboratingSoftDrinkMakerEditingAllowed);
            }
        }

        public bool CompanyManaged
        {
            get { return _companyManaged; }
            set
            {
                _companyManaged = value;
                OnPropertyChanged(() => CompanyManaged);
            }
        }

        public bool CloseWindow
        {
            get
            {
                return _closeWindow;
            }
            set
            {
                _closeWindow = value;
                OnPropertyChanged(() => CloseWindow);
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

        private void GetStyles(bool updateSoftDrinkStyle)
        {
            // The fetched object is cast to the style sequence in the callback, and the update
            // flag is carried through to SetSoftDrinkStyles unchanged.
            _dashboardService.CallDashboardGetMethod("SoftDrinkStyle", typeof(IEnumerable<SoftDrinkStyle>),
                o => SetSoftDrinkStyles((IEnumerable<SoftDrinkStyle>)o, updateSoftDrinkStyle), "");
        }

        private void SetSoftDrinkStyles(IEnumerable<SoftDrinkStyle> softDrinkStyles, bool updateSoftDrinkStyle)
        {
            // Replaces the whole collection, sorted by name, rather than changing items in place.
            Styles = new ObservableCollection<SoftDrinkStyle>(softDrinkStyles.OrderBy(b => b.StyleName));

            // A style that already has an Id is selected as the object received. One without an Id
            // is matched by name in the reloaded list. For example, a new style "Citrus" saved
            // before it had an Id is found as the last "Citrus" entry, so the last of any
            // duplicate names wins.
            if (updateSoftDrinkStyle && _selectedSoftDrinkStyle != null)
            {
                if (_selectedSoftDrinkStyle.Id != null)
                {
                    SoftDrinkStyle = _selectedSoftDrinkStyle;
                }
                else
                {
                    var softDrink = Styles.LastOrDefault(s => s.StyleName == _selectedSoftDrinkStyle.StyleName);
                    if (softDrink != null)
                    {
                        SoftDrinkStyle = softDrink;
                    }
                }

                // Raised so that bindings on the soft drink refresh after the style selection
                // changes.
                OnPropertyChanged(() => SoftDrink);
            }

            // Closing here ends the modal ShowDialog in NewSoftDrinkStyle or EditSoftDrinkStyle,
            // but only after the list already holds the saved style.
            if (_softDrinkStyleWindow != null && _softDrinkStyleWindow.IsVisible)
            {
                _softDrinkStyleWindow.Close();
            }
        }

        [MediatorMessageSink("selectbeverageproducerSoft Drink", ParameterType = typeof(SoftDrinkMaker))]
        public void GotoSoftDrinkMaker(SoftDrinkMaker softDrinkMaker)
        {
            // Once a soft drink is open, this message comes from this editor's own New/Edit maker.
            if (SoftDrink != null) return;
            SoftDrinkMaker = softDrinkMaker;
            // The maker is stored as both SoftDrinkMaker and BeverageProducer, and its Id becomes
            // BeverageProducerId, so later code reading either property sees the same producer.
            var sd = new SoftDrink { SoftDrinkMaker = SoftDrinkMaker, BeverageProducer = SoftDrinkMaker, BeverageProducerId = SoftDrinkMaker.Id, BeverageType = "Soft Drink", Attributes = new List<string>() };
            sd.AddedBy = _currentLocalState.CurrentUser.DisplayName;
            sd.AddedById = _currentLocalState.CurrentUser.Id;
            sd.DateAdded = DateTime.Now;
            SoftDrink = sd;
            // Clears any collaborator left selected from an earlier record.
            CollaboratingSoftDrinkMaker = null;
            CanSave = true;
        }

        [MediatorMessageSink("selectbeveragelist", ParameterType = typeof(List<Beverage>))]
        public void SetSoftDrinkMakerList(List<Beverage> producerBeverages)
        {
            // Stored as given with no copy; a null list here would make the duplicate check in
            // SaveSoftDrink throw for new records.
            _softDrinkMakerSoftDrinks = producerBeverages;
        }

        [MediatorMessageSink("selectbeverageSoft Drink", ParameterType = typeof(SoftDrink))]
        public void GotoSoftDrink(SoftDrink softDrink)
        {
            SoftDrink = softDrink;
            SoftDrinkStyle = SoftDrink.SoftDrinkStyle;
            // Only collaborators that are soft drink makers are kept for editing; Save later
            // replaces the whole Collaborators list with this collection.
            CollaboratingSoftDrinkMakers = new ObservableCollection<SoftDrinkMaker>(softDrink.Collaborators.OfType<SoftDrinkMaker>());
            CanSave = true;

            // True for a super user or when the producer belongs to the current company;
            // softDrink.BeverageProducer must be set.
            CompanyManaged = _currentLocalState.CurrentUser.IsSuperUser || _currentLocalState.CurrentCompanyId == softDrink.BeverageProducer.CompanyId;
        }

        private void GetSoftDrinkMakers(bool updateSoftDrinkMaker)
        {
            _dashboardService.CallDashboardGetMethod("SoftDrinkMaker", typeof(IEnumerable<SoftDrinkMaker>),
                o => SetSoftDrinkMakers((IEnumerable<SoftDrinkMaker>)o, updateSoftDrinkMaker), "");
        }

        private void SetSoftDrinkMakers(IEnumerable<SoftDrinkMaker> softDrinkMakers, bool updateSoftDrinkMaker)
        {
            SoftDrinkMakers = new ObservableCollection<SoftDrinkMaker>(softDrinkMakers.OrderBy(b => b.SoftDrinkMakerName));
            // Set to true after every load, including the first load from the constructor.
            CollaboratingSoftDrinkMakerListLoaded = true;

            // Same selection rule as for styles, but it targets CollaboratingSoftDrinkMaker, and
            // the soft drink's own maker is left unchanged.
            if (updateSoftDrinkMaker && _selectedSoftDrinkMaker != null)
            {
                if (_selectedSoftDrinkMaker.Id != null)
                {
                    CollaboratingSoftDrinkMaker = _selectedSoftDrinkMaker;
                }
                else
                {
                    var softDrinkMaker = SoftDrinkMakers.LastOrDefault(s => s.SoftDrinkMakerName == _selectedSoftDrinkMaker.SoftDrinkMakerName);
                    if (softDrinkMaker != null)
                    {
                        CollaboratingSoftDrinkMaker = softDrinkMaker;
                    }
                }
            }

            // Closing here ends the modal dialog opened by NewSoftDrinkMaker or EditSoftDrinkMaker
            // once the reloaded list holds the saved maker.
            if (_softDrinkMakerWindow != null && _softDrinkMakerWindow.IsVisible)
            {
                _softDrinkMakerWindow.Close();
            }
        }

        /// <summary>
        /// Copies the name dictionary into editable rows and writes the result back only when the
        /// dialog returns true, so cancelling leaves the names untouched.
        /// </summary>
        private void EditCultureSpecificName()
        {
            var cultureSpecificValues = new ObservableCollection<CultureSpecificValue>();
            foreach (var pair in SoftDrink.CultureSpecificSoftDrinkNames)
            {
                cultureSpecificValues.Add(new CultureSpecificValue { Culture = pair.Key, Value = pair.Value });
            }

            // Adds a blank row for the store's default culture when none exists. For example,
            // names {fr: "Limonade"} with override "de" give rows fr and de, and the de row is
            // dropped again on return unless a value is typed.
            if (!string.IsNullOrEmpty(_currentLocalState.StoreLocation.DefaultCultureOverride) && cultureSpecificValues.All(en => en.Culture != _currentLocalState.StoreLocation.DefaultCultureOverride))
            {
                cultureSpecificValues.Add(new CultureSpecificValue { Culture = _currentLocalState.StoreLocation.DefaultCultureOverride, Value = string.Empty });
            }

            // SoftDrinkName must be non-null here, since it is trimmed for display.
            var culturalSpecificNamesWindow = new CultureSpecificNameWindow { DefaultName = SoftDrink.SoftDrinkName.Trim(), CultureSpecificNames = cultureSpecificValues };
            var result = culturalSpecificNamesWindow.ShowDialog();
            if (result == true)
            {
                // Rows with an empty culture or value are dropped. Of two rows with the same
                // culture, the last one is kept.
                SoftDrink.CultureSpecificSoftDrinkNames = culturalSpecificNamesWindow.CultureSpecificNames.Where(cs => !string.IsNullOrEmpty(cs.Culture) && !string.IsNullOrEmpty(cs.Value)).GroupBy(cs => cs.Culture).ToDictionary(g => g.Key, g => g.Last().Value);
            }
        }

        /// <summary>
        /// Checks run in order: blank name, then a duplicate name for unsaved records, then a
        /// missing style. Each failure shows a message and saves nothing.
        /// </summary>
        private void SaveSoftDrink()
        {
            if (string.IsNullOrWhiteSpace(SoftDrink.SoftDrinkName))
            {
                MessageBox.Show("A Soft Drink must have a name", "Soft Drink",
                        MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
            else if (string.IsNullOrEmpty(SoftDrink.Id) && _softDrinkMakerSoftDrinks.Any(brb => brb.BeverageName.ToLowerInvariant() == SoftDrink.SoftDrinkName.ToLowerInvariant().Trim()))
            {
                MessageBox.Show("A Soft Drink with that name already exists", "Soft Drink",
                        MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
            else if (SoftDrinkStyle == null)
            {
                MessageBox.Show("A Soft Drink must have a style specified", "Soft Drink",
                        MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
            else if (!string.IsNullOrWhiteSpace(SoftDrink.SoftDrinkName))
            {
                SoftDrink.SoftDrinkName = SoftDrink.SoftDrinkName.Trim();
                SoftDrink.SoftDrinkStyle = SoftDrinkStyle;
                // Collaborators are rebuilt from the editable list, so this collection decides
                // what is saved, and a null list saves none.
                SoftDrink.Collaborators = CollaboratingSoftDrinkMakers != null ? CollaboratingSoftDrinkMakers.ToList<BeverageProducer>() : new List<BeverageProducer>();
                // Audit fields are stamped on every save, new or existing.
                SoftDrink.UpdatedBy = _currentLocalState.CurrentUser.DisplayName;
                SoftDrink.UpdatedById = _currentLocalState.CurrentUser.Id;
                SoftDrink.DateUpdated = DateTime.Now;

                // This post is synchronous, so the notifications below see the record as it was
                // posted.
                // A new beverage gets its Id, in the backend's form, before it is posted, so the program knows it.
                if (string.IsNullOrEmpty(SoftDrink.Id)) SoftDrink.Id = MongoDB.Bson.ObjectId.GenerateNewId().ToString();
                // A failed save is shown, and the window stays open.
                if (!_dashboardService.CallDashboardPostMethodSync("SoftDrink", SoftDrink))
                {
                    MessageBox.Show("Error Saving Soft Drink", "Soft Drink", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // Listeners hear "updatebeverage" only after a successful post, with the record as
                // posted, including any Id generated here.
                OnPropertyChanged(() => SoftDrink);
                _mediator.NotifyColleagues("updatebeverage", SoftDrink);
                // Raising and then clearing the flag gives each save a change to true, and leaves
                // it false so that the next save can raise it again.
                CloseWindow = true;
                CloseWindow = false;
            }
        }

        /// <summary>
        /// The upload key is built from the Id, so unsaved records are refused.
        /// </summary>
        private void ChangeLogo()
        {
            if (SoftDrink.Id == null)
            {
                MessageBox.Show("The Soft Drink must be saved before a logo can be added", "Image Upload",
                        MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
            else
            {
                var imageControl = new UploadImageControl();

                var result = imageControl.ShowDialog();
                if (result == true)
                {
                    var fileName = imageControl.imageFileName.Text;
                    if (!File.Exists(fileName))
                    {
                        MessageBox.Show("Unknown Image File", "Events", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    }
                    else
                    {
                        // Writes the processed copy beside the source with an "x_" prefix. For
                        // example, C:\img\logo.jpg becomes C:\img\x_logo.jpg, and a name with no
                        // backslash gives index -1, so "x_" goes at the start.
                        var lastSlashIndex = fileName.LastIndexOf('\\');
                        var outputFileName = fileName.Insert(lastSlashIndex + 1, "x_");

                        Mouse.OverrideCursor = Cursors.Wait;
                        try
                        {
                            var bytes = File.ReadAllBytes(fileName);

                            // The image is resized to fit 200 by 200, drawn on a transparent
                            // background and encoded as PNG at full quality.
                            ISupportedImageFormat format = new PngFormat { Quality = 100 };
                            var size = new System.Drawing.Size(200, 200);
                            using (var inStream = new MemoryStream(bytes))
                            {
                                using (var outStream = new MemoryStream())
                                {
                                    using (var imageFactory = new ImageFactory(false))
                                    {
                                        imageFactory.Load(inStream).BackgroundColor(Color.Transparent).Resize(new ResizeLayer(size)).Format(format).Save(outStream);
                                    }
                                    // Any existing file at the output path is overwritten.
                                    File.WriteAllBytes(outputFileName, outStream.ToArray());
                                }
                            }

                            var outputInfo = new FileInfo(outputFileName);

                            var fileUpload = new S3FileUpload();
                            // The key is the Id plus the source extension, for example "<Id>.jpg".
                            // The returned value is stored as the logo URL, but it is saved only
                            // when SaveSoftDrink runs.
                            SoftDrink.LogoImageUrl = fileUpload.UploadFile(outputFileName, "selnoniabeveragelogos", SoftDrink.Id + outputInfo.Extension);
                            OnPropertyChanged(() => SoftDrink);
                        }
                        catch (Exception e)
                        {
                            // Any failure in reading, processing, writing or uploading is shown
                            // here and leaves LogoImageUrl as it was.
                            MessageBox.Show("Error uploading file:" + e.Message, "Image Upload",
                                    MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                        // Reached after both success and a handled failure, so the wait cursor is
                        // always cleared.
                        Mouse.OverrideCursor = null;
                    }
                }
            }
        }

        private void ClearLogo()
        {
            // Only the in-memory record changes; the cleared logo is stored only when
            // SaveSoftDrink posts it.
            SoftDrink.LogoImageUrl = null;
            OnPropertyChanged(() => SoftDrink);
        }

        /// <summary>
        /// The window is created before the message is sent and shown after it. ShowDialog blocks
        /// until SetSoftDrinkStyles closes the window after a reported save, or until the user
        /// closes it.
        /// </summary>
        private void NewSoftDrinkStyle()
        {
            var softDrinkStyle = new SoftDrinkStyle { AddedBy = _currentLocalState.CurrentUser.DisplayName, AddedById = _currentLocalState.CurrentUser.Id, DateAdded = DateTime.Now };
            _softDrinkStyleWindow = new SoftDrinkStyleWindow();
            // The new style carries only audit fields; the style editor fills in the rest.
            _mediator.NotifyColleagues("selectbeveragestyle", softDrinkStyle);
            _softDrinkStyleWindow.ShowDialog();
        }

        /// <summary>
        /// Sends the current style, which may be null if none is selected.
        /// </summary>
        private void EditSoftDrinkStyle()
        {
            _softDrinkStyleWindow = new SoftDrinkStyleWindow();
            _mediator.NotifyColleagues("selectbeveragestyle", SoftDrinkStyle);
            _softDrinkStyleWindow.ShowDialog();
        }

        [MediatorMessageSink("updatebeveragestyle", ParameterType = typeof(SoftDrinkStyle))]
        public void StyleUpdated(SoftDrinkStyle softDrinkStyle)
        {
            _selectedSoftDrinkStyle = softDrinkStyle;
            // Editing permission follows the saved style at once, before the reloaded list
            // reselects it.
            StyleEditingAllowed = _selectedSoftDrinkStyle != null && !_selectedSoftDrinkStyle.LockedForEditing;
            GetStyles(true);
        }

        [MediatorMessageSink("updatebeverageproducer", ParameterType = typeof(SoftDrinkMaker))]
        public void SoftDrinkMakerUpdated(SoftDrinkMaker softDrinkMaker)
        {
            // Held until GetSoftDrinkMakers(true) reloads and reselects it as the collaborator.
            _selectedSoftDrinkMaker = softDrinkMaker;
            GetSoftDrinkMakers(true);
        }

        public void NewSoftDrinkMaker()
        {
            var softDrinkMaker = new SoftDrinkMaker { AddedBy = _currentLocalState.CurrentUser.DisplayName, AddedById = _currentLocalState.CurrentUser.Id, DateAdded = DateTime.Now };
            _softDrinkMakerWindow = new SoftDrinkMakerWindow();
            // Sends the full maker list before the maker to edit. The second message also reaches
            // GotoSoftDrinkMaker in this instance, which the guard there ignores once a soft drink
            // is open.
            _mediator.NotifyColleagues("selectbeverageproducerlist", SoftDrinkMakers.ToList<BeverageProducer>());
            _mediator.NotifyColleagues("selectbeverageproducerSoft Drink", softDrinkMaker);
            _softDrinkMakerWindow.ShowDialog();
        }

        public void EditSoftDrinkMaker()
        {
            _softDrinkMakerWindow = new SoftDrinkMakerWindow();
            _mediator.NotifyColleagues("selectbeverageproducerlist", SoftDrinkMakers.ToList<BeverageProducer>());
            // Sends the selected collaborator, which is null when none is selected.
            _mediator.NotifyColleagues("selectbeverageproducerSoft Drink", CollaboratingSoftDrinkMaker);
            _softDrinkMakerWindow.ShowDialog();
        }

        private void AddCollaboratingSoftDrinkMaker()
        {
            if (SoftDrink.Collaborators == null)
            {
                SoftDrink.Collaborators = new List<BeverageProducer>();
            }
            SoftDrink.Collaborators.Add(CollaboratingSoftDrinkMaker);
            OnPropertyChanged(() => SoftDrink);
        }

        private void ClearCollaborators()
        {
            SoftDrink.Collaborators = new List<BeverageProducer>();
            OnPropertyChanged(() => SoftDrink);
        }
    }
}
