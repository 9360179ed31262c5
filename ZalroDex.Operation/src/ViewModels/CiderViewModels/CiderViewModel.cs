/*
 * Backs the cider editor: a cider arrives by mediator message, or a cidery arrives for a new
 * cider, and the style and cidery lists load asynchronously from the dashboard service. The style
 * and cidery editors open as modal dialogs after a mediator message primes them. When they report
 * an update, this class re-fetches the matching list, restores the reported item as the selection
 * and closes the dialog. Saving checks the name and style, posts synchronously, broadcasts
 * "updatebeverage" and pulses CloseWindow. Logo changes resize the chosen image to a padded
 * 200x200 PNG and upload it, storing the returned URL on the cider.
 */
#region Namespace Imports

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Input;
using ZalroDex.Common.Models;
using ZalroDex.Common.Models.CiderModels;
using ZalroDex.Operation.Controls;
using ZalroDex.Operation.LocalState;
using ZalroDex.Operation.Models;
using ZalroDex.Operation.Views.CiderViews;
using ZalroDex.Services.ServiceInterfaces;
using ImageProcessor;
using ImageProcessor.Imaging;
using ImageProcessor.Imaging.Formats;
using WPF.MVVMFramework.Common;
using WPF.MVVMFramework.Services.CommonServices;
using WPF.MVVMFramework.Services.Contracts;
using WPF.MVVMFramework.ViewModelLocator;
using IMediator = WPF.MVVMFramework.Services.Contracts.IMediator;
using System.Drawing;
using System.IO;
using System.Linq;
using ZalroDex.Common;
using ZalroDex.Operation.Utilities;
using log4net;
using log4net.Config;

#endregion

namespace ZalroDex.Operation.ViewModels.CiderViewModels
{
    #region:  Namespace Aliases  ...

    using Cursor = System.Windows.Input.Cursor;
    using Cursors = System.Windows.Input.Cursors;
    using MessageBox = System.Windows.MessageBox;
    using MessageBoxButton = System.Windows.MessageBoxButton;
    using MessageBoxImage = System.Windows.MessageBoxImage;
    using Mouse = System.Windows.Input.Mouse;
    using Size = System.Drawing.Size;
    using ResizeMode = ImageProcessor.Imaging.ResizeMode;

    #endregion

    /// <summary>
    /// Exported to the view model locator under the key "CiderViewModel".
    /// </summary>
    [ExportViewModel("CiderViewModel")]
    public class CiderViewModel : NotifyPropertyChangedBase
    {
        /// <summary>
        /// Used only by the error path of SaveCider.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(typeof(CiderViewModel));

        private readonly IDashboardService _dashboardService;
        private readonly IMediator _mediator;
        private readonly CurrentLocalState _currentLocalState;
        /// <summary>
        /// The producer's beverages, set by SetCideryList; SaveCider compares a new cider's name
        /// against them.
        /// </summary>
        private List<Beverage> _cideryCiders;

        /// <summary>
        /// Indexed by an SRM value to get the color written into the selected style by the SRM
        /// setter.
        /// </summary>
        private readonly SRMColors _srmColors = new SRMColors();

        /// <summary>
        /// Kept so that SetCideries can close this dialog once the refreshed list has arrived.
        /// </summary>
        private CideryWindow _cideryWindow;
        /// <summary>
        /// Kept so that SetCiderStyles can close this dialog once the refreshed list has arrived.
        /// </summary>
        private CiderStyleWindow _ciderStyleWindow;
        
        /// <summary>
        /// Cidery reported by the cidery editor, held until the refreshed list arrives so it can be
        /// selected.
        /// </summary>
        private Cidery _selectedCidery;
        /// <summary>
        /// Style reported by the style editor, held until the refreshed list arrives so it can be
        /// selected.
        /// </summary>
        private CiderStyle _selectedCiderStyle;

        private Cider _cider;
     
