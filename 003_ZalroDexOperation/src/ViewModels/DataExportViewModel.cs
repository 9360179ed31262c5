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
    public class DataExportViewModel : NotifyPropertyChangedBase {
        private static readonly ILog Log = LogManager.GetLogger(typeof(DataExportViewModel));
        private readonly CurrentLocalState _currentLocalState;

        [ImportingConstructor]
        public DataExportViewModel() {
            // This relative path resolves against the process's current directory.
            log4net.Config.XmlConfigurator.Configure(new FileInfo("ZalroDex.Operation.exe.log4net"));
            _currentLocalState = CurrentLocalState.GetCurrentLocalState();

            ExportCommand = new DelegateCommand(Export);
        }

        public DelegateCommand ExportCommand { get; set; }

        private string _dataToExport;
        public string DataToExport {
            get { return _dataToExport; }
            set {
                _dataToExport = value;
                OnPropertyChanged(() => DataToExport);
            }
        }

        private void Export() {
            var dialog = new SaveFileDialog();
            dialog.Filter = ".csv | *.csv";
            // note don't set initial directory or default filename
            // if not, then IIS install prevents user from saving the file
            dialog.OverwritePrompt = true;
            var result = dialog.ShowDialog();
            if (result == true) {
                Mouse.OverrideCursor = Cursors.Wait;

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
                var sw = File.CreateText(path);
                sw.Write(csv.ToString());
                sw.Close();
                Mouse.OverrideCursor = null;
                MessageBox.Show(DataToExport + " saved successfully to " + dialog.FileName,
                    "Export Menu Data", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
        }

        private void AppendKegItem(StringBuilder sb, MenuItem menuItem) {
            // This cast is outside the try, so a detail that is not a Keg throws out of Export
            // instead of writing "Bad Data".
            var keg = (Keg)menuItem.MenuItemProductDetail;
            if (DataToExport == "Kegs On Tap") {
                // Only the on-tap export gets this leading cell, matching the extra "Tap" header
                // column. Trim drops the space when the group is empty, so "" and "Tap 3" give
                // "Tap 3".
                sb.Append((menuItem.MenuItemDisplayDetail.DisplayGroup + " " + menuItem.MenuItemDisplayDetail.DisplayName).Trim() + ",");
            }
            try {
                sb.Append(keg.BeverageType + ",");
                // Commas become semicolons so a value never spills into extra columns, e.g. "A, B"
                // is written as "A; B".
                sb.Append(keg.FullProducerList.Replace(",", ";") + ",");
                sb.Append(menuItem.MenuItemProductDetail.BeverageNameWithVintage.Replace(",", ";") + ",");
                sb.Append(keg.FullStyleName.Replace(",", ";").Trim() + ",");
                // Beverage's runtime type may lack Abv or Ibu. The dynamic access is reached only
                // after PropertyExist finds the property on that type; otherwise the cell is left
                // empty so later columns keep their place.
                dynamic bevShort = keg.Beverage;
                sb.Append((PropertyExist(bevShort, "Abv") ? bevShort.Abv : "") + ",");
                sb.Append((PropertyExist(bevShort, "Ibu") ? bevShort.Ibu : "") + ",");
                sb.Append(menuItem.DatePutOn.ToString() + ",");
                sb.Append(menuItem.MenuItemProductDetail.DoNotUse.ToString() + ",");
                sb.Append(menuItem.PutOnBy + ",");
                sb.Append(menuItem.LastUpdate.ToString() + ",");
                sb.Append(keg.ServeAfter.ToString() + ",");
                sb.Append(keg.KegSize.ToString() + ",");
                sb.Append(keg.KegType + ",");
                sb.Append(keg.KegPrice.ToString() + ",");
                sb.Append(keg.OuncesConsumed.ToString() + ",");
                sb.Append(menuItem.MenuItemDisplayDetail.StorageLocation.StorageLocationName.Replace(",", ";") + ",");
                // put in quotes since these are free text fields
                sb.Append("\"" + menuItem.MenuItemProductDetail.Notes + "\",");
                sb.Append("\"" + menuItem.MenuItemProductDetail.Beverage.CustomDescription + "\",");

                // Each price becomes one cell such as "Pint|6.5". The number of price cells
                // follows Prices.Count, not the eight Size headers.
                foreach (var price in keg.Prices) {
                    sb.Append(price.DisplayName + "|" + price.Price.ToString() + ",");
                }
            }
            catch (Exception) {
                // A throw partway through keeps the cells already appended and then adds "Bad
                // Data". AppendLine still runs, so the next item starts on its own row.
                sb.Append("Bad Data");
            }
            sb.AppendLine();
        }

        private void AppendBottleItem(StringBuilder sb, MenuItem menuItem) {
            var bottle = (BottleSupply)menuItem.MenuItemProductDetail;

            try {
                sb.Append(bottle.BeverageType + ",");
                sb.Append(bottle.FullProducerList.Replace(",", ";") + ",");
                sb.Append(menuItem.MenuItemProductDetail.BeverageNameWithVintage.Replace(",", ";") + ",");
                sb.Append(bottle.FullStyleName.Replace(",", ";").Trim() + ",");
                dynamic bevShort = bottle.Beverage;
                sb.Append((PropertyExist(bevShort, "Abv") ? bevShort.Abv : "") + ",");
                sb.Append((PropertyExist(bevShort, "Ibu") ? bevShort.Ibu : "") + ",");
                sb.Append(menuItem.DatePutOn.ToString() + ",");
                sb.Append(menuItem.MenuItemProductDetail.DoNotUse.ToString() + ",");
                sb.Append(menuItem.PutOnBy + ",");
                sb.Append(menuItem.LastUpdate.ToString() + ",");
                sb.Append(bottle.NbrPerCase.ToString() + ",");
                sb.Append(bottle.CasePrice.ToString() + ",");
                sb.Append(bottle.Inventory.ToString() + ",");
                // put in quotes since these are free text fields
                sb.Append("\"" + menuItem.MenuItemProductDetail.Notes + "\",");
                sb.Append("\"" + menuItem.MenuItemProductDetail.Beverage.CustomDescription + "\",");
                foreach (var price in bottle.Prices) {
                    sb.Append(price.DisplayName + "|" + price.Price.ToString() + ",");
                }
            }
            catch (Exception) {
                sb.Append("Bad Data");
            }
            sb.AppendLine();
        }

        /// <summary>
        /// This checks public properties of the runtime type. A null obj throws, which the callers'
        /// try turns into "Bad Data".
        /// </summary>
        public bool PropertyExist(object obj, string propertyName) {
            return obj.GetType().GetProperty(propertyName) != null;
        }
    }
}
