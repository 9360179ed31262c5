/*
 * Builds one CSV line per menu item for the data export, with separate row layouts for kegs and
 * bottles. Each appender casts the item's product detail to its type, writes fixed columns and
 * then one column per price, and ends the line. A failure inside the try leaves the columns
 * already written and adds "Bad Data". Commas inside names, producers, styles and locations become
 * semicolons so each value stays in one column.
 */
using ZalroDex.Common.Models;
using System;
using System.Text;
using WPF.MVVMFramework.Common;

namespace ZalroDex.Operation.ViewModels {
    /// <summary>
    /// The rows of the data export: one CSV line per keg or bottle.
    /// </summary>
    public partial class DataExportViewModel : NotifyPropertyChangedBase {
        private string _dataToExport;
        public string DataToExport {
            get { return _dataToExport; }
            set {
                _dataToExport = value;
                OnPropertyChanged(() => DataToExport);
            }
        }

        internal void AppendKegItem(StringBuilder sb, MenuItem menuItem) {
            // The cast is outside the try, so an item whose product detail is not a Keg throws to
            // the caller instead of writing "Bad Data".
            var keg = (Keg)menuItem.MenuItemProductDetail;
            // Only the "Kegs On Tap" export starts with a display column, group and name joined
            // and trimmed; e.g. an empty group and name "Tap 3" give "Tap 3".
            if (DataToExport == "Kegs On Tap") {
                sb.Append((menuItem.MenuItemDisplayDetail.DisplayGroup + " " + menuItem.MenuItemDisplayDetail.DisplayName).Trim() + ",");
            }
            try {
                sb.Append(keg.BeverageType + ",");
                sb.Append(keg.FullProducerList.Replace(",", ";") + ",");
                sb.Append(menuItem.MenuItemProductDetail.BeverageNameWithVintage.Replace(",", ";") + ",");
                sb.Append(keg.FullStyleName.Replace(",", ";").Trim() + ",");
                dynamic bevShort = keg.Beverage;
                // Abv and Ibu are read through dynamic only when the beverage's runtime type
                // declares them; otherwise the column is empty. A null beverage throws in
                // PropertyExist, and the row ends in "Bad Data".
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

                // Prices add a variable number of trailing columns, each written as name|price;
                // e.g. a price named Pint with value 6 gives "Pint|6,". Rows can therefore differ
                // in width.
                foreach (var price in keg.Prices) {
                    sb.Append(price.DisplayName + "|" + price.Price.ToString() + ",");
                }
            }
            catch (Exception) {
                sb.Append("Bad Data");
            }
            sb.AppendLine();
        }

        internal void AppendBottleItem(StringBuilder sb, MenuItem menuItem) {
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
                // Bottle rows carry case count, case price and inventory where keg rows carry
                // serve-after, size, type, price, ounces used and storage location.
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
        /// Reflection on the runtime type means the dynamic argument is checked by its actual
        /// class; a null object throws rather than returning false.
        /// </summary>
        public bool PropertyExist(object obj, string propertyName) {
            return obj.GetType().GetProperty(propertyName) != null;
        }
    }
}