        private Cidery _cidery;
        private CiderStyle _ciderStyle;
        private int _srm;
        private ObservableCollection<CiderStyle> _styles;
        private Cidery _collaboratingCidery;
        private ObservableCollection<Cidery> _collaboratingCideries;
        private ObservableCollection<Cidery> _cideries;
        private bool _styleEditingAllowed;
        private bool _collaboratingCideryListLoaded;
        private bool _collaboratingCideryEditingAllowed;
        private bool _companyManaged;
        private bool _closeWindow;
        private bool _canSave;

        [ImportingConstructor]
        public CiderViewModel(IDashboardService dashboardService, IMediator mediator)
        {
            // The config path is relative, so it resolves against the current working directory,
            // and it is reloaded on every construction.
            XmlConfigurator.Configure(new FileInfo("ZalroDex.Operation.exe.log4net"));

            _dashboardService = dashboardService;
            _dashboardService.IsAdminMode = true;
            _mediator = mediator;

            // Registration is what routes the MediatorMessageSink methods below, so it must happen
            // before any message for this editor is sent.
            _mediator.Register(this);

            _currentLocalState = CurrentLocalState.GetCurrentLocalState();

            NewCiderStyleCommand = new DelegateCommand(NewCiderStyle);
            EditCiderStyleCommand = new DelegateCommand(EditCiderStyle);
            EditCultureSpecificNameCommand = new DelegateCommand(EditCultureSpecificName);
            SaveCommand = new DelegateCommand(SaveCider);
            ChangeLogoCommand = new DelegateCommand(ChangeLogo);
            ClearLogoCommand = new DelegateCommand(ClearLogo);

            NewCideryCommand = new DelegateCommand(NewCidery);
            EditCideryCommand = new DelegateCommand(EditCidery);

            // Both calls pass false, so their callbacks only fill the lists; no selection is
            // restored and no dialog is open yet to close.
            GetStyles(false);
            GetCideries(false);

            StyleColors = new StyleColors();
            // Starts empty and is replaced with the cider's own collaborators by GotoCider.
            CollaboratingCideries = new ObservableCollection<Cidery>();
        }

        #region ICommand implementations

        public DelegateCommand NewCiderStyleCommand { get; set; }
        public DelegateCommand EditCiderStyleCommand { get; set; }
        public DelegateCommand EditCultureSpecificNameCommand { get; set; }
        public DelegateCommand SaveCommand { get; set; }
        public DelegateCommand ChangeLogoCommand { get; set; }
        public DelegateCommand ClearLogoCommand { get; set; }

        public DelegateCommand NewCideryCommand { get; set; }
        public DelegateCommand EditCideryCommand { get; set; }

        public DelegateCommand SetSRMColorCommand { get; set; }

        #endregion

        #region Properties

        public Cider Cider
        {
            get => _cider;
            set
            {
                _cider = value;
                OnPropertyChanged(() => Cider);  
            }
        }

        public Cidery Cidery
        {
            get => _cidery;
            set
            {
                _cidery = value;
                OnPropertyChanged(() => Cidery);
            }
        }

        public CiderStyle CiderStyle
        {
            get => _ciderStyle;
            set
            {
                _ciderStyle = value;
                OnPropertyChanged(() => CiderStyle); 

                // Editing is allowed only for a selected, unlocked style; assigning null or a
                // locked style turns it off.
                StyleEditingAllowed = CiderStyle != null && !CiderStyle.LockedForEditing;
            }
            
        }

        public int SRM
        {
            get => _srm;
            set
            {
                _srm = value;
                OnPropertyChanged(()=>SRM);

                // CiderStyle must be set before SRM is assigned, because the color is written into
                // it; raising CiderStyle again refreshes bindings to that color.
                CiderStyle.Color = _srmColors[_srm];
                OnPropertyChanged(() => CiderStyle);
            }
        }

        public StyleColors StyleColors { get; private set; }

