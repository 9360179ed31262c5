using System.Windows;
using ZalroDex.Common.Models;

namespace ZalroDex.Operation.Controls
{
	/// <summary>
	/// Interaction logic for KegSizeChartWindow.xaml
	/// </summary>
	public partial class KegSizeChartWindow : Window
	{
		/// <summary>
		/// All content and behaviour of this window come from its XAML.
		/// </summary>
		public KegSizeChartWindow()
		{
			InitializeComponent();
		}
	}
}
