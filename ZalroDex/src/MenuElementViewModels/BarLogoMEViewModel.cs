/*
 * Gives the bar logo menu element its image URI, set once at construction. It uses the menu
 * settings' logo URL when that is set, and the store location's bar logo URL otherwise.
 */
using System;
using System.ComponentModel.Composition;
using ZalroDex.LocalState;
using WPF.MVVMFramework.Common;
using WPF.MVVMFramework.ViewModelLocator;

namespace ZalroDex.MenuElementViewModels
{
    /// <summary>
    /// bar logo view model
    /// </summary>
    [ExportViewModel("BarLogoMEViewModel")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class BarLogoMEViewModel : NotifyPropertyChangedBase
    {
        private Uri _barLogoUri;

        #region Constructor

        /// <summary>
        /// initializes the bar logo menu element instance
        /// </summary>
        [ImportingConstructor]
        public BarLogoMEViewModel()
        {
            CurrentLocalState currentLocalState = CurrentLocalState.GetCurrentLocalState();
            try
            {
                // The Uri constructor throws on a null or relative string, and null settings or a
                // null store location also throw; each of these cases is swallowed and leaves
                // BarLogoUri null.
                BarLogoUri = new Uri(string.IsNullOrEmpty(currentLocalState.MenuSettings.MenuLogoUrl) ? currentLocalState.StoreLocation.BarLogoUrl : currentLocalState.MenuSettings.MenuLogoUrl);
            }
            catch (Exception)
            {
            }
        }
        #endregion

        #region Public Properties
        public Uri BarLogoUri
        {
            get
            {
                return _barLogoUri;
            }
            set
            {
                _barLogoUri = value;
                OnPropertyChanged(() => BarLogoUri);
            }
        }
        #endregion
    }
}
