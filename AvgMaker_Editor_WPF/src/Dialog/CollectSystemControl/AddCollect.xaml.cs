/*
 * A dialog that creates one collect entry for the collect system model passed to its constructor.
 * On OK it validates the name and the chosen button. It then fills appCollectAppreciate with a new
 * index, the trimmed name and a button index whose position comes from the model's existing
 * entries. It also adds a type-specific payload built from the project's global system buttons.
 * Setting DialogResult true closes the dialog and signals the caller to read appCollectAppreciate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

using MELSAREL.AvgMaker.CommonUI;
using MELSAREL.AvgMaker.CommonUI.Root;
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.DataStructure.CydeZa.GameSystemData;
using MELSAREL.AvgMaker.DataStructure.CydeZa.GameSystemData.BGMData;
using MELSAREL.AvgMaker.DataStructure.CydeZa.GameSystemData.CGData;
using MELSAREL.AvgMaker.DataStructure.CydeZa.GameSystemData.StoryData;
using MELSAREL.AvgMaker.DataStructure.CydeZa.CollectClass;
using MELSAREL.MessageBox;
using GlobalObject = MELSAREL.AvgMaker.DataStructure.GlobalObject;

namespace AvgMaker_Editor_WPF.Dialog.CollectSystemControl
{
    public partial class AddCollect : BaseWindow
    {
        //Logical declare Start
        
        private CollectSystemModel csmModel;
        /// <summary>
        /// The result object, which the caller reads after DialogResult is true. On cancel or
        /// failed validation OK never writes to it, so it stays a fresh, empty model.
        /// </summary>
        public CollectAppreciateModel appCollectAppreciate = new CollectAppreciateModel();
        //Logical declare End

        #region InitControl()
        public AddCollect(CollectSystemModel model)
        {
            InitializeComponent();
            this.csmModel = model;
        }
        #endregion

        #region ˢ䰴ť
        private void txtBtnButton_SetOver(object sender, EventArgs e)
        {
            
        }
        #endregion

        #region btnOk_Click
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // On failure IsCheckTrue has already shown a message, and the dialog stays open.
            if (IsCheckTrue())
            {
                appCollectAppreciate.CollectIndex = CollectSystemClass.GetNewCollectIndex(csmModel);
                appCollectAppreciate.CollectName = txtName.Text.Trim();
                // The picker's first returned value becomes the first AvgButtonIndex component,
                // while GetButtonX supplies the grid position.
                int tmpX = Convert.ToInt32(txtBtnButton.returns[0]);
                int tmpY = 0;
                // tmpY is passed by ref so that one call yields both coordinates.
                int tmpCollectX = GetButtonX(ref tmpY);
                appCollectAppreciate.CollectButton = new AvgButtonIndex(tmpX, tmpCollectX, tmpY);
                // The three checks are independent ifs. If no radio button is checked, CollectType
                // and CollectBase keep whatever they held.
                if (rbCG.IsChecked == true)
                {
                    appCollectAppreciate.CollectType = CollectTypeEnum.CG_Pic;
                    // CG passes 23, while BGM and Story pass 24. GetAvgButton uses its
                    // argument for the first button of the pair.
                    CGAppreciate model = new CGAppreciate(GetAvgButton(23));
                    appCollectAppreciate.CollectBase = model;
                }
                if (rbBGM.IsChecked == true)
                {
                    appCollectAppreciate.CollectType = CollectTypeEnum.Music;
                    BGMAppreciate model = new BGMAppreciate(GetAvgButton(24));
                    appCollectAppreciate.CollectBase = model;
                }
                if (rbStory.IsChecked == true)
                {
                    appCollectAppreciate.CollectType = CollectTypeEnum.Story;
                    StoryAppreciateModel model = new StoryAppreciateModel(GetAvgButton(24));
                    appCollectAppreciate.CollectBase = model;
                }
                this.DialogResult = true;
            }
        }

        /// <summary>
        /// Places the new button after the existing non-快捷选项 entries. It returns 0 and leaves y
        /// untouched when there is no model, the list is empty, or IsFree is set. Max X and max Y
        /// are taken independently over all entries. Example in row layout with entries at X 0 and
        /// 100, max Y 50 and Spacing 20: the result is X 120 and Y 50.
        /// </summary>
        private int GetButtonX(ref int y)
        {
            if (this.csmModel != null && csmModel.CamList != null && csmModel.CamList.Count > 0 && !csmModel.IsFree)
            {
                if (this.csmModel.IsRow)
                {
                    int tmpReturn1 = 0;
                    // Entries of type 快捷选项 take no part in the grid, so they are left out when
                    // finding the furthest button.
                    List<CollectAppreciateModel> list1 = csmModel.CamList.Where(t => t.CollectType != CollectTypeEnum.快捷选项).ToList();
                    if (list1 != null && list1.Count > 0)
                    {
                        y = csmModel.CamList.Where(t => t.CollectType != CollectTypeEnum.快捷选项).Max(t => t.CollectButton.Y);
                        tmpReturn1 = list1.Max(t => t.CollectButton.X);
                    }
                    else
                    {
                        // Only 快捷选项 entries exist, so the first real button starts at Y 0. In row
                        // layout X still gets Spacing added.
                        y = 0;
                    }
                    return tmpReturn1 + csmModel.Spacing;
                }
                else
                {
                    int tmpReturn2 = 0;
                    List<CollectAppreciateModel> list2 = csmModel.CamList.Where(t => t.CollectType != CollectTypeEnum.快捷选项).ToList();
                    if (list2 != null && list2.Count > 0)
                    {
                        // Column layout grows downward instead. With the same numbers it gives Y
                        // 70 and X 100, and X gets no Spacing here.
                        y = csmModel.CamList.Where(t => t.CollectType != CollectTypeEnum.快捷选项).Max(t => t.CollectButton.Y) + csmModel.Spacing;
                        tmpReturn2 = list2.Max(t => t.CollectButton.X);
                    }
                    else
                    {
                        y = 0;
                    }
                    return tmpReturn2;
                }
            }
            return 0;
        }

        /// <summary>
        /// Builds two buttons from the system button at index and system button 15. The second one is offset by 8 in X and
        /// 54 in Y from button 15's stored position.
        /// </summary>
        private AvgButton[] GetAvgButton(int index)
        {
            // The global Buttons list must hold entries at both index and 15. Each button takes
            // that entry's none and move images, name and position.
            AvgButton[] btns = new AvgButton[2];
            btns[0] = new AvgButton(
                 new FileName[] { GlobalObject.GlobalTempVar.Pdata.System.Buttons[index].NoneImage, GlobalObject.GlobalTempVar.Pdata.System.Buttons[index].MoveImage },
                 GlobalObject.GlobalTempVar.Pdata.System.Buttons[index].Name, GlobalObject.GlobalTempVar.Pdata.System.Buttons[index].X,
                 GlobalObject.GlobalTempVar.Pdata.System.Buttons[index].Y);
            btns[1] = new AvgButton(
                 new FileName[] { GlobalObject.GlobalTempVar.Pdata.System.Buttons[15].NoneImage, GlobalObject.GlobalTempVar.Pdata.System.Buttons[15].MoveImage },
                 GlobalObject.GlobalTempVar.Pdata.System.Buttons[15].Name, GlobalObject.GlobalTempVar.Pdata.System.Buttons[15].X + 8,
                 GlobalObject.GlobalTempVar.Pdata.System.Buttons[15].Y + 54);
            return btns;
        }
        #endregion

        /// <summary>
        /// Validation stops at the first failure: each failing check shows a modal message and
        /// returns false. A null button Content counts as empty, which means no button was chosen.
        /// </summary>
        private bool IsCheckTrue()
        {
            if (txtName.Text.Length < 1)
            {
                MessageBoxEx win = new MessageBoxEx(LangClass.GetResourceByKey("NEW_XINJIANGONGCHENG"), LangClass.GetResourceByKey("COMMON_LIUDINGTISHI"), LangClass.GetResourceByKey("DIALOG_JIEMIANMINGCHENGBUNENGWEIKONG"), 1, 3, false, "", "", "", false, false);
                win.ShowDialog();
                return false;
            }
            if (string.IsNullOrEmpty((txtBtnButton.Content == null) ? "" : txtBtnButton.Content.ToString()))
            {
                MessageBoxEx win2 = new MessageBoxEx(LangClass.GetResourceByKey("NEW_XINJIANGONGCHENG"), LangClass.GetResourceByKey("COMMON_LIUDINGTISHI"), LangClass.GetResourceByKey("DIALOG_QINGXUANZEANNIU"), 1, 3, false, "", "", "", false, false);
                win2.ShowDialog();
                return false;
            }
            return true;
        }

        private void btnQuXiao_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        /// <summary>
        /// The length checked is the text already in the box, before the incoming input, measured
        /// in bytes of the system default encoding. At 29 bytes one more input still goes through,
        /// and from 30 bytes on further typing is blocked.
        /// </summary>
        private void txtName_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            String t = this.txtName.Text.Trim();
            if (System.Text.Encoding.Default.GetByteCount(t) >= 30)
            {
                e.Handled = true;
            }
        }

        private void BaseWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // The title is looked up from language resources when the window loads.
            LblTitle = LangClass.GetResourceByKey("COLLECT_TIANJIASHOUJIYE");
        }
    }
}
