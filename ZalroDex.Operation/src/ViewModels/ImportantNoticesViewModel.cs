/*
 * Shows a store's health and its notices. A "selectstore" message records the store, user and
 * role, starts an empty issue list, and requests the store's menu settings and notices from the
 * dashboard. SetMenus adds an issue for each menu that has not phoned home in five minutes, then
 * requests the agent. SetAgent adds an agent issue if needed and sets HasAppIssue from the
 * combined list. SendNotice and ReadNotice pass a notice to a modal SendNoticeWindow through the
 * mediator, then reload the notices after it closes. Every call that uses _storeLocation depends
 * on "selectstore" having arrived first.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using ZalroDex.Common.Models;
using ZalroDex.Operation.LocalState;
using ZalroDex.Operation.Utilities;
using WPF.MVVMFramework.Common;
using WPF.MVVMFramework.Services.CommonServices;
using WPF.MVVMFramework.Services.Contracts;
using WPF.MVVMFramework.ViewModelLocator;
using log4net;
using System.Collections.ObjectModel;
using ZalroDex.Services.ServiceInterfaces;
using System.IO;
using ZalroDex.Operation.Views;

namespace ZalroDex.Operation.ViewModels
{
    [ExportViewModel("ImportantNoticesViewModel")]
    public class ImportantNoticesViewModel : NotifyPropertyChangedBase
    {
        private readonly IDashboardService _dashboardService;
        private static readonly ILog Log = LogManager.GetLogger(typeof(ImportantNoticesViewModel));
        private readonly IMediator _mediator;
        private readonly CurrentLocalState _currentLocalState;

        #region Private variables

        private StoreLocation _storeLocation;
        private Agent _agent;
        private ObservableCollection<MenuSettings> _storeMenus;
        private User _currentUser;
        private UserRole _currentUserRole;
        private ObservableCollection<IssueDetail> _issueDetails;
        private ObservableCollection<Notice> _notices;
        private Notice _currentNotice;
        private bool _hasAppIssue;
        private bool _hasNoticesFromDP;
        /// <summary>
        /// When the agent is stale, this mirrors the agent's AgentRunsOnServer flag and picks the
        /// issue label.
        /// </summary>
        private bool _isAgentServerBasedDown;

        #endregion

        [ImportingConstructor]
        public ImportantNoticesViewModel(IDashboardService dashboardService, IMediator mediator)
        {
            log4net.Config.XmlConfigurator.Configure(new FileInfo("ZalroDex.Operation.exe.log4net"));
            _dashboardService = dashboardService;
            _mediator = mediator;
            _mediator.Register(this);
            _currentLocalState = CurrentLocalState.GetCurrentLocalState();
            SendNoticeCommand = new DelegateCommand(SendNotice);
            ReadNoticeCommand = new DelegateCommand(ReadNotice);
        }

        #region Command Properties

        public DelegateCommand SendNoticeCommand { get; set; }
        public DelegateCommand ReadNoticeCommand { get; set; }

        #endregion

        #region Notify Properties

        public Agent Agent
        {
            get { return _agent; }
            set
            {
                _agent = value;
                OnPropertyChanged(() => Agent);
            }
        }

        public ObservableCollection<MenuSettings> StoreMenus
        {
            get { return _storeMenus; }
            set
            {
                _storeMenus = value;
                OnPropertyChanged(() => StoreMenus);
            }
        }

        public User CurrentUser
        {
            get { return _currentUser; }
            set
            {
                _currentUser = value;
                OnPropertyChanged(()=>CurrentUser);
            }
        }

        public UserRole CurrentUserRole
        {
            get { return _currentUserRole; }
            set
            {
                _currentUserRole = value;
                OnPropertyChanged(() => CurrentUserRole);
            }
        }

        public ObservableCollection<IssueDetail> IssueDetails
        {
            get { return _issueDetails; }
            set
            {
                _issueDetails = value;
                OnPropertyChanged(() => IssueDetails);
            }
        }

        public ObservableCollection<Notice> Notices
        {
            get { return _notices; }
            set
            {
                _notices = value;
                OnPropertyChanged(() => Notices);
            }
        }

        public Notice CurrentNotice
        {
            get { return _currentNotice; }
            set
            {
                _currentNotice = value;
                OnPropertyChanged(()=>CurrentNotice);
            }
        }

        public bool HasAppIssue
        {
            get { return _hasAppIssue; }
            set
            {
                _hasAppIssue = value;
                OnPropertyChanged(()=>HasAppIssue);
            }
        }

        public bool HasNoticesFromDP
        {
            get { return _hasNoticesFromDP; }
            set
            {
                _hasNoticesFromDP = value;
                OnPropertyChanged(() => HasNoticesFromDP);
            }
        }

        public bool IsAgentServerBasedDown
        {
            get { return _isAgentServerBasedDown; }
            set
            {
                _isAgentServerBasedDown = value;
                OnPropertyChanged(()=>IsAgentServerBasedDown);
            }
        }

        #endregion

        #region Mediator Subscribers
        [MediatorMessageSink("selectstore", ParameterType = typeof(StoreLocation))]
        public void GetIssueDetails(StoreLocation storeLocation)
        {
            // Kept for the later agent and notice requests, which build their paths from its
            // CompanyId and LocationId.
            _storeLocation = storeLocation;
            CurrentUser = _currentLocalState.CurrentUser;
            CurrentUserRole = _currentLocalState.CurrentUserRole;
            // A fresh list per store keeps one store's issues from carrying over; SetMenus and
            // SetAgent append to it.
            IssueDetails = new ObservableCollection<IssueDetail>();
            // The menu callback issues the agent request, so agent issues are always appended
            // after menu issues.
            _dashboardService.CallDashboardGetMethodSync($"StoreMenuSettings/{storeLocation.CompanyId}/{storeLocation.LocationId}", typeof(IEnumerable<MenuSettings>), o => SetMenus((IEnumerable<MenuSettings>)o));
            _dashboardService.CallDashboardGetMethodSync($"Notice/{storeLocation.CompanyId}/{storeLocation.LocationId}", typeof(IEnumerable<Notice>), o => SetNotices((IEnumerable<Notice>)o));
        }

        #endregion

        private void SetMenus(IEnumerable<MenuSettings> menuSettings)
        {
            StoreMenus = new ObservableCollection<MenuSettings>(menuSettings);
            foreach (MenuSettings storeMenu in StoreMenus)
            {
                // LastPhoneHome is converted to local time so it can be compared with
                // DateTime.Now. For example, at 10:00 a phone-home at 9:52 is before 9:55, so it
                // is flagged with an 8-minute gap.
                if (storeMenu.LastPhoneHome.ToLocalTime() < DateTime.Now.AddMinutes(-5))
                {
                    // The gap is always more than five minutes here, because only stale menus
                    // reach this line.
                    TimeSpan diff = DateTime.Now - storeMenu.LastPhoneHome.ToLocalTime();
                    var issueDetail = new IssueDetail
                    {
                        AppName = $"Menu ({storeMenu.MenuName})",
                        TimeSincePhoneHome = diff.ToTextDescription()
                    };
                    IssueDetails.Add(issueDetail);
                }
            }
            // Requested only after every menu has been checked, so SetAgent sees the complete menu
            // issue list.
            _dashboardService.CallDashboardGetMethodSync($"Agent/{_storeLocation.CompanyId}/{_storeLocation.LocationId}", typeof(Agent), o => SetAgent((Agent)o));
        }

        private void SetAgent(Agent agent)
        {
            Agent = agent;
            // Reset on each call so a previous store's flag does not persist; a null agent adds no
            // issue and leaves this false.
            IsAgentServerBasedDown = false;
            if (agent != null && agent.LastPhoneHome.ToLocalTime() < DateTime.Now.AddMinutes(-5))
            {
                IsAgentServerBasedDown = agent.AgentRunsOnServer;
                TimeSpan diff = DateTime.Now - agent.LastPhoneHome.ToLocalTime();
                var issueDetail = new IssueDetail
                {
                    AppName = IsAgentServerBasedDown ? "POS Communication" : "Agent",
                    TimeSincePhoneHome = diff.ToTextDescription()
                };
                IssueDetails.Add(issueDetail);
            }

            // Computed here rather than in SetMenus so that it covers both menu and agent issues.
            HasAppIssue = IssueDetails.Count > 0;
        }

        private void SetNotices(IEnumerable<Notice> notices)
        {
            // Newest notices come first; OrderByDescending is stable, so notices with equal dates
            // keep their received order.
            Notices = new ObservableCollection<Notice>(notices.OrderByDescending(n=>n.NoticeDate));
            HasNoticesFromDP = Notices.Count > 0;
        }

        private void ReadNotice()
        {
            // Users whose role lacks CanReadPrivateNotices get no response from this command.
            if (CurrentUserRole.CanReadPrivateNotices)
            {
                var window = new SendNoticeWindow();
                // ReSharper disable once PossibleNullReferenceException
                _mediator.NotifyColleagues("selectnotice", CurrentNotice);
                window.ShowDialog();
                // Reloading after the modal dialog closes makes the list show any change made in
                // it.
                _dashboardService.CallDashboardGetMethodSync($"Notice/{_storeLocation.CompanyId}/{_storeLocation.LocationId}", typeof(IEnumerable<Notice>), o => SetNotices((IEnumerable<Notice>)o));
            }
        }

        private void SendNotice()
        {
            // The new notice is pre-filled with the current store, marked active, dated now and
            // given a placeholder title. It is not posted here, only handed to the dialog.
            var blankNotice = new Notice
            {
                CompanyId = _storeLocation.CompanyId,
                CompanyName = _storeLocation.CompanyName,
                LocationId = _storeLocation.LocationId,
                LocationName = _storeLocation.StoreName,
                Active = true,
                NoticeDate = DateTime.Now,
                NoticeTitle = "(New Notice)"
            };
            var window = new SendNoticeWindow();
            // ReSharper disable once PossibleNullReferenceException
            _mediator.NotifyColleagues("selectnotice", blankNotice);
            window.ShowDialog();
            _dashboardService.CallDashboardGetMethodSync($"Notice/{_storeLocation.CompanyId}/{_storeLocation.LocationId}", typeof(IEnumerable<Notice>), o => SetNotices((IEnumerable<Notice>)o));
        }
    }

    /// <summary>
    /// Holds one row of the stale-component list: a display name and a text form of the time since
    /// it last phoned home.
    /// </summary>
    public class IssueDetail
    {
        public string AppName { get; set; }
        public string TimeSincePhoneHome { get; set; }
    }
}
