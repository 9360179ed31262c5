/*
 * Keeps a RadGridView's column order and visibility across sessions by storing them as XML in a
 * per-grid file under a fixed folder in the common application data folder. It also connects
 * buttons named exportPDFButton and exportCSVButton, found in the grid's visual tree, to PDF and
 * CSV export. When the grid is both loaded and visible at runtime, SetupControlConfiguration
 * connects the buttons. Once per instance it then builds GridColumnsConfiguration from the saved
 * file plus any unsaved columns and applies it to Columns. Columns are matched to saved entries by
 * the string form of their Header. A column reorder updates that shared list and writes it out,
 * and unloading writes it again from the live columns.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using System.Windows.Controls;
using System.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Documents.Model;
using Telerik.Windows.Controls.GridView;
using ZalroDex.Common;
using log4net;
using ZalroDex.Operation.Models;
using ZalroDex.Operation.Utilities;
using Microsoft.Win32;
using TextWriter = System.IO.TextWriter;

namespace ZalroDex.Operation.Controls
{
	public class ConfigurableRadGridView : RadGridView
	{
		private static bool _eventsAdded;

		/// <summary>
		/// Handlers are attached here, so each instance tracks load, unload, visibility and reorder
		/// with no extra setup by its host; the configuration folder is fixed at construction.
		/// </summary>
		public ConfigurableRadGridView()
		{
			ColumnReordered += ConfigurableDataGridColumnReordered;
			IsVisibleChanged += ConfigurableDataGrid_IsVisibleChanged;
			Loaded += ConfigurableDataGrid_Loaded;
			Unloaded += ConfigurableDataGrid_Unloaded;
			_controlConfigured = false;
			_configDirName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "SelnoNia\\Operations");
		}

		private string _configurationName;
		private readonly string _configDirName;
		/// <summary>
		/// Set once the saved layout has been read and applied, so a later Loaded or
		/// IsVisibleChanged event reconnects the buttons but does not reapply the layout.
		/// </summary>
		private bool _controlConfigured;
		/// <summary>
		/// One entry per header text, holding the DisplayIndex and Visible flag that are read from
		/// and written to the file; null until GetColumnConfiguration runs.
		/// </summary>
		private ObservableCollection<ColumnConfiguraration> GridColumnsConfiguration { get; set; }
		private Button _exportPdfButton;
		private Button _exportCsvButton;

		private void ConfigurableDataGrid_Unloaded(object sender, RoutedEventArgs e)
		{
			SaveColumnConfiguration();
		}

		private void ConfigurableDataGrid_Loaded(object sender, RoutedEventArgs e)
		{
			SetupControlConfiguration();
		}

		private void ConfigurableDataGrid_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			SetupControlConfiguration();
		}

		/// <summary>
		/// Called from both Loaded and IsVisibleChanged because the work needs the control to be
		/// both loaded and visible, and either event can arrive while the other condition is still
		/// false.
		/// </summary>
		private void SetupControlConfiguration()
		{
			try
			{
				if (IsVisible && IsLoaded)
				{
					if (LicenseManager.UsageMode == LicenseUsageMode.Runtime)
					{
						_exportPdfButton = VisualTree.GetNamedDecendent<Button>(this, "exportPDFButton");
						if (_exportPdfButton != null)
						{
							// Removing before adding keeps a single ExportPdf handler on the
							// button, even though this method runs on every load and visibility
							// change.
							_exportPdfButton.Click -= new RoutedEventHandler(this.ExportPdf);
							_exportPdfButton.Click += new RoutedEventHandler(this.ExportPdf);
						}

						_exportCsvButton = VisualTree.GetNamedDecendent<Button>(this, "exportCSVButton");
						if (_exportCsvButton != null)
						{
							_exportCsvButton.Click -= new RoutedEventHandler(this.ExportCsv);
							_exportCsvButton.Click += new RoutedEventHandler(this.ExportCsv);
						}
						_eventsAdded = true;
					}

					if (LicenseManager.UsageMode == LicenseUsageMode.Runtime && !_controlConfigured)
					{
						// The file name comes from the control's Name, so two grids with the same
						// Name share one file.
						_configurationName = this.Name + "ColumnConfiguration";

						// GetColumnConfiguration must run first, because SetGridProperties returns
						// early while the list is null or empty.
						GetColumnConfiguration();

						SetGridProperties();

						_controlConfigured = true;
					}
				}
			}
			catch (Exception)
			{
			}
		}

		private void SetGridProperties()
		{
			// With no configuration, every column keeps its state; otherwise a column with no
			// matching entry, or with Visible false, is hidden.
			if (GridColumnsConfiguration == null || GridColumnsConfiguration.Count == 0) return;

			foreach (var dataGridColumn in (Columns))
			{
				try
				{
					if (dataGridColumn.Header != null)
					{
						var columnConfiguraration = GridColumnsConfiguration.FirstOrDefault(cd => cd.ColumnName == dataGridColumn.Header.ToString());
						if (columnConfiguraration != null && columnConfiguraration.Visible)
						{
							dataGridColumn.IsVisible = true;
							// A saved index past the end is clamped to the last position, e.g.
							// DisplayIndex 7 on a 5-column grid becomes 4.
							if (columnConfiguraration.DisplayIndex >= 0)
								dataGridColumn.DisplayIndex = Math.Min(columnConfiguraration.DisplayIndex,
									Columns.Count - 1);
						}
						else
						{
							dataGridColumn.IsVisible = false;
						}
					}
				}
				catch (Exception)
				{
				}
			}
		}

		/// <summary>
		/// Keeps the stored indices a permutation after a drag. Moving a column from 1 to 3 lowers
		/// the entries at 2 and 3 to 1 and 2, then sets the moved entry to 3. Moving it from 3 to 1
		/// raises the entries at 1 and 2 instead. The list is then saved.
		/// </summary>
		private void ConfigurableDataGridColumnReordered(object sender, GridViewColumnEventArgs e)
		{
			try
			{
				// Before the layout has been loaded, reorders are neither tracked nor saved.
				if (GridColumnsConfiguration == null || GridColumnsConfiguration.Count == 0) return;

				string headerName = e.Column.Header?.ToString();
				var changedColumnConfiguration = GridColumnsConfiguration.FirstOrDefault(w => w.ColumnName == headerName);
				if (changedColumnConfiguration != null)
				{
					int originalIndex = changedColumnConfiguration.DisplayIndex;
					int newIndex = e.Column.DisplayIndex;

					if (originalIndex < newIndex)
					{
						// For items between original and new index, shift one unit to the left
						var columnConfigurations = GridColumnsConfiguration.Where(c => c.DisplayIndex > originalIndex && (c.DisplayIndex <= newIndex)).OrderBy(c => c.DisplayIndex);
						foreach (var columnConfiguration in columnConfigurations)
							columnConfiguration.DisplayIndex -= 1;
					}
					else
					{
						// For items between the new and original index, shift one unit to the right
						var columnConfigurations = GridColumnsConfiguration.Where(c => c.DisplayIndex >= newIndex && (c.DisplayIndex < originalIndex)).OrderBy(c => c.DisplayIndex);
						foreach (var columnConfiguration in columnConfigurations)
							columnConfiguration.DisplayIndex += 1;
					}

					// Set the display index of our item
					changedColumnConfiguration.DisplayIndex = newIndex;
				}

				SaveColumnConfiguration();
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Builds the list in three passes: saved entries whose header still exists, then entries
		/// for columns missing from the file, then a pass that pushes apart entries sharing an
		/// index.
		/// </summary>
		private void GetColumnConfiguration()
		{
			if (LicenseManager.UsageMode != LicenseUsageMode.Runtime || Columns == null) return;

			GridColumnsConfiguration = new ObservableCollection<ColumnConfiguraration>();

			var path = Path.Combine(_configDirName, _configurationName);

			// Read preferences from previous session
			if (!DesignerProperties.GetIsInDesignMode(this))
			{
				if (File.Exists(path))
				{
					try
					{
						using (TextReader reader = new StreamReader(path))
						{
							GridConfiguration gridConfiguration;
							try
							{
								var deserializer = new XmlSerializer(typeof(GridConfiguration));
								gridConfiguration = (GridConfiguration)deserializer.Deserialize(reader);
							}
							catch (Exception)
							{
								// A file that cannot be deserialized falls back to a default
								// GridConfiguration instead of ending the load.
								gridConfiguration = new GridConfiguration();
							}
							foreach (var columnConfig in gridConfiguration.ColumnsConfiguration)
							{
								var foundColumn = false;
								foreach (var dataGridColumn in (Columns))
								{
									try
									{
										if (dataGridColumn.Header?.ToString() == columnConfig.ColumnName)
										{
											foundColumn = true;
											break;
										}
									}
									catch (Exception)
									{
									}
								}
								// Entries for columns no longer in the grid are dropped, so they
								// disappear from the next saved file.
								if (foundColumn) GridColumnsConfiguration.Add(columnConfig);
							}
						}
					}
					catch (Exception)
					{
					}
				}
			}

			// include new columns that were not included in the saved configuration
			if (Columns != null)
			{
				var count = 0;
				foreach (var dataGridColumn in (Columns))
				{
					try
					{
						if (dataGridColumn.Header != null && GridColumnsConfiguration.All(gcc => gcc.ColumnName != dataGridColumn.Header?.ToString()))
						{
							GridColumnsConfiguration.Add(new ColumnConfiguraration()
							{
								ColumnName = dataGridColumn.Header?.ToString(),
								DisplayIndex = dataGridColumn.DisplayIndex >= 0 ? dataGridColumn.DisplayIndex : count,
								Visible = dataGridColumn.IsVisible,
							});
							count += 1;
						}
					}
					catch (Exception)
					{
					}
				}
			}

			// The walk order is fixed when it starts. Any other entry holding the current entry's
			// index is moved one place right, e.g. entries A and B both at 2: when A is reached, B
			// becomes 3.
			foreach (var columnConfiguration in GridColumnsConfiguration.OrderBy(gc => gc.DisplayIndex))
			{
				foreach (var item in GridColumnsConfiguration.Where(gc => gc.ColumnName != columnConfiguration.ColumnName && gc.DisplayIndex == columnConfiguration.DisplayIndex))
				{
					item.DisplayIndex += 1;
				}
			}
		}

		/// <summary>
		/// Copies each live column's DisplayIndex and IsVisible into its entry before writing, so
		/// the file reflects the grid as shown and not only tracked reorders; entries are written
		/// in index order.
		/// </summary>
		private void SaveColumnConfiguration()
		{
			if (LicenseManager.UsageMode != LicenseUsageMode.Runtime ||
			    GridColumnsConfiguration == null || Columns == null)
			    return;

			try
			{
				foreach (var dataGridColumn in (Columns))
				{
					try
					{
						if (dataGridColumn.Header != null)
						{
							var gridColumnConfig =
								GridColumnsConfiguration.FirstOrDefault(
									gcc => gcc.ColumnName == dataGridColumn.Header?.ToString());
							if (gridColumnConfig != null)
							{
								gridColumnConfig.DisplayIndex = dataGridColumn.DisplayIndex;
								gridColumnConfig.Visible = dataGridColumn.IsVisible;
							}
						}
					}
					catch (Exception)
					{
					}
				}
				var config = new GridConfiguration()
				{
					ColumnsConfiguration = GridColumnsConfiguration.OrderBy(gcc => gcc.DisplayIndex).ToList()
				};

				var path = Path.Combine(_configDirName, _configurationName);
				// StreamWriter creates or overwrites the file but does not create the folder, so a
				// missing folder ends in the catch below.
				TextWriter writer = new StreamWriter(path);
				using (writer)
				{
					var serializer = new XmlSerializer(typeof(GridConfiguration));
					serializer.Serialize(writer, config);
					writer.Close();
				}
			}
			catch (Exception ex)
			{
				// Unlike the read paths, a failed write is reported to the user in a message box.
				System.Windows.MessageBox.Show("Error writing Grid Configuration Data:" + ex.Message, "ZalroDex Operations Error", MessageBoxButton.OK, MessageBoxImage.Error);
			}
		}

		/// <summary>
		/// Asks for a target file and writes the grid with headers, column footers and group
		/// footers in landscape; cancelling the dialog writes nothing.
		/// </summary>
		public void ExportPdf(object sender, RoutedEventArgs e)
		{
			string extension = "pdf";
			SaveFileDialog dialog = new SaveFileDialog()
			{
				DefaultExt = extension,
				Filter = String.Format("{1} files (.{0})|.{0}|All files (.)|.", extension, "Pdf"),
				FilterIndex = 1
			};

			bool? dialogResult = dialog.ShowDialog();
			if (dialogResult == true)
			{
				using (Stream stream = dialog.OpenFile())
				{
					this.ExportToPdf(stream, new GridViewPdfExportOptions()
					{
						ShowColumnFooters = true,
						ShowColumnHeaders = true,
						ShowGroupFooters = true,
						PageOrientation = PageOrientation.Landscape
					});
				}
			}
		}

		/// <summary>
		/// Same flow as ExportPdf, but writes CSV with headers and column footers and without group
		/// footers.
		/// </summary>
		public void ExportCsv(object sender, RoutedEventArgs e)
		{
			string extension = "csv";
			SaveFileDialog dialog = new SaveFileDialog()
			{
				DefaultExt = extension,
				Filter = String.Format("{1} files (.{0})|.{0}|All files (.)|.", extension, "CSV"),
				FilterIndex = 1
			};

			bool? dialogResult = dialog.ShowDialog();
			if (dialogResult == true)
			{
				using (Stream stream = dialog.OpenFile())
				{
					this.Export(stream, new GridViewExportOptions()
					{
						Format = ExportFormat.Csv,
						ShowColumnHeaders = true, ShowColumnFooters = true,  ShowGroupFooters = false
					});
				}
			}
		}
	}
}
