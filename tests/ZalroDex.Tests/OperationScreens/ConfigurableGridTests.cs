/*
 * Checks how ConfigurableRadGridView saves and restores its column layout, using a separate
 * temporary directory for each test instance. The test writes a saved GridConfiguration as XML,
 * points the grid's private _configDirName at the directory by reflection, and calls Load. It then
 * checks order and visibility, drags a column, and reads the rewritten file back. Dispose deletes
 * the directory and everything in it.
 */
extern alias screens;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using Xunit;
using screens::Telerik.Windows.Controls;
using ConfigurableRadGridView = screens::ZalroDex.Operation.Controls.ConfigurableRadGridView;
using GridConfiguration = screens::ZalroDex.Operation.Models.GridConfiguration;
using ColumnConfiguraration = screens::ZalroDex.Operation.Models.ColumnConfiguraration;

namespace ZalroDex.Tests.OperationScreens
{
    /// <summary>
    /// The configurable grid keeps each column's place and visibility in a file named after the
    /// grid: it restores them when first shown and writes them again after a column is dragged.
    /// </summary>
    [Collection("screens")]
    public class ConfigurableGridTests : IDisposable
    {
        /// <summary>
        /// The "N" GUID format gives each test instance its own directory, so runs never read one
        /// another's files.
        /// </summary>
        private readonly string _configDir = Path.Combine(Path.GetTempPath(), "zalrodex-grid-" + Guid.NewGuid().ToString("N"));

        public ConfigurableGridTests()
        {
            Directory.CreateDirectory(_configDir);
        }

        public void Dispose()
        {
            Directory.Delete(_configDir, true);
        }

        /// <summary>
        /// The file name is the grid's Name, KegGrid, followed by ColumnConfiguration.
        /// </summary>
        private string ConfigFile => Path.Combine(_configDir, "KegGridColumnConfiguration");

        private static ColumnConfiguraration Saved(string name, int index, bool visible = true)
        {
            return new ColumnConfiguraration { ColumnName = name, DisplayIndex = index, Visible = visible };
        }

        private List<ColumnConfiguraration> ReadConfigFile()
        {
            using (var reader = new StreamReader(ConfigFile))
            {
                // The file must hold a GridConfiguration; its ColumnsConfiguration list is
                // returned in file order.
                return ((GridConfiguration)new XmlSerializer(typeof(GridConfiguration)).Deserialize(reader)).ColumnsConfiguration;
            }
        }

        [Fact]
        public void RestoresSavedColumnsSeparatingSharedIndexesAndSavesAfterADrag()
        {
            // The saved layout has Tap at 0, Beverage and ABV both at 1, Style at 3 and hidden,
            // and Gone at 4 with no matching column.
            using (var writer = new StreamWriter(ConfigFile))
            {
                new XmlSerializer(typeof(GridConfiguration)).Serialize(writer, new GridConfiguration
                {
                    ColumnsConfiguration = new List<ColumnConfiguraration> { Saved("Tap", 0), Saved("Beverage", 1), Saved("ABV", 1), Saved("Style", 3, false), Saved("Gone", 4) }
                });
            }
            // Columns are added in an order unlike the saved one, and Coupler has no saved entry.
            var beverage = new GridViewColumn { Header = "Beverage", DisplayIndex = 0 };
            var style = new GridViewColumn { Header = "Style", DisplayIndex = 3 };
            var tap = new GridViewColumn { Header = "Tap", DisplayIndex = 1 };
            var abv = new GridViewColumn { Header = "ABV", DisplayIndex = 2 };
            var added = new GridViewColumn { Header = "Coupler", DisplayIndex = 4 };
            var grid = new ConfigurableRadGridView { Name = "KegGrid" };
            // This must happen before Load so reading and writing use the temporary directory; a
            // renamed field makes GetField return null and SetValue throw.
            typeof(ConfigurableRadGridView).GetField("_configDirName", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(grid, _configDir);
            grid.Columns.AddRange(new[] { beverage, style, tap, abv, added });

            grid.Load();

            // Beverage and ABV shared index 1, so Beverage keeps 1 and ABV moves to 2. Style stays
            // hidden and the unsaved Coupler is shown.
            Assert.Equal(0, tap.DisplayIndex);
            Assert.Equal(1, beverage.DisplayIndex);
            Assert.Equal(2, abv.DisplayIndex);
            Assert.False(style.IsVisible);
            Assert.True(added.IsVisible);

            // After Tap moves to 2, the file lists columns by display index 0 to 4. Gone is no
            // longer saved and Style keeps Visible false.
            grid.DragColumn(tap, 2);

            var saved = ReadConfigFile();
            Assert.Equal(new[] { "Beverage", "ABV", "Tap", "Style", "Coupler" }, saved.Select(c => c.ColumnName));
            Assert.Equal(new[] { 0, 1, 2, 3, 4 }, saved.Select(c => c.DisplayIndex));
            Assert.False(saved.Single(c => c.ColumnName == "Style").Visible);
        }
    }
}
