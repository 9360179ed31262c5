/*
 * Edits one kombucha maker record in a WPF admin screen. The mediator delivers the maker to edit
 * and the list of existing producers. Bound commands edit its per-culture names and locations,
 * save it, or set and clear its logo. Saving posts the record synchronously through the dashboard
 * service, then broadcasts an update message so other view models can refresh. CanSave is turned
 * on when a maker arrives and off after a save, so each selection allows one save.
 */
using System;
using System.IO;
using System.Linq;
using System.ComponentModel.Composition;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using ZalroDex.Common.Models;
using ZalroDex.Common.Models.KombuchaModels;
using ZalroDex.Operation.Controls;
using ZalroDex.Operation.LocalState;
using ZalroDex.Operation.Models;
using ZalroDex.Operation.Utilities;
using ZalroDex.Services.ServiceInterfaces;
using ImageProcessor.Imaging;
using ImageProcessor.Imaging.Formats;
using log4net;
using log4net.Config;
using WPF.MVVMFramework.Common;
using WPF.MVVMFramework.Services.CommonServices;
using WPF.MVVMFramework.Services.Contracts;
using WPF.MVVMFramework.ViewModelLocator;

namespace ZalroDex.Operation.ViewModels.KombuchaViewModels
{
	[ExportViewModel("KombuchaMakerViewModel")]
	public class KombuchaMakerViewModel : NotifyPropertyChangedBase
	{
		private static readonly ILog Log = LogManager.GetLogger(typeof(KombuchaMakerViewModel));

		private readonly IDashboardService _dashboardService;
		private readonly IMediator _mediator;
		private readonly CurrentLocalState _currentLocalState;

		/// <summary>
		/// Filled only by the producer-list message. The duplicate-name check in SaveKombuchaMaker
		/// reads it, so that message must arrive before a new maker is saved.
		/// </summary>
		private List<BeverageProducer> _kombuchaMakers;
		private KombuchaMaker _kombuchaMaker;
		private bool _canSave;
		
		/// <summary>
		/// Setting IsAdminMode changes state on the injected dashboard service, which other holders
		/// of that service share. Registering with the mediator is what lets the
		/// MediatorMessageSink methods below receive messages.
		/// </summary>
		[ImportingConstructor]
		public KombuchaMakerViewModel(IDashboardService dashboardService, IMediator mediator)
		{
			XmlConfigurator.Configure(new FileInfo("ZalroDex.Operation.exe.log4net"));
			_dashboardService = dashboardService;
			_dashboardService.IsAdminMode = true;
			_mediator = mediator;
			_mediator.Register(this);
			_currentLocalState = CurrentLocalState.GetCurrentLocalState();
			KegSizes = new KegSizes();
			KegCouplers = new KegCouplers();
			EditCultureSpecificNameCommand = new DelegateCommand(EditCultureSpecificName);
			EditCultureSpecificLocationCommand = new DelegateCommand(EditCultureSpecificLocation);
			SaveKombuchaMakerCommand = new DelegateCommand(SaveKombuchaMaker);
			ChangeLogoCommand = new DelegateCommand(ChangeLogo);
			ClearLogoCommand = new DelegateCommand(ClearLogo);
		}

		public DelegateCommand EditCultureSpecificNameCommand { get; set; }
		public DelegateCommand EditCultureSpecificLocationCommand { get; set; }
		public DelegateCommand SaveKombuchaMakerCommand { get; set; }
		public DelegateCommand ChangeLogoCommand { get; set; }
		public DelegateCommand ClearLogoCommand { get; set; }

