/*
 * Exports one of three menu data sets to a CSV file the user picks. The Export method runs when
 * ExportCommand fires. It asks for a save path, then uses the DataToExport string to choose both
 * the header row and which collection from the local state to read. Each item that has product
 * detail is passed to a keg or bottle row helper, which appends to the shared StringBuilder. The
 * finished text is written to the file in one step, and the user is shown a success or failure
 * message.
 */
using ZalroDex.Common.Models;
using ZalroDex.Operation.LocalState;
using log4net;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Input;
using WPF.MVVMFramework.Common;
using WPF.MVVMFramework.ViewModelLocator;

namespace ZalroDex.Operation.ViewModels {
    [ExportViewModel("DataExportViewModel")]
    public partial class DataExportViewModel : NotifyPropertyChangedBase {
        /// <summary>
        /// A single logger shared by every instance, used only when an export fails.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(typeof(DataExportViewModel));
        private readonly CurrentLocalState _currentLocalState;

        [ImportingConstructor]
        public DataExportViewModel() {
            // This relative path resolves against the process's current directory.
            log4net.Config.XmlConfigurator.Configure(new FileInfo("ZalroDex.Operation.exe.log4net"));
            // Export reads its collections through this object when the command runs, not when the
            // view model is built.
            _currentLocalState = CurrentLocalState.GetCurrentLocalState();

            // Binding a view to ExportCommand is how an export gets started.
            ExportCommand = new DelegateCommand(Export);
        }

        public DelegateCommand ExportCommand { get; set; }

        private void Export() {
            var dialog = new SaveFileDialog();
            // The filter text before the bar is what the dialog shows, and the part after it is
            // the file pattern.
            dialog.Filter = ".csv | *.csv";
            // note don't set initial directory or default filename
            // if not, then IIS install prevents user from saving the file
            dialog.OverwritePrompt = true;
            // ShowDialog returns a nullable bool, so a cancelled or dismissed dialog, which gives
            // false or null, skips the export entirely and leaves the cursor unchanged.
            var result = dialog.ShowDialog();
            if (result == true) {
                // The wait cursor is cleared on both the success path and the catch path.
                Mouse.OverrideCursor = Cursors.Wait;
                try {

                string path = dialog.FileName;
                ObservableCollection<MenuItem> menuItems = null;
                var csv = new StringBuilder();
                // DataToExport must equal one of these three strings exactly. Any other value
                // leaves menuItems null and writes an empty file.
                if (DataToExport == "Kegs On Deck") {
                    csv.AppendLine("Beverage,Producer,Name,Style,ABV,IBU,Date Put On,Do Not Use,Put on By,Last Updated,Serve After," +
                        "Keg Size,Keg Type,Keg Price,Oz. Consumed,Storage Location,Notes,Custom Description,Size 1,Size 2,Size 3,Size 4,Size 5,Size 6,Size 7,Size 8");
                    menuItems = new ObservableCollection<MenuItem>(_currentLocalState.AllBeveragesInKegQueue);
                }
                if (DataToExport == "Kegs On Tap") {
                    csv.AppendLine("Tap,Beverage,Producer,Name,Style,ABV,IBU,Date Put On,Do Not Use,Put on By,Last Updated,Serve After," +
                        "Keg Size,Keg Type,Keg Price,Oz. Consumed,Storage Location,Notes,Custom Description,Size 1,Size 2,Size 3,Size 4,Size 5,Size 6,Size 7,Size 8");
                    // The rows follow DisplayOrder, so taps with orders 3, 1 and 2 are written as
                    // 1, 2, 3.
                    menuItems = new ObservableCollection<MenuItem>(_currentLocalState.CurrentKegs.OrderBy(ck => ck.MenuItemDisplayDetail.DisplayOrder));
                }
                if (DataToExport == "Bottle List") {
                    csv.AppendLine("Beverage,Producer,Name,Style,ABV,IBU,Date Put On,Do Not Use,Put on By,Last Updated," +
                        "Nbr per Case,Case Price,Quantity In Stock,Notes,Custom Description,Size 1,Size 2,Size 3,Size 4,Size 5,Size 6,Size 7,Size 8");
                    // Union drops items that compare equal in both the current and queued bottle
                    // lists, so each appears once.
                    menuItems = new ObservableCollection<MenuItem>(_currentLocalState.CurrentBottles.Union(_currentLocalState.BeveragesInBottleQueue));
                }

                if (menuItems != null) {
                    foreach (var menuItem in menuItems) {
                        // Items without product detail produce no row at all.
                        if (menuItem.MenuItemProductDetail != null) {
                            // The keg helper serves both keg headers, and the on-tap header adds a
                            // leading Tap column.
                            if (DataToExport == "Kegs On Deck" || DataToExport == "Kegs On Tap") {
                                AppendKegItem(csv, menuItem);
                            }
                            if (DataToExport == "Bottle List") {
                                AppendBottleItem(csv, menuItem);
                            }
                        }
                    }
                }

                // CreateText replaces any existing file, which the overwrite prompt has already
                // confirmed.
                using (var sw = File.CreateText(path)) {
                    // The whole CSV is built in memory before this point, so an exception while
                    // building rows means no file is ever created.
                    sw.Write(csv.ToString());
                }
                Mouse.OverrideCursor = null;
                MessageBox.Show(DataToExport + " saved successfully to " + dialog.FileName,
                    "Export Menu Data", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
                catch (Exception ex) {
                    Mouse.OverrideCursor = null;
                    // The full exception goes to the log, but the user sees only its message.
                    Log.Error("Export of " + DataToExport + " failed", ex);
                    MessageBox.Show("Export of " + DataToExport + " failed: " + ex.Message,
                        "Export Menu Data", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }
    }
}
