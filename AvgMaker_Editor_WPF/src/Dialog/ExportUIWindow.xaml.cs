/*
 * Lets the user export chosen custom UI entries from the project's CUIList into a file. Ticking
 * row checkboxes builds selectedUIIndexList. The radio handlers render one system screen twice:
 * scaled into imgPreview for display, and at full scale into tempImageSource for export. The user
 * may instead pick an own preview image. On OK the path and name are checked and the chosen
 * preview becomes a GDI+ Bitmap. If any selected UI uses index- or string-bound controls,
 * ExportWindow runs first and the file paths of the resources picked there go to UIClass.MakerUI.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using AvgMaker_Editor_WPF.CustomUI;
using AvgMaker_Editor_WPF.Root;
using MELSAREL.AvgMaker.CommonUI;
using MELSAREL.AvgMaker.CommonUI.Root;
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.DataStructure.CydeZa;
using MELSAREL.AvgMaker.DataStructure.CydeZa.CustomUI;
using MELSAREL.MessageBox;
using BrineLin;
using RENVALOR;
using AvgButtonIndex = MELSAREL.AvgMaker.DataStructure.CydeZa.GameSystemData.AvgButtonIndex;
using GlobalObject = MELSAREL.AvgMaker.DataStructure.GlobalObject;

namespace AvgMaker_Editor_WPF.Dialog
{
	public partial class ExportUIWindow : BaseWindow
	{
		/// <summary>
		/// Positions in CUIList of checked rows, in click order. Each entry is the row that holds
		/// the clicked box.
		/// </summary>
		private List<int> selectedUIIndexList = new List<int>();

		/// <summary>
		/// The full-scale (zoom 1.0) render of the screen picked by the radio buttons, exported as
		/// the preview when default mode is on; it starts as an empty BitmapImage until a radio
		/// handler replaces it.
		/// </summary>
		private BitmapImage tempImageSource = new BitmapImage();

		public ExportUIWindow()
		{
			InitializeComponent();
		}

		private void BaseWindow_Loaded(object sender, RoutedEventArgs e)
		{
			base.LblTitle = LangClass.GetResourceByKey("DIALOG_DAOCHUUI");
			// Binding straight to CUIList makes each row's DataContext the CUIList item itself,
			// which CheckBox_Click looks up to find the row position.
			dgCustomEventList.ItemsSource = GlobalObject.GlobalTempVar.Pdata.System.CUIList;
			rbTitleImg.IsChecked = true;
		}

		private void CheckBox_Click(object sender, RoutedEventArgs e)
		{
			CheckBox checkBox = sender as CheckBox;
			if (checkBox != null)
			{
				// IndexOf finds the bound item's position in the same list that btnOk_Click
				// indexes, so the stored number addresses CUIList directly.
				int rowIndex = ((System.Collections.IList)dgCustomEventList.ItemsSource).IndexOf(checkBox.DataContext);
				if (checkBox.IsChecked.Value)
				{
					selectedUIIndexList.Add(rowIndex);
				}
				else
				{
					// List.Remove drops only the first matching entry, so the order of the
					// remaining selections is kept.
					selectedUIIndexList.Remove(rowIndex);
				}
			}
		}

		private void btnAddEventList_Click(object sender, RoutedEventArgs e)
		{
			// Toggling grows or shrinks the window by 305 while Left moves by 305 / 2 = 152
			// (integer division), so the left edge moves 152 and the right edge 153, keeping it
			// roughly centred.
			int num = 305;
			// The state is read from the button's current caption, so the two resource captions
			// must differ for the toggle to alternate.
			if (btnAddEventList.Content.ToString() == LangClass.GetResourceByKey("DIALOG_TIANJIALIEBIAO1"))
			{
				btnAddEventList.Content = LangClass.GetResourceByKey("DIALOG_TIANJIALIEBIAO2");
				base.Width += (double)num;
				base.Left -= (double)(num / 2);
			}
			else
			{
				btnAddEventList.Content = LangClass.GetResourceByKey("DIALOG_TIANJIALIEBIAO1");
				base.Width -= (double)num;
				base.Left += (double)(num / 2);
			}
		}

		private void btnCancel_Click(object sender, RoutedEventArgs e)
		{
			base.DialogResult = true;
		}

		private void btnOpenFileDialog_Click(object sender, RoutedEventArgs e)
		{
			Microsoft.Win32.SaveFileDialog dialog = new Microsoft.Win32.SaveFileDialog();
			dialog.Filter = "橙光UI文件(*.oui)|*.oui";
			dialog.Title = LangClass.GetResourceByKey("DIALOG_BAOCUNUIWENJIAN");
			if (dialog.ShowDialog() == true && !string.IsNullOrEmpty(dialog.FileName) && !string.IsNullOrEmpty(dialog.SafeFileName))
			{
				txtFilePath.Text = dialog.FileName;
				// The name box gets the file name up to its first dot: "menu.v2.oui" gives "menu".
				txtFileName.Text = dialog.SafeFileName.Substring(0, dialog.SafeFileName.IndexOf('.'));
			}
		}

		private void rbUseDefault_Checked(object sender, RoutedEventArgs e)
		{
			// Checked events raised before the window has loaded are ignored, so the grids are
			// only switched once the window is up.
			if (IsLoaded)
			{
				gridDefault.Visibility = Visibility.Visible;
				gridCheck.Visibility = Visibility.Hidden;
			}
		}

		private void rbUseCheck_Checked(object sender, RoutedEventArgs e)
		{
			if (IsLoaded)
			{
				gridCheck.Visibility = Visibility.Visible;
				gridDefault.Visibility = Visibility.Hidden;
			}
		}

		private void btnPreOpenFileDialog_Click(object sender, RoutedEventArgs e)
		{
			Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog();
			dialog.Filter = "图像文件(*.png,*.jpg,*.bmp,*.ico)|*.png;*.jpg;*.bmp;*.ico";
			dialog.Title = LangClass.GetResourceByKey("DIALOG_XUANZEYULANTUPIAN");
			if (dialog.ShowDialog() == true && !string.IsNullOrEmpty(dialog.FileName))
			{
				txtPreFilePath.Text = dialog.FileName;
				// The chosen image is scaled to fit the custom preview border the same way the
				// system previews fit bdPreview.
				double zoom = GetZoom(bdCheckPreview);
				imgCheckPreview.Source = ImageClass.GetImageSourceByPath(dialog.FileName, zoom);
			}
		}

		/// <summary>
		/// Scales by the screen's longer side: a 1280x720 screen shown in a 640-wide border gives
		/// 640 / 1280 = 0.5; square screens use height. With no project loaded the zoom stays 1.0.
		/// </summary>
		private double GetZoom(Border tempBorder)
		{
			double result = 1.0;
			if (GlobalObject.GlobalTempVar.Pdata == null)
			{
				return result;
			}
			if (GlobalObject.GlobalTempVar.Pdata.Screen_hash.Width > GlobalObject.GlobalTempVar.Pdata.Screen_hash.Height)
			{
				return tempBorder.ActualWidth / GlobalObject.GlobalTempVar.Pdata.Screen_hash.Width;
			}
			return tempBorder.ActualHeight / GlobalObject.GlobalTempVar.Pdata.Screen_hash.Height;
		}

		private void rbTitleImg_Checked(object sender, RoutedEventArgs e)
		{
			if (IsLoaded)
			{
				double zoom = GetZoom(bdPreview);
				// The first render is sized for on-screen display; the second, at 1.0, is kept for
				// export.
				imgPreview.Source = ProjectClass.GetSysBitmapImage(GlobalObject.GlobalTempVar.Pdata.System.Title.TitlePic.name, GlobalObject.GlobalTempVar.Pdata.System.Title.ButtonsEx, zoom, "Background");
				tempImageSource = ProjectClass.GetSysBitmapImage(GlobalObject.GlobalTempVar.Pdata.System.Title.TitlePic.name, GlobalObject.GlobalTempVar.Pdata.System.Title.ButtonsEx, 1.0, "Background");
			}
		}

		private void rbGameMenuImg_Checked(object sender, RoutedEventArgs e)
		{
			if (IsLoaded)
			{
				double zoom = GetZoom(bdPreview);
				imgPreview.Source = ProjectClass.GetSysBitmapImage(GlobalObject.GlobalTempVar.Pdata.System.GameMenu.BackPic.name, GlobalObject.GlobalTempVar.Pdata.System.GameMenu.ButtonsEx, zoom, "UI");
				tempImageSource = ProjectClass.GetSysBitmapImage(GlobalObject.GlobalTempVar.Pdata.System.GameMenu.BackPic.name, GlobalObject.GlobalTempVar.Pdata.System.GameMenu.ButtonsEx, 1.0, "UI");
			}
		}

		private void rbSencenBackImg_Checked(object sender, RoutedEventArgs e)
		{
			if (IsLoaded)
			{
				double zoom = GetZoom(bdPreview);
				// The back-play screen draws only its close button.
				AvgButtonIndex[] array = new AvgButtonIndex[1] { GlobalObject.GlobalTempVar.Pdata.System.BackPlay.CloseEx };
				imgPreview.Source = ProjectClass.GetSysBitmapImage(GlobalObject.GlobalTempVar.Pdata.System.BackPlay.BackPic.name, array, zoom, "UI");
				tempImageSource = ProjectClass.GetSysBitmapImage(GlobalObject.GlobalTempVar.Pdata.System.BackPlay.BackPic.name, array, 1.0, "UI");
			}
		}

		private void rbCGShowImg_Checked(object sender, RoutedEventArgs e)
		{
			if (IsLoaded)
			{
				double zoom = GetZoom(bdPreview);
				// One button copy per CG column: with BackButtonEx.X = 10, SpanCol = 100 and
				// Viewport.X = 20, column 2 lands at 10 + 200 + 20 = 230. DeepCopy keeps the
				// project's template button from being moved.
				AvgButtonIndex[] array = new AvgButtonIndex[GlobalObject.GlobalTempVar.Pdata.System.CG.Column];
				for (int i = 0; i < array.Length; i++)
				{
					array[i] = (AvgButtonIndex)ProjectClass.DeepCopy(GlobalObject.GlobalTempVar.Pdata.System.CG.BackButtonEx);
					array[i].X = GlobalObject.GlobalTempVar.Pdata.System.CG.BackButtonEx.X + i * GlobalObject.GlobalTempVar.Pdata.System.CG.SpanCol + GlobalObject.GlobalTempVar.Pdata.System.CG.Viewport.X;
					array[i].Y = GlobalObject.GlobalTempVar.Pdata.System.CG.BackButtonEx.Y + GlobalObject.GlobalTempVar.Pdata.System.CG.Viewport.Y;
				}
				imgPreview.Source = ProjectClass.GetSysBitmapImage(GlobalObject.GlobalTempVar.Pdata.System.CG.BackPic.name, array, zoom, "UI");
				tempImageSource = ProjectClass.GetSysBitmapImage(GlobalObject.GlobalTempVar.Pdata.System.CG.BackPic.name, array, 1.0, "UI");
			}
		}

		private void rbBGMShowImg_Checked(object sender, RoutedEventArgs e)
		{
			if (IsLoaded)
			{
				double zoom = GetZoom(bdPreview);
				// Same column layout as the CG preview, built from the BGM settings.
				AvgButtonIndex[] array = new AvgButtonIndex[GlobalObject.GlobalTempVar.Pdata.System.BGM.Column];
				for (int i = 0; i < array.Length; i++)
				{
					array[i] = (AvgButtonIndex)ProjectClass.DeepCopy(GlobalObject.GlobalTempVar.Pdata.System.BGM.ButtonEx);
					array[i].X = GlobalObject.GlobalTempVar.Pdata.System.BGM.ButtonEx.X + i * GlobalObject.GlobalTempVar.Pdata.System.BGM.SpanCol + GlobalObject.GlobalTempVar.Pdata.System.BGM.Viewport.X;
					array[i].Y = GlobalObject.GlobalTempVar.Pdata.System.BGM.ButtonEx.Y + GlobalObject.GlobalTempVar.Pdata.System.BGM.Viewport.Y;
				}
				imgPreview.Source = ProjectClass.GetSysBitmapImage(GlobalObject.GlobalTempVar.Pdata.System.BGM.BackPic.name, array, zoom, "UI");
				tempImageSource = ProjectClass.GetSysBitmapImage(GlobalObject.GlobalTempVar.Pdata.System.BGM.BackPic.name, array, 1.0, "UI");
			}
		}

		private void btnOk_Click(object sender, RoutedEventArgs e)
		{
			System.Drawing.Bitmap tempBitmap = null;
			// Save path is checked before name, so only the first missing field is reported and
			// focused.
			if (txtFilePath.Text.Trim() == "")
			{
				MELSARELMessageBox.Show(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), LangClass.GetResourceByKey("COMMON_YOUQINGTISHI"), LangClass.GetResourceByKey("DIALOG_XUANZEBAOCUNLUJING"), 1, 3, false, "", "", "");
				btnOpenFileDialog.Focus();
			}
			else if (txtFileName.Text.Trim() == "")
			{
				MELSARELMessageBox.Show(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), LangClass.GetResourceByKey("COMMON_YOUQINGTISHI"), LangClass.GetResourceByKey("DIALOG_CIUIMING"), 1, 3, false, "", "", "");
				txtFileName.Focus();
			}
			else
			{
				// In custom-image mode a preview must have been chosen; a source that is not a
				// BitmapImage leaves tempBitmap null.
				if (!rbUseDefault.IsChecked.Value)
				{
					if (imgCheckPreview.Source == null)
					{
						MELSARELMessageBox.Show(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), LangClass.GetResourceByKey("COMMON_YOUQINGTISHI"), LangClass.GetResourceByKey("DIALOG_YULANBUWEIKONG"), 1, 3, false, "", "", "");
						return;
					}
					BitmapImage sourceData = imgCheckPreview.Source as BitmapImage;
					if (sourceData != null)
					{
						tempBitmap = BitmapImageToBitmap(sourceData);
					}
				}
				else if (tempImageSource != null)
				{
					// Default mode exports the full-scale render, not the scaled one shown in
					// imgPreview.
					tempBitmap = BitmapImageToBitmap(tempImageSource);
				}
				UIClass uIClass = new UIClass();
				uIClass.lifePath = FileClass.GetFileName(txtPopupImg.TextEX);
				bool flag = false;
				// The loop does not stop early; flag ends true if at least one selected UI uses
				// bound controls.
				for (int i = 0; i < selectedUIIndexList.Count; i++)
				{
					if (isUseIndex(GlobalObject.GlobalTempVar.Pdata.System.CUIList[selectedUIIndexList[i]]))
					{
						flag = true;
					}
				}
				if (flag)
				{
					// ExportWindow is modal; cancelling it returns with nothing exported and this
					// window left open.
					ExportWindow exportWindow = new ExportWindow();
					exportWindow.ShowDialog();
					if (!exportWindow.IsOk)
					{
						return;
					}
					// Each entry's Tag is expected to be a ResItem; only its FilePath is passed
					// on.
					List<string> list = new List<string>(from f in exportWindow.exPicSelList
						select ((ResItem)f.Tag).FilePath);
					// Success closes this window; failure shows a message and leaves it open so
					// the user can retry.
					if (uIClass.MakerUI(txtFilePath.Text.Trim(), txtFileName.Text.Trim(), tempBitmap, selectedUIIndexList, list))
					{
						MELSARELMessageBox.Show(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), LangClass.GetResourceByKey("COMMON_YOUQINGTISHI"), LangClass.GetResourceByKey("DIALOG_DAOCHUCHENGGONG"), 1, 3, false, "", "", "");
						Close();
					}
					else
					{
						MELSARELMessageBox.Show(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), LangClass.GetResourceByKey("COMMON_YOUQINGTISHI"), LangClass.GetResourceByKey("DIALOG_DAOCHUSHIBAI"), 1, 3, false, "", "", "");
					}
				}
				else if (uIClass.MakerUI(txtFilePath.Text.Trim(), txtFileName.Text.Trim(), tempBitmap, selectedUIIndexList, null))
				{
					MELSARELMessageBox.Show(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), LangClass.GetResourceByKey("COMMON_YOUQINGTISHI"), LangClass.GetResourceByKey("DIALOG_DAOCHUCHENGGONG"), 1, 3, false, "", "", "");
					Close();
				}
				else
				{
					MELSARELMessageBox.Show(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), LangClass.GetResourceByKey("COMMON_YOUQINGTISHI"), LangClass.GetResourceByKey("DIALOG_DAOCHUSHIBAI"), 1, 3, false, "", "", "");
				}
			}
		}

		/// <summary>
		/// Returns true at the first Button or Var control with IsUserIndex, or Picture control
		/// with IsUserString; other control types never count, and an empty ControlList gives
		/// false.
		/// </summary>
		private bool isUseIndex(CustomUIData uiData)
		{
			foreach (CustomUIItem control in uiData.ControlList)
			{
				if (control.Type == CustomUIItem.controlType.Button && control.IsUserIndex)
				{
					return true;
				}
				if (control.Type == CustomUIItem.controlType.Picture && control.IsUserString)
				{
					return true;
				}
				if (control.Type == CustomUIItem.controlType.Var && control.IsUserIndex)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// The source is first converted to premultiplied 32-bit BGRA, the Bitmap's own layout.
		/// Int32Rect.Empty copies the whole image: 100x50 gives a
		/// stride of 400 and 20000 bytes. The caller owns the returned Bitmap.
		/// </summary>
		private System.Drawing.Bitmap BitmapImageToBitmap(BitmapImage sourceData)
		{
			System.Drawing.Bitmap result = null;
			result = new System.Drawing.Bitmap(sourceData.PixelWidth, sourceData.PixelHeight, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
			System.Drawing.Imaging.BitmapData bitmapData = result.LockBits(new System.Drawing.Rectangle(System.Drawing.Point.Empty, result.Size), System.Drawing.Imaging.ImageLockMode.WriteOnly, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
			BitmapSource convertedData = new FormatConvertedBitmap(sourceData, System.Windows.Media.PixelFormats.Pbgra32, null, 0.0);
			// The buffer size Height * Stride matches the locked region exactly; UnlockBits must
			// follow before the Bitmap is used elsewhere.
			convertedData.CopyPixels(System.Windows.Int32Rect.Empty, bitmapData.Scan0, bitmapData.Height * bitmapData.Stride, bitmapData.Stride);
			result.UnlockBits(bitmapData);
			return result;
		}
	}
}