		public KombuchaMaker KombuchaMaker
		{
			get { return _kombuchaMaker; }
			set
			{
				_kombuchaMaker = value;
				OnPropertyChanged(() => KombuchaMaker);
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

		/// <summary>
		/// Runs when a kombucha maker is selected. It re-enables saving, and it is the only place
		/// CanSave becomes true.
		/// </summary>
		[MediatorMessageSink("selectbeverageproducerKombucha", ParameterType = typeof(KombuchaMaker))]
		public void GotoKombuchaMaker(KombuchaMaker kombuchaMaker)
		{
			KombuchaMaker = kombuchaMaker;
			CanSave = true;
		}

		/// <summary>
		/// Keeps the list as given; it is read later by the duplicate-name check.
		/// </summary>
		[MediatorMessageSink("selectbeverageproducerlist", ParameterType = typeof(List<BeverageProducer>))]
		public void SetKombuchaMakerList(List<BeverageProducer> beverageProducers)
		{
			_kombuchaMakers = beverageProducers;
		}

		/// <summary>
		/// Builds an editable copy of the name dictionary and shows the dialog. The maker's
		/// dictionary is replaced only if the user confirms, so cancelling leaves the maker
		/// unchanged.
		/// </summary>
		private void EditCultureSpecificName()
		{
			var cultureNames = new ObservableCollection<CultureSpecificValue>();
			foreach (var culture in KombuchaMaker.CultureSpecificKombuchaMakerNames)
			{
				cultureNames.Add(new CultureSpecificValue { Culture = culture.Key, Value = culture.Value });
			}

			// Adds a blank row for the store's default culture override when one is set and not
			// already present, so the user can fill it in.
			if (!string.IsNullOrEmpty(_currentLocalState.StoreLocation.DefaultCultureOverride) && cultureNames.All(en => en.Culture != _currentLocalState.StoreLocation.DefaultCultureOverride))
			{
				cultureNames.Add(new CultureSpecificValue
				{
					Culture = _currentLocalState.StoreLocation.DefaultCultureOverride,
					Value = string.Empty
				});
			}

			// The trimmed default name is shown for reference alongside the per-culture rows.
			var cultureSpecificNameWindow = new CultureSpecificNameWindow
			{
				DefaultName = KombuchaMaker.KombuchaMakerName.Trim(),
				CultureSpecificNames = cultureNames
			};

			if (cultureSpecificNameWindow.ShowDialog() == true)
			{
				// Rows with an empty culture or value are discarded. When two rows share a
				// culture, the last one is kept.
				KombuchaMaker.CultureSpecificKombuchaMakerNames = cultureSpecificNameWindow.CultureSpecificNames.Where(cs => !string.IsNullOrEmpty(cs.Culture) && !string.IsNullOrEmpty(cs.Value)).GroupBy(cs => cs.Culture).ToDictionary(g => g.Key, g => g.Last().Value);
			}
		}

		private void EditCultureSpecificLocation()
		{
			var cultureNames = new ObservableCollection<CultureSpecificValue>();
			// Same flow as the name editor, but for the maker's location.
			foreach (var culture in KombuchaMaker.CultureSpecificLocationNames)
			{
				cultureNames.Add(new CultureSpecificValue { Culture = culture.Key, Value = culture.Value });
			}

			if (!string.IsNullOrEmpty(_currentLocalState.StoreLocation.DefaultCultureOverride) && cultureNames.All(en => en.Culture != _currentLocalState.StoreLocation.DefaultCultureOverride))
			{
				cultureNames.Add(new CultureSpecificValue
				{
					Culture = _currentLocalState.StoreLocation.DefaultCultureOverride,
					Value = string.Empty
				});
			}

			var cultureSpecificNameWindow = new CultureSpecificNameWindow
			{
				DefaultName = KombuchaMaker.Location.Trim(),
				CultureSpecificNames = cultureNames
			};

			if (cultureSpecificNameWindow.ShowDialog() == true)
			{
				// Same filtering as the name editor: empty rows are dropped and the last row for a
				// duplicate culture wins.
				KombuchaMaker.CultureSpecificLocationNames = cultureSpecificNameWindow.CultureSpecificNames.Where(cs => !string.IsNullOrEmpty(cs.Culture) && !string.IsNullOrEmpty(cs.Value)).GroupBy(cs => cs.Culture).ToDictionary(g => g.Key, g => g.Last().Value);
			}
		}

		public void SaveKombuchaMaker()
		{
			// The duplicate check applies only to unsaved makers with an empty Id, and it compares
			// case-insensitively against the trimmed new name. For example, an existing "Acme"
			// blocks a new " ACME ", since both become "acme".
			if (string.IsNullOrEmpty(KombuchaMaker.Id) &&
				_kombuchaMakers.Any(br => br.ProducerName.ToLowerInvariant() == KombuchaMaker.KombuchaMakerName.ToLowerInvariant().Trim()))
			{
				MessageBox.Show("A Kombucha Maker with that name already exists", "Kombucha Makers", MessageBoxButton.OK,
					MessageBoxImage.Exclamation);
			}
			else if (!string.IsNullOrWhiteSpace(KombuchaMaker.KombuchaMakerName))
			{
				// A whitespace-only name falls through both branches and nothing is saved. Saving
				// is disabled here and comes back only with a new selection message.
				CanSave = false;

				// Prefixes a missing @, so "brewco" is stored as "@brewco". An empty handle is
				// left as it is.
				if (!string.IsNullOrEmpty(KombuchaMaker.TwitterName) && !KombuchaMaker.TwitterName.StartsWith("@")) KombuchaMaker.TwitterName = "@" + KombuchaMaker.TwitterName;
				KombuchaMaker.KombuchaMakerName = KombuchaMaker.KombuchaMakerName.Trim();
				KombuchaMaker.UpdatedBy = _currentLocalState.CurrentUser.DisplayName;
				KombuchaMaker.UpdatedById = _currentLocalState.CurrentUser.Id;
				KombuchaMaker.DateUpdated = DateTime.Now;
				// The post is synchronous, so the update broadcast below runs only after it
				// returns.
				_dashboardService.CallDashboardPostMethodSync("KombuchaMaker", KombuchaMaker);
				OnPropertyChanged(() => KombuchaMaker);
				_mediator.NotifyColleagues("updatebeverageproducer", KombuchaMaker);
			}
		}

		private void ChangeLogo()
		{
			// The Id is needed because it forms the name of the uploaded object.
			if (KombuchaMaker.Id == null)
			{
				MessageBox.Show("The Kombucha Maker must be saved before a logo can be added", "Image Upload", MessageBoxButton.OK, MessageBoxImage.Exclamation);
			}
			else
			{
				var uploadWindow = new UploadImageControl();


				var result = uploadWindow.ShowDialog();
				if (result == true)
				{
					var fileInput = uploadWindow.imageFileName.Text;
					if (!File.Exists(fileInput))
					{
						MessageBox.Show("Unknown Image File", "Events", MessageBoxButton.OK, MessageBoxImage.Warning);
					}
					else
					{
						// The copy goes next to the source with x_ before the file name, so
						// C:\img\logo.jpg becomes C:\img\x_logo.jpg. With no backslash, pos is -1
						// and the prefix goes at the start.
						var pos = fileInput.LastIndexOf('\\');
						var finalFileName = fileInput.Insert(pos + 1, "x_");
						Mouse.OverrideCursor = Cursors.Wait;
						try
						{
							// resize it
							byte[] photoBytes = File.ReadAllBytes(fileInput);
							// The image is re-encoded as PNG at 200 by 200 with a transparent
							// background, but the copy keeps the source file's extension.
							ISupportedImageFormat format = new ImageProcessor.Imaging.Formats.PngFormat { Quality = 100 };
							var size = new System.Drawing.Size(200, 200);
							using (var inStream = new MemoryStream(photoBytes))
							{
								using (var outStream = new MemoryStream())
								{
									using (var imageFactory = new ImageProcessor.ImageFactory(false))
									{

										imageFactory.Load(inStream).BackgroundColor(System.Drawing.Color.Transparent).Resize(new ResizeLayer(size)).Format(format).Save(outStream);
									}
									File.WriteAllBytes(finalFileName, outStream.ToArray());
								}
							}


							FileInfo fileInfo = new FileInfo(finalFileName);

							var s3Uploader = new S3FileUpload();

							// The object key is the maker's Id plus the source extension, so Id
							// abc and logo.jpg give abc.jpg. The returned URL becomes the logo.
							KombuchaMaker.LogoImageUrl = s3Uploader.UploadFile(finalFileName, "selnoniaproducerlogos", KombuchaMaker.Id + fileInfo.Extension);
							OnPropertyChanged(() => KombuchaMaker);
						}
						catch (Exception ex)
						{
							// A failure while reading, resizing or uploading shows its message and
							// leaves LogoImageUrl unchanged.
							MessageBox.Show("Error uploading file:" + ex.Message, "Image Upload", MessageBoxButton.OK, MessageBoxImage.Stop);
						}
						// Restores the normal cursor after either outcome.
						Mouse.OverrideCursor = null;
					}
				}
			}
		}

		private void ClearLogo()
		{
			// Clears the URL only on the local record; nothing is posted until the maker is saved.
			KombuchaMaker.LogoImageUrl = null;
			OnPropertyChanged(() => KombuchaMaker);
		}

	}
}
