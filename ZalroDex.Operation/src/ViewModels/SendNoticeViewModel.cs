/*
 * Edits a notice chosen elsewhere and saves it through the dashboard service. A "selectnotice"
 * mediator message sets CurrentNotice, and SaveCommand stamps that notice and posts it
 * synchronously, so a notice must be selected before saving. Saving a notice that has an Id, as a
 * user who is not a super user, also records that user as its reader.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows;
using ZalroDex.Common;
using ZalroDex.Common.Models;
using ZalroDex.Operation.LocalState;
using ZalroDex.Services;
using ZalroDex.Services.ServiceInterfaces;
using WPF.MVVMFramework.Common;
using WPF.MVVMFramework.Services.CommonServices;
using WPF.MVVMFramework.Services.Contracts;
using WPF.MVVMFramework.ViewModelLocator;

namespace ZalroDex.Operation.ViewModels
{
    [ExportViewModel("SendNoticeViewModel")]
    public class SendNoticeViewModel : NotifyPropertyChangedBase
    {
        readonly IDashboardService _dashboardService;
        private readonly CurrentLocalState _currentLocalState;

        private Notice _currentNotice;

        [ImportingConstructor]
        public SendNoticeViewModel(IDashboardService dashboardService, IMediator mediator)
        {
            log4net.Config.XmlConfigurator.Configure(new System.IO.FileInfo("ZalroDex.Operation.exe.log4net"));
            _dashboardService = dashboardService;
            _currentLocalState = CurrentLocalState.GetCurrentLocalState();

            // Registration lets the "selectnotice" message reach GetIssueDetails.
            mediator.Register(this);

            SaveCommand = new DelegateCommand(SaveNotice);
        }

        public DelegateCommand SaveCommand { get; set; }

        public Notice CurrentNotice
        {
            get { return _currentNotice; }
            set
            {
                _currentNotice = value;
                OnPropertyChanged(() => CurrentNotice);
            }
        }

        [MediatorMessageSink("selectnotice", ParameterType = typeof(Notice))]
        public void GetIssueDetails(Notice notice)
        {
            CurrentNotice = notice;
        }

        private static readonly log4net.ILog Log = log4net.LogManager.GetLogger(typeof(SendNoticeViewModel));

        private void SaveNotice()
        {
            // Stamped with local time on every save, whether or not anything else changed.
            CurrentNotice.LastUpdated = DateTime.Now;
            // A notice with a null or empty Id, or a save by a super user, skips the read marking;
            // only the timestamp changes before the post.
            if (!String.IsNullOrEmpty(CurrentNotice.Id) && !_currentLocalState.CurrentUser.IsSuperUser)
            {
                CurrentNotice.HasBeenRead = true;
                CurrentNotice.ReadBy = _currentLocalState.CurrentUser.UserName;
                CurrentNotice.ReadById = _currentLocalState.CurrentUser.Id;
            }
            _dashboardService.CallDashboardPostMethodSync("Notice", CurrentNotice);
        }
    }
}
