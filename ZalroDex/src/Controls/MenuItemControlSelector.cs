/*
 * Chooses the data template for each menu item in a list. When the menu settings hold a custom
 * layout string, it wraps that markup in a DataTemplate element and parses it at runtime on every
 * call. Bottle items get the bottle layout when one is set. If no layout is set or parsing throws,
 * it falls back to one of two templates assigned from outside, picked by the single-column
 * setting.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using ZalroDex.Common.Models;
using ZalroDex.LocalState;
using log4net;
using log4net.Config;
using MenuItem = ZalroDex.Common.Models.MenuItem;

namespace ZalroDex.Controls
{
    /// <summary>
    /// Handles the MenuItemControl selection process used by list controls
    /// </summary>
    public class MenuItemControlSelector : DataTemplateSelector
    {
        /// <summary>
        /// Fetched once when the selector is built; its MenuSettings are read afresh on each
        /// selection.
        /// </summary>
        readonly CurrentLocalState _currentLocalState = CurrentLocalState.GetCurrentLocalState();

        public MenuItemControlSelector()
        {
            XmlConfigurator.Configure(new FileInfo("ZalroDex.exe.log4net"));
        }

        /// <summary>
        /// Returns the regular template
        /// </summary>
        public DataTemplate RegularKegTemplate { get; set; }

        /// <summary>
        /// Returns the large template
        /// </summary>
        public DataTemplate LargeKegTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (!string.IsNullOrEmpty(_currentLocalState.MenuSettings.MenuItemLayout))
            {
                // The default WPF namespace is declared on the wrapper so the stored fragment can
                // use WPF elements without prefixes. A null item, or one whose detail is not a
                // BottleSupply, uses the general layout. For example, a bottle item with an empty
                // bottle layout also gets the general layout.
                var templateLayout =
                    $@"
    <DataTemplate xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation'>
        {(!(((MenuItem) item)?.MenuItemProductDetail is BottleSupply) || string.IsNullOrEmpty(_currentLocalState.MenuSettings.MenuItemBottleLayout) ? 
            _currentLocalState.MenuSettings.MenuItemLayout : 
            _currentLocalState.MenuSettings.MenuItemBottleLayout)}
    </DataTemplate>";

                try
                {
                    return XamlReader.Parse(templateLayout) as DataTemplate;
                }
                catch (Exception e)
                {
                    // After logging, control falls through to the fixed templates below instead of
                    // returning null.
                    Log.Error("Error setting menu control template", e);
                }
            }

            // For example, SingleColumn set to true gives LargeKegTemplate, otherwise
            // RegularKegTemplate.
            return _currentLocalState.MenuSettings.SingleColumn ? LargeKegTemplate : RegularKegTemplate;
        }

        static readonly ILog Log = LogManager.GetLogger(typeof(MenuItemControlSelector));
    }
}
