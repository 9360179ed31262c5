/*
 * Supplies the About dialog's data: the running program's version number and the last write time
 * of its executable file. Both are read once in the constructor and exposed through
 * change-notifying properties for binding. The constructor also loads logging settings from a file
 * and registers the instance with the mediator.
 */
using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Reflection;
using ZalroDex.Operation.LocalState;
using ZalroDex.Operation.Utilities;
using ZalroDex.Services.ServiceInterfaces;
using log4net;
using log4net.Config;
using WPF.MVVMFramework.Common;
using WPF.MVVMFramework.Services.Contracts;
using WPF.MVVMFramework.ViewModelLocator;

namespace ZalroDex.Operation.ViewModels
{
    [ExportViewModel("AboutViewModel")]
    public class AboutViewModel : NotifyPropertyChangedBase
    {
        private readonly IDashboardService _dashboardService;
        private readonly IMediator _mediator;
        private readonly CurrentLocalState _currentLocalState;

        private static readonly ILog Log = LogManager.GetLogger(typeof(AboutViewModel));

        private string _version;
        private string _fileDate;

        [ImportingConstructor]
        public AboutViewModel(IDashboardService dashboardService, IMediator mediator)
        {
            // The log4net settings file is named relative to the current working directory, not
            // the program's folder.
            XmlConfigurator.Configure(new FileInfo("ZalroDex.Operation.exe.log4net"));

            _dashboardService = dashboardService;
            _mediator = mediator;
            _mediator.Register(this);
            _currentLocalState = CurrentLocalState.GetCurrentLocalState();

            // Both values come from the entry assembly, which is the executable that started the
            // process, rather than from the assembly holding this class.
            Version = Assembly.GetEntryAssembly().GetName().Version.ToString();
            var fileInfo = new FileInfo(Assembly.GetEntryAssembly().Location);
            // The "G" format gives the general date with long time, formatted in the current
            // thread's culture.
            FileDate = fileInfo.LastWriteTime.ToString("G");

            OKCommand = new DelegateCommand(OK);
        }

        public DelegateCommand OKCommand { get; set; }

        public string Version
        {
            get { return _version; }
            set
            {
                _version = value;
                OnPropertyChanged(() => Version);
            }
        }

        public string FileDate
        {
            get { return _fileDate; }
            set
            {
                _fileDate = value;
                OnPropertyChanged(() => FileDate);
            }
        }

        private void OK()
        {
        }
    }
}
