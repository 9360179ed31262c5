/*
 * Holds one event log entry for editing in the operations app. The entry arrives through the
 * mediator message "selecteventinstance", which also sets the label for the cancel button. The
 * cancel command flips the entry's Canceled flag in memory and relabels the button. The save
 * command posts the whole entry to the dashboard service's "EventLog" method, and nothing reaches
 * the service until it runs.
 */
using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Input;

using log4net;
using log4net.Config;

using ZalroDex.Common.Models;
using ZalroDex.Services.ServiceInterfaces;

using WPF.MVVMFramework.Common;
using WPF.MVVMFramework.Services.CommonServices;
using WPF.MVVMFramework.Services.Contracts;
using WPF.MVVMFramework.ViewModelLocator;

namespace ZalroDex.Operation.ViewModels
{
    [ExportViewModel("EventInstanceViewModel")]
    public class EventInstanceViewModel : NotifyPropertyChangedBase
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(EventInstanceViewModel));
        private readonly IDashboardService _dashboardService;
        private readonly IMediator _mediator;
        EventLog _currentEventInstance;
        string _cancelEventText;

        [ImportingConstructor]
        public EventInstanceViewModel(IDashboardService dashboardService, IMediator mediator)
        {
            XmlConfigurator.Configure(new FileInfo("ZalroDex.Operation.exe.log4net"));

            _dashboardService = dashboardService;

            _mediator = mediator;
            // Registering lets the mediator call the methods here that are marked with
            // MediatorMessageSink, such as GotoEvent.
            _mediator.Register(this);

            SaveCommand = new DelegateCommand(SaveEventInstance);
            CancelEventCommand = new DelegateCommand(CancelEventInstance);
        }

        public DelegateCommand<RoutedEventArgs> IsEventCheckedCommand { get; set; }
        public DelegateCommand CancelEventCommand { get; set; }
        public DelegateCommand SaveCommand { get; set; }

        public EventLog CurrentEventInstance
        {
            get { return _currentEventInstance; }
            set
            {
                _currentEventInstance = value;
                OnPropertyChanged(() => CurrentEventInstance);
            }
        }
        public string CancelEventText
        {
            get { return _cancelEventText; }
            set
            {
                _cancelEventText = value;
                OnPropertyChanged(() => CancelEventText);
            }
        }

        [MediatorMessageSink("selecteventinstance", ParameterType = typeof(EventLog))]
        public void GotoEvent(EventLog currentEventInstance)
        {
            CurrentEventInstance = currentEventInstance;
            // The label states what the button will do next, so a canceled entry offers to restore
            // it.
            CancelEventText = currentEventInstance.Canceled ? "Restore Event" : "Cancel Event for this date";
        }

        private void CancelEventInstance()
        {
            // Changes only the in-memory entry, and the change reaches the service on the next
            // save. GotoEvent must have run first, because CurrentEventInstance starts out null.
            CurrentEventInstance.Canceled = !CurrentEventInstance.Canceled;
            CancelEventText = CurrentEventInstance.Canceled ? "Restore Event" : "Cancel Event";
        }

        private void SaveEventInstance()
        {
            try
            {
                Mouse.OverrideCursor = Cursors.Wait;
                // The flag is set before posting so it travels with the entry. If the post fails,
                // it stays true on the local object.
                CurrentEventInstance.NeedToUpdatePOS = true;
                _dashboardService.CallDashboardPostMethodSync("EventLog", CurrentEventInstance);
                // Raised again with the same reference so that bindings refresh after the post.
                OnPropertyChanged(() => CurrentEventInstance);
            }
            catch (Exception ex)
            {
                Log.Error("Error Saving Event Instance", ex);
                MessageBox.Show(string.Format("Error Saving Event Instance: {0}", ex.Message), "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            finally
            {
                // Runs after both success and failure, so the wait cursor set above is always
                // cleared when the save ends.
                Mouse.OverrideCursor = null;
            }
        }
    }
}
