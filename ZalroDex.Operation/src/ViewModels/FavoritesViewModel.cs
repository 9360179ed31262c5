/*
 * Fetches the signed-in location's favorites from the dashboard into a bound collection ordered by
 * LastOn, latest first. It deletes the selected favorite after a Yes/No prompt. The constructor
 * registers with the mediator and starts the load at once. Removal calls the dashboard
 * synchronously and drops the row from the collection only when that call does not throw.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Windows;
using ZalroDex.Common.Models;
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
    /// <summary>
    /// Lists the store's favorites (beverages and producers it likes to bring back), newest on
    /// first, and removes one.
    /// </summary>
    [ExportViewModel("FavoritesViewModel")]
    public class FavoritesViewModel : NotifyPropertyChangedBase
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(FavoritesViewModel));

        private readonly IDashboardService _dashboardService;
        private readonly IMediator _mediator;
        /// <summary>
        /// The shared local-state instance; its StoreLocation supplies the company and location ids
        /// for the fetch path.
        /// </summary>
        private readonly CurrentLocalState _currentLocalState;
        private ObservableCollection<Favorite> _favorites;
        private Favorite _currentFavorite;

        [ImportingConstructor]
        public FavoritesViewModel(IDashboardService dashboardService, IMediator mediator)
        {
            XmlConfigurator.Configure(new FileInfo("ZalroDex.Operation.exe.log4net"));
            _dashboardService = dashboardService;
            _mediator = mediator;
            _mediator.Register(this);
            _currentLocalState = CurrentLocalState.GetCurrentLocalState();

            RemoveFavoriteCommand = new DelegateCommand(RemoveFavorite);
            GetFavorites();
        }

        public DelegateCommand RemoveFavoriteCommand { get; set; }

        public ObservableCollection<Favorite> Favorites
        {
            get { return _favorites; }
            set
            {
                _favorites = value;
                OnPropertyChanged(() => Favorites);
            }
        }

        public Favorite CurrentFavorite
        {
            get { return _currentFavorite; }
            set
            {
                _currentFavorite = value;
                OnPropertyChanged(() => CurrentFavorite);
            }
        }

        private void GetFavorites()
        {
            var storeLocation = _currentLocalState.StoreLocation;
            // The path is "Favorite/{companyId}/{locationId}". A null result becomes an empty
            // sequence, so Favorites is always replaced with a collection, never left null after a
            // load.
            _dashboardService.CallDashboardGetMethod($"Favorite/{storeLocation.CompanyId}/{storeLocation.LocationId}", typeof(IEnumerable<Favorite>),
                o => Favorites = new ObservableCollection<Favorite>(((IEnumerable<Favorite>)o ?? Enumerable.Empty<Favorite>()).OrderByDescending(f => f.LastOn)), "");
        }

        private void RemoveFavorite()
        {
            // With nothing selected there is no prompt and no server call.
            if (CurrentFavorite == null)
            {
                return;
            }

            if (MessageBox.Show($"Remove {CurrentFavorite.ItemName} from the favorites?", "Favorites", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                try
                {
                    // The delete is by the favorite's Id. If it throws, the catch only logs it:
                    // the row stays in the list and the user sees no message.
                    _dashboardService.CallDashboardDeleteMethodSync($"Favorite/{CurrentFavorite.Id}", null);
                    // The row is removed from the bound collection directly, so the grid updates
                    // without another fetch.
                    Favorites.Remove(CurrentFavorite);
                }
                catch (Exception ex)
                {
                    Log.Error("Error Removing Favorite", ex);
                }
            }
        }
    }
}
