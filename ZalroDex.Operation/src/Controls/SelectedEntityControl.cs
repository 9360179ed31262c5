using System.Windows;

namespace ZalroDex.Operation.Controls
{
	/// <summary>
	/// Invisible element that holds the Id of the entity a window has selected or saved,
	/// so that the window's opener can read it (<c>window.NewX.EntityId</c>) after the window closes.
	/// </summary>
	public class SelectedEntityControl : FrameworkElement
	{
		/// <summary>
		/// The Id of the selected entity; bind it to the view model's current entity Id.
		/// </summary>
		public static readonly DependencyProperty EntityIdProperty =
			DependencyProperty.Register("EntityId", typeof(string), typeof(SelectedEntityControl),
				new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

		public SelectedEntityControl()
		{
			Visibility = Visibility.Collapsed;
		}

		/// <summary>
		/// The Id of the selected entity.
		/// </summary>
		public string EntityId
		{
			get { return (string)GetValue(EntityIdProperty); }
			set { SetValue(EntityIdProperty, value); }
		}
	}
}
