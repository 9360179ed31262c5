/*
 * Returns the text for the key passed as the converter parameter, read from an embedded
 * MenuLiterals resource set chosen by the current store type, or otherwise by the menu type. Each
 * converter instance caches its ResourceManager together with the store type and menu type it was
 * built for. It rebuilds the manager only when there is none yet or the local state now reports a
 * different non-null store type or menu type.
 */
using System;
using System.Globalization;
using System.Resources;
using System.Windows.Controls;
using System.Windows.Data;
using ZalroDex.LocalState;
using ZalroDex.Utility;

namespace ZalroDex.Converters
{
    public class LiteralLookupConverter : IValueConverter
    {
        private ResourceManager _resourceManager;
        private string _storeLocationType;
        private string _menuType;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any failure while reading the local state or building the manager is swallowed, and
            // the manager from the last successful build stays in use.
            try
            {
                var currentLocalState = CurrentLocalState.GetCurrentLocalState();
                // A null store location or menu type never triggers a rebuild, and the remembered
                // value from an earlier build is kept.
                if (_resourceManager == null ||
                    (currentLocalState.StoreLocation != null && currentLocalState.StoreLocation.StoreType != _storeLocationType) ||
                    (currentLocalState.CurrentMenuType != null && currentLocalState.CurrentMenuType != _menuType))
                {
                    if (currentLocalState.StoreLocation != null)
                        _storeLocationType = currentLocalState.StoreLocation.StoreType;
                    if (currentLocalState.CurrentMenuType != null)
                        _menuType = currentLocalState.CurrentMenuType;

                    // Store type wins over menu type; the "Draft" menu type adds no suffix. For
                    // example, store type "Pub" gives "ZalroDex.Resources.MenuLiterals-Pub".
                    string suffix = string.Empty;
                    if (!string.IsNullOrEmpty(_storeLocationType))
                    {
                        suffix = "-" + _storeLocationType;
                    }
                    else if (!string.IsNullOrEmpty(_menuType) && _menuType != "Draft")
                    {
                        suffix = "-" + _menuType;
                    }

                    // A type with no resource set of its own uses the base set.
                    var baseName = "ZalroDex.Resources.MenuLiterals";
                    // Checks that the suffixed resource is really embedded before using it, so a
                    // missing set falls back to the base name.
                    var hasOwnSet = this.GetType().Assembly.GetManifestResourceInfo(baseName + suffix + ".resources") != null;
                    this._resourceManager = new ResourceManager(hasOwnSet ? baseName + suffix : baseName, this.GetType().Assembly);
                }
            }
            catch
            {
            }

            if (parameter == null)
                return null;

            var literalKey = (string) parameter;

            // GetString looks up the key for the current UI culture and returns null when the key
            // is absent.
            var literal = _resourceManager.GetString(literalKey);

            return literal;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
