/*
 * Feeds the social check-in panel. Initialize starts a timer that fires at once and then every 10
 * seconds. Each tick rebuilds SocialNetworkCheckins from the shared local state, keeping only the
 * newest Foursquare or Untappd check-in for each network and user. Each tick also stretches
 * AnimationDuration as the list grows, and switches the visual state between "Base" and
 * "Carrousel" when the count crosses a threshold. The constructor registers the instance with the
 * mediator, which delivers element parameters to SetParameters through its
 * "setparametersSocialLocation" sink; only the first delivery is kept. ShowUntappd follows whether
 * the store location has an Untappd access token.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Windows.Media.Animation;
using ZalroDex.Common.Models;
using ZalroDex.LocalState;
using ZalroDex.Utility;
using ZalroDex.Services.ServiceInterfaces;
using log4net;
using log4net.Config;
using MoreLinq;
using WPF.MVVMFramework.Common;
using WPF.MVVMFramework.Services.CommonServices;
using WPF.MVVMFramework.Services.Contracts;
using WPF.MVVMFramework.ViewModelLocator;

namespace ZalroDex.MenuElementViewModels
{
    [ExportViewModel("SocialLocationMEViewModel")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class SocialLocationMEViewModel : NotifyPropertyChangedBase
    {
        #region Local Variables

        private static readonly ILog Log = LogManager.GetLogger(typeof(SocialLocationMEViewModel));

        private readonly IMediator _mediator;
        private readonly CurrentLocalState _currentLocalState;
        private readonly IVisualStateManager _visualStateManager;
        /// <summary>
        /// Held so that a repeated Initialize can dispose the previous timer before starting a new
        /// one.
        /// </summary>
        private IDisposable _socialLocationSubscription;

        /// <summary>
        /// Starts as null, so the first tick always applies a visual state.
        /// </summary>
        private string _socialCheckinDisplayMode;

        private bool _displayPokemon;

        private KeyTime _animationDuration;
        private string _parameters;

        private bool _showUntappd;

        // ReSharper disable once InconsistentNaming
        private ObservableCollection<SocialCheckin> _socialNetworkCheckins;

        #endregion Local Variables

        #region Constructor

        [ImportingConstructor]
        public SocialLocationMEViewModel(IMediator mediator, IFourSquareService fourSquareService, IUntappdService untappdService, IVisualStateManager visualStateManager)
        {
            XmlConfigurator.Configure(new FileInfo("ZalroDex.exe.log4net")); // Contained in same directory as exe

            _mediator = mediator;
            _visualStateManager = visualStateManager;

            _currentLocalState = CurrentLocalState.GetCurrentLocalState();

            // Registration comes before Initialize and the first tick, so SetParameters can
            // receive messages from construction on.
            _mediator.Register(this);

            // Starts at the 30-second base that UpdateSocialLocations uses for short lists.
            AnimationDuration = KeyTime.FromTimeSpan(new TimeSpan(0, 0, 0, 30));

            // Gives bindings an empty list until the first tick replaces it.
            SocialNetworkCheckins = new ObservableCollection<SocialCheckin>();

            Initialize();

        }

        #endregion Constructor

        #region Properties
        public KeyTime AnimationDuration
        {
            get
            {
                return _animationDuration;
            }
            set
            {
                _animationDuration = value;
                OnPropertyChanged(() => AnimationDuration);
            }
        }

        public string Parameters
        {
            get
            {
                return _parameters;
            }
            set
            {
                _parameters = value;
                OnPropertyChanged(() => Parameters);
            }
        }

        #endregion
        #region Public Methods

        public void Initialize()
        {
            try
            {
                var timer = Observable.Timer(TimeSpan.FromSeconds(0), TimeSpan.FromSeconds(10));
                // Disposing first prevents a second Initialize call from leaving two timers
                // polling.
                _socialLocationSubscription?.Dispose();
                _socialLocationSubscription = timer.ObserveOn(SynchronizationContext.Current).SubscribeWeakly(this, (viewModel, i) => viewModel.UpdateSocialLocations());

                // This runs after the subscription is made, so a null StoreLocation is logged but
                // polling continues.
                ShowUntappd = !string.IsNullOrEmpty(_currentLocalState.StoreLocation.UntappdAccessToken);
            }
            catch (Exception ex)
            {
                Log.Error("Error initializing social location view model", ex);
            }
        }

        private void UpdateSocialLocations()
        {
            // With no check-ins in the local state, the current list, duration and visual state
            // stay unchanged.
            if (_currentLocalState.SocialCheckins == null)
                return;

            // Sorting newest first before DistinctBy keeps each network and user's latest
            // check-in. Example: three Untappd check-ins and one Foursquare check-in from one user
            // leave two entries. The network names are matched case-sensitively.
            var socialCheckinsCopy = _currentLocalState.SocialCheckins
                .Where(sc => sc.SocialNetwork == "Foursquare" || sc.SocialNetwork == "Untappd")
                .OrderByDescending(sc => sc.CheckInTime)
                .DistinctBy(sc => new { sc.SocialNetwork, sc.UserName })
                .ToList();
            // Each tick builds a new collection and assigns it, rather than editing the bound one,
            // so one change notification replaces the whole list.
            SocialNetworkCheckins = new ObservableCollection<SocialCheckin>(socialCheckinsCopy.OrderByDescending(sc => sc.CheckInTime));

            // Adds 2 seconds for each check-in beyond 10: 10 or fewer gives 30 seconds, and 25
            // gives 30 + 15 × 2 = 60.
            int seconds = 30 + Math.Max(0, SocialNetworkCheckins.Count - 10) * 2;
            AnimationDuration = KeyTime.FromTimeSpan(new TimeSpan(0, 0, 0, seconds));

            // On a 4K menu, 6 or more check-ins switch to the carousel; otherwise 5 or more do.
            int carrouselCount = _currentLocalState.MenuSettings.Is4K ? 5 : 4;
            var socialCheckinDisplayMode = SocialNetworkCheckins.Count > carrouselCount ? "Carrousel" : "Base";
            // GoToState is called only when the mode differs from the last one applied.
            if (_socialCheckinDisplayMode != socialCheckinDisplayMode)
            {
                _visualStateManager.GoToState(socialCheckinDisplayMode);
                _socialCheckinDisplayMode = socialCheckinDisplayMode;
            }
        }

        #endregion Public Methods

        #region Public Properties

        public bool ShowUntappd
        {
            get
            {
                return _showUntappd;
            }
            set
            {
                _showUntappd = value;
                OnPropertyChanged(() => ShowUntappd);
            }
        }

        public ObservableCollection<SocialCheckin> SocialNetworkCheckins
        {
            get
            {
                return _socialNetworkCheckins;
            }
            set
            {
                _socialNetworkCheckins = value;
                OnPropertyChanged(() => SocialNetworkCheckins);
            }
        }

        [MediatorMessageSink("setparametersSocialLocation", ParameterType = typeof(string))]
        public void SetParameters(string parameters)
        {
            // Every element's parameters go to every view model of the type; each one keeps the
            // first, which its own element sends right after creating it.
            if (_parameters != null) return;
            // Storing empty text for null makes the guard above reject every later message, even
            // when the first one carried null.
            Parameters = parameters ?? string.Empty;
            // ToLowerInvariant makes the "pokemon" check case-insensitive.
            _displayPokemon = !string.IsNullOrEmpty(_parameters) && _parameters.ToLowerInvariant().Contains("pokemon");
        }

        #endregion Public Properties
    }
}
