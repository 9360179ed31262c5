/*
 * Backs a distributor edit window. The "selectdistributor" mediator message supplies the record
 * and decides whether saving is allowed, and the save command checks the name and then posts the
 * record synchronously.
 */
using System.ComponentModel.Composition;
using System.IO;
using System.Windows;
using ZalroDex.Common.Models;
using ZalroDex.Common.Models.Reporting;
using ZalroDex.Operation.LocalState;
using ZalroDex.Services.ServiceInterfaces;
using log4net;
using log4net.Config;
using WPF.MVVMFramework.Common;
using WPF.MVVMFramework.Services.CommonServices;
using WPF.MVVMFramework.Services.Contracts;
using WPF.MVVMFramework.ViewModelLocator;

namespace ZalroDex.Operation.ViewModels
{
    [ExportViewModel("DistributorViewModel")]
    public class DistributorViewModel : NotifyPropertyChangedBase
    {

        private static readonly ILog Log = LogManager.GetLogger(typeof (DistributorViewModel));

        private readonly IDashboardService _dashboardService;
        private readonly IMediator _mediator;

        /// <summary>
        /// Local state is fetched once when the view model is created and reused for every later
        /// distributor selection.
        /// </summary>
        private readonly CurrentLocalState _currentLocalState = CurrentLocalState.GetCurrentLocalState();

        private Distributor _distributor;
        private bool _canSave;


        [ImportingConstructor]
        public DistributorViewModel(IDashboardService dashboardService, IMediator mediator)
        {
            XmlConfigurator.Configure(new FileInfo("ZalroDex.Operation.exe.log4net"));
            _dashboardService = dashboardService;
            _mediator = mediator;

            _mediator.Register(this);
            SaveDistributorCommand = new DelegateCommand(SaveDistributor);
        }

        public DelegateCommand SaveDistributorCommand { get; set; }

        public Distributor Distributor
        {
            get { return _distributor; }
            set
            {
                _distributor = value;
                OnPropertyChanged(() => Distributor);
            }
        }

        public bool CanSave
        {
            get { return _canSave; }
            set
            {
                _canSave = value;
                OnPropertyChanged(()=>CanSave);
            }
        }

        [MediatorMessageSink("selectdistributor", ParameterType = typeof(Distributor))]
        public void GotoDistributor(Distributor distributor)
        {          
            Distributor = distributor;
            // Example: a locked distributor with a user who is not a super user gives false; an
            // unlocked one gives true for any user.
            CanSave = !Distributor.LockedForEditing || _currentLocalState.CurrentUser.IsSuperUser;
        }

        public void SaveDistributor()
        {         
            // A null, empty or whitespace-only name shows a warning and returns without posting;
            // CanSave is not checked here.
            if (string.IsNullOrWhiteSpace(Distributor.DistributorName))
            {
                MessageBox.Show("The Distributor name can not be blank", "New/Edit Distributor", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }
            // A synchronous post with no try/catch here, so any exception propagates to whatever
            // invoked the command.
            _dashboardService.CallDashboardPostMethodSync("Distributor", Distributor);
        }
    }
}
