/*
 * A WPF control for editing a list of AvgButton entries, each with a name, a normal image
 * (NoneImage) and a hover image (MoveImage). Update stores the caller's list by reference, so
 * every edit made here changes that list directly, and then Init fills dlcList from it. Selecting
 * an item loads its name, its image paths and three previews; imgLoad switches between the two
 * images on mouse move and mouse leave. Cut, Copy, Paste and Delete act on the selected slot
 * through the tempButton clipboard, and btnUpdateMax grows or shrinks the list at its end.
 */
using BrineLin;
using MELSAREL.AvgMaker.DataStructure;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using AvgMaker_Editor_WPF.Root;
using MELSAREL.AvgMaker.CommonUI;
using MELSAREL.AvgMaker.CommonUI.Root;
using GlobalObject = MELSAREL.AvgMaker.DataStructure.GlobalObject;




namespace AvgMaker_Editor_WPF.Dialog.SystemGameWinControl
{
    /// <summary>
    /// PicItem.xaml 的交互逻辑
    /// </summary>
    public partial class PicItem : UserControl
    {
        /// <summary>
        /// Shared with the caller after Update; the edit handlers and commands all change this list
        /// in place and never replace it.
        /// </summary>
        private List<AvgButton> avgBtnList;
        /// <summary>
        /// Clipboard filled by Cut and Copy with a deep copy, so later edits to the source slot do
        /// not change it.
        /// </summary>
        private AvgButton tempButton;
        public PicItem()
        {
            InitializeComponent();
            avgBtnList = new List<AvgButton>();
        }
        public void Update(List<AvgButton> avgList)
        {
            this.avgBtnList = avgList;
            Init();
        }
        public void Init()
        {
            dlcList.InitList(avgBtnList);
            if (dlcList.Items.Count > 0)
            {
                // With more than two items the third is selected, otherwise the first; e.g. 5
                // items select index 2 and 2 items select index 0.
                dlcList.SelectedIndex = dlcList.Items.Count > 2 ? 2 : 0;
            }
        }
        private void IsEnabled(bool isEnabled)
        {
            this.txtName.IsEnabled = isEnabled;
            this.txtBtnNoPic.IsEnabled = isEnabled;
            this.txtBtnClickPic.IsEnabled = isEnabled;
        }

        private void dlcList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            e.Handled = true;
            bool isEnabled = true;
            // Index 0 and no selection (-1) disable the three edit fields, but the first entry's
            // values are still shown below.
            if (dlcList.SelectedIndex <= 0)
            {
                isEnabled = false;
            }
            IsEnabled(isEnabled);
            if (dlcList.SelectedItem != null)
            {
                // The list items must be DataListItem objects whose ItemTag holds an AvgButton.
                var tag = ((DataListItem)dlcList.SelectedItem).ItemTag;
                AvgButton data = (AvgButton)tag;
                if (data != null)
                {
                    this.txtName.Text = data.Name;
                    this.txtBtnNoPic.SetText(data.NoneImage == null ? "" : data.NoneImage.name);
                    this.txtBtnClickPic.SetText(data.MoveImage == null ? "" : data.MoveImage.name);
                    // Preview path is ProjectPath plus the Graphics\Button folder plus the stored
                    // name; a null image adds an empty name, and SetPicture clears the Image
                    // whenever the loader returns null.
                    SetPicture(this.imgNoClick, ImageClass.LoadBitmapSource(GlobalObject.GlobalTempVar.ProjectPath + "\\Graphics\\\\Button\\\\" + (data.NoneImage == null ? "" : data.NoneImage.name)));
                    SetPicture(this.imgClick, ImageClass.LoadBitmapSource(GlobalObject.GlobalTempVar.ProjectPath + "\\Graphics\\\\Button\\\\" + (data.MoveImage == null ? "" : data.MoveImage.name)));
                    // imgLoad is the hover preview and starts out showing the normal image.
                    SetPicture(this.imgLoad, ImageClass.LoadBitmapSource(GlobalObject.GlobalTempVar.ProjectPath + "\\Graphics\\\\Button\\\\" + (data.NoneImage == null ? "" : data.NoneImage.name)));
                }
            }
        }

