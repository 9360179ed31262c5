/*
 * Edits which permissions a user has at the current store location. The selectuser sink finds the
 * user's role for this location, or makes a new one stamped with the current user. It then turns
 * every public bool property of UserRole into a tick box named after that property. SaveUser
 * writes the ticks back onto that role by property name, and attaches the role to the user if it
 * is not already there. It then posts the whole user synchronously.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Windows;

using log4net;
using log4net.Config;

using ZalroDex.Common.Models;
using ZalroDex.Operation.LocalState;
using ZalroDex.Operation.Models;
using ZalroDex.Services.ServiceInterfaces;

using WPF.MVVMFramework.Common;
using WPF.MVVMFramework.Services.CommonServices;
using WPF.MVVMFramework.Services.Contracts;
using WPF.MVVMFramework.ViewModelLocator;

namespace ZalroDex.Operation.ViewModels
{
    /// <summary>
    /// Edits one of the company's users: the name shown and what the user may do at this venue
    /// (each yes/no permission of the user's role here, which is added when the user has none).
    /// </summary>
    [ExportViewModel("UserViewModel")]
    public class UserViewModel : NotifyPropertyChangedBase
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(UserViewModel));
        private readonly IDashboardService _dashboardService;
        private readonly IMediator _mediator;
        private readonly CurrentLocalState _currentLocalState;
        private User _user;
        private UserRole _userRole;
        private ObservableCollection<CheckboxSelection> _permissions;
        private bool _closeWindow;

        [ImportingConstructor]
        public UserViewModel(IDashboardService dashboardService, IMediator mediator)
        {
            XmlConfigurator.Configure(new FileInfo("ZalroDex.Operation.exe.log4net"));
            _dashboardService = dashboardService;
            _mediator = mediator;
            _mediator.Register(this);
            _currentLocalState = CurrentLocalState.GetCurrentLocalState();

            SaveCommand = new DelegateCommand(SaveUser);
        }

        public DelegateCommand SaveCommand { get; set; }

        public User User
        {
            get { return _user; }
            set
            {
                _user = value;
                OnPropertyChanged(() => User);
            }
        }

        /// <summary>
        /// One check box per yes/no permission of the user's role at this venue.
        /// </summary>
        public ObservableCollection<CheckboxSelection> Permissions
        {
            get { return _permissions; }
            set
            {
                _permissions = value;
                OnPropertyChanged(() => Permissions);
            }
        }

        public bool CloseWindow
        {
            get { return _closeWindow; }
            set
            {
                _closeWindow = value;
                OnPropertyChanged(() => CloseWindow);
            }
        }

        [MediatorMessageSink("selectuser", ParameterType = typeof(User))]
        public void SelectUser(User user)
        {
            var storeLocation = _currentLocalState.StoreLocation;
            User = user;
            // Only the role whose LocationId matches this store counts. A user with no roles, or
            // none here, gets a fresh role that is not yet in the user's list.
            _userRole = user.UserRoles?.FirstOrDefault(ur => ur.LocationId == storeLocation.LocationId)
                        ?? new UserRole
                        {
                            LocationId = storeLocation.LocationId,
                            LocationName = storeLocation.StoreName,
                            DateAdded = DateTime.Now,
                            AddedBy = _currentLocalState.CurrentUser.DisplayName,
                            AddedById = _currentLocalState.CurrentUser.Id
                        };
            // Permissions are found by reflection, so any bool property added to UserRole appears
            // here with no other change. Each box is labelled with the property name, which
            // SaveUser uses to write the value back.
            Permissions = new ObservableCollection<CheckboxSelection>(typeof(UserRole).GetProperties()
                .Where(p => p.PropertyType == typeof(bool))
                .Select(p => new CheckboxSelection { Value = p.Name, Selected = (bool)p.GetValue(_userRole) }));
        }

        private void SaveUser()
        {
            foreach (var permission in Permissions)
            {
                // Each tick is written to the UserRole property whose name matches the box's
                // Value.
                typeof(UserRole).GetProperty(permission.Value).SetValue(_userRole, permission.Selected);
            }
            // A user with no role list gets an empty one, so the role can be added.
            if (User.UserRoles == null)
            {
                User.UserRoles = new List<UserRole>();
            }
            // A role found in SelectUser is already in the list. Only a fresh role is added, and
            // only once, even across repeated saves.
            if (!User.UserRoles.Contains(_userRole))
            {
                User.UserRoles.Add(_userRole);
            }

            // The post reports success as a bool. On failure the service's CurrentException is
            // logged and the window stays open.
            if (_dashboardService.CallDashboardPostMethodSync("User", User))
            {
                // Setting true and then false lets a binding see the close request and leaves the
                // flag reset.
                CloseWindow = true;
                CloseWindow = false;
            }
            else
            {
                Log.Error("Error Saving User", _dashboardService.CurrentException);
                MessageBox.Show("Error Saving User", "User", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }
    }
}
