/*
 * Lets the signed-in user change their password. The new password and its confirmation are
 * compared locally first, and no request is sent if they fail. Otherwise the user's company, user
 * name and both passwords go to the dashboard service with a callback. The callback's result
 * decides whether the user sees a wrong-old-password message or a success message followed by the
 * close signal.
 */
using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Windows;

using log4net;
using log4net.Config;

using ZalroDex.Operation.LocalState;
using ZalroDex.Services.ServiceInterfaces;

using WPF.MVVMFramework.Common;
using WPF.MVVMFramework.Services.CommonServices;
using WPF.MVVMFramework.Services.Contracts;
using WPF.MVVMFramework.ViewModelLocator;

namespace ZalroDex.Operation.ViewModels
{
    /// <summary>
    /// Changes the signed-in user's password: the old one must be right and the new one typed
    /// twice alike.
    /// </summary>
    [ExportViewModel("ChangePasswordViewModel")]
    public class ChangePasswordViewModel : NotifyPropertyChangedBase
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(ChangePasswordViewModel));
        private readonly IDashboardService _dashboardService;
        private readonly IMediator _mediator;
        private readonly CurrentLocalState _currentLocalState;
        private string _oldPassword;
        private string _newPassword;
        private string _confirmPassword;
        private bool _closeWindow;

        [ImportingConstructor]
        public ChangePasswordViewModel(IDashboardService dashboardService, IMediator mediator)
        {
            // log4net settings are read from the named file, resolved against the working
            // directory.
            XmlConfigurator.Configure(new FileInfo("ZalroDex.Operation.exe.log4net"));
            _dashboardService = dashboardService;
            _mediator = mediator;
            _mediator.Register(this);
            _currentLocalState = CurrentLocalState.GetCurrentLocalState();

            ChangeCommand = new DelegateCommand(ChangePassword);
        }

        public DelegateCommand ChangeCommand { get; set; }

        /// <summary>
        /// The three passwords are filled from the window's password boxes through hidden text boxes.
        /// </summary>
        public string OldPassword
        {
            get { return _oldPassword; }
            set
            {
                _oldPassword = value;
                OnPropertyChanged(() => OldPassword);
            }
        }

        public string NewPassword
        {
            get { return _newPassword; }
            set
            {
                _newPassword = value;
                OnPropertyChanged(() => NewPassword);
            }
        }

        public string ConfirmPassword
        {
            get { return _confirmPassword; }
            set
            {
                _confirmPassword = value;
                OnPropertyChanged(() => ConfirmPassword);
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

        private void ChangePassword()
        {
            // An empty or null new password is rejected along with a mismatch, so both cases show
            // the same message; e.g. new "abc" with confirmation "abd" stops here and no request
            // is sent.
            if (string.IsNullOrEmpty(NewPassword) || NewPassword != ConfirmPassword)
            {
                MessageBox.Show("The new password and its confirmation differ", "Change Password", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            // The callback's argument is read as a nullable bool: only a boxed true counts as
            // changed, so null or any other object is treated as a wrong old password.
            try
            {
                // The user's own company: an admin's CurrentCompanyId follows the company picked in the
                // venue list.
                _dashboardService.ChangePassword(_currentLocalState.CurrentUser.CompanyId, _currentLocalState.CurrentUser.UserName, OldPassword, NewPassword,
                    o => PasswordChanged(o as bool? == true));
            }
            catch (Exception ex)
            {
                // Exceptions from the service call are logged with full detail, while the user
                // sees only a generic message.
                Log.Error("Error Changing Password", ex);
                MessageBox.Show("Error Changing Password", "Change Password", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        private void PasswordChanged(bool changed)
        {
            if (!changed)
            {
                MessageBox.Show("The old password is not right", "Change Password", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            MessageBox.Show("Your password has been changed", "Change Password", MessageBoxButton.OK, MessageBoxImage.Information);
            // Pulsing true then false raises two change notifications and leaves the flag false,
            // so a binding on CloseWindow sees true once and a later success can raise it again.
            CloseWindow = true;
            CloseWindow = false;
        }
    }
}
