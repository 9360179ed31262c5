/*
 * Sets the logo image URI once at construction from the menu orientation. "Landscape" picks a
 * store-type-specific wide logo file under ../Assets/MenuIcons, and any other orientation picks
 * the square logo.
 */
using System;
using System.ComponentModel.Composition;
using ZalroDex.LocalState;
using WPF.MVVMFramework.Common;
using WPF.MVVMFramework.ViewModelLocator;

namespace ZalroDex.MenuElementViewModels
{
    /// <summary>
    /// menu content element class
    /// </summary>
    [ExportViewModel("SelnoNiaLogoMEViewModel")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class SelnoNiaLogoMEViewModel : NotifyPropertyChangedBase
    {
        private Uri _selnoNiaLogoUri;

        #region Constructor

        [ImportingConstructor]
        public SelnoNiaLogoMEViewModel()
        {
            CurrentLocalState currentLocalState = CurrentLocalState.GetCurrentLocalState();
            var menuSettings = currentLocalState.MenuSettings;
            
            // MenuSettings must be set, since nothing here catches a null. The comparison is
            // case-sensitive, so "landscape" gets the square logo.
            if (menuSettings.Orientation == "Landscape")
            {
                string storeType = string.Empty;
                if (currentLocalState.StoreLocation != null)
                {
                    storeType = currentLocalState.StoreLocation.StoreType;
                }

                // A store type prefixes the file name with a space, e.g. "Pub" gives "Pub SelnoNia
                // logo.png"; an empty or missing type gives "SelnoNia logo.png".
                SelnoNiaLogoUri = new Uri("../Assets/MenuIcons/" + (string.IsNullOrEmpty(storeType) ? "" : storeType + " ") + "SelnoNia logo.png", UriKind.Relative);
            }
            else
            {
                // The square logo does not depend on the store type.
                SelnoNiaLogoUri = new Uri("../Assets/MenuIcons/SelnoNia square logo.png", UriKind.Relative);
            }
        }
        #endregion

        #region Public Properties
        public Uri SelnoNiaLogoUri
        {
            get
            {
                return _selnoNiaLogoUri;
            }
            set
            {
                _selnoNiaLogoUri = value;
                OnPropertyChanged(() => SelnoNiaLogoUri);
            }
        }
        #endregion
    }
}
