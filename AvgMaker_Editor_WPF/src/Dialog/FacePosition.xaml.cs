/*
 * Modal left/right choice: Sure copies rad_Left into isLeft and sets isOK before closing; Cancel
 * leaves isOK false, so callers check isOK first.
 */
using System.Windows;
using MELSAREL.AvgMaker.CommonUI.Root;

namespace AvgMaker_Editor_WPF.Dialog
{
	public partial class FacePosition : BaseWindow
	{
		public bool isLeft;

		public bool isOK;

		public FacePosition()
		{
			InitializeComponent();
		}

		private void btn_Cancel_Click(object sender, RoutedEventArgs e)
		{
			Close();
		}

		private void btn_Sure_Click(object sender, RoutedEventArgs e)
		{
			isLeft = rad_Left.IsChecked.Value;
			isOK = true;
			Close();
		}
	}
}
