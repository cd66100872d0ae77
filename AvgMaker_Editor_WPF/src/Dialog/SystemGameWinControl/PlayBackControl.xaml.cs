/*
 * Edits the layout of a GameReplay's playback window: a background image, a viewport rectangle
 * that can be moved and resized, and a close button chosen from the system's button list. Update
 * stores the GameReplay and rebuilds everything. ControlInit fills the number boxes from the data,
 * then Init builds a new SystemSetPic preview on gridPre whose bind items are tied to those boxes.
 * When the preview reports a move or resize, the handlers copy the box values back into the
 * Viewport or AvgButtonIndex; editing a box pushes the change into the preview instead. The isInit
 * flag keeps the box handlers quiet while a rebuild sets values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using AvgMaker_Editor_WPF.Root;
using MELSAREL.AvgMaker.CommonUI;
using MELSAREL.AvgMaker.CommonUI.PicControl;
using MELSAREL.AvgMaker.CommonUI.Root;
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.DataStructure.GlobalObject;
using MELSAREL.AvgMaker.DataStructure.CydeZa;
using MELSAREL.AvgMaker.DataStructure.CydeZa.GameSystemData;
using MELSAREL.User;
using BrineLin;
using RENVALOR;

namespace AvgMaker_Editor_WPF.Dialog.SystemGameWinControl
{
	/// <summary>
	/// PlaybackControl.xaml 的交互逻辑
	/// </summary>
	public partial class PlayBackControl : UserControl
	{
		/// <summary>
		/// Callback type that supplies the SystemData whose Buttons list gives the close-button
		/// images.
		/// </summary>
		public delegate SystemData GetData();

		/// <summary>
		/// Init and ControlInit invoke this directly, so a handler must be attached before Update
		/// or the call throws NullReferenceException.
		/// </summary>
		public event GetData GetSystemData;

		private GameReplay data;

		#region 预览

		/// <summary>
		/// Scale from game-screen pixels to preview pixels, taken from the height so the whole
		/// screen height fits gridPre.
		/// </summary>
		private double zoom = 1.0;

		/// <summary>
		/// Items handed to setPic.Init besides the background, viewport and text: the close button
		/// and, when the safe line is enabled, the safe line.
		/// </summary>
		private List<BindItem> bindList;

		private BindItem bindText;

		/// <summary>
		/// Rendered size of the placeholder text in the system font, used by GetTextPoint to centre
		/// it.
		/// </summary>
		private Size sizeText;

		/// <summary>
		/// True while Init runs, so the ValueChanged and background SetOver handlers return early
		/// instead of feeding ControlInit's box values back into the preview.
		/// </summary>
		private bool isInit;

		private SystemSetPic setPic;

		/// <summary>
		/// Gaps, clamped at 0, that centre the scaled screen in gridPre; d_x is also the width of
		/// each shaded side band.
		/// </summary>
		private double d_x;

		private double d_y;

		#endregion

		public PlayBackControl()
		{
			InitializeComponent();

			bindList = new List<BindItem>();
		}

		/// <summary>
		/// 更新界面
		/// </summary>
		/// <param name="data"></param>
		public void Update(GameReplay data)
		{
			this.data = data;
			Init();
		}

		private void Init()
		{
			isInit = true;

			// Clearing setPic here means the null check below always builds a fresh preview.
			setPic = null;
			gridPre.Children.Clear();
			bindList.Clear();

			ControlInit();

			#region 预览

			// Example: gridPre 600×400 and a 540×800 screen give zoom 0.5, d_x = (600 − 270) / 2 =
			// 165, and d_y = 0, as it is up to rounding whenever zoom comes from the height.
			zoom = (float)gridPre.Height / GlobalTempVar.Pdata.Screen_hash.Height;
			d_x = (gridPre.Width - GlobalTempVar.Pdata.Screen_hash.Width * zoom) / 2;
			d_x = d_x < 0 ? 0 : d_x;
			d_y = (gridPre.Height - GlobalTempVar.Pdata.Screen_hash.Height * zoom) / 2;
			d_y = d_y < 0 ? 0 : d_y;

			if (setPic == null)
			{
				setPic = new SystemSetPic();
				setPic.IsDialogParent = false;
				setPic.Name = "setPic";

				// For these two screen widths the preview is only as wide as the scaled screen and
				// is shifted right by d_x; any other width stretches it over the whole of gridPre.
				if (GlobalTempVar.Pdata.Screen_hash.Width == 540 || GlobalTempVar.Pdata.Screen_hash.Width == 800)
				{
					setPic.Width = GlobalTempVar.Pdata.Screen_hash.Width * zoom;
					setPic.Height = gridPre.Height;
					Canvas.SetLeft(setPic, d_x);
				}
				else
				{
					setPic.Width = gridPre.Width;
					setPic.Height = gridPre.Height;
				}

				setPic.Margin = new Thickness(0, 0, 0, 0);
				setPic.OnChangeLocation += setPic_OnChangeLocation;
				setPic.OnChangeWH += setPic_OnChangeWH;
				gridPre.Children.Add(setPic);
				Panel.SetZIndex(setPic, 0);
			}

			// 背景
			BindItem backImg = new BindItem(BindType.Image, "UI\\" + data.BackPic.name, new Point(0, 0), BackImageTextButton,
				null, null, "");
			backImg.ZIndex = 50;

			//限制范围
			BindItem backLimit = new BindItem(BindType.Text, "",
				new Point(data.Viewport.X, data.Viewport.Y), null, new object[] { XOrientionUpDown, YOrientionUpDown }, null, data.Viewport, true);
			backLimit.BindControlsWH = new object[] { LimitWidthUpDown, LimitHeightUpDown };
			backLimit.Width = data.Viewport.Width;
			backLimit.Height = data.Viewport.Height;

			backLimit.ZIndex = 60;
			backLimit.IsCanChange = true;
			backLimit.IsCanMove = true;

			// 关闭按钮
			int i = (data.CloseEx.Index >= 0
					 && data.CloseEx.Index < GetSystemData().Buttons.Count)
						? data.CloseEx.Index
						: 0;
			// The preview uses CloseEx.Index only when it is a valid Buttons index and otherwise
			// uses button 0, while ControlInit clamps high values to the last button.
			BindItem closeImg = new BindItem(BindType.Image, "Button\\" + GetSystemData().Buttons[i].NoneImage.name,
				new Point(data.CloseEx.X, data.CloseEx.Y),
				ButtonImageTextButton, new object[] { XUpDown, YUpDown }, null, data.CloseEx, true);
			closeImg.ZIndex = 80;
			closeImg.CanClick = true;
			closeImg.IsCanMove = true;
			bindList.Add(closeImg);

			// 文字
			sizeText = ImageClass.GetTextSize(LangClass.GetResourceByKey("DIALOG_WENZIXIANZHIQUYU"), GlobalTempVar.Pdata.System.FontName,
				GlobalTempVar.Pdata.System.FontSize);
			// The text starts centred in the viewport size; setPic.Init takes text items as a
			// separate list, and PreviewButton_Click keys its sample string on this item.
			bindText = new BindItem(BindType.Text, LangClass.GetResourceByKey("DIALOG_WENZIXIANZHIQUYU"), GetTextPoint(), null,
			null, null, "text", false, false, 0, 0, 1);
			List<BindItem> texts = new List<BindItem>();
			bindText.ZIndex = 70;
			bindText.FontColor = GlobalTempVar.Pdata.System.FontColor_UI;
			texts.Add(bindText);

			// 安全线
			if (GlobalStaticVar.UserTR.SafeLineRatio != 0)
			{
				BindItem safeLine = MainClass.GetSafeLineBindItem();
				safeLine.ZIndex = 90;
				bindList.Add(safeLine);
			}

			// Only after setPic.Init does clearing isInit let the box handlers through.
			setPic.Init(backImg, backLimit, texts, bindList);
			isInit = false;

			// 左
			RectangleGeometry leftRect = new RectangleGeometry();
			leftRect.Rect = new Rect(0, 0, d_x, gridPre.Height);
			Path leftPath = new Path();
			leftPath.Fill = new SolidColorBrush(Color.FromArgb(150, 255, 150, 60));
			leftPath.Data = leftRect;
			leftPath.SnapsToDevicePixels = true;
			gridPre.Children.Add(leftPath);
			Panel.SetZIndex(leftPath, 1);
			// 右
			RectangleGeometry rightRect = new RectangleGeometry();
			// The right band starts where the scaled screen ends, with its width truncated to
			// whole pixels, and is d_x wide; with d_x 165 and a scaled width of 270 it covers 435
			// to 600.
			rightRect.Rect = new Rect(d_x + (int)(GlobalTempVar.Pdata.Screen_hash.Width * zoom), 0, d_x, gridPre.Height);
			Path rightPath = new Path();
			rightPath.Fill = new SolidColorBrush(Color.FromArgb(150, 255, 150, 60));
			rightPath.Data = rightRect;
			rightPath.SnapsToDevicePixels = true;
			gridPre.Children.Add(rightPath);
			Panel.SetZIndex(rightPath, 1);
			#endregion
		}

		private void setPic_OnChangeLocation(object sender, System.Windows.Input.MouseEventArgs e)
		{
			BindItem item = (BindItem)sender;
			if (item != null)
			{
				int x = 0;
				int y = 0;

				// Positions come from the bound number boxes, not from the mouse event, so the
				// data takes whatever values the boxes hold when the event fires; items without
				// bound boxes leave their data unchanged.
				if (item.BindControlsXY != null)
				{
					x = (int)((NumericUpDown)((object[])item.BindControlsXY)[0]).Value;
					y = (int)((NumericUpDown)((object[])item.BindControlsXY)[1]).Value;
				}

				// This is an exact type match: CloseEx is an AvgButtonIndex and the limit item
				// holds a Viewport, and any other BindData is ignored.
				if (item.BindData.GetType() == typeof(AvgButtonIndex))
				{
					AvgButtonIndex d = (AvgButtonIndex)item.BindData;
					if (item.BindControlsXY != null)
					{
						d.X = x;
						d.Y = y;
					}
				}
				else if (item.BindData.GetType() == typeof(Viewport))
				{
					Viewport rc = (Viewport)item.BindData;
					if (item.BindControlsXY != null)
					{
						rc.X = x;
						rc.Y = y;
					}
				}
			}
		}

		private void setPic_OnChangeWH(object sender, System.Windows.Input.MouseEventArgs e)
		{
			BindItem item = (BindItem)sender;

			int w = 0;
			int h = 0;

			if (item.BindControlsWH != null)
			{
				w = (int)((NumericUpDown)((object[])item.BindControlsWH)[0]).Value;
				h = (int)((NumericUpDown)((object[])item.BindControlsWH)[1]).Value;
			}

			// Only the viewport is resizable; once its size changes, the text is re-centred with
			// GetTextPoint, which reads the same width and height boxes.
			if (item.BindData.GetType() == typeof(Viewport))
			{
				Viewport rc = (Viewport)item.BindData;
				if (item.BindControlsXY != null)
				{
					rc.Width = w;
					rc.Height = h;

					setPic.ChangeXYByBindItemInMove(bindText, GetTextPoint());
					setPic.ChangeXYByBindItemInMove(bindText, GetTextPoint());
				}
			}
		}

		private void ControlInit()
		{
			BackImageTextButton.SetText("UI\\" + data.BackPic.name, true, -1);
			XOrientionUpDown.Value = data.Viewport.X;
			YOrientionUpDown.Value = data.Viewport.Y;
			LimitWidthUpDown.Value = data.Viewport.Width;
			LimitHeightUpDown.Value = data.Viewport.Height;
			// Clamps indexes that are too high to the last button and negative ones to 0.
			int index =
				data.CloseEx.Index >= GetSystemData().Buttons.Count
					? GetSystemData().Buttons.Count - 1
					: data.CloseEx.Index;
			index = index < 0 ? 0 : index;
			ButtonImageTextButton.SetText(GetSystemData().Buttons[index].Name, false, index);
			XUpDown.Value = data.CloseEx.X;
			YUpDown.Value = data.CloseEx.Y;
		}

		#region 预览

		private void PreviewButton_Click(object sender, RoutedEventArgs e)
		{
			// Maps the text item to a sample string so the preview shows real text in place of the
			// placeholder; this local shadows the data field.
			Hashtable data = new Hashtable();
			string str = LangClass.GetResourceByKey("SYSGAME_XINGMINGA");
			data.Add(bindText, str);
			setPic.PreviewThis(data);
		}

		#endregion

		#region 设置完的东西

		private void ButtonImageTextButton_SetOver(object sender, EventArgs e)
		{
			// The picker's first return value is the chosen button index, stored both as the close
			// button's index and as the replay's ButtonIndex before the preview image is swapped.
			int index = Convert.ToInt32(ButtonImageTextButton.returns[0]);
			data.CloseEx.Index = index;
			data.ButtonIndex = index;

			setPic.ChangeImgSource(ButtonImageTextButton, GetSystemData().Buttons, GlobalTempVar.ProjectPath);
		}

		private void BackImageTextButton_SetOver(object sender, EventArgs e)
		{
			if (isInit || setPic == null)
			{
				return;
			}

			string returns = ((TextButton)sender).returns[0];
			// BackPic is replaced with whatever FileClass.GetSubFileName returns for the chosen
			// path and the project path.
			data.BackPic = new FileName(FileClass.GetSubFileName(returns, GlobalTempVar.ProjectPath));
			setPic.ChangeImgSource(((TextButton)sender), null, "");
		}

		#region 数值

		private void XUpDown_ValueChanged(object sender, EventArgs e)
		{
			if (isInit || setPic == null)
			{
				return;
			}

			// The first flag is true for X and false for Y; the close-button boxes pass false as
			// the fourth flag, where the viewport boxes pass true.
			setPic.ChangeXYByNud(XUpDown, true, true, false, true);
		}

		private void YUpDown_ValueChanged(object sender, EventArgs e)
		{
			if (isInit || setPic == null)
			{
				return;
			}

			setPic.ChangeXYByNud(YUpDown, false, true, false, true);
		}

		private void XOrientionUpDown_ValueChanged(object sender, EventArgs e)
		{
			if (isInit || setPic == null)
			{
				return;
			}

			setPic.ChangeXYByNud((NumericUpDown)sender, true, true, true, true);
		}

		private void YOrientionUpDown_ValueChanged(object sender, EventArgs e)
		{
			if (isInit || setPic == null)
			{
				return;
			}

			setPic.ChangeXYByNud((NumericUpDown)sender, false, true, true, true);
		}

		private void LimitWidthUpDown_ValueChanged(object sender, EventArgs e)
		{
			if (isInit || setPic == null)
			{
				return;
			}

			// True selects width and false selects height, as in the height handler below.
			setPic.ChangeWHByNud((NumericUpDown)sender, true, true, true);
		}

		private void LimitHeightUpDown_ValueChanged(object sender, EventArgs e)
		{
			if (isInit || setPic == null)
			{
				return;
			}

			setPic.ChangeWHByNud((NumericUpDown)sender, false, true, true);
		}

		#endregion

		#region 文字

		private Point GetTextPoint()
		{
			// Centres the text in the size from the limit boxes without adding the viewport's X
			// and Y; a width of 300 and a text width of 101 give (int)199 / 2 = 99 by integer
			// division, and text wider than the viewport gives a negative offset.
			int x = (int)(LimitWidthUpDown.Value - sizeText.Width) / 2;
			int y = (int)(LimitHeightUpDown.Value - sizeText.Height) / 2;
			return new Point(x, y);
		}

		#endregion

		#endregion
	}
}
