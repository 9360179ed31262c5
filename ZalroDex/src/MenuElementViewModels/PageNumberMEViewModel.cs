using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Reactive.Linq;
using System.Threading;
using ZalroDex.LocalState;
using ZalroDex.Utility;
using WPF.MVVMFramework.Common;
using WPF.MVVMFramework.Services.CommonServices;
using WPF.MVVMFramework.Services.Contracts;
using WPF.MVVMFramework.ViewModelLocator;
using log4net;
using log4net.Config;

namespace ZalroDex.MenuElementViewModels
{
    /// <summary>
    /// Page indicator view model; it only reads the shared local state and never writes it.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [ExportViewModel("PageNumberMEViewModel")]
    public class PageNumberMEViewModel : NotifyPropertyChangedBase
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(PageNumberMEViewModel));

        private readonly CurrentLocalState _currentLocalState;
        private bool _multiplePages;
        private int _currentPageNumber;
        private int _currentPageCount;

        [ImportingConstructor]
        public PageNumberMEViewModel()
        {
            XmlConfigurator.Configure(new FileInfo(@"ZalroDex.exe.log4net"));
            _currentLocalState = CurrentLocalState.GetCurrentLocalState();

            // Polls every 5 seconds starting immediately, so the indicator can lag a page change
            // by up to 5 seconds.
            var period = Observable.Timer( // convert subscription to observable sequence
                TimeSpan.FromSeconds(0), // don't delay
                TimeSpan.FromSeconds(5)); // sample every x seconds   
            // ObserveOn the constructing thread's context keeps property change notifications on
            // the UI thread; this needs construction on that thread. The timer holds this view
            // model only weakly, so an instance no longer in use can be collected and its polling
            // then stops.
            period
                .ObserveOn(SynchronizationContext.Current)
                .SubscribeWeakly(this, (viewModel, i) => viewModel.UpdatePageStatus());
        }

        public bool MultiplePages
        {
            get { return _multiplePages; }
            set
            {
                _multiplePages = value;
                OnPropertyChanged(() => MultiplePages);
            }
        }

        public int CurrentPageNumber
        {
            get { return _currentPageNumber; }
            set
            {
                _currentPageNumber = value;
                OnPropertyChanged(() => CurrentPageNumber);
            }
        }

        public int CurrentPageCount
        {
            get { return _currentPageCount; }
            set
            {
                _currentPageCount = value;
                OnPropertyChanged(() => CurrentPageCount);
            }
        }

        private void UpdatePageStatus()
        {
            // Single-page menus hide the indicator; a count of 0 or 1 both give false.
            MultiplePages = _currentLocalState.MenuPageCount > 1;
            CurrentPageCount = _currentLocalState.MenuPageCount;
            CurrentPageNumber = _currentLocalState.CurrentMenuPageNumber;
        }
    }
}
