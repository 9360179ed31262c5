/*
 * A view model for editing a single mead. It fetches the style and meadery lists through
 * dashboard-service callbacks, receives the mead (or a producer for a new one) through mediator
 * message sinks, and writes the result back with a synchronous post. The style and meadery editors
 * open as modal windows after the mediator has sent them the item to edit. When they report back
 * with "updatebeveragestyle" or "updatebeverageproducer", the matching list is reloaded, the
 * edited item is reselected and the window is closed. _selectedMeadStyle and _selectedMeadery
 * carry that item from the message sink to the reload callback, and _meaderyMeads must arrive
 * before a new mead can be saved.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using ZalroDex.Common.Models.MeadModels;
using ZalroDex.Operation.Controls;
using ZalroDex.Operation.Models;
using ZalroDex.Operation.Utilities;
using ZalroDex.Operation.Views.MeadViews;
using log4net;
using log4net.Config;
using WPF.MVVMFramework.Common;
using WPF.MVVMFramework.Services.Contracts;
using WPF.MVVMFramework.Services.CommonServices;
using WPF.MVVMFramework.ViewModelLocator;
using ZalroDex.Services.ServiceInterfaces;
using ZalroDex.Common.Models;
using ZalroDex.Common;
using ZalroDex.Operation.LocalState;
using FileInfo = System.IO.FileInfo;
using System.Collections.Generic;
using System.Drawing;
using ImageProcessor;
using ImageProcessor.Imaging;
using ImageProcessor.Imaging.Formats;
using System.Reactive.Linq;

namespace ZalroDex.Operation.ViewModels.MeadViewModels
{
    [ExportViewModel("MeadViewModel")]
    public class MeadViewModel : NotifyPropertyChangedBase
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(MeadViewModel));

		#region Fields

        private readonly IDashboardService _dashboardService;
        private readonly IMediator _mediator;
        private readonly CurrentLocalState _currentLocalState;
		/// <summary>
		/// Maps an SRM value to a color through its indexer; the SRM setter is the only reader.
		/// </summary>
		readonly SRMColors _srmColors = new SRMColors();
		private ObservableCollection<MeadStyle> _styles;
		/// <summary>
		/// Beverages of the current producer, received on "selectbeveragelist". SaveMead calls Any
		/// on this list when the mead has no Id, so it must be set before a new mead is saved.
		/// </summary>
		private List<Common.Models.Beverage> _meaderyMeads;

		private MeaderyWindow _meaderyWindow;
		private MeadStyleWindow _meadStyleWindow;

		/// <summary>
		/// Set by MeaderyUpdated and read by SetMeaderies, so that after the reload the edited
		/// meadery can be chosen as the collaborator.
		/// </summary>
		private Meadery _selectedMeadery;
		/// <summary>
		/// Set by StyleUpdated and read by SetMeadStyles, so that after the reload the edited style
		/// can be chosen for the mead.
		/// </summary>
		private MeadStyle _selectedMeadStyle;
		private Mead _mead;
        private Meadery _meadery;
        /// <summary>
        /// Working style for the mead being edited; it is copied onto Mead.MeadStyle only when
        /// SaveMead succeeds in its checks.
        /// </summary>
        private MeadStyle _meadStyle;
		private int _srm;
		private Meadery _collaboratingMeadery;
		private ObservableCollection<Meadery> _collaboratingMeaderies;
		private ObservableCollection<Meadery> _meaderies;
		private bool _styleEditingAllowed;
		private bool _collaboratingMeaderyListLoaded;
		private bool _collaboratingMeaderyEditingAllowed;
		private bool _companyManaged;
		private bool _closeWindow;
		private bool _canSave;

		#endregion


		/// <summary>
		/// Registering with the mediator is what lets the MediatorMessageSink methods below receive
		/// messages. Both list loads start here, and their results come in through callbacks.
		/// </summary>
		[ImportingConstructor]
        public MeadViewModel(IDashboardService dashboardService, IMediator mediator)
        {
            XmlConfigurator.Configure(new FileInfo("ZalroDex.Operation.exe.log4net"));
            _dashboardService = dashboardService;
            // The flag is set on the shared dashboard service, not on a copy, so it holds for
            // every later call made through it.
            _dashboardService.IsAdminMode = true;
            _mediator = mediator;
            _mediator.Register(this);
            _currentLocalState = CurrentLocalState.GetCurrentLocalState();

            NewMeadStyleCommand = new DelegateCommand(NewMeadStyle);
            EditMeadStyleCommand = new DelegateCommand(EditMeadStyle);
            EditCultureSpecificNameCommand = new DelegateCommand(EditCultureSpecificName);
            SaveCommand = new DelegateCommand(SaveMead);
            ChangeLogoCommand = new DelegateCommand(ChangeLogo);
            ClearLogoCommand = new DelegateCommand(ClearLogo);

			NewMeaderyCommand = new DelegateCommand(NewMeadery);
			EditMeaderyCommand = new DelegateCommand(EditMeadery);

            // Initial load: false means no style is reselected once the list arrives.
            GetStyles(false);
            GetMeaderies();

			StyleColors = new StyleColors();
			CollaboratingMeaderies = new ObservableCollection<Meadery>();
		}

        #region Commands

        public DelegateCommand NewMeadStyleCommand { get; set; }
		public DelegateCommand EditMeadStyleCommand { get; set; }
		public DelegateCommand EditCultureSpecificNameCommand { get; set; }
		public DelegateCommand SaveCommand { get; set; }
		public DelegateCommand ChangeLogoCommand { get; set; }
		public DelegateCommand ClearLogoCommand { get; set; }
		public DelegateCommand NewMeaderyCommand { get; set; }
		public DelegateCommand EditMeaderyCommand { get; set; }
        public DelegateCommand ClearAttribute1Command { get; set; }
        public DelegateCommand ClearAttribute2Command { get; set; }
        public DelegateCommand ClearAttribute3Command { get; set; }
		public DelegateCommand SetSRMColorCommand { get; set; }

		#endregion

		#region Properties


        public Mead Mead
        {
            get { return _mead; }
            set
            {
                _mead = value;
                OnPropertyChanged(() => Mead);
            }
        }

        public Meadery Meadery
        {
            get { return this._meadery; }
            set
            {
                this._meadery = value;
                OnPropertyChanged(() => Meadery);
            }
        }

        public MeadStyle MeadStyle
        {
            get { return this._meadStyle; }
            set
            {
                this._meadStyle = value;
                OnPropertyChanged(() => MeadStyle);
                // Recomputed on every assignment, so a null or LockedForEditing style always
                // disables style editing.
                StyleEditingAllowed = MeadStyle != null && !MeadStyle.LockedForEditing;
            }
        }

        public int SRM
		{
			get
			{
				return this._srm;
			}
			// Writes the looked-up color into the current MeadStyle, so MeadStyle must be non-null
			// before SRM is assigned. The MeadStyle change is raised because the color lives on
			// that object, not on this property.
			set
			{
				this._srm = value;
				OnPropertyChanged(() => SRM);
				MeadStyle.Color = this._srmColors[this._srm];
				OnPropertyChanged(() => MeadStyle);
			}
		}

		public StyleColors StyleColors { get; private set; }

		public ObservableCollection<MeadStyle> Styles
		{
			get { return this._styles; }
			set
			{
				this._styles = value;
				OnPropertyChanged(() => Styles);
			}
		}

		public Meadery CollaboratingMeadery
		{
			get { return this._collaboratingMeadery; }
			set
			{
				this._collaboratingMeadery = value;
				OnPropertyChanged(() => CollaboratingMeadery);
				// Same rule as StyleEditingAllowed: a null or locked collaborator cannot be
				// edited.
				CollaboratingMeaderyEditingAllowed = this.CollaboratingMeadery != null && !this.CollaboratingMeadery.LockedForEditing;
			}
		}

		public ObservableCollection<Meadery> CollaboratingMeaderies
		{
			get { return this._collaboratingMeaderies; }
			set
			{
				this._collaboratingMeaderies = value;
				OnPropertyChanged(() => CollaboratingMeaderies);
			}
		}

		public ObservableCollection<Meadery> Meaderies
		{
			get { return this._meaderies; }
			set
			{
				this._meaderies = value;
				OnPropertyChanged(() => Meaderies);
			}
		}


        public bool StyleEditingAllowed
        {
            get { return _styleEditingAllowed; }
            set
            {
                _styleEditingAllowed = value; OnPropertyChanged(() => StyleEditingAllowed);
            }
        }

        public bool CollaboratingMeaderyListLoaded
        {
            get { return _collaboratingMeaderyListLoaded; }
            set
            {
                _collaboratingMeaderyListLoaded = value; OnPropertyChanged(() => CollaboratingMeaderyListLoaded);
            }
        }

        public bool CollaboratingMeaderyEditingAllowed
        {
            get { return _collaboratingMeaderyEditingAllowed; }
            set
            {
                _collaboratingMeaderyEditingAllowed = value; OnPropertyChanged(() => CollaboratingMeaderyEditingAllowed);
            }
        }
        public bool CompanyManaged
        {
            get { return _companyManaged; }
            set
            {
                _companyManaged = value; OnPropertyChanged(() => CompanyManaged);
            }
        }

		public bool CloseWindow
		{
			get { return _closeWindow; }
			set { _closeWindow = value; OnPropertyChanged(() => CloseWindow); }
		}
		
        public bool CanSave
		{
			get { return this._canSave; }
			set { this._canSave = value; OnPropertyChanged(() => CanSave); }
		}

		#endregion


        /// <summary>
        /// The list arrives in the callback, which passes updateMeadStyle on to SetMeadStyles; true
        /// asks it to reselect the style kept in _selectedMeadStyle.
        /// </summary>
        private void GetStyles(bool updateMeadStyle)
        {
            _dashboardService.CallDashboardGetMethod("MeadStyle", typeof(IEnumerable<MeadStyle>),
                o => SetMeadStyles((IEnumerable<MeadStyle>)o, updateMeadStyle), "");
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Temporary")]
        private void SetMeadStyles(IEnumerable<MeadStyle> meadStyles, bool updateMeadStyle)
        {
            // The whole collection is replaced and sorted by StyleName, so bindings to Styles see
            // a new instance on every reload.
            Styles = new ObservableCollection<MeadStyle>(meadStyles.OrderBy(b => b.StyleName));
            if (updateMeadStyle)
            {
                if (_selectedMeadStyle != null)
                {
					// If Mead style has an id then it is a new style for the mead being edited and needs to be set otherwise we need to find the matching style in the style list
                    if (_selectedMeadStyle.Id != null)
                    {
                        MeadStyle = _selectedMeadStyle;
                    }
                    else
                    {
                        // OrderBy is a stable sort, so if several styles share the name, the one
                        // the service returned last is picked.
                        MeadStyle newStyle = Styles.LastOrDefault(s => s.StyleName == _selectedMeadStyle.StyleName);
                        if (newStyle != null)
                        {
                            MeadStyle = newStyle;
                        }
                    }
                    // Raised so that bindings reading through Mead refresh after the style change.
                    OnPropertyChanged(() => Mead);
                }
            }
            // Closing the window ends the ShowDialog call in NewMeadStyle or EditMeadStyle, so
            // that modal call returns only after the reloaded list is in place.
            if (_meadStyleWindow != null && _meadStyleWindow.IsVisible)
            {
                _meadStyleWindow.Close();
            }
        }

        [MediatorMessageSink("selectbeverageproducerMead", ParameterType = typeof(Meadery))]
        public void GotoMeadery(Meadery meadery)
        {
            // Once a mead is open, this message comes from this editor's own New/Edit Meadery.
            if (Mead != null) return;
            Meadery = meadery;
            // A new mead starts with the received meadery as both Meadery and BeverageProducer,
            // and with an empty attribute list; it has no Id until SaveMead assigns one.
            var mead = new Mead() { Meadery = Meadery, BeverageProducer = Meadery, BeverageProducerId = Meadery.Id, BeverageType = "Mead", Attributes = new List<string>() };
            mead.AddedBy = _currentLocalState.CurrentUser.DisplayName;
            mead.AddedById = _currentLocalState.CurrentUser.Id;
            mead.DateAdded = DateTime.Now;
            Mead = mead;
            // Clears the collaborator selection left from earlier, which also turns off
            // collaborator editing through the setter.
            CollaboratingMeadery = null;
            CanSave = true;
        }

        [MediatorMessageSink("selectbeveragelist", ParameterType = typeof(List<Common.Models.Beverage>))]
        public void SetMeaderyList(List<Common.Models.Beverage> producerBeverages)
        {
            _meaderyMeads = producerBeverages;
        }

		/// <summary>
		/// Loads an existing mead for editing. Assigning MeadStyle also recomputes
		/// StyleEditingAllowed.
		/// </summary>
		[MediatorMessageSink("selectbeverageMead", ParameterType = typeof(Mead))]
		public void GotoMead(Mead mead)
		{
			Mead = mead;
            MeadStyle = Mead.MeadStyle;
			// OfType keeps only Meadery collaborators, so producers of any other type are left out
			// of the list, and left out of Collaborators on the next save.
			CollaboratingMeaderies = new ObservableCollection<Meadery>(mead.Collaborators.OfType<Meadery>());
			CanSave = true;
            // The mead counts as company managed for a super user, or when its producer belongs to
            // the current company.
            CompanyManaged = _currentLocalState.CurrentUser.IsSuperUser || _currentLocalState.CurrentCompanyId == mead.BeverageProducer.CompanyId;
		}

        /// <summary>
        /// Same callback pattern as GetStyles; true asks SetMeaderies to reselect _selectedMeadery
        /// as the collaborator.
        /// </summary>
        private void GetMeaderies(bool updateMeadery = false)
        {
            _dashboardService.CallDashboardGetMethod("Meadery", typeof(IEnumerable<Meadery>),
                o => SetMeaderies((IEnumerable<Meadery>)o, updateMeadery), "");
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Temporary")]
        private void SetMeaderies(IEnumerable<Meadery> breweries, bool updateMeadery)
        {
            Meaderies = new ObservableCollection<Meadery>(breweries.OrderBy(b => b.MeaderyName));
            // Set on every load, including the first from the constructor; nothing here sets it
            // back to false.
            CollaboratingMeaderyListLoaded = true;
            if (updateMeadery)
            {
                if (_selectedMeadery != null)
                {
                    // A meadery that already has an Id is used as received; one without an Id is
                    // looked up by name in the fresh list, and with equal names the last one wins.
                    if (_selectedMeadery.Id != null)
                    {
                        CollaboratingMeadery = _selectedMeadery;
                    }
                    else
                    {
                        Meadery newMeadery = Meaderies.LastOrDefault(s => s.MeaderyName == _selectedMeadery.MeaderyName);
                        if (newMeadery != null)
                        {
                            CollaboratingMeadery = newMeadery;
                        }
                    }
                }
            }
            // Ends the ShowDialog call in NewMeadery or EditMeadery once the reloaded list is in
            // place.
            if (_meaderyWindow != null && _meaderyWindow.IsVisible)
            {
                _meaderyWindow.Close();
            }
        }

		/// <summary>
		/// Copies the name dictionary into editable rows, adds an empty row for the store's default
		/// culture override if that culture has no entry yet, and rebuilds the dictionary only when
		/// the dialog returns true. For example, with names for "en" and an override of "de", the
		/// dialog shows an "en" row and an empty "de" row; if "de" stays empty, it is dropped again
		/// on OK.
		/// </summary>
		private void EditCultureSpecificName()
		{
            var cultureSpecificNames = new ObservableCollection<CultureSpecificValue>();
			foreach (var value in Mead.CultureSpecificMeadNames)
			{
                cultureSpecificNames.Add(new CultureSpecificValue() { Culture = value.Key, Value = value.Value });
			}
            if (!string.IsNullOrEmpty(_currentLocalState.StoreLocation.DefaultCultureOverride) &&
                cultureSpecificNames.All(en => en.Culture != _currentLocalState.StoreLocation.DefaultCultureOverride))
            {
                cultureSpecificNames.Add(new CultureSpecificValue() { Culture = _currentLocalState.StoreLocation.DefaultCultureOverride, Value = string.Empty });
            }

            // DefaultName is the trimmed mead name, shown alongside the per-culture rows.
            var dialog = new CultureSpecificNameWindow()
            {
				DefaultName = Mead.MeadName.Trim(),
                CultureSpecificNames = cultureSpecificNames
            };

            if (dialog.ShowDialog() == true)
            {
                // Rows with an empty culture or empty value are dropped, so an unfilled
                // placeholder row is never saved. Of two rows with the same culture, the last one
                // is kept.
                Mead.CultureSpecificMeadNames = dialog.CultureSpecificNames
                    .Where(cs => !string.IsNullOrEmpty(cs.Culture) && !string.IsNullOrEmpty(cs.Value))
                    .GroupBy(cs => cs.Culture).ToDictionary(g => g.Key, g => g.Last().Value);
            }
		}

		/// <summary>
		/// Checks run in order, and only the first failing one shows its warning: name present,
		/// name not already used by the producer (new meads only), style chosen. For example, a new
		/// mead named " Oak Honey " is trimmed and then rejected if "Oak Honey" is in
		/// _meaderyMeads. "oak honey" passes, because the comparison is exact and case-sensitive.
		/// </summary>
		private void SaveMead()
		{
            if (string.IsNullOrWhiteSpace(Mead.MeadName))
            {
                MessageBox.Show("A Mead must have a name", "Mead", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            else if (string.IsNullOrEmpty(Mead.Id) && _meaderyMeads.Any(brb => brb.BeverageName == Mead.MeadName.Trim()))
            {
                MessageBox.Show("A Mead with that name already exists", "Mead", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            else if (MeadStyle == null)
            {
                MessageBox.Show("A Mead must have a style specified", "Mead", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            else
            {
                if (!string.IsNullOrWhiteSpace(Mead.MeadName))
                {
                    Mead.MeadName = Mead.MeadName.Trim();
                    Mead.MeadStyle = MeadStyle;
                    // The collaborator list is copied into a new list of BeverageProducer; with no
                    // collection, the mead gets an empty list rather than null.
                    Mead.Collaborators =
                        CollaboratingMeaderies != null ? CollaboratingMeaderies.ToList<BeverageProducer>() : new List<BeverageProducer>();
                    Mead.UpdatedBy = _currentLocalState.CurrentUser.DisplayName;
                    Mead.UpdatedById = _currentLocalState.CurrentUser.Id;
                    Mead.DateUpdated = DateTime.Now;
                    // The post is synchronous, so listeners notified below receive the mead only
                    // after it has been sent.
                    // A new beverage gets its Id, in the backend's form, before it is posted, so the program knows it.
                    if (string.IsNullOrEmpty(Mead.Id)) Mead.Id = MongoDB.Bson.ObjectId.GenerateNewId().ToString();
                    // A failed save is shown, and the window stays open.
                    if (!_dashboardService.CallDashboardPostMethodSync("Mead", Mead))
                    {
                        MessageBox.Show("Error Saving Mead", "Mead", MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }
                    // Listeners hear "updatebeverage" only after a successful post, so they never
                    // get a mead that failed to save.
                    OnPropertyChanged(() => Mead);
                    _mediator.NotifyColleagues("updatebeverage", Mead);
                    // CloseWindow is pulsed: true lets a bound view react and close, and resetting
                    // it to false right away means the next successful save changes the value
                    // again.
                    CloseWindow = true;
                    CloseWindow = false;
                }
            }
		}

		/// <summary>
		/// An Id is required because the uploaded logo is keyed on Mead.Id. A new mead therefore
		/// has to be saved before it can get a logo.
		/// </summary>
		private void ChangeLogo()
		{
            if (Mead.Id == null)
            {
                MessageBox.Show("The Mead must be saved before a logo can be added", "Image Upload", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
			UploadImageControl photoUploadControl = new UploadImageControl();
			if (photoUploadControl.ShowDialog() == true)
			{
				string logofilename = photoUploadControl.imageFileName.Text;
				if (!File.Exists(logofilename))
				{
					MessageBox.Show("Unknown Image File", "Events", MessageBoxButton.OK, MessageBoxImage.Warning);
					return;
				}

                // The thumbnail goes next to the source with "x_" in front of the file name, e.g.
                // C:\img\logo.jpg becomes C:\img\x_logo.jpg. With no backslash, pos is -1 and the
                // prefix goes at the very start of the path.
                int pos = logofilename.LastIndexOf('\\');
                string smallfilename = logofilename.Insert(pos + 1, "x_");

				// The wait cursor is cleared after the try/catch, which catches every Exception,
				// so it is reset whether or not the upload fails.
				Mouse.OverrideCursor = Cursors.Wait;
				try
				{
					// store a thumbnail
                    byte[] photoBytes = System.IO.File.ReadAllBytes(logofilename);
                    ISupportedImageFormat format = new PngFormat { Quality = 100 };
                    // Pad mode fits the image inside 200x200 and fills the rest with the
                    // transparent background set below, so the aspect ratio is kept.
                    System.Drawing.Size size = new System.Drawing.Size(200, 200);
                    using (MemoryStream inStream = new MemoryStream(photoBytes))
                    {
                        using (MemoryStream outStream = new MemoryStream())
                        {
                            using (ImageFactory imageFactory = new ImageFactory(false))
                            {
                                imageFactory.Load(inStream).BackgroundColor(System.Drawing.Color.Transparent).Resize(new ResizeLayer(size, ImageProcessor.Imaging.ResizeMode.Pad)).Format(format).Save(outStream);
                            }
                            // The PNG bytes are written under the thumbnail name, which keeps the
                            // source file's extension; the upload key below takes that same
                            // extension.
                            System.IO.File.WriteAllBytes(smallfilename, outStream.ToArray());
                        }
                    }

					// upload file
                    FileInfo fileInfo = new FileInfo(smallfilename);
                    var logoFileUpload = new S3FileUpload();
                    // The logo URL is set on the mead in memory here; the mead itself is not
                    // posted until SaveMead runs.
                    Mead.LogoImageUrl = logoFileUpload.UploadFile(smallfilename, "selnoniabeveragelogos", Mead.Id + fileInfo.Extension);
					OnPropertyChanged(() => Mead);
				}
				catch (Exception x)
				{
					MessageBox.Show("Error uploading file:" + x.Message, "Image Upload", MessageBoxButton.OK, MessageBoxImage.Error);
				}
				Mouse.OverrideCursor = null;
			}
		}

		/// <summary>
		/// Only the URL in memory is cleared; the backend learns of it when SaveMead next posts the
		/// mead.
		/// </summary>
		private void ClearLogo()
		{
            Mead.LogoImageUrl = null;
            OnPropertyChanged(() => Mead);
		}

		/// <summary>
		/// The new style carries who added it and when. The mediator hands it to the style editor,
		/// and ShowDialog blocks until SetMeadStyles closes the window after the editor reports
		/// back with "updatebeveragestyle".
		/// </summary>
		private void NewMeadStyle()
		{
            MeadStyle newMeadStyle = new MeadStyle()
                                        {
                                            AddedBy = _currentLocalState.CurrentUser.DisplayName,
                                            AddedById = _currentLocalState.CurrentUser.Id,
                                            DateAdded = DateTime.Now
                                        };
			_meadStyleWindow = new MeadStyleWindow();
            _mediator.NotifyColleagues("selectbeveragestyle", newMeadStyle);
			_meadStyleWindow.ShowDialog();
		}

		/// <summary>
		/// Sends the current working style, which may be null, to the style editor opened here.
		/// </summary>
		private void EditMeadStyle()
		{
            _meadStyleWindow = new MeadStyleWindow();
            _mediator.NotifyColleagues("selectbeveragestyle", MeadStyle);
            _meadStyleWindow.ShowDialog();
		}

        /// <summary>
        /// Stores the edited style for the reload, updates the edit flag at once, and reloads the
        /// styles with reselection turned on.
        /// </summary>
        [MediatorMessageSink("updatebeveragestyle", ParameterType = typeof(MeadStyle))]
        public void StyleUpdated(MeadStyle meadStyle)
        {
            _selectedMeadStyle = meadStyle;
            StyleEditingAllowed = _selectedMeadStyle != null && !_selectedMeadStyle.LockedForEditing;
            GetStyles(true);
        }

        /// <summary>
        /// Stores the edited meadery so that SetMeaderies can select it as the collaborator after
        /// the reload.
        /// </summary>
        [MediatorMessageSink("updatebeverageproducer", ParameterType = typeof(Meadery))]
		public void MeaderyUpdated(Meadery meadery)
		{
			_selectedMeadery = meadery;
            GetMeaderies(true);
		}

		/// <summary>
		/// Sends the loaded meadery list first and then the new meadery. The
		/// "selectbeverageproducerMead" message also reaches this class's own GotoMeadery, which
		/// ignores it because a mead is already open.
		/// </summary>
		public void NewMeadery()
		{
			Meadery newMeadery = new Meadery { AddedBy = _currentLocalState.CurrentUser.DisplayName, AddedById = _currentLocalState.CurrentUser.Id, DateAdded = DateTime.Now };
			this._meaderyWindow = new MeaderyWindow();
			this._mediator.NotifyColleagues("selectbeverageproducerlist", Meaderies.ToList<BeverageProducer>());
			this._mediator.NotifyColleagues("selectbeverageproducerMead", newMeadery);
			this._meaderyWindow.ShowDialog();
		}

		/// <summary>
		/// Sends the current collaborator, which may be null, to the meadery editor; the list is
		/// sent before it, as in NewMeadery.
		/// </summary>
		public void EditMeadery()
		{
			this._meaderyWindow = new MeaderyWindow();
			this._mediator.NotifyColleagues("selectbeverageproducerlist", Meaderies.ToList<BeverageProducer>());
			this._mediator.NotifyColleagues("selectbeverageproducerMead", this.CollaboratingMeadery);
			this._meaderyWindow.ShowDialog();
		}
    }
}