        private void imgLoad_MouseMove(object sender, MouseEventArgs e)
        {
            // Swaps in the hover image only if one is loaded; otherwise the normal image stays.
            if (imgClick.Source != null)
            {
                imgLoad.Source = imgClick.Source;
            }
        }

        private void imgLoad_MouseLeave(object sender, MouseEventArgs e)
        {
            // Restores the normal image once the pointer leaves the preview.
            imgLoad.Source = imgNoClick.Source;
        }
        private AvgButton GetSelectButton()
        {
            // Needs an item to be selected, because SelectedItem is cast and dereferenced without
            // a null check.
            var tag = ((DataListItem)dlcList.SelectedItem).ItemTag;
            return  (AvgButton)tag;

        }

        private void txtBtnNoPic_SetOver(object sender, EventArgs e)
        {
            var data = GetSelectButton();
            if (data != null)
            {
                // Stores a FileName whose type comes from EventNewClass.GetUIFrom and whose name
                // is the chosen path made relative to ProjectPath; imgNoClick loads from the full
                // path, while imgLoad reloads from the stored name under Graphics\Button.
                data.NoneImage = new FileName(EventNewClass.GetUIFrom(this.txtBtnNoPic.TextEX), RENVALOR.FileClass.GetSubFileName(this.txtBtnNoPic.TextEX, GlobalObject.GlobalTempVar.ProjectPath));
                SetPicture(this.imgNoClick, ImageClass.LoadBitmapSource(this.txtBtnNoPic.TextEX));
                SetPicture(this.imgLoad, ImageClass.LoadBitmapSource(GlobalObject.GlobalTempVar.ProjectPath + "\\Graphics\\\\Button\\\\" + (data.NoneImage == null ? "" : data.NoneImage.name)));
            }
        }

        private void txtBtnClickPic_SetOver(object sender, EventArgs e)
        {
            var data = GetSelectButton();
            if (data != null)
            {
                // Same steps as the normal image; imgLoad is still reset to the normal image,
                // because the hover image is shown only while the pointer is over it.
                data.MoveImage = new FileName(EventNewClass.GetUIFrom(this.txtBtnClickPic.TextEX), RENVALOR.FileClass.GetSubFileName(this.txtBtnClickPic.TextEX, GlobalObject.GlobalTempVar.ProjectPath));
                SetPicture(this.imgClick, ImageClass.LoadBitmapSource(this.txtBtnClickPic.TextEX));
                SetPicture(this.imgLoad, ImageClass.LoadBitmapSource(GlobalObject.GlobalTempVar.ProjectPath + "\\Graphics\\\\Button\\\\" + (data.NoneImage == null ? "" : data.NoneImage.name)));
            }
        }

        private void txtName_TextChanged(object sender, TextChangedEventArgs e)
        {
            var item = (DataListItem)dlcList.SelectedItem;
            if (item != null)
            {
                // Label is the 1-based index padded to three digits; e.g. index 4 with name
                // "Start" gives "005 : Start". The name is also written back to the tagged
                // AvgButton.
                item.ItemName = $"{dlcList.SelectedIndex + 1:D3}" + " : " + this.txtName.Text;
                ((AvgButton)item.ItemTag).Name = this.txtName.Text;
            }
        }

        private void btnUpdateMax_Click(object sender, RoutedEventArgs e)
        {

            // The count is captured before the dialog so the difference decides how many entries
            // to add or remove.
            var tCount = avgBtnList.Count;
            var changeMax = new ChangeMaxWindow(avgBtnList.Count);
            var result = changeMax.ShowDialog();
            if (result == true)
            {
                if (changeMax.ChangedCount > tCount)
                {
                    for (int i = 0; i < changeMax.ChangedCount - tCount; i++)
                    {
                        // Each new entry is blank: two empty FileName values, an empty name and
                        // zero for both numbers.
                        avgBtnList.Add(new AvgButton(new FileName[] { new FileName(FileName.typeF.空, ""), new FileName(FileName.typeF.空, "") }, "", 0, 0));
                    }
                }
                else if (changeMax.ChangedCount < tCount)
                {
                    for (int i = 0; i < tCount - changeMax.ChangedCount; i++)
                    {
                        // Entries are removed from the end so earlier slots keep their data; e.g.
                        // going from 10 to 7 drops the last three.
                        avgBtnList.RemoveAt(avgBtnList.Count - 1);
                    }
                }
                // Rebuilds the list, which resets the selection to index 2 or 0.
                Init();
            }
        }