        public ObservableCollection<CiderStyle> Styles
        {
            get => _styles;
            set
            {
                _styles = value;
                OnPropertyChanged(() => Styles);
            } 
        }

        public Cidery CollaboratingCidery
        {
            get => _collaboratingCidery;
            set
            {
                _collaboratingCidery = value;
                OnPropertyChanged(() => CollaboratingCidery);

                // Same rule as for styles: only a selected, unlocked cidery may be edited.
                CollaboratingCideryEditingAllowed = CollaboratingCidery != null && !CollaboratingCidery.LockedForEditing;
            }
        }

        public ObservableCollection<Cidery> CollaboratingCideries
        {
            get => _collaboratingCideries;
            set
            {
                _collaboratingCideries = value;
                OnPropertyChanged(() => CollaboratingCideries);

                
            }
        }

        public ObservableCollection<Cidery> Cideries
        {
            get => _cideries;
            set
            {
                _cideries = value;
                OnPropertyChanged(() => Cideries);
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

        /// <summary>
        /// Set to true when the cidery list arrives; nothing here sets it back to false.
        /// </summary>
        public bool CollaboratingCideryListLoaded
        {
            get => _collaboratingCideryListLoaded;
            set
            {
                _collaboratingCideryListLoaded = value;
                OnPropertyChanged(() => CollaboratingCideryListLoaded);
            }
        }

        public bool CollaboratingCideryEditingAllowed
        {
            get => _collaboratingCideryEditingAllowed;
            set
            {
                _collaboratingCideryEditingAllowed = value;
                OnPropertyChanged(() => CollaboratingCideryEditingAllowed);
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

        /// <summary>
        /// SaveCider sets this to true and then straight back to false, so the view sees a change
        /// each time a save succeeds.
        /// </summary>
        public bool CloseWindow
        {
            get => _closeWindow;
            set
            {
                _closeWindow = value;
                OnPropertyChanged(() => CloseWindow);
            }
        }

        /// <summary>
        /// Set to true when a cider or a cidery for a new cider arrives.
        /// </summary>
        public bool CanSave
        {
            get => _canSave;
            set
            {
                _canSave = value;
                OnPropertyChanged(() => CanSave);
            }
        }

        #endregion

        #region Aysynchronous Methods
        /// <summary>
        /// The service delivers the result as an object to the callback, which casts it;
        /// updateCiderStyle is passed through to decide whether a reported style is reselected.
        /// </summary>
        private void GetStyles(bool updateCiderStyle)
        {
            _dashboardService.CallDashboardGetMethod("CiderStyle", typeof(IEnumerable<CiderStyle>),
                o => SetCiderStyles((IEnumerable<CiderStyle>)o, updateCiderStyle), "");
        }

        private void SetCiderStyles(IEnumerable<CiderStyle> ciderStyles, bool updateCiderStyle)
        {

            // A new sorted collection replaces the old one, so bindings receive a fresh instance
            // ordered by StyleName.
            Styles = new ObservableCollection<CiderStyle>(ciderStyles.OrderBy(b => b.StyleName));

            if (updateCiderStyle && _selectedCiderStyle != null)
            {
                // A style that has an Id is taken as it is; a style without one is looked up by
                // name in the refreshed list.
                if (_selectedCiderStyle.Id != null)
                {
                    CiderStyle = _selectedCiderStyle;
                }
                else
                {
                    // With duplicate names the last match in sorted order wins; for example, with
                    // two styles named "Dry", the second is chosen. If none matches, the selection
                    // stays as it was.
                    var matchingStyle = Styles.LastOrDefault(s => s.StyleName == _selectedCiderStyle.StyleName);
                    if (matchingStyle != null)
                    {
                        CiderStyle = matchingStyle;
                    }
                }
                OnPropertyChanged(()=>Cider);
            }

            // Closing here, after the list is applied, ends the ShowDialog call in NewCiderStyle
            // or EditCiderStyle with the new style already selectable.
            if (_ciderStyleWindow != null && _ciderStyleWindow.IsVisible)
            {
                _ciderStyleWindow.Close();
            }
        }

        [MediatorMessageSink("selectbeverageproducerCider", ParameterType = typeof(Cidery))]
        public void GotoCidery(Cidery cidery)
        {
            // Once a cider is open, this message comes from this editor's own New/Edit Cidery.
            if (Cider != null) return;
            // A new cider has no Id, is owned by the given cidery and is stamped with the current
            // user and local time.
            Cidery = cidery;
            Cider = new Cider
            {
                Cidery = cidery,
                BeverageProducer = cidery, BeverageProducerId = cidery.Id, BeverageType = "Cider",
                Attributes = new List<string>(),
                AddedBy = _currentLocalState.CurrentUser.DisplayName,
                AddedById = _currentLocalState.CurrentUser.Id,
                DateAdded = DateTime.Now,
            };

            // Copies the new cider's style into the selection and clears any earlier collaborator
            // choice.
            CiderStyle = Cider.CiderStyle;
            CollaboratingCidery = null;
            CanSave = true;
        }

        [MediatorMessageSink("selectbeveragelist", ParameterType = typeof(List<Beverage>))]
        public void SetCideryList(List<Beverage> producerBeverages)
        {
            // Needed before saving a new cider, because SaveCider's duplicate-name check reads
            // this list.
            _cideryCiders = producerBeverages;
        }

        [MediatorMessageSink("selectbeverageCider", ParameterType = typeof(Cider))]
        public void GotoCider(Cider cider)
        {
            Cider = cider;
            CiderStyle = Cider.CiderStyle;
            // Only collaborators that are Cidery instances are kept; other producer types are
            // dropped from the editable list.
            CollaboratingCideries = new ObservableCollection<Cidery>(cider.Collaborators.OfType<Cidery>());

            CanSave = true;

            // For example, a non-super user whose current company differs from the producer's
            // CompanyId gets false.
            CompanyManaged = _currentLocalState.CurrentUser.IsSuperUser || _currentLocalState.CurrentCompanyId == cider.BeverageProducer.CompanyId;
        }

        private void GetCideries(bool updateCideries)
        {
            // Same pattern as GetStyles, for the "Cidery" resource; updateCideries decides whether
            // a reported cidery is reselected.
            _dashboardService.CallDashboardGetMethod("Cidery", typeof(IEnumerable<Cidery>),
                o => SetCideries((IEnumerable<Cidery>)o, updateCideries), "");
        }

        private void SetCideries(IEnumerable<Cidery> cideries, bool updateCidery)
        {
            Cideries = new ObservableCollection<Cidery>(cideries.OrderBy(b => b.CideryName));
            // Set on every arrival, including the first load from the constructor.
            CollaboratingCideryListLoaded = true;

            if (updateCidery && _selectedCidery != null)
            {
                // A cidery with an Id is selected directly; one without an Id is matched by
                // CideryName, and the last match wins.
                if (_selectedCidery.Id != null)
                {
                    CollaboratingCidery = _selectedCidery;
                }
                else
                {
                    var matchingCidery = Cideries.LastOrDefault(s => s.CideryName == _selectedCidery.CideryName);
                    if (matchingCidery != null)
                    {
                        CollaboratingCidery = matchingCidery;
                    }
                }
            }

            // Closing the dialog here lets NewCidery or EditCidery return only after the refreshed
            // list is in place.
            if (_cideryWindow != null && _cideryWindow.IsVisible)
            {
                _cideryWindow.Close();
            }
        }
        #endregion

        /// <summary>
        /// Turns the name dictionary into editable rows, shows the dialog and, on OK, rebuilds the
        /// dictionary from the rows.
        /// </summary>
        private void EditCultureSpecificName()
        {
            ObservableCollection<CultureSpecificValue> cultureSpecificNames = new ObservableCollection<CultureSpecificValue>();
            foreach (KeyValuePair<string, string> cultureSpecificName in Cider.CultureSpecificCiderNames)
            {
                cultureSpecificNames.Add(new CultureSpecificValue { Culture = cultureSpecificName.Key, Value = cultureSpecificName.Value });
            }

            // If the store sets a default culture that has no row yet, an empty row is added for
            // it. For example, override "fr-CA" with only "en-US" present adds ("fr-CA", "").
            if (!string.IsNullOrEmpty(_currentLocalState.StoreLocation.DefaultCultureOverride) && cultureSpecificNames.All(en => en.Culture != _currentLocalState.StoreLocation.DefaultCultureOverride))
            {
                cultureSpecificNames.Add(new CultureSpecificValue { Culture = _currentLocalState.StoreLocation.DefaultCultureOverride, Value = string.Empty });
            }

            // The trimmed cider name is shown as the default the culture names stand beside.
            CultureSpecificNameWindow nameWindow = new CultureSpecificNameWindow
            {
                DefaultName = Cider.CiderName.Trim(),
                CultureSpecificNames = cultureSpecificNames,
            };

            // Only a true result replaces the dictionary; on cancel it is left unchanged, and an
            // added override row that stays blank is removed by the filter below.
            if (nameWindow.ShowDialog() == true)
            {
                // Rows with an empty culture or value are dropped. Of two rows with the same
                // culture, the last one is kept.
                Cider.CultureSpecificCiderNames =
                    nameWindow.CultureSpecificNames
                        .Where(cs => !string.IsNullOrEmpty(cs.Culture) && !string.IsNullOrEmpty(cs.Value))
                        .GroupBy(cs => cs.Culture).ToDictionary(g => g.Key, g => g.Last().Value);
            }
        }

        private void SaveCider()
        {
            // Checks run in order and stop at the first failure: missing name, duplicate name for
            // a new cider, missing style.
            if (string.IsNullOrWhiteSpace(Cider.CiderName))
            {
                MessageBox.Show("A Cider must have a name", "Cider", MessageBoxButton.OK,
                    MessageBoxImage.Exclamation);
            }
            else if (string.IsNullOrEmpty(Cider.Id) && _cideryCiders.Any(brb => brb.BeverageName.ToLowerInvariant() == Cider.CiderName.ToLowerInvariant().Trim()))
            {
                // Reached for a cider without an Id whose trimmed, lower-cased name equals a
                // lower-cased beverage name; for example, " Dry Cider " matches "dry cider".
                // Ciders that already have an Id skip this check.
                MessageBox.Show("A Cider with that name already exists", "Cider", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
            else if (CiderStyle == null)
            {
                // A style must be selected, either from the list or from the style editor.
                MessageBox.Show("A Cider must have a style specified", "Cider", MessageBoxButton.OK,
                    MessageBoxImage.Exclamation);
            }
            else if (!string.IsNullOrWhiteSpace(Cider.CiderName))
            {
                try
                {
                    // The stored name is trimmed, the same form the duplicate check compared.
                    Cider.CiderName = Cider.CiderName.Trim();

                    Cider.CiderStyle = CiderStyle;
                    // A null collaborator list is saved as an empty list rather than as null.
                    Cider.Collaborators = CollaboratingCideries != null
                        ? CollaboratingCideries.ToList<BeverageProducer>()
                        : new List<BeverageProducer>();

                    // Update stamps are set on every save, new or existing.
                    Cider.UpdatedBy = _currentLocalState.CurrentUser.DisplayName;
                    Cider.UpdatedById = _currentLocalState.CurrentUser.Id;
                    Cider.DateUpdated = DateTime.Now;

                    // The post is synchronous.
                    // A new beverage gets its Id, in the backend's form, before it is posted, so the program knows it.
                    if (string.IsNullOrEmpty(Cider.Id)) Cider.Id = MongoDB.Bson.ObjectId.GenerateNewId().ToString();
                    // A failed save goes to the catch below, which shows it and keeps the window open.
                    if (!_dashboardService.CallDashboardPostMethodSync("Cider", Cider))
                    {
                        // The service's stored exception is rethrown so the catch below handles it
                        // like any other failure.
                        throw _dashboardService.CurrentException;
                    }
                    // Raised so bindings refresh the cider, which may now hold a new Id.
                    OnPropertyChanged(() => Cider);
                }
                catch (Exception e)
                {
                    // After a failed post, a new cider keeps the Id it was given above, so a later
                    // save skips the duplicate-name check and reuses that Id.
                    Log.Error("Saving Ciderr", e);
                    MessageBox.Show("Error Saving Cider", "Cider", MessageBoxButton.OK, MessageBoxImage.Error);
                    // Returning here skips the broadcast and keeps the window open.
                    return;
                }

                // Reached only when the save succeeded.
                _mediator.NotifyColleagues("updatebeverage", Cider);

                // Other colleagues learn of the saved cider before the window is told to close.
                CloseWindow = true;
                CloseWindow = false;
            }
        }

        /// <summary>
        /// Requires an Id, so the upload key can be built from it; a new cider gets its Id when it
        /// is first saved.
        /// </summary>
        private void ChangeLogo()
        {
            if (Cider.Id == null)
            {
                MessageBox.Show("The Cider must be saved before a logo can be added", "Image Upload",
                    MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
            else
            {
                UploadImageControl uploadControl = new UploadImageControl();

                var dialogResult = uploadControl.ShowDialog();
                if (dialogResult == true)
                {
                    // The path is read from the upload dialog's text box as the user left it.
                    string fileNamePath = uploadControl.imageFileName.Text;

                    if (!System.IO.File.Exists(fileNamePath))
                    {
                        MessageBox.Show("Unknown Image File", "Events", MessageBoxButton.OK,
                            MessageBoxImage.Exclamation);
                    }
                    else
                    {
                        // The resized copy sits beside the original with "x_" before the file
                        // name; for example, C:\img\logo.jpg becomes C:\img\x_logo.jpg, and a bare
                        // logo.jpg becomes x_logo.jpg because the index is -1.
                        int lastIndex = fileNamePath.LastIndexOf('\\');
                        string resizedFileName = fileNamePath.Insert(lastIndex + 1, "x_");

                        // The wait cursor is cleared after the try/catch, on success and on a
                        // caught failure alike.
                        Mouse.OverrideCursor = Cursors.Wait;

                        try
                        {
                            //Open Image file
                            byte[] imageBytes = System.IO.File.ReadAllBytes(fileNamePath);

                            // The output is always saved as PNG
                            ISupportedImageFormat imageFormat = new PngFormat { Quality = 100 };

                            // Pad mode fits the image inside 200x200 and fills the rest with the
                            // transparent background set below.
                            Size size = new Size(200, 200);

                            using (MemoryStream inStream = new MemoryStream(imageBytes))
                            {
                                using (MemoryStream outStream = new MemoryStream())
                                {
                                    // Initialize the ImageFactory without preserving EXIF metadata.
                                    using (ImageFactory imageFactory = new ImageFactory(false))
                                    {
                                        // Load, resize, set the format and quality and save an image.
                                        imageFactory.Load(inStream)
                                            .BackgroundColor(Color.Transparent)
                                            .Resize(new ResizeLayer(size, ResizeMode.Pad))
                                            .Format(imageFormat)
                                            .Save(outStream);
                                    }

                                    // Write image to file
                                    System.IO.File.WriteAllBytes(resizedFileName, outStream.ToArray());
                                }
                            }

                            // The extension comes from the original file name, so the upload key
                            // is the cider's Id plus that extension, even though the content is
                            // PNG.
                            FileInfo resizedFileInfo = new FileInfo(resizedFileName);

                            S3FileUpload uploader = new S3FileUpload();
                            // The URL returned by the upload becomes the logo; it is stored on the
                            // cider only when the cider is next saved.
                            Cider.LogoImageUrl = uploader.UploadFile(resizedFileName, "examplebeveragelogos",
                                Cider.Id + resizedFileInfo.Extension);

                            OnPropertyChanged(() => Cider);
                        }
                        catch (Exception w)
                        {
                            MessageBox.Show("Error uploading file:" + w.Message, "Image Upload", MessageBoxButton.OK,
                                MessageBoxImage.Error);
                        }

                        // Restores the default cursor.
                        Mouse.OverrideCursor = null;
                    }
                }
            }
        }

        /// <summary>
        /// Clears only the cider's reference to the logo; the change is kept only if the cider is
        /// saved afterwards.
        /// </summary>
        private void ClearLogo()
        {
            Cider.LogoImageUrl = null;

            OnPropertyChanged(() => Cider);
        }

        /// <summary>
        /// Builds a style stamped with the current user and sends it to the style editor before
        /// showing it modally.
        /// </summary>
        private void NewCiderStyle()
        {
            CiderStyle ciderStyle = new CiderStyle
            {
                AddedBy = _currentLocalState.CurrentUser.DisplayName,
                AddedById = _currentLocalState.CurrentUser.Id,
                DateAdded = DateTime.Now
            };

            // The dialog blocks until the user closes it or SetCiderStyles closes it after an
            // "updatebeveragestyle" report.
            _ciderStyleWindow = new CiderStyleWindow();
            _mediator.NotifyColleagues("selectbeveragestyle", ciderStyle);
            _ciderStyleWindow.ShowDialog();
        }

        private void EditCiderStyle()
        {
            _ciderStyleWindow = new CiderStyleWindow();
            // Sends the currently selected style, which may be null if none is selected.
            _mediator.NotifyColleagues("selectbeveragestyle", CiderStyle);
            _ciderStyleWindow.ShowDialog();
        }

        [MediatorMessageSink("updatebeveragestyle", ParameterType = typeof(CiderStyle))]
        public void StyleUpdated(CiderStyle ciderStyle)
        {
            // Kept for SetCiderStyles, which reselects it once the refreshed list arrives.
            _selectedCiderStyle = ciderStyle;
            // The editing flag follows the reported style at once, before the list reload
            // completes.
            StyleEditingAllowed = _selectedCiderStyle != null && !_selectedCiderStyle.LockedForEditing;
            
            GetStyles(true);
        }

        [MediatorMessageSink("updatebeverageproducer", ParameterType = typeof(Cidery))]
        public void CideryUpdated(Cidery cidery)
        {
            // Kept for SetCideries, which reselects it as the collaborating cidery once the list
            // arrives.
            _selectedCidery = cidery;
            GetCideries(true);
        }

        /// <summary>
        /// The cidery editor is sent the full cidery list first, then a new stamped cidery;
        /// GotoCidery in this class ignores that second message while a cider is open.
        /// </summary>
        public void NewCidery()
        {
            Cidery cidery = new Cidery
            {
                AddedBy = _currentLocalState.CurrentUser.DisplayName,
                AddedById = _currentLocalState.CurrentUser.Id,
                DateAdded = DateTime.Now
            };

            _cideryWindow = new CideryWindow();
            _mediator.NotifyColleagues("selectbeverageproducerlist", Cideries.ToList<BeverageProducer>());
            _mediator.NotifyColleagues("selectbeverageproducerCider", cidery);
            _cideryWindow.ShowDialog();
        }

        public void EditCidery()
        {
            _cideryWindow = new CideryWindow();
            _mediator.NotifyColleagues("selectbeverageproducerlist", Cideries.ToList<BeverageProducer>());
            // Sends the selected collaborating cidery for editing, after the same list message as
            // NewCidery.
            _mediator.NotifyColleagues("selectbeverageproducerCider", CollaboratingCidery);
            _cideryWindow.ShowDialog();
        }
    }
}
