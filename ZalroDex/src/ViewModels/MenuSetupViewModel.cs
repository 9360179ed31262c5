using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq.Expressions;
using System.Windows.Forms;
using System.Xml.Serialization;
using ZalroDex.Utility;
using log4net;
using WPF.MVVMFramework.Common;
using WPF.MVVMFramework.Services.Contracts;
using WPF.MVVMFramework.Services.CommonServices;
using WPF.MVVMFramework.ViewModelLocator;

namespace ZalroDex.ViewModels
{
    /// <summary>
    /// View Model for Menu Setup View.
    /// </summary>
    [ExportViewModel("MenuSetupViewModel")]
    public class MenuSetupViewModel : NotifyPropertyChangedBase
    {
        /// <summary>
        /// The logging object.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(typeof(MenuSetupViewModel));

        /// <summary>
        /// Mediator object.
        /// </summary>
        private readonly IMediator _mediator;

        /// <summary>
        /// Screen number where the Setup window is shown.
        /// </summary>
        private int _screenNumber;

        /// <summary>
        /// List of Display Devices.
        /// </summary>
        private ObservableCollection<DisplayDevice> _displayDevices;

        /// <summary>
        /// Observable collection for Screens
        /// </summary>
        private ObservableCollection<Screen> _screens;

        /// <summary>
        /// List of Menu Ids.
        /// </summary>
        private ObservableCollection<MenuSetup> _menuSetup;
        /// <summary>
        /// Initializes a new instance of the <see cref="MenuSetupViewModel" /> class.
        /// </summary>
        /// <param name="mediator">The mediator.</param>
        [ImportingConstructor]
        public MenuSetupViewModel(IMediator mediator)
        {
            // Loads the log4net settings from a file looked up relative to the process working
            // directory, so logging depends on where the app was started from.
            log4net.Config.XmlConfigurator.Configure(new System.IO.FileInfo("ZalroDex.exe.log4net"));

            _mediator = mediator;
            // Registering with the mediator lets GetSettings receive the "gotosettings" message
            // sent by MainViewModel.ShowSetup.
            _mediator.Register(this);

            this.ApplyMenuChangesCommand = new DelegateCommand(this.ApplyMenuChanges);
        }

        public DelegateCommand ApplyMenuChangesCommand { get; set; }

        /// <summary>
        /// Gets or sets the screen number.
        /// </summary>
        /// <value>The screen number.</value>
        public int ScreenNumber
        {
            get { return this._screenNumber; }
            set
            {
                this._screenNumber = value;
                this.OnPropertyChanged(() => ScreenNumber);
            }
        }

        /// <summary>
        /// List of Display Devices
        /// </summary>
        public ObservableCollection<DisplayDevice> DisplayDevices
        {
            get
            {
                return this._displayDevices;
            }
            set
            {
                this._displayDevices = value;
                this.OnPropertyChanged(() => this.DisplayDevices);
            }
        }

        /// <summary>
        /// Observable collection for Screens
        /// </summary>
        public ObservableCollection<Screen> Screens
        {
            get
            {
                return this._screens;
            }
            set
            {
                this._screens = value;
                this.OnPropertyChanged(() => this.Screens);
            }
        }

        /// <summary>
        /// List of menu Id's currently installed
        /// </summary>
        public ObservableCollection<MenuSetup> MenuSetups
        {
            get
            {
                return this._menuSetup;
            }
            set
            {
                this._menuSetup = value;
                this.OnPropertyChanged(() => this.MenuSetups);
            }
        }

