/*
 * Edits the story-appreciation screen model: a fixed list of story entries, each with a name,
 * message, picture, linked story id and save-variable flag, alongside a scaled preview canvas
 * (SystemSetPic) of the screen layout. InitStory refills the entry list and rebuilds the bind-item
 * lists fed to the preview, and selecting an entry copies it into the editors and refreshes the
 * preview. Edits write straight back to the selected StoryItem and patch the matching preview item
 * by its tag or index. GetSystemData must be assigned before the control loads, because the button
 * definitions are read through it. Copy, cut and paste share tempStory as a clipboard holding deep
 * copies.
 */
using MELSAREL.AvgMaker.CommonUI;
using MELSAREL.AvgMaker.CommonUI.PicControl;
using MELSAREL.AvgMaker.CommonUI.Root;
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.DataStructure.GlobalObject;
using MELSAREL.AvgMaker.DataStructure.MainClass;
using MELSAREL.AvgMaker.DataStructure.CydeZa;
using MELSAREL.AvgMaker.DataStructure.CydeZa.GameSystemData;
using MELSAREL.AvgMaker.DataStructure.CydeZa.GameSystemData.StoryData;
using MELSAREL.User;
using BrineLin;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace AvgMaker_Editor_WPF.Dialog.CollectSystemControl
{
	public partial class StoryControl : UserControl
	{
		/// <summary>
		/// Supplies the project's SystemData; every button image is looked up by index in its
		/// Buttons list.
		/// </summary>
		public delegate SystemData GetSystem();

		/// <summary>
		/// Reassigned in ShowStoryUI when the settings dialog returns OK.
		/// </summary>
		public StoryAppreciateModel dataStory;

		private SystemSetPic setStoryPic;

		/// <summary>
		/// Preview items for the close button, the per-entry pictures, the selected entry's message
		/// and the safe line.
		/// </summary>
		private List<BindItem> bindStoryList;

		private List<BindItem> bindStoryBtnList;

		/// <summary>
		/// Preview items for each entry's button image and name text; InitBackStoryBtn clears and
		/// refills it.
		/// </summary>
		private List<BindItem> bindStoryPicAddBtnList;

		public GetSystem GetSystemData;

		/// <summary>
		/// Ratio of the preview grid height to the project screen height, set in InitSetPic.
		/// </summary>
		private double zoomStory = 1.0;

		/// <summary>
		/// Left offset that centres the scaled screen inside the preview grid, never negative.
		/// </summary>
		private double d_x_Story = 0.0;

		/// <summary>
		/// Clipboard for copy, cut and paste; null until the first copy or cut, which keeps Paste
		/// disabled.
		/// </summary>
		private StoryItem tempStory;

		public StoryControl(StoryAppreciateModel story)
		{
			// InitializeComponent must run first because InitSetPic reads gridStoryImg's size.
			InitializeComponent();
			bindStoryBtnList = new List<BindItem>();
			bindStoryList = new List<BindItem>();
			bindStoryPicAddBtnList = new List<BindItem>();
			dataStory = story;
			InitSetPic();
		}

		public void InitStory()
		{
			bindStoryList.Clear();
			dlcStory.InitList(dataStory.BStory);
			// Layering used throughout: background -4, buttons -3, texts -2, entry pictures -1.
			BindItem itembg = new BindItem(BindType.Image, "UI\\" + dataStory.BackPic.name, new Point(0.0, 0.0))
			{
				ZIndex = -4
			};
			// An out-of-range CloseButtonEx index leaves the close button out of the preview.
			if (dataStory.CloseButtonEx.Index >= 0 && dataStory.CloseButtonEx.Index < GetSystemData().Buttons.Count)
			{
				BindItem item = new BindItem(BindType.Image, "Button\\" + GetSystemData().Buttons[dataStory.CloseButtonEx.Index].NoneImage.name, new Point(dataStory.CloseButtonEx.X, dataStory.CloseButtonEx.Y), null, null, null, null)
				{
					ZIndex = -3
				};
				bindStoryList.Add(item);
			}
			// Runs before the selection is reset below, so it uses whatever SelectedIndex InitList
			// left; -1 is treated as 0.
			InitBackStoryBtn(dlcStory.SelectedIndex);
			// Fixed, unclickable box marking the Viewport rectangle in the preview.
			BindItem itemSafe = new BindItem(BindType.Text, "", new Point(dataStory.Viewport.X, dataStory.Viewport.Y))
			{
				Width = dataStory.Viewport.Width,
				Height = dataStory.Viewport.Height,
				IsCanMove = false,
				CanClick = false
			};
			// The safe line is drawn only when the user's SafeLineRatio is non-zero.
			if (GlobalStaticVar.UserTR.SafeLineRatio != 0)
			{
				BindItem item2 = Root.MainClass.GetSafeLineBindItem();
				bindStoryList.Add(item2);
			}
			setStoryPic.Init(itembg, itemSafe, bindStoryPicAddBtnList, bindStoryList, isTCardList: true);
			// Selects the first entry when there is one; when this changes the selection, the
			// SelectionChanged handler loads it into the editors.
			if (dlcStory.Items.Count > 0)
			{
				dlcStory.SelectedIndex = 0;
			}
		}

		/// <summary>
		/// Lays out up to 20 entries in a grid of Column columns. Example: Column 4, SpanCol 100,
		/// SpanRow 50, ButtonEx at (10,20): entry 5 sits at col 1, row 1, so its button is at
		/// (110,70) and its name at (110+N_x, 70+N_y).
		/// </summary>
		private void InitBackStoryBtn(int selectIndex)
		{
			bindStoryPicAddBtnList.Clear();
			int col = 0;
			int row = 0;
			Point pointNext = new Point(0.0, 0.0);
			Point point = new Point(0.0, 0.0);
			if (selectIndex < 0)
			{
				selectIndex = 0;
			}
			int count = dataStory.BStory.Count;
			if (count > 20)
			{
				count = 20;
			}
			for (int i = 0; i < count; i++)
			{
				pointNext = GetStartStoryXY(col, row);
				point = GetStartStoryBackXY(col, row);
				col++;
				// With Column 0 or less this test is true after every entry, so each entry starts
				// a new row in column 0.
				if (col >= dataStory.Column)
				{
					col = 0;
					row++;
				}
				// With an invalid ButtonEx index no per-entry item is added at all, including
				// pictures and messages.
				if (dataStory.ButtonEx.Index >= 0 && dataStory.ButtonEx.Index < GetSystemData().Buttons.Count)
				{
					BindItem item = new BindItem(BindType.Image, "Button\\" + ((GetSystemData().Buttons[dataStory.ButtonEx.Index].NoneImage == null) ? "" : GetSystemData().Buttons[dataStory.ButtonEx.Index].NoneImage.name), pointNext)
					{
						ZIndex = -3
					};
					bindStoryPicAddBtnList.Add(item);
					// The "StoryName"+i tag is what txtStoryName_TextChanged passes to ChangeText
					// to update this text.
					BindItem item2 = new BindItem(BindType.Text, string.IsNullOrEmpty(dataStory.BStory[i].Name) ? "" : dataStory.BStory[i].Name, new Point(point.X, point.Y), txtStoryName, null, null, "StoryName" + i.ToString())
					{
						ZIndex = -2
					};
					bindStoryPicAddBtnList.Add(item2);
					if (dataStory.IsPic)
					{
						// Every entry picture shares the point (P_x,P_y) and is tagged with its
						// index; ChangeImgSource is given that index through GetStoryIndex.
						Point point2 = new Point(dataStory.P_x, dataStory.P_y);
						BindItem item3 = new BindItem(BindType.Image, "Background\\" + ((dataStory.BStory[i].BitmapPath == null) ? "" : dataStory.BStory[i].BitmapPath.name), point2, txtBtnStoryPic, null, null, i)
						{
							ZIndex = -1
						};
						bindStoryList.Add(item3);
					}
					// Only the selected entry's message is placed in the preview.
					if (dataStory.IsMsg && selectIndex == i)
					{
						Point point3 = new Point(dataStory.X, dataStory.Y);
						BindItem item4 = new BindItem(BindType.Text, string.IsNullOrEmpty(dataStory.BStory[i].Message) ? "" : dataStory.BStory[i].Message, point3, txtStoryMessage, null, null, "StoryMessage" + i.ToString())
						{
							ZIndex = -2
						};
						bindStoryList.Add(item4);
					}
				}
			}
		}

		private Point GetStartStoryXY(int col, int row)
		{
			int x = dataStory.ButtonEx.X + dataStory.SpanCol * col;
			int y = dataStory.ButtonEx.Y + dataStory.SpanRow * row;
			return new Point(x, y);
		}

		/// <summary>
		/// Same cell position as GetStartStoryXY, shifted by (N_x,N_y) for the name text.
		/// </summary>
		private Point GetStartStoryBackXY(int col, int row)
		{
			int x = dataStory.ButtonEx.X + dataStory.SpanCol * col + dataStory.N_x;
			int y = dataStory.ButtonEx.Y + dataStory.SpanRow * row + dataStory.N_y;
			return new Point(x, y);
		}

		/// <summary>
		/// Finds the entry by Equals. It returns 0 when the entry is not found or the list is
		/// empty, which cannot be told apart from the first entry.
		/// </summary>
		private int GetStoryIndex(StoryItem ci)
		{
			if (dataStory.BStory != null && dataStory.BStory.Count > 0)
			{
				for (int i = 0; i < dataStory.BStory.Count; i++)
				{
					if (dataStory.BStory[i].Equals(ci))
					{
						return i;
					}
				}
			}
			return 0;
		}

		private void InitSetPic()
		{
			// Example: grid height 450 and screen height 720 give a zoom of 0.625.
			zoomStory = (float)gridStoryImg.Height / GlobalTempVar.Pdata.Screen_hash.Height;
			// Continuing: grid width 800 and screen width 800 give a scaled width of 500, so the
			// offset is (800-500)/2 = 150.
			d_x_Story = (gridStoryImg.Width - (double)GlobalTempVar.Pdata.Screen_hash.Width * zoomStory) / 2.0;
			// A scaled screen wider than the grid would give a negative offset, so it is clamped
			// to 0.
			d_x_Story = ((d_x_Story < 0.0) ? 0.0 : d_x_Story);
			// The preview is created only once; later calls just recompute the zoom and offset.
			if (setStoryPic == null)
			{
				setStoryPic = new SystemSetPic();
				setStoryPic.IsDialogParent = false;
				setStoryPic.Name = "setPic";
				// For screen widths 540 and 800 the preview takes the scaled screen size and is
				// shifted by the offset. For other widths it fills the whole grid.
				if (GlobalTempVar.Pdata.Screen_hash.Width == 540 || GlobalTempVar.Pdata.Screen_hash.Width == 800)
				{
					setStoryPic.Width = (double)GlobalTempVar.Pdata.Screen_hash.Width * zoomStory;
					setStoryPic.Height = gridStoryImg.Height;
					Canvas.SetLeft(setStoryPic, d_x_Story);
				}
				else
				{
					setStoryPic.Width = gridStoryImg.Width;
					setStoryPic.Height = gridStoryImg.Height;
				}
				setStoryPic.Margin = new Thickness(0.0, 0.0, 0.0, 0.0);
				setStoryPic.IsCanMoveGroup = true;
				gridStoryImg.Children.Add(setStoryPic);
			}
		}

		private SystemData GetSystemDataCGBGM()
		{
			return GetSystemData();
		}

		private void ShowStoryUI()
		{
			// The dialog edits a deep copy, so cancelling leaves dataStory untouched.
			StoryUI storyUI = new StoryUI((StoryAppreciateModel)AvgMaker_Editor_WPF.Root.ProjectClass.DeepCopy(dataStory));
			storyUI.GetSystemData += GetSystemDataCGBGM;
			storyUI.ShowDialog();
			if (storyUI.IsOK)
			{
				dataStory = storyUI.dataStory;
				DataListItem dataListItem = dlcStory.SelectedItem as DataListItem;
				if (dataListItem != null)
				{
					StoryItem ci = dataListItem.ItemTag as StoryItem;
					if (ci != null)
					{
						// Refreshes the selected entry's picture before InitStory rebuilds the
						// preview lists.
						setStoryPic.ChangeImgSource(txtBtnStoryPic, null, "", GetStoryIndex(ci));
					}
				}
				InitStory();
			}
		}

		private void dlcStory_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// Selection changes raised before the control is loaded are ignored;
			// UserControl_Loaded then calls InitStory.
			if (!base.IsLoaded)
			{
				return;
			}
			e.Handled = true;
			DataListItem dataListItem = dlcStory.SelectedItem as DataListItem;
			if (dataListItem != null)
			{
				StoryItem storyItem = dataListItem.ItemTag as StoryItem;
				if (storyItem != null)
				{
					txtStoryName.Text = storyItem.Name;
					txtStoryMessage.Text = storyItem.Message;
					txtBtnStoryPic.SetText((storyItem.BitmapPath == null) ? "" : storyItem.BitmapPath.name);
					txtBtnStory.InitTextButton(storyItem.StoryId);
					imgStory.Source = ImageClass.LoadBitmapSource(GlobalTempVar.ProjectPath + "\\Graphics\\System\\" + ((storyItem.BitmapPath == null) ? "" : storyItem.BitmapPath.name));
					// The returns array is created on first use with two slots. Slot 0 holds the
					// full picture path and is read back in txtBtnStoryPic_SetOver.
					if (txtBtnStoryPic.returns == null)
					{
						txtBtnStoryPic.returns = new string[2];
					}
					txtBtnStoryPic.returns[0] = GlobalTempVar.ProjectPath + "\\Graphics\\System\\" + ((storyItem.BitmapPath == null) ? "" : storyItem.BitmapPath.name);
					// Rebuilds the entry items so the message item belongs to the newly selected
					// entry.
					InitBackStoryBtn(dlcStory.SelectedIndex);
					setStoryPic.ChangeImgSource(txtBtnStoryPic, null, "", GetStoryIndex(storyItem));
					setStoryPic.ChangeMessageText("StoryMessage", storyItem.Message);
					ShowStoryPic(storyItem.StoryId);
					// The radio buttons mirror IsSaveVar. Setting them raises their
					// Checked/Unchecked handlers, which write the same value back.
					if (storyItem.IsSaveVar)
					{
						rbReLoad.IsChecked = true;
						rbNoReLoad.IsChecked = false;
					}
					else
					{
						rbReLoad.IsChecked = false;
						rbNoReLoad.IsChecked = true;
					}
				}
			}
		}

		private void btnStoryMax_Click(object sender, RoutedEventArgs e)
		{
			// The old count is kept so the difference can be applied. Example: 8 entries changed
			// to 5 removes the last 3; changed to 10 appends 2 empty entries.
			int count = dataStory.BStory.Count;
			ChangeMaxWindow changeMaxWindow = new ChangeMaxWindow(dataStory.BStory.Count);
			if (changeMaxWindow.ShowDialog() == true)
			{
				if (changeMaxWindow.ChangedCount > count)
				{
					for (int i = 0; i < changeMaxWindow.ChangedCount - count; i++)
					{
						dataStory.BStory.Add(new StoryItem("", 0, "", ""));
					}
				}
				else if (changeMaxWindow.ChangedCount < count)
				{
					for (int j = 0; j < count - changeMaxWindow.ChangedCount; j++)
					{
						dataStory.BStory.RemoveAt(dataStory.BStory.Count - 1);
					}
				}
				InitStory();
			}
		}

		private void txtStoryName_TextChanged(object sender, TextChangedEventArgs e)
		{
			if (!base.IsLoaded)
			{
				return;
			}
			DataListItem dataListItem = dlcStory.SelectedItem as DataListItem;
			if (dataListItem != null)
			{
				// The list label is the 1-based index padded to three digits: the third entry
				// named Intro shows as "003 : Intro". The label keeps untrimmed text, while Name
				// is stored trimmed.
				dataListItem.ItemName = $"{dlcStory.SelectedIndex + 1:D3}" + " : " + txtStoryName.Text;
				StoryItem storyItem = dataListItem.ItemTag as StoryItem;
				if (storyItem != null)
				{
					storyItem.Name = txtStoryName.Text.Trim();
					setStoryPic.ChangeText("StoryName" + dlcStory.SelectedIndex, storyItem.Name);
				}
			}
		}

		private void txtBtnStory_SetOver(object sender, EventArgs e)
		{
			DataListItem dataListItem = dlcStory.SelectedItem as DataListItem;
			if (dataListItem != null)
			{
				StoryItem storyItem = dataListItem.ItemTag as StoryItem;
				if (storyItem != null)
				{
					storyItem.StoryId = Convert.ToInt32(txtBtnStory.returns[0]);
					ShowStoryPic(storyItem.StoryId);
				}
			}
		}

		/// <summary>
		/// Used only when no picture is set for the entry. It finds the map node for storyId in the
		/// first map list and builds a thumbnail from its BaseList. A missing node clears the
		/// image, and a null BaseList leaves it unchanged.
		/// </summary>
		private void ShowStoryPic(int storyId)
		{
			if (string.IsNullOrEmpty(txtBtnStoryPic.Content?.ToString() ?? ""))
			{
				MapNode mapNode = AvgMaker_Editor_WPF.Root.TreeClass.FindNode(GlobalTempVar.mainMapList[0], storyId);
				if (mapNode == null)
				{
					imgStory.Source = null;
				}
				else if (mapNode.BaseList != null)
				{
					if (mapNode.BaseList.Count == 0)
					{
						imgStory.Source = null;
						return;
					}
					// Lists longer than 5 pass 5, shorter ones pass Count-1. Example: 3 items pass
					// 2, and 9 items pass 5.
					int number = ((mapNode.BaseList.Count > 5) ? 5 : (mapNode.BaseList.Count - 1));
					imgStory.Source = EventTempClass.GetBitImgArr(mapNode.BaseList, (number < 15) ? number : 15, (int)imgStory.Width, (int)imgStory.Height);
				}
			}
		}

		private void txtBtnStoryPic_SetOver(object sender, EventArgs e)
		{
			DataListItem dataListItem = dlcStory.SelectedItem as DataListItem;
			if (dataListItem != null)
			{
				StoryItem storyItem = dataListItem.ItemTag as StoryItem;
				if (storyItem != null)
				{
					imgStory.Source = ImageClass.LoadBitmapSource(txtBtnStoryPic.returns[0]);
					// Stores the chosen picture as a FileName built from its UI folder and its
					// path relative to the project folder.
					storyItem.BitmapPath = new FileName(AvgMaker_Editor_WPF.Root.EventNewClass.GetUIFrom(txtBtnStoryPic.returns[0]), RENVALOR.FileClass.GetSubFileName(txtBtnStoryPic.returns[0], GlobalTempVar.ProjectPath));
					setStoryPic.ChangeImgSource(txtBtnStoryPic, null, "", GetStoryIndex(storyItem));
				}
			}
		}

		private void txtStoryMessage_TextChanged(object sender, TextChangedEventArgs e)
		{
			if (!base.IsLoaded)
			{
				return;
			}
			DataListItem dataListItem = dlcStory.SelectedItem as DataListItem;
			if (dataListItem != null)
			{
				StoryItem storyItem = dataListItem.ItemTag as StoryItem;
				if (storyItem != null)
				{
					storyItem.Message = txtStoryMessage.Text.Trim();
					setStoryPic.ChangeMessageText("StoryMessage", storyItem.Message);
				}
			}
		}

		private void btnStorySet_Click(object sender, RoutedEventArgs e)
		{
			ShowStoryUI();
			// The log entry is written after the dialog closes, whether it was confirmed or
			// cancelled.
			LogClass.AddLog(LogClass.OperationType.编辑, "设置", "Story界面设置");
		}

		private void btnStoryPre_Click(object sender, RoutedEventArgs e)
		{
			setStoryPic.PreviewThis(null);
		}

		private void UserControl_Loaded(object sender, RoutedEventArgs e)
		{
			InitStory();
		}

		private void rbReLoad_Checked(object sender, RoutedEventArgs e)
		{
			SetIsSaveVar();
		}

		private void rbReLoad_Unchecked(object sender, RoutedEventArgs e)
		{
			SetIsSaveVar();
		}

		private void rbNoReLoad_Checked(object sender, RoutedEventArgs e)
		{
			SetIsSaveVar();
		}

		private void rbNoReLoad_Unchecked(object sender, RoutedEventArgs e)
		{
			SetIsSaveVar();
		}

		private void SetIsSaveVar()
		{
			DataListItem dataListItem = dlcStory.SelectedItem as DataListItem;
			if (dataListItem != null)
			{
				StoryItem storyItem = dataListItem.ItemTag as StoryItem;
				if (storyItem != null)
				{
					// The flag follows rbReLoad alone; rbNoReLoad is its complement in the UI.
					storyItem.IsSaveVar = rbReLoad.IsChecked.Value;
				}
			}
		}

		private void CommandBindingDelete_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = true;
		}

		/// <summary>
		/// Deleting resets the slot to a new StoryItem instead of removing it, so the entry count
		/// never changes.
		/// </summary>
		private void Delete_Click(object sender, ExecutedRoutedEventArgs e)
		{
			if (dlcStory.SelectedItem != null)
			{
				dataStory.BStory[dlcStory.SelectedIndex] = new StoryItem();
				dlcStory.InitList(dataStory.BStory);
			}
		}

		private void CommandBindingPaste_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			// Paste stays disabled until copy or cut has filled tempStory.
			if (tempStory != null)
			{
				e.CanExecute = true;
			}
		}

		/// <summary>
		/// The clipboard is deep-copied, so it can be pasted again. With nothing selected, it only
		/// selects index 0 and rebuilds without pasting.
		/// </summary>
		private void Paste_Click(object sender, ExecutedRoutedEventArgs e)
		{
			if (tempStory != null)
			{
				int selectedIndex = 0;
				if (dlcStory.SelectedItem != null)
				{
					selectedIndex = dlcStory.SelectedIndex;
					dataStory.BStory[dlcStory.SelectedIndex] = (StoryItem)AvgMaker_Editor_WPF.Root.ProjectClass.DeepCopy(tempStory);
					dlcStory.InitList(dataStory.BStory);
				}
				dlcStory.SelectedIndex = selectedIndex;
				InitStory();
			}
		}

		private void CommandBindingCut_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = true;
		}

		/// <summary>
		/// Cut stores a deep copy, blanks the slot and keeps the same entry selected before
		/// rebuilding the preview.
		/// </summary>
		private void Cut_Click(object sender, ExecutedRoutedEventArgs e)
		{
			if (dlcStory.SelectedItem != null)
			{
				int selectedIndex = 0;
				tempStory = (StoryItem)AvgMaker_Editor_WPF.Root.ProjectClass.DeepCopy(dataStory.BStory[dlcStory.SelectedIndex]);
				dataStory.BStory[dlcStory.SelectedIndex] = new StoryItem();
				selectedIndex = dlcStory.SelectedIndex;
				dlcStory.InitList(dataStory.BStory);
				dlcStory.SelectedIndex = selectedIndex;
				InitStory();
			}
		}

		private void CommandBindingCopy_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = true;
		}

		private void Copy_Click(object sender, ExecutedRoutedEventArgs e)
		{
			if (dlcStory.SelectedItem != null)
			{
				// A deep copy, so later edits to the entry do not change the clipboard.
				tempStory = (StoryItem)AvgMaker_Editor_WPF.Root.ProjectClass.DeepCopy(dataStory.BStory[dlcStory.SelectedIndex]);
			}
		}
	}
}
