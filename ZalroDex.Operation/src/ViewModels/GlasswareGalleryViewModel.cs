/*
 * Builds the glassware selection list and saves which glasses are marked unused. When the
 * "selectglassware" mediator message arrives, it sets the config folder under the common
 * application data folder, reads the stored list of unused glass names, and creates one row per
 * glass name in the local state, checked unless that name is stored. The save command writes the
 * unchecked names back to the same file as XML, then pulses CloseWindow for the view. Both file
 * methods use the folder path set by the message handler, so that message must arrive before the
 * first save.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Windows;
using System.Xml.Serialization;
using ZalroDex.Common.Models;
using ZalroDex.Operation.LocalState;
using ZalroDex.Operation.Models;
using WPF.MVVMFramework.Common;
using WPF.MVVMFramework.Services.CommonServices;
using WPF.MVVMFramework.Services.Contracts;
using WPF.MVVMFramework.ViewModelLocator;

namespace ZalroDex.Operation.ViewModels
{
    [ExportViewModel("GlasswareGalleryViewModel")]
    public class GlasswareGalleryViewModel : NotifyPropertyChangedBase
    {
        private string _configDirName;
        private readonly ZalroDex.Services.ServiceInterfaces.IDashboardService _dashboardService;
        private readonly IMediator _mediator;
        private readonly CurrentLocalState _currentLocalState;

        [ImportingConstructor]
        public GlasswareGalleryViewModel(ZalroDex.Services.ServiceInterfaces.IDashboardService dashboardService, IMediator mediator)
        {
            _dashboardService = dashboardService;
            // Admin mode is switched on for the injected dashboard service at construction, before
            // any message is handled.
            _dashboardService.IsAdminMode = true;

            _mediator = mediator;
            // Registration lets the mediator route the "selectglassware" message to GotoGlassware.
            _mediator.Register(this);

            // The local state is fetched once, but its glassware list is read again on every
            // message.
            _currentLocalState = CurrentLocalState.GetCurrentLocalState();

            SaveCommand = new DelegateCommand(SaveGlassware);
        }

        private ObservableCollection<AvailableGlass> _availableGlassware;
        public ObservableCollection<AvailableGlass> AvailableGlassware
        {
            get { return _availableGlassware; }
            set
            {
                _availableGlassware = value;
                OnPropertyChanged(() => AvailableGlassware);
            }
        }

        public DelegateCommand SaveCommand { get; set; }

        private bool _closeWindow;
        public bool CloseWindow
        {
            get { return _closeWindow; }
            set
            {
                _closeWindow = value;
                OnPropertyChanged(() => CloseWindow);
            }
        }

        /// <summary>
        /// Runs on each message and rebuilds the rows from the saved file, so any edits that were
        /// not saved are discarded.
        /// </summary>
        [MediatorMessageSink("selectglassware")]
        public void GotoGlassware()
        {
            //Init the folder where config files are saved
            _configDirName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"SelnoNia\Operations");


            // A new collection is assigned rather than cleared, so the property-change
            // notification rebinds the view.
            AvailableGlassware = new ObservableCollection<AvailableGlass>();

            var unusedGlasses = GetUnusedGlasses();

            // Available is the inverse of membership in the file. For example, glassware A, B, C
            // with B stored gives true, false, true. Stored names missing from the local state get
            // no row and are left out on the next save.
            foreach (var glassName in _currentLocalState.Glassware)
                AvailableGlassware.Add(new AvailableGlass() { Available = !unusedGlasses.Contains(glassName), GlassName = glassName });
        }

        private void SaveGlassware()
        {
            SaveUnusedGlasses();

            // The flag is set true and then false so a bound view sees true, while the property
            // ends up false for the next opening.
            CloseWindow = true;
            CloseWindow = false;
        }

        private List<string> GetUnusedGlasses()
        {
            List<string> unusedGlasses = new List<string>();
            // This extensionless name is the same one used by SaveUnusedGlasses, so both methods
            // share one file.
            string fileName = "UnusedGlassware";

            string configFile = Path.Combine(_configDirName, fileName);
            // A missing file yields an empty list, so every glass starts out available.
            if (File.Exists(configFile))
            {
                using (TextReader textReader = new StreamReader(configFile))
                {
                    XmlSerializer xmlSerializer = new XmlSerializer(typeof(List<string>));
                    unusedGlasses = (List<string>)xmlSerializer.Deserialize(textReader);
                }
            }
            return unusedGlasses;
        }

        private void SaveUnusedGlasses()
        {
            try
            {
                // Only unchecked rows are written, in display order, and a row with a null name is
                // written as a null entry.
                List<string> unusedGlasses = AvailableGlassware.Where(ag => ag.Available == false).Select(ag => ag.GlassName).ToList();
                string fileName = "UnusedGlassware";

                string configFile = Path.Combine(_configDirName, fileName);

                // StreamWriter overwrites any existing file. A missing folder throws here and is
                // reported by the catch below.
                using (TextWriter textWriter = new StreamWriter(configFile))
                {
                    XmlSerializer xmlSerializer = new XmlSerializer(typeof(List<string>));
                    xmlSerializer.Serialize(textWriter, unusedGlasses);
                    textWriter.Close();
                }
            }
            catch (Exception ex)
            {
                // Any failure is only shown to the user. SaveGlassware still sets CloseWindow
                // afterwards, so the window closes either way.
                MessageBox.Show("Error writing Unused Glassware:" + ex.Message, "ZalroDex Operations Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }

    /// <summary>
    /// A row with plain auto-properties and no change notification. The saved state is read from
    /// Available at save time.
    /// </summary>
    public class AvailableGlass
    {
        public string GlassName { get; set; }
        public bool Available { get; set; }
    }
}