        /// <summary>
        /// Gets the settings.
        /// </summary>
        /// <param name="screenNumber">The screen number.</param>
        [MediatorMessageSink("gotosettings", ParameterType = typeof(int))]
        public void GetSettings(int screenNumber)
        {
            try
            {
                // Runs each time the setup window is opened, so all three collections are rebuilt
                // from scratch rather than appended to.
                this.ScreenNumber = screenNumber;

                DisplayConfiguration displayConfiguration = new DisplayConfiguration();
                Dictionary<string, string> screenDevices = displayConfiguration.GetScreenDevices();
                this.DisplayDevices = new ObservableCollection<DisplayDevice>();
                // Device numbers start at 1 and follow the order the display configuration
                // returns, not the Windows screen index.
                int deviceNumber = 1;
                foreach (var entry in screenDevices)
                {
                    DisplayDevice displayDevice = new DisplayDevice()
                    {
                        DeviceNunber = deviceNumber,
                        DeviceName = entry.Key,
                        DeviceDescription = entry.Value
                    };

                    this.DisplayDevices.Add(displayDevice);
                    deviceNumber++;
                }

                // Screen.AllScreens is captured once; monitors plugged in or removed later are not
                // reflected until the next "gotosettings".
                this.Screens = new ObservableCollection<Screen>(Screen.AllScreens);

                this.MenuSetups = new ObservableCollection<MenuSetup>();
                // Only menu slots 1 to 9 are read; a file for slot 10 or above is never listed
                // here.
                for (int i = 1; i < 10; i++)
                {
                    string configDirName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"SelnoNia\ZalroDex");
                    // Slot 1 uses the bare name InstallInfo.xml and later slots add a suffix, e.g.
                    // slot 3 gives InstallInfo_3.xml. This must match the naming in MainViewModel
                    // and ApplyMenuChanges.
                    string configFileName = Path.Combine(configDirName, string.Format("InstallInfo{0}.xml", i > 1 ? "_" + i : string.Empty));
                    // Missing slots are skipped, so MenuSetups can have gaps, e.g. only menus 1
                    // and 3.
                    if (File.Exists(configFileName))
                    {
                        try
                        {
                            TextReader textReader = new StreamReader(configFileName);
                            using (textReader)
                            {
                                // Reads the same InstallInfo type MainViewModel writes, so a change to
                                // that class changes the file format both classes read.
                                XmlSerializer deserializer = new XmlSerializer(typeof(MainViewModel.InstallInfo));
                                var installInfo = (MainViewModel.InstallInfo)deserializer.Deserialize(textReader);
                                MenuSetup menuSetup = new MenuSetup()
                                {
                                    MenuNumber = i,
                                    MenuId = installInfo.MenuId
                                };

                                this.MenuSetups.Add(menuSetup);
                            }
                        }
                        catch (Exception ex)
                        {
                            // An unreadable file is skipped, so the valid slots after it are still listed.
                            Log.Error("Error getting menu configuration file", ex);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error("Error getting menu configuration file", ex);
            }
        }

        /// <summary>
        /// Apply Menu Changes
        /// </summary>
        private void ApplyMenuChanges()
        {
            // Uses the same folder as MainViewModel; the two must stay in sync or the written
            // files will not be found at startup.
            string configDirName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"SelnoNia\ZalroDex");

            // With no menu list read, nothing is deleted.
            if (this.MenuSetups == null)
            {
                return;
            }

            // Delete all of the current menu settings
            for (int i = 1; i < 10; i ++)
            {
                // Each delete has its own try, so a locked file does not stop the remaining slots
                // from being cleared.
                try
                {
                    string configFileName = Path.Combine(configDirName, string.Format("InstallInfo{0}.xml", i > 1 ? "_" + i : string.Empty));
                    if (File.Exists(configFileName))
                    {
                        File.Delete(configFileName);
                    }
                }
                catch (Exception ex)
                {
                    Log.Error("Error deleting old menu instances", ex);
                }
            }

            // Now write out new menu settings
            foreach (MenuSetup menuSetup in this.MenuSetups)
            {
                // The file name comes from MenuNumber, so two entries with the same number write
                // to the same file and the last one wins.
                int i = menuSetup.MenuNumber;
                string configFileName = Path.Combine(configDirName, string.Format("InstallInfo{0}.xml", i > 1 ? "_" + i : string.Empty));
                try
                {
                    TextWriter textWriter = new StreamWriter(configFileName);
                    using (textWriter)
                    {
                        XmlSerializer serializer = new XmlSerializer(typeof(MainViewModel.InstallInfo));
                        var installInfo = new MainViewModel.InstallInfo
                        {
                            MenuId = menuSetup.MenuId.Trim()
                        };
                        serializer.Serialize(textWriter, installInfo);
                    }
                }
                catch (Exception ex)
                {
                    Log.Error("Error updating menu configuration file", ex);
                }
            }
        }

        /// <summary>
        /// Display Devices.
        /// </summary>
        public class DisplayDevice
        {
            /// <summary>
            /// Gets or sets the device number.
            /// </summary>
            /// <value>The device nunber.</value>
            public int DeviceNunber { get; set; }

            /// <summary>
            /// Gets or sets the name of the device.
            /// </summary>
            /// <value>The name of the device.</value>
            public string DeviceName { get; set; }

            /// <summary>
            /// Gets or sets the device description.
            /// </summary>
            /// <value>The device description.</value>
            public string DeviceDescription { get; set; }
        }

        /// <summary>
        /// Menu ids that have been set in files
        /// </summary>
        public class MenuSetup
        {
            /// <summary>
            /// Gets or sets the menu number.
            /// </summary>
            /// <value>The menu number.</value>
            public int MenuNumber { get; set; }

            /// <summary>
            /// Gets or sets the menu id.
            /// </summary>
            /// <value>The menu id.</value>
            public string MenuId { get; set; }

            /// <summary>
            /// Gets or sets the screen number.
            /// </summary>
            /// <value>The screen number.</value>
            public int ScreenNumber { get; set; }
        }
    }
}
