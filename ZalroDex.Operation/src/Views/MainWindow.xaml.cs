using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ZalroDex.Common.Models;
using Microsoft.Web.WebView2.Core;
using ZalroDex.Services;
using ZalroDex.Operation.Controls;
using ZalroDex.Operation.ViewModels;
using Telerik.Windows.Controls;
using System.IO;
using System.Globalization;
using Telerik.Reporting;
using GridViewColumn = Telerik.Windows.Controls.GridViewColumn;
using MenuItem = ZalroDex.Common.Models.MenuItem;

namespace ZalroDex.Operation.Views
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : System.Windows.Window
    {
        /// <summary>
        /// One logger for the whole window; custom sort failures in the grids are written here
        /// before being rethrown.
        /// </summary>
        private static readonly log4net.ILog Log = log4net.LogManager.GetLogger(typeof(MainWindow));

        /// <summary>
        /// Initializes a new instance of the <see cref="MainWindow"/> class.
        /// </summary>
        public MainWindow()
        {
            // The relative path resolves against the current working directory, so the config file
            // is found only when the app starts from its own folder.
            log4net.Config.XmlConfigurator.Configure(new FileInfo("ZalroDex.Operation.exe.log4net"));

            // Force the window to use the computer's current culture info (which is what all the dates and
            // currency indicators will be formatted to using the current culture info
            try
            {
                // OverrideMetadata throws if run twice for the same type in one process, as when a
                // second MainWindow is built; the empty catch absorbs that.
                FrameworkElement.LanguageProperty.OverrideMetadata(
                      typeof(FrameworkElement),
                      new FrameworkPropertyMetadata(
                          System.Windows.Markup.XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.IetfLanguageTag)));
            }
            catch (Exception)
            {
            }

            InitializeComponent();

            // The window always opens pinned to the top-left corner of the primary screen.
            this.Top = 0;
            this.Left = 0;
        }

        private void CloseWindowTextChanged(object sender, TextChangedEventArgs e)
        {
            // The close is driven by bound text, and only the exact, case-sensitive string "True"
            // triggers it.
            if (this.txtCloseWindow.Text == "True")
            {
                this.Close();
            }
        }

        private void Grids_OnSorting(object sender, GridViewSortingEventArgs e)
        {
            try
            {
                // Columns not in this list skip the custom rule; the command gets the grid name
                // with an empty column and state.
                if (e.Column.UniqueName != "MenuItemProductDetail.Beverage.Abv" &&
                    e.Column.UniqueName != "MenuItemProductDetail.KegType" &&
                    e.Column.UniqueName != "MenuItemProductDetail.Coupler" &&
                    e.Column.UniqueName != "MenuItemProductDetail.KegSize" &&
                    e.Column.UniqueName != "MenuItemProductDetail.PercentFull" &&
                    e.Column.UniqueName != "MenuItemProductDetail.EstimatedOzLeft" &&
                    e.Column.UniqueName != "MenuItemProductDetail.EstimatedKegLeftDuration" &&
                    e.Column.UniqueName != "MenuItemProductDetail.Inventory" &&
                    e.Column.UniqueName != "MenuItemProductDetail.ContainerType")
                {
                    // A column that is already sorted drops back to unsorted on the next click.
                    if (e.OldSortingState == SortingState.Descending ||
                        e.OldSortingState == SortingState.Ascending)
                    {
                        e.NewSortingState = SortingState.None;
                    }

                    this.sortGridButton.Command.Execute(new Tuple<string, string, string>(
                        ((RadGridView)sender).Name, "", ""));
                    return;
                }

                // Grids whose items are not MenuItem objects get no sort at all.
                var itemsSource = e.DataControl.ItemsSource as IEnumerable<MenuItem>;
                if (itemsSource == null)
                {
                    e.Cancel = true;
                    return;
                }

                // The custom columns cycle only between None and Ascending; a click never asks for
                // Descending.
                if (e.OldSortingState == SortingState.Descending ||
                    e.OldSortingState == SortingState.Ascending)
                {
                    e.NewSortingState = SortingState.None;
                }
                else if (e.OldSortingState == SortingState.None)
                {
                    e.NewSortingState = SortingState.Ascending;
                }

                // The command receives (grid name, column UniqueName, new state as text), for
                // example ("kegGrid", "MenuItemProductDetail.KegSize", "Ascending").
                this.sortGridButton.Command.Execute(new Tuple<string, string, string>(
                    ((RadGridView)sender).Name, e.Column.UniqueName, e.NewSortingState.ToString()));

                // force the grid to use the custom sort
                ResetCustomSortingState((RadGridView)sender, e.Column);

                // reverse the sort state since our sort is always executed after
                e.NewSortingState = GetNextStateInEnum(e.OldSortingState);

                // clear out the existing sort descriptors
                e.DataControl.SortDescriptors.Clear();

                //cancel the event so the grid doesn't do the sort again
                e.Cancel = true;
            }
            catch (Exception exception)
            {
                Log.Error("Error Performing Custom Sort on a Main Window Grid", exception);
                // Rethrown after logging so the failure still reaches the caller.
                throw;
            }
        }

        /// <summary>
        /// Marks every other custom-sorting column Descending, so its next click is handled as
        /// coming from a sorted state.
        /// </summary>
        private void ResetCustomSortingState(RadGridView gridView, GridViewColumn currentColumn)
        {
            var gridViewColumns = gridView.Columns.OfType<GridViewColumn>().Where(x =>
              x.IsCustomSortingEnabled && x != currentColumn);

            foreach (var gridViewColumn in gridViewColumns)
            {

                gridViewColumn.SortingState = SortingState.Descending;
            }
        }

        /// <summary>
        /// Descending or Ascending map to None, and None maps to Ascending; Descending is returned
        /// only for any other state value.
        /// </summary>
        private static SortingState GetNextStateInEnum(SortingState currentState)
        {
            // let the grid have it's own way of sorting since we do something special
            if (currentState == SortingState.Descending || currentState == SortingState.Ascending)
            {
                return SortingState.None;
            }

            if (currentState == SortingState.None)
            {
                return SortingState.Ascending;
            }

            return SortingState.Descending;
        }

        /// <summary>
        /// The four grids share the view model's SelectedMenuItem: the grid that gets focus makes
        /// its own selected row the selection, so clicking a row still highlighted there counts.
        /// </summary>
        private void Grids_OnGotFocus(object sender, RoutedEventArgs e)
        {
            ((MainViewModel)DataContext).SelectedMenuItem = ((RadGridView)sender).SelectedItem as MenuItem;
        }

        private void RadGrid_OnUnloaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Commit changes using the CommitEdit() method.
                var senderGrid = (RadGridView)sender;
                // Pushes any open cell edit into the data before the grid leaves the visual tree;
                // failures are ignored so unloading is never blocked.
                senderGrid.CommitEdit();
            }
            catch (Exception)
            {
            }
        }

    }
}
