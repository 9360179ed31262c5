/*
 * Declares a ComboBox subclass that adds no behaviour; its constructor and bob are empty.
 */
using System.Windows.Controls;

namespace ZalroDex.Operation.Controls
{
	public class ExtendedComboBox : ComboBox
	{
		public ExtendedComboBox()
		{
		}

		public void bob()
		{
		}
	}
}
