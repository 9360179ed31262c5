/*
 * Edits one soft drink maker that arrives through mediator messages. The mediator supplies the
 * selected maker, which re-enables saving, and the list of existing producers, which is used to
 * reject duplicate names for makers not yet saved. The commands open dialogs that edit per-culture
 * names and locations, save the maker through the dashboard service and announce the update, and
 * turn a chosen image into a padded 200x200 PNG that is uploaded and stored as the logo URL. Every
 * command reads SoftDrinkMaker, so GotoSoftDrinkMaker has to run before any of them, and saving a
 * maker with no Id also needs the producer list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using ZalroDex.Common;
using ZalroDex.Common.Models;
using ZalroDex.Common.Models.SoftDrinkModels;
using ZalroDex.Operation.Controls;
using ZalroDex.Operation.LocalState;
using ZalroDex.Operation.Models;
using ZalroDex.Operation.Utilities;
using ZalroDex.Services.ServiceInterfaces;
using log4net;
using WPF.MVVMFramework.Common;
using WPF.MVVMFramework.Services.CommonServices;
using WPF.MVVMFramework.Services.Contracts;
using WPF.MVVMFramework.ViewModelLocator;

namespace ZalroDex.Operation.ViewModels.SoftDrinkViewModels
{
	/// <summary>
	///   Handles the viewing and editing of a Beverage Producer
	///   Lives in the Beverage Producer tab of the soft drink category
	/// </summary>
	[ExportViewModel("SoftDrinkMakerViewModel")]
	public class SoftDrinkMakerViewModel : NotifyPropertyChangedBase
	{
		private static readonly ILog Log = LogManager.GetLogger(typeof(SoftDrinkMakerViewModel));

		private readonly IDashboardService _dashboardService;
		private readonly IMediator _mediator;
		private readonly CurrentLocalState _currentLocalState;
		/// <summary>
		/// Filled only by SetSoftDrinkMakerList and read only by the duplicate-name check in
		/// SaveSoftDrinkMaker.
		/// </summary>
		private List<BeverageProducer> _softDrinkMakers;
		private SoftDrinkMaker _softDrinkMaker;
		private bool _canSave;

		[ImportingConstructor]
		public SoftDrinkMakerViewModel(IDashboardService dashboardService, IMediator mediator)
		{
#pragma warning disable CS0618
			// The relative FileInfo path resolves against the process's current directory, and
			// log4net is configured again each time this view model is created.
			log4net.Config.XmlConfigurator.Configure(new FileInfo("ZalroDex.Operation.exe.log4net"));
#pragma warning restore CS0618
			_dashboardService = dashboardService;
			_dashboardService.IsAdminMode = true;
			_mediator = mediator;
			// Registration lets the mediator route its messages to the MediatorMessageSink methods
			// of this instance.
			_mediator.Register(this);
			_currentLocalState = CurrentLocalState.GetCurrentLocalState();

			KegSizes = new KegSizes();
			KegCouplers = new KegCouplers();

			EditCultureSpecificNameCommand = new DelegateCommand(EditCultureSpecificName);
			EditCultureSpecificLocationCommand = new DelegateCommand(EditCultureSpecificLocation);
			SaveSoftDrinkMakerCommand = new DelegateCommand(SaveSoftDrinkMaker);
			ChangeLogoCommand = new DelegateCommand(ChangeLogo);

			ClearLogoCommand = new DelegateCommand(ClearLogo);
		}

		public DelegateCommand EditCultureSpecificNameCommand { get; set; }
		public DelegateCommand EditCultureSpecificLocationCommand { get; set; }
		public DelegateCommand SaveSoftDrinkMakerCommand { get; set; }
		public DelegateCommand ChangeLogoCommand { get; set; }
		public DelegateCommand ClearLogoCommand { get; set; }

		public SoftDrinkMaker SoftDrinkMaker
		{
			get => _softDrinkMaker;
			set
			{
				_softDrinkMaker = value;
				OnPropertyChanged(() => SoftDrinkMaker);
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

		public KegSizes KegSizes { get; private set; }
		public KegCouplers KegCouplers { get; private set; }

		/// <summary>
		/// A new selection turns CanSave back on; SaveSoftDrinkMaker turns it off, and nothing else
		/// here sets it to true.
		/// </summary>
		[MediatorMessageSink("selectbeverageproducerSoft Drink", ParameterType = typeof(SoftDrinkMaker))]
		public void GotoSoftDrinkMaker(SoftDrinkMaker softDrinkMaker)
		{
			SoftDrinkMaker = softDrinkMaker;
			CanSave = true;
		}

		[MediatorMessageSink("selectbeverageproducerlist", ParameterType = typeof(List<BeverageProducer>))]
		public void SetSoftDrinkMakerList(List<BeverageProducer> beverageProducers)
		{
			_softDrinkMakers = beverageProducers;
		}

		private void EditCultureSpecificName()
		{
			var cultureSpecificValues = new ObservableCollection<CultureSpecificValue>();
			foreach (var csn in SoftDrinkMaker.CultureSpecificSoftDrinkMakerNames)
				cultureSpecificValues.Add(new CultureSpecificValue { Culture = csn.Key, Value = csn.Value });
			// make sure the default culture for the store is represented
			if (!string.IsNullOrEmpty(_currentLocalState.StoreLocation.DefaultCultureOverride))
				if (cultureSpecificValues.All(en => en.Culture != _currentLocalState.StoreLocation.DefaultCultureOverride))
					cultureSpecificValues.Add(new CultureSpecificValue { Culture = _currentLocalState.StoreLocation.DefaultCultureOverride, Value = string.Empty });

			// The trimmed default name is passed alongside the per-culture rows for the dialog to
			// display.
			var editCultureSpecificNames = new CultureSpecificNameWindow
			{
				DefaultName = SoftDrinkMaker.SoftDrinkMakerName.Trim(),
				CultureSpecificNames = cultureSpecificValues
			};
			var result = editCultureSpecificNames.ShowDialog();
			// Rows with an empty culture or value are dropped, and of two rows with the same
			// culture the last one is kept.
			if (result == true)
				SoftDrinkMaker.CultureSpecificSoftDrinkMakerNames = editCultureSpecificNames.CultureSpecificNames
					.Where(cs => !string.IsNullOrEmpty(cs.Culture) && !string.IsNullOrEmpty(cs.Value))
					.GroupBy(cs => cs.Culture).ToDictionary(g => g.Key, g => g.Last().Value);
		}

		/// <summary>
		/// Follows the same steps as EditCultureSpecificName, but works on Location and
		/// CultureSpecificLocationNames.
		/// </summary>
		private void EditCultureSpecificLocation()
		{
			var cultureSpecificValues = new ObservableCollection<CultureSpecificValue>();
			foreach (var csn in SoftDrinkMaker.CultureSpecificLocationNames)
				cultureSpecificValues.Add(new CultureSpecificValue { Culture = csn.Key, Value = csn.Value });

			if (!string.IsNullOrEmpty(_currentLocalState.StoreLocation.DefaultCultureOverride))
				if (cultureSpecificValues.All(en => en.Culture != _currentLocalState.StoreLocation.DefaultCultureOverride))
					cultureSpecificValues.Add(new CultureSpecificValue { Culture = _currentLocalState.StoreLocation.DefaultCultureOverride, Value = string.Empty });

			var editCultureSpecificLocations = new CultureSpecificNameWindow
			{
				DefaultName = SoftDrinkMaker.Location.Trim(),
				CultureSpecificNames = cultureSpecificValues
			};
			var result = editCultureSpecificLocations.ShowDialog();
			// For example, rows fr→"Gare", fr→"Port" and de→"" give the dictionary {fr: "Port"}.
			if (result == true)
				SoftDrinkMaker.CultureSpecificLocationNames = editCultureSpecificLocations.CultureSpecificNames
					.Where(cs => !string.IsNullOrEmpty(cs.Culture) && !string.IsNullOrEmpty(cs.Value))
					.GroupBy(cs => cs.Culture).ToDictionary(g => g.Key, g => g.Last().Value);
		}

		public void SaveSoftDrinkMaker()
		{
			// Duplicates are checked only for unsaved makers, which have no Id, and the match
			// ignores case. The entered name is trimmed but stored names are not, so "Acme " is
			// blocked by an existing "acme".
			if (string.IsNullOrEmpty(SoftDrinkMaker.Id))
				if (_softDrinkMakers.Any(br => br.ProducerName.ToLowerInvariant() == SoftDrinkMaker.SoftDrinkMakerName.ToLowerInvariant().Trim()))
				{
					MessageBox.Show("A Soft Drink Maker with that name already exists", "Soft Drink Maker", MessageBoxButton.OK, MessageBoxImage.Warning);
					return;
				}
			// A blank or whitespace-only name returns without a message, and this check runs after
			// the duplicate check.
			if (string.IsNullOrWhiteSpace(SoftDrinkMaker.SoftDrinkMakerName))
				return;

			// Saving stays disabled after this point until GotoSoftDrinkMaker delivers a maker
			// again.
			CanSave = false;
			// A handle such as "fizzco" is stored as "@fizzco", while "@fizzco" is left as it is.
			if (!string.IsNullOrEmpty(SoftDrinkMaker.TwitterName))
				if (!SoftDrinkMaker.TwitterName.StartsWith("@"))
					SoftDrinkMaker.TwitterName = "@" + SoftDrinkMaker.TwitterName;

			SoftDrinkMaker.SoftDrinkMakerName = SoftDrinkMaker.SoftDrinkMakerName.Trim();
			// The audit fields record the current user and the local machine time of this save.
			SoftDrinkMaker.UpdatedBy = _currentLocalState.CurrentUser.DisplayName;
			SoftDrinkMaker.UpdatedById = _currentLocalState.CurrentUser.Id;
			SoftDrinkMaker.DateUpdated = DateTime.Now;

			// The post is synchronous, so the UI thread waits here until the dashboard call
			// returns.
			_dashboardService.CallDashboardPostMethodSync("SoftDrinkMaker", SoftDrinkMaker);

			OnPropertyChanged(() => SoftDrinkMaker);
			// The saved object itself is broadcast so that other colleagues, such as a producer
			// list, can refresh.
			_mediator.NotifyColleagues("updatebeverageproducer", SoftDrinkMaker);
		}

		private void ChangeLogo()
		{
			// An Id is required because the uploaded object's key is built from it.
			if (string.IsNullOrEmpty(SoftDrinkMaker.Id))
			{
				MessageBox.Show("The Soft Drink Maker must be saved before a logo can be added", "Image Upload", MessageBoxButton.OK, MessageBoxImage.Warning);
				return;
			}

			var uploadImageControl = new UploadImageControl();
			var result = uploadImageControl.ShowDialog();
			if (result == true)
			{
				var sourceFileName = uploadImageControl.imageFileName.Text;
				if (!File.Exists(sourceFileName))
				{
					MessageBox.Show("Unknown Image File", "Events", MessageBoxButton.OK, MessageBoxImage.Warning);
					return;
				}

				// For C:\img\logo.jpg the last backslash is at index 6, so "x_" goes in at 7,
				// giving C:\img\x_logo.jpg. With no backslash the index is -1 and "x_" is
				// prefixed.
				var dirNameStart = sourceFileName.LastIndexOf('\\');

				var newFile = sourceFileName.Insert(dirNameStart + 1, "x_");

				// The wait cursor is reset after the try/catch, so it is cleared whether or not
				// processing fails.
				Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
				try
				{
					var bytes = File.ReadAllBytes(sourceFileName);
					var format = new ImageProcessor.Imaging.Formats.PngFormat { Quality = 100 };
					const int width = 200;
					const int height = 200;

					using (var inStream = new MemoryStream(bytes))
					{
						using (var outStream = new MemoryStream())
						{
							// Pad mode fits the image inside 200x200 while keeping its aspect
							// ratio, and fills the remaining area with the transparent background
							// set in the chain.
							using (var imageFactory = new ImageProcessor.ImageFactory(false))
							{
								imageFactory.Load(inStream)
								.BackgroundColor(System.Drawing.Color.Transparent)
								.Resize(new ImageProcessor.Imaging.ResizeLayer(new System.Drawing.Size(width, height), ImageProcessor.Imaging.ResizeMode.Pad))
								.Format(format)
								.Save(outStream);
							}
							File.WriteAllBytes(newFile, outStream.ToArray());
						}
					}

					var fileInfo = new FileInfo(newFile);
					var uploadFile = new S3FileUpload();
					// The key is the maker's Id plus the source file's extension, for example Id +
					// ".jpg", and the URL returned by the upload becomes the logo.
					SoftDrinkMaker.LogoImageUrl = uploadFile.UploadFile(newFile, "selnoniaproducerlogos", SoftDrinkMaker.Id + fileInfo.Extension);

					OnPropertyChanged(() => SoftDrinkMaker);
				}
				catch (Exception e)
				{
					MessageBox.Show("Error uploading file:" + e.Message, "Image Upload", MessageBoxButton.OK, MessageBoxImage.Error);
				}
				Mouse.OverrideCursor = null;
			}
		}

		private void ClearLogo()
		{
			// This changes only the object in memory; the cleared URL reaches the dashboard only
			// when the maker is saved.
			SoftDrinkMaker.LogoImageUrl = null;
			OnPropertyChanged(() => SoftDrinkMaker);
		}
	}
}
