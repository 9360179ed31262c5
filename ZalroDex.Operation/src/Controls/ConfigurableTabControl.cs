/*
 * Remembers which tab a TabControl had selected, storing it in a per-control XML file named from
 * the control's Name plus TabConfiguration in the common application data folder. The first time
 * the control is visible, the saved index is read into LastTab and applied to SelectedIndex. Every
 * later selection change writes the current index back.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using TextWriter = System.IO.TextWriter;


namespace ZalroDex.Operation.Controls
{
    public class ConfigurableTabControl : TabControl
    {
		private string _configurationName;
		private readonly string _configDirName;
		private bool _controlConfigured;

		public ConfigurableTabControl()
		{
			IsVisibleChanged += ConfigurableDataGrid_IsVisibleChanged;
			Loaded += ConfigurableDataGrid_Loaded;
			SelectionChanged += ConfigurableTabControl_SelectionChanged;
			_configDirName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "SelnoNia\\Operations");
		}

		/// <summary>
		/// Index read from the file; stays 0 when no file exists or it cannot be read.
		/// </summary>
		public int LastTab { get; set; }

		private void ConfigurableTabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// Until setup has run, _configurationName is null, so selection changes during initial
			// loading are not written.
			SaveTabConfiguration();
		}

		private void ConfigurableDataGrid_Loaded(object sender, RoutedEventArgs e)
		{
			SetupControlConfiguration();
		}

		private void ConfigurableDataGrid_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			SetupControlConfiguration();
		}

		private void SetupControlConfiguration()
		{
			if (IsVisible && !_controlConfigured)
			{
				_configurationName = Name + "TabConfiguration";

				GetTabConfiguration();

				SetTabProperties();

				_controlConfigured = true;
			}
		}

		private void SetTabProperties()
		{
			try
			{
				// If setting the stored index throws, the first tab is selected instead.
				SelectedIndex = LastTab;
			}
			catch (Exception)
			{
				SelectedIndex = 0;
			}
		}

		private void GetTabConfiguration()
		{
			if (string.IsNullOrEmpty(_configurationName)) return;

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
							var deserializer = new XmlSerializer(typeof(int));
							 LastTab = (int)deserializer.Deserialize(reader);
						}
					}
					catch (Exception)
					{
						LastTab = 0;
					}
				}
			}
		}

		private void SaveTabConfiguration()
		{
			if (string.IsNullOrEmpty(_configurationName)) return;

			try
			{
				var path = Path.Combine(_configDirName, _configurationName);
				TextWriter writer = new StreamWriter(path);
				using (writer)
				{
					var serializer = new XmlSerializer(typeof(int));
					serializer.Serialize(writer, SelectedIndex);
					writer.Close();
				}
			}
			catch (Exception)
			{
			}
		}
	}
}