        /// <summary>
        /// 设置图片部分
        /// </summary>
        public void SetPicture(Image image, BitmapImage bi)
        {
            //设置图片
            if (bi == null)
            {
                image.Source = null;
                return;
            }
            // An image wider than 225 or taller than 115 is boxed to 225x115 and scaled uniformly;
            // e.g. 450x100 shows as 225x50. Smaller images keep their pixel size.
            if (bi.PixelWidth > 225 || bi.PixelHeight > 115)
            {
                image.Width = 225;
                image.Height = 115;
                image.Stretch = Stretch.Uniform;
            }
            else
            {
                image.Width = bi.PixelWidth;
                image.Height = bi.PixelHeight;
                image.Stretch = Stretch.Uniform;
            }
            image.Source = bi;
        }
        // 删除
        private void Delete_Click(object sender, ExecutedRoutedEventArgs e)
        {
            // 删除
            if (dlcList.SelectedIndex < 0 || dlcList.SelectedIndex > avgBtnList.Count - 1)
            {
                // Rejects no selection (-1) and any index past the end of the list.
                return;
            }
            // Delete blanks the slot instead of removing it, so the count and numbering stay the
            // same; the same index is selected again after the rebuild.
            avgBtnList[dlcList.SelectedIndex] = new AvgButton(new FileName[] { new FileName(FileName.typeF.空, ""), new FileName(FileName.typeF.空, "") }, "", 0, 0);
            var selectIndex = dlcList.SelectedIndex;
            dlcList.InitList(avgBtnList);
            dlcList.SelectedIndex = selectIndex;

        }
        private void Paste_Click(object sender, ExecutedRoutedEventArgs e)
        {
            // 粘贴
            if (tempButton == null)
            {
                return;
            }


            int lastIndex = 0;
            if (dlcList.SelectedIndex < 0 || dlcList.SelectedIndex > avgBtnList.Count - 1)
            {
                return;
            }

            // A fresh deep copy is pasted each time, so pasting into two slots gives them separate
            // objects.
            avgBtnList[dlcList.SelectedIndex] = (AvgButton)ProjectClass.DeepCopy(tempButton);
            lastIndex = dlcList.SelectedIndex;
            dlcList.InitList(avgBtnList);
            dlcList.SelectedIndex = lastIndex;
        }
        private void Cut_Click(object sender, ExecutedRoutedEventArgs e)
        {
            // 剪切
            int selectIndex = 0;
            if (dlcList.SelectedIndex < 0 || dlcList.SelectedIndex > avgBtnList.Count - 1)
            {
                return;
            }
            // Cut is a copy into the clipboard followed by blanking the slot the same way Delete
            // does.
            tempButton = (AvgButton)ProjectClass.DeepCopy(avgBtnList[dlcList.SelectedIndex]);
            avgBtnList[dlcList.SelectedIndex] = new AvgButton(new FileName[] { new FileName(FileName.typeF.空, ""), new FileName(FileName.typeF.空, "") }, "", 0, 0);
            selectIndex = dlcList.SelectedIndex;
            dlcList.InitList(avgBtnList);
            dlcList.SelectedIndex = selectIndex;

        }
        private void Copy_Click(object sender, ExecutedRoutedEventArgs e)
        {
            if (dlcList.SelectedIndex < 0 || dlcList.SelectedIndex > avgBtnList.Count - 1)
            {
                return;
            }
            // 复制
            if (dlcList.SelectedItem != null)
            {
                // Copy leaves the list unchanged, so no rebuild is needed.
                tempButton = (AvgButton)ProjectClass.DeepCopy(avgBtnList[dlcList.SelectedIndex]);
            }
        }

        private void CommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // This handler and the two after CanExecute_1 always allow their commands.
            e.CanExecute = true;
        }

        private void CommandBinding_CanExecute_1(object sender, CanExecuteRoutedEventArgs e)
        {
            // CanExecute stays false until Cut or Copy has filled tempButton.
            if (this.tempButton != null)
            {
                e.CanExecute = true;
            }
        }

        private void CommandBinding_CanExecute_2(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void CommandBinding_CanExecute_3(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
    }
}
