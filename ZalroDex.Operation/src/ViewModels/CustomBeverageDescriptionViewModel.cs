/*
 * Backs a dialog for editing one custom beverage description. A CustomBeerDescription and a list
 * of alternate locations arrive through mediator messages and are exposed for binding. When
 * SaveCommand runs, Save stamps the current user and time on the description, posts it
 * synchronously to the dashboard service, then broadcasts the updated description and the chosen
 * AlternateLocation to other mediator colleagues. Save does nothing until a description has been
 * received.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using ZalroDex.Common.Models;
using ZalroDex.Operation.LocalState;
using ZalroDex.Operation.Models;
using WPF.MVVMFramework.Common;
using WPF.MVVMFramework.Services.CommonServices;
using WPF.MVVMFramework.Services.Contracts;
using WPF.MVVMFramework.ViewModelLocator;
using log4net;
using System.Collections.ObjectModel;
using ZalroDex.Services.ServiceInterfaces;
using System.IO;

namespace ZalroDex.Operation.ViewModels
{
    [ExportViewModel("CustomBeverageDescriptionViewModel")]
    public class CustomBeverageDescriptionViewModel : NotifyPropertyChangedBase
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(CustomBeverageDescriptionViewModel));

        private readonly IMediator _mediator;
        private readonly IDashboardService _dashboardService;
        private readonly CurrentLocalState _currentLocalState;
        private string _beverageId;
        private string _beverageCompanyId;
        private string _beverageName;
        private CustomBeerDescription _customDescription;
        private string _alternateLocation;
        private ObservableCollection<BindableString> _otherLocations;

        [ImportingConstructor]
        public CustomBeverageDescriptionViewModel(IDashboardService dashboardService, IMediator mediator)
        {
            // Loads the log4net configuration file; the relative path resolves against the
            // process's current directory, and each view model here repeats this on construction.
            log4net.Config.XmlConfigurator.Configure(new FileInfo("ZalroDex.Operation.exe.log4net"));
            _dashboardService = dashboardService;
            _mediator = mediator;
            // Registration lets the MediatorMessageSink methods below receive messages, so it must
            // happen before any colleague sends them.
            _mediator.Register(this);
            // The shared local state is kept so that Save can read the signed-in user later.
            _currentLocalState = CurrentLocalState.GetCurrentLocalState();
            SaveCommand = new DelegateCommand(Save);
        }

        #region Command Properties

        public DelegateCommand SaveCommand { get; set; }

        #endregion

        #region Notify Properties

        public string BeverageName
        {
            get { return _beverageName; }
            set
            {
                _beverageName = value;
                OnPropertyChanged(()=>BeverageName);
            }
        }

        public CustomBeerDescription CustomDescription
        {
            get { return _customDescription; }
            set
            {
                _customDescription = value;
                OnPropertyChanged(()=>CustomDescription);
            }
        }

        public string AlternateLocation
        {
            get { return _alternateLocation; }
            set
            {
                _alternateLocation = value;
                OnPropertyChanged(()=>AlternateLocation);
            }
        }

        public ObservableCollection<BindableString> OtherLocations
        {
            get { return _otherLocations; }
            set
            {
                _otherLocations = value;
                OnPropertyChanged(()=>OtherLocations);
            }
        }

        #endregion

        #region Mediator Subscribers
        /// <summary>
        /// Stores the received object itself, so bindings edit this same instance and Save posts
        /// it.
        /// </summary>
        [MediatorMessageSink("selectcustombeveragedescription", ParameterType = typeof(CustomBeerDescription))]
        public void GetCustomDescription(CustomBeerDescription customDescription)
        {
            CustomDescription = customDescription;
        }

        [MediatorMessageSink("selectalternatelocation", ParameterType = typeof(IEnumerable<string>))]
        public void GetAlternateLocations(IEnumerable<string> alternateLocations)
        {
            // Distinct drops repeated strings using the default case-sensitive comparison, so
            // {"Bar","Bar","Patio"} gives two entries. A null sequence makes Distinct throw
            // ArgumentNullException.
            OtherLocations =
                new ObservableCollection<BindableString>(alternateLocations.Distinct().Select(s=>new BindableString(s)));
        }
        #endregion

        #region Private Methods

        private void Save()
        {
            // With no description received yet, saving is a no-op.
            if (CustomDescription != null)
            {
                // The audit fields are set before posting so the dashboard receives them in the
                // same call.
                CustomDescription.UpdatedBy = _currentLocalState.CurrentUser.DisplayName;
                CustomDescription.UpdatedById = _currentLocalState.CurrentUser.Id;
                CustomDescription.DateUpdated = DateTime.Now;
                // The post blocks until it returns; if it throws, neither notification below is
                // sent.
                _dashboardService.CallDashboardPostMethodSync("CustomBeerDescription", CustomDescription);
                _mediator.NotifyColleagues("updatecustomdescription", CustomDescription);
                // AlternateLocation is broadcast as it stands, which is null if the view never set
                // it.
                _mediator.NotifyColleagues("updatealternatelocation", AlternateLocation);
            }
        }

        #endregion

    }
}
