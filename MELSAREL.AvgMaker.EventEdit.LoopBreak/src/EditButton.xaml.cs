/*
 * Wraps one inner button so that hosts can subscribe to Click directly on this control.
 */
using System.Windows.Controls;

namespace MELSAREL.AvgMaker.EventEdit.LoopBreak
{
	public partial class EditButton : UserControl
	{
		public event System.Windows.RoutedEventHandler Click
		{
			add
			{
				MainButton.Click += value;
			}
			remove
			{
				MainButton.Click -= value;
			}
		}

		public EditButton()
		{
			InitializeComponent();
		}
	}
}
