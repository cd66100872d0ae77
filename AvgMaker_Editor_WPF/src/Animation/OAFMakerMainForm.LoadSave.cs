/*
 * Lets the user import an old-format .oaf file into the animation list and saves every animation
 * in OAFS as an .oaf2 file plus a fallback PNG. It also runs the window's maximize/restore layout,
 * title-bar dragging and double-click handling. btnOK_Click checks the data and shows a looping
 * loading GIF through ShowGifByAnimate. It then starts a BackgroundWorker whose DoWork runs
 * SaveOaf, and RunWorkerCompleted stops the GIF and either moves the saved animations back for
 * editing or clears the window's state and closes. OAFS, OAFList and ParentOAFNode.ChildNodes are
 * kept index-aligned, so the import path removes and inserts at the same index in all three.
 * SaveOaf records its progress in savedOafCount for the completion handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Input;
using System.IO;
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.DataStructure.CydeZa.Oaf;
using BrineLin;
using System.Drawing.Imaging;
using MELSAREL.AvgMaker.DataStructure.GlobalObject;
using MELSAREL.MessageBox;
using MELSAREL.User;
using System.ComponentModel;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using RENVALOR;
using JalsaRia;

namespace AvgMaker_Editor_WPF.Animation
{
    public partial class OAFMakerMainForm : Window
    {
        /// <summary>
        /// Returns the vertical bounds of the current animation's bound items as [top Y, height].
        /// It reads bindOAFList, which getOAFBindList must fill first, and it throws on an empty
        /// list, so SaveOaf calls it only when Count &gt; 0.
        /// </summary>
        private int[] GetMaxHeight(int i)
        {
            int maxH = 0;
            int minY = 0;
            int maxHeight;
            int[] axisY = new int[2];
            // Sorting by ImageLocationY puts the topmost placed item first and the lowest last;
            // only these two are used to pick the top edge.
            List<OAFBindItem> bindOAFItem = bindOAFList.OrderBy(c => c.ImageLocationY).ToList();
            // GetWH returns an item and leaves that item's rotation offset in
            // ShowCanvas.RotateOffset, so the offset must be read straight after each call, before
            // the next GetWH overwrites it.
            OAFBindItem maxHItemMin = ShowCanvas.GetWH(bindOAFItem[0]);
            Point offSetXYMin = ShowCanvas.RotateOffset;
            OAFBindItem maxHItemMax = ShowCanvas.GetWH(bindOAFItem[bindOAFItem.Count - 1]);
            Point offSetXYMax = ShowCanvas.RotateOffset;
            // The top edge (minY) is the smaller rotation-adjusted Y of the two extreme items, and
            // the starting bottom edge is the other item's adjusted Y plus its image height, or
            // just its Y when it has no image.
            if (maxHItemMin != null && maxHItemMax != null)
            {
                if (maxHItemMin.ImageLocationY - offSetXYMin.Y <= maxHItemMax.ImageLocationY - offSetXYMax.Y)
                {
                    minY = (int)(maxHItemMin.ImageLocationY - offSetXYMin.Y);
                    if (maxHItemMax.PicShource != null)
                    {
                        maxH = (int)(maxHItemMax.ImageLocationY - offSetXYMax.Y + maxHItemMax.PicShource.PixelHeight);
                    }
                    else
                    {
                        maxH = (int)(maxHItemMax.ImageLocationY - offSetXYMax.Y);
                    }
                }
                else
                {
                    minY = (int)(maxHItemMax.ImageLocationY - offSetXYMax.Y);
                    if (maxHItemMin.PicShource != null)
                    {
                        maxH = (int)(maxHItemMin.ImageLocationY - offSetXYMin.Y + maxHItemMin.PicShource.PixelHeight);
                    }
                    else
                    {
                        maxH = (int)(maxHItemMin.ImageLocationY - offSetXYMin.Y);
                    }
                }
            }
            // Every item can push the bottom edge lower, while the top edge stays as chosen above.
            // Example: items at Y 10 with height 100 and Y 50 with height 30, both with zero
            // offset, give minY 10 and a starting maxH of 80. This loop raises maxH to 110, so the
            // height is 100 and the result is [10, 100].
            foreach (var boitem in bindOAFList)
            {
                OAFBindItem offBindItem = ShowCanvas.GetWH(boitem);
                Point offSetXY = ShowCanvas.RotateOffset;
                if (offBindItem.PicShource != null && (int)(boitem.ImageLocationY - offSetXY.Y + offBindItem.PicShource.PixelHeight) > maxH)
                {
                    maxH = (int)(boitem.ImageLocationY - offSetXY.Y + offBindItem.PicShource.PixelHeight);
                }
            }
            // Math.Abs keeps the stored height non-negative even if maxH ended above minY.
            maxHeight = Math.Abs(maxH - minY);
            axisY[0] = minY;
            axisY[1] = maxHeight < 0 ? 0 : maxHeight;
            return axisY;
        }

        /// <summary>
        /// Pressing Enter while a rename text box is open commits the rename through the same
        /// handler its lost-focus event uses.
        /// </summary>
        private void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                if (tempTextBox != null)
                {
                    renametextbox_LostFous(null, null);
                }
                // Enter is marked handled whether or not a rename was pending, so controls below
                // never see it.
                e.Handled = true;
            }
        }
        /// <summary>
        /// 打开旧版Oaf
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnLoadOldOaf_Click(object sender, RoutedEventArgs e)
        {
            // Any exception in reading, converting or writing the file ends in the failure dialog
            // below. Nothing is logged, and list changes already made stay in place.
            try
            {
                Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog();
                dialog.Filter = "旧版OAF文件(*.oaf)|*.oaf";
                dialog.Multiselect = false;
                if (dialog.ShowDialog() == true)
                {
                    int currentIndex;
                    // The match is case-insensitive and accepts ".oaf" anywhere in the path, not
                    // only as the extension.
                    if (dialog.FileName.IndexOf(".oaf", StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        // The old file is loaded into the new animation format. Its Oaf2Name is
                        // then compared against the names already in the list.
                        MELSARELAnimationFormatNew oaf2 = new MELSARELAnimationFormatNew(dialog.FileName, true);
                        for (int i = 0; i < OAFS.Count; i++)
                        {
                            // On a name clash the user picks between overwriting and cancelling.
                            // Choosing No leaves the list and files untouched.
                            if (OAFS[i].Oaf2Name == oaf2.Oaf2Name)
                            {
                                MessageBoxEx msg = new MessageBoxEx(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), LangClass.GetResourceByKey("COMMON_YOUQINGTISHI"), "已存在动态立绘\"" + OAFS[i].Oaf2Name + ".oaf2\"，是否覆盖原来的数据？", 1, 2, false, "", "", "", false, false);
                                msg.Topmost = true;
                                msg.ShowDialog();
                                if (msg.IsNO)
                                {
                                    return;
                                }
                                // The same index is removed from all three parallel lists, and
                                // ChangeID then renumbers the remaining tree nodes so their Ids
                                // match their new positions.
                                OAFS.RemoveAt(i);
                                OAFList.RemoveAt(i);
                                ParentOAFNode.ChildNodes.RemoveAt(i);
                                ChangeID(ParentOAFNode,true);
                            }
                        }
                        // The converted animation is written to the project's Graphics\Oafs folder
                        // at once. With the same name, this file replaces the one of the animation
                        // it overwrote.
                        oaf2.ToFile(GlobalTempVar.ProjectPath + "\\Graphics\\Oafs\\" + oaf2.Oaf2Name + ".oaf2");
                        OAFS.Add(oaf2);

                    }
                    // ChangeXYOld and GetAllPicSize must run before the node is built, because the
                    // size label below reads GetMB at the new animation's index.
                    ChangeXYOld();
                    GetAllPicSize(true);
                    // The imported animation is always last in OAFS, so currentIndex - 1 is its
                    // index in all three lists.
                    currentIndex = OAFS.Count;
                    OAFNode parentOAFNode = new OAFNode();
                    // ParentId -1 marks a top-level animation node. Its child nodes take the
                    // action index as Id and this animation's index as ParentId.
                    parentOAFNode.Id = currentIndex - 1;
                    parentOAFNode.ParentId = -1;
                    parentOAFNode.IsAction = false;
                    parentOAFNode.IsOafAdd = false;
                    parentOAFNode.IsActionAdd = false;
                    parentOAFNode.Size = "文件大小[" + GetMB[currentIndex - 1].ToString() + "]";
                    parentOAFNode.Name = OAFS[currentIndex - 1].Oaf2Name;
                    for (int i = 0; i < OAFS[currentIndex - 1].Actions.Count; i++)
                    {
                        OAFNode childOAFNode = new OAFNode();
                        childOAFNode.Name = OAFS[currentIndex - 1].Actions[i].ActionName;
                        childOAFNode.Id = i;
                        childOAFNode.ParentId = currentIndex - 1;
                        childOAFNode.IsAction = true;
                        childOAFNode.IsOafAdd = false;
                        childOAFNode.IsActionAdd = false;
                        childOAFNode.Framecount = OAFS[currentIndex - 1].Actions[i].Oaf2Frames.Count.ToString() + "帧";
                        parentOAFNode.ChildNodes.Add(childOAFNode);
                    }
                    OAFNode addNode = new OAFNode();
                    // Each animation node ends with an extra "add action" entry, marked by Id 998
                    // and IsActionAdd, which the tree shows after the real actions.
                    addNode.Id = 998;
                    addNode.ParentId = currentIndex - 1;
                    addNode.IsAction = true;
                    addNode.IsActionAdd = true;
                    addNode.IsOafAdd = false;
                    addNode.Name = "双击加子动画";
                    parentOAFNode.ChildNodes.Add(addNode);
                    // The node is inserted at the same index as the animation in OAFS, so both
                    // tree lists stay aligned with it, and it is then given focus.
                    OAFList.Insert(currentIndex - 1, parentOAFNode);
                    ParentOAFNode.ChildNodes.Insert(currentIndex - 1, parentOAFNode);
                    ItemFocus(OAFList[currentIndex - 1]);
                    Window msgWin4 = new MessageBoxEx(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), LangClass.GetResourceByKey("COMMON_YOUQINGTISHI"), LangClass.GetResourceByKey("OAF_DAORUJIUBANCHENGGONG")+"！", 1, 3, false, "", "", "", false, false); 
                    msgWin4.Topmost = true;
                    msgWin4.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                // Import errors are reported only through this dialog.
                Window msgWin6 = new MessageBoxEx(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), LangClass.GetResourceByKey("COMMON_YOUQINGTISHI"), LangClass.GetResourceByKey("OAF_DAORUJIUBANSHIBAI")+"！", 1, 3, false, "", "", "", false, false); 
                msgWin6.Topmost = true;
                msgWin6.ShowDialog();
            }
        }
        //展示gif图
        private void ShowGifByAnimate(string filePath)
        {
            // frameList holds the decoded frames and board holds the storyboard, so the save
            // handlers can stop the animation later.
            frameList = new List<BitmapFrame>();
            GifBitmapDecoder decode = new GifBitmapDecoder(new Uri(filePath, UriKind.RelativeOrAbsolute), BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
            if (decode != null && decode.Frames != null)
            {
                frameList.AddRange(decode.Frames);

                ObjectAnimationUsingKeyFrames animation = new ObjectAnimationUsingKeyFrames();
                // The key frames keep their default uniform key times, so the frames share one
                // second evenly. Ten frames, for example, show for 0.1 s each.
                animation.Duration = new Duration(TimeSpan.FromSeconds(1));
                foreach (var current in frameList)
                {
                    DiscreteObjectKeyFrame frame = new DiscreteObjectKeyFrame(current);
                    animation.KeyFrames.Add(frame);
                }

                // The first frame is set as the source at once, so the 48×48 image is filled
                // before the storyboard's first tick.
                imgGifShow.Height = 48;
                imgGifShow.Width = 48;
                imgGifShow.Source = frameList[0];
                // The storyboard repeats until board.Stop() is called in the completion or error
                // path.
                board = new Storyboard();
                board.RepeatBehavior = RepeatBehavior.Forever;
                board.FillBehavior = FillBehavior.HoldEnd;
                board.Children.Add(animation);
                Storyboard.SetTarget(animation, imgGifShow);
                Storyboard.SetTargetProperty(animation, new PropertyPath("(Image.Source)"));
                board.Begin();
            }
        }
        /// <summary>
        /// How many animations SaveOaf has turned to file places; a failed save turns them back.
        /// </summary>
        private int savedOafCount;
        //保存动图
        private void SaveOaf()
        {
            // Runs on the BackgroundWorker thread. Each window it shows is created through
            // Dispatcher.Invoke, which also blocks the worker until the dialog closes.
            GetMaxFrame();
            savedOafCount = 0;
            for (int i = 0; i < OAFS.Count; i++)
            {
                if (!Directory.Exists(GlobalTempVar.ProjectPath + "\\Graphics\\Oafs"))
                {
                    FileClass.BuildDir(GlobalTempVar.ProjectPath + "\\Graphics\\Oafs");
                }
                // getOAFBindList fills bindOAFList with animation i's items. When the list is
                // empty, the offsets and size keep their previous values.
                getOAFBindList(i);
                if (bindOAFList != null && bindOAFList.Count > 0)
                {
                    // Element 0 of each array is the top-left offset and element 1 is the width or
                    // height, matching what GetMaxHeight returns.
                    int[] maxWidthArray = GetMaxWidth(i);
                    int[] maxHeightArray = GetMaxHeight(i);
                    OAFS[i].OffSetX = maxWidthArray[0];
                    OAFS[i].OffSetY = maxHeightArray[0];
                    OAFS[i].Oaf2Width = maxWidthArray[1];
                    OAFS[i].Oaf2Height = maxHeightArray[1];
                }
                ChangeXYSave( i);
                // The count is raised before writing, so an animation whose write fails is still
                // included when the completion handler moves animations back. A failure at index 2
                // leaves savedOafCount at 3, so indices 0, 1 and 2 are moved.
                savedOafCount = i + 1;
                try
                {
                    OAFS[i].ToFile(GlobalTempVar.ProjectPath + "\\Graphics\\Oafs\\" + OAFS[i].Oaf2Name + ".oaf2");
                }
                catch (Exception e)
                {
                    // The return inside the lambda only ends the dialog action. The error is then
                    // passed on, which ends the save.
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        // Invoke runs synchronously, so the lambda reads the loop's current i.
                        Window msgWin13 = new MessageBoxEx(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), LangClass.GetResourceByKey("COMMON_YOUQINGTISHI"), "保存动作立绘 " + OAFS[i].Oaf2Name + " 失败~", 1, 3, false, "", "", "", false, false); msgWin13.Topmost = true;
                        msgWin13.ShowDialog();
                        return;
                    }));
                    // Rethrowing leaves the loop and skips the old-name cleanup. The
                    // BackgroundWorker then hands the exception to RunWorkerCompleted as e.Error.
                    throw;
                }
                // The fallback image comes from the last frame of the first action. Five frames
                // give index 4, and an empty list clamps to 0. btnOK_Click has already made sure
                // at least one action exists.
                int index = OAFS[i].Actions[0].Oaf2Frames.Count - 1;
                if (index < 0)
                {
                    index = 0;
                }
                // The background bind item is passed in, so GetPicError can render the fallback
                // picture at the animation's saved width and height.
                OAFBindItem bgItem = getBgmBindItem(i, false);
                BitmapImage errImp = ShowCanvas.GetPicError(OAFS[i].Actions[0].Oaf2Frames[index].Oaf2FramesPic, OAFS[i].Oaf2Width, OAFS[i].Oaf2Height,bgItem);
                if (errImp != null)
                {
                    BrineLin.ImageClass.SaveBitmapImageAsPng(errImp, GlobalTempVar.ProjectPath + "\\Graphics\\Oafs\\" + OAFS[i].Oaf2Name + "_容错.png");         
                }
                else
                {
                    // A missing fallback image only shows a dialog. The loop goes on, and the save
                    // still ends as a success.
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        Window msgWin14 = new MessageBoxEx(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), LangClass.GetResourceByKey("COMMON_YOUQINGTISHI"), "保存容错图 " + OAFS[i].Oaf2Name + " 失败~", 1, 3, false, "", "", "", false, false); msgWin14.Topmost = true;
                        msgWin14.ShowDialog();
                        return;
                    }));
                }
            }
            //删除oldNameList中的文件
            foreach (string oldOafName in oldNameList)
            {
                // Files for names in oldNameList are removed only after every animation has been
                // written. For each name, its folder, .oaf2 file and fallback PNG are deleted when
                // present.
                if (Directory.Exists(GlobalTempVar.ProjectPath + "\\Graphics\\Oafs\\" + oldOafName))
                {
                    FileClass.DelFolder(GlobalTempVar.ProjectPath + "\\Graphics\\Oafs\\" + oldOafName, true);
                }
                if (File.Exists(GlobalTempVar.ProjectPath + "\\Graphics\\Oafs\\" + oldOafName + ".oaf2"))
                {
                    File.Delete(GlobalTempVar.ProjectPath + "\\Graphics\\Oafs\\" + oldOafName + ".oaf2");
                }
                if (File.Exists(GlobalTempVar.ProjectPath + "\\Graphics\\Oafs\\" + oldOafName + "_容错.png"))
                {
                    File.Delete(GlobalTempVar.ProjectPath + "\\Graphics\\Oafs\\" + oldOafName + "_容错.png");
                }
            }
        }
        //OK按钮保存动图
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                
                // The preview is stopped before checking, so the canvas does not keep animating
                // during the save.
                ShowCanvas.StopGif();
                //遍历每个里面的动作，动作里面没有任何东西时提示 
                setPicDetails.IsEnabled = true;
                // Each check below shows its message and returns before any file is written. The
                // order is: nothing added, duplicate names (CheckName), then per animation an
                // empty name, no actions, or an action with no content (IsZeroFrame).
                if (OAFS == null || OAFS.Count == 0)
                {
                    Window msgWin4 = new MessageBoxEx(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), LangClass.GetResourceByKey("COMMON_YOUQINGTISHI"), LangClass.GetResourceByKey("OAF_MEITIANJIALIHUI"), 1, 3, false, "", "", "", false, false); msgWin4.Topmost = true;
                    msgWin4.ShowDialog();
                    return;
                }
                else if (!CheckName())
                {
                    Window msgWin = new MessageBoxEx(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), LangClass.GetResourceByKey("COMMON_YOUQINGTISHI"), LangClass.GetResourceByKey("OAF_LIHUICHONGMING"), 1, 3, false, "", "", "", false, false); msgWin.Topmost = true;
                    msgWin.ShowDialog();
                    return;
                }
                for (int i = 0; i < OAFS.Count; i++)
                {
                    if (OAFS[i].Oaf2Name == null || OAFS[i].Oaf2Name.Length == 0)
                    {
                        Window msgWin2 = new MessageBoxEx(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), LangClass.GetResourceByKey("COMMON_YOUQINGTISHI"), LangClass.GetResourceByKey("OAF_SHURUWENJIANMING"), 1, 3, false, "", "", "", false, false); msgWin2.Topmost = true;
                        msgWin2.ShowDialog();
                        return;
                    }
                    else if (OAFS[i].Actions.Count == 0)
                    {
                        Window msgWin4 = new MessageBoxEx(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), LangClass.GetResourceByKey("COMMON_YOUQINGTISHI"), "动图 " + OAFS[i].Oaf2Name + LangClass.GetResourceByKey("OAF_MEIYOUDONGZUO"), 1, 3, false, "", "", "", false, false); msgWin4.Topmost = true;
                        msgWin4.ShowDialog();
                        return;
                    }
                    else
                    {
                        foreach (var oafFramess in OAFS[i].Actions)
                        {
                            if (IsZeroFrame(oafFramess))
                            {
                                Window msgWin5 = new MessageBoxEx(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), LangClass.GetResourceByKey("COMMON_YOUQINGTISHI"), "动图 " + OAFS[i].Oaf2Name + " 中子动作 " + oafFramess.ActionName + " 里没有任何内容~", 1, 3, false, "", "", "", false, false); msgWin5.Topmost = true;
                                msgWin5.ShowDialog();
                                return;
                            }
                        }
                    }
                    // An animation with no description gets an "Author" entry set to the signed-in
                    // user's name, or a fixed default when there is no user or no name.
                    if (OAFS[i].Description.Count == 0)
                    {
                        OAFS[i].Description.Add("Author", GlobalStaticVar.userInfo == null || GlobalStaticVar.userInfo.UserName == null ? "橙光游戏" : GlobalStaticVar.userInfo.UserName);
                    }
                }
                // The loading GIF is shown and maker is disabled, so the animations cannot be
                // edited while the worker saves them.
                imgGifShow.Visibility = Visibility.Visible;
                this.maker.IsEnabled = false;
                ShowGifByAnimate("pack://application:,,,/StaticResource/Bitmap/SaveLoading.gif");
                // A previous worker is cancelled and its handlers are detached, so its completion
                // cannot run the save handlers a second time.
                if (saveOafBackgroudworker != null)
                {
                    saveOafBackgroudworker.CancelAsync();
                    saveOafBackgroudworker.DoWork -= new DoWorkEventHandler(saveOafBackgroudworker_DoWork);
                    saveOafBackgroudworker.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(saveOafBackgroudworker_RunWorkerCompleted);
                }
                // Exceptions thrown inside SaveOaf do not reach the catch below. The
                // BackgroundWorker passes them to RunWorkerCompleted instead, and this catch
                // covers only failures in starting the save.
                saveOafBackgroudworker = new BackgroundWorker();
                saveOafBackgroudworker.WorkerSupportsCancellation = true;
                saveOafBackgroudworker.WorkerReportsProgress = true;
                saveOafBackgroudworker.DoWork += new DoWorkEventHandler(saveOafBackgroudworker_DoWork);
                saveOafBackgroudworker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(saveOafBackgroudworker_RunWorkerCompleted);
                saveOafBackgroudworker.RunWorkerAsync();
            }
            catch (Exception ex)
            {
                // Unlike the worker's error path, this one drops the worker, stops the loading
                // GIF, clears all shared fields and closes the window.
                if (saveOafBackgroudworker != null)
                {
                    saveOafBackgroudworker.CancelAsync();
                    saveOafBackgroudworker.DoWork -= new DoWorkEventHandler(saveOafBackgroudworker_DoWork);
                    saveOafBackgroudworker.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(saveOafBackgroudworker_RunWorkerCompleted);
                }
                saveOafBackgroudworker = null;
                if (board != null)
                {
                    board.Stop();
                    board = null;
                }
                this.Dispatcher.Invoke(new Action(() =>
                    {
                        Window msgWin9 = new MessageBoxEx(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), LangClass.GetResourceByKey("COMMON_YOUQINGTISHI"), LangClass.GetResourceByKey("OAF_BAOCUNSHIBAI"), 1, 3, false, "", "", "", false, false); msgWin9.Topmost = true;
                        msgWin9.ShowDialog();
                        return;
                    }));

                //清除数据
                OAFS = null;
                GetMB = null;
                OAFList = null;
                ParentOAFNode = null;
                showItems = null;
                bindList = null;
                bindOAFList = null;
                bingBgItem = null;
                bingShowBgItem = null;
                oldNameList = null;
                newNameList = null;
                reNameSelectNode = null;
                treeViewitem = null;
                getAllPicPaths = null;
                getPicPaths = null;
                addPicPaths = null;
                playActionList = null;
                playActionHash = null;
                Browsepic = null;
                frameList = null;
                clipAcion = null;
                clipActionData = null;
                _showData = null;
                GC.Collect();
                Close();
            } 
        }
        private void saveOafBackgroudworker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Any exception here becomes e.Error in saveOafBackgroudworker_RunWorkerCompleted.
            SaveOaf();
        }
        /// <summary>
        /// This runs on the UI thread after SaveOaf returns. The success message appears even when
        /// a single fallback image reported its own failure.
        /// </summary>
        private void saveOafBackgroudworker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // The loading GIF is stopped and maker re-enabled on both outcomes, before the error
            // check.
            if (board != null)
            {
                board.Stop();
                board = null;
            }
            imgGifShow.Visibility = Visibility.Collapsed;
            this.maker.IsEnabled = true;
            if (e.Error != null)
            {
                // The window stays open, so the animations go back to stage places for editing.
                for (int i = 0; i < savedOafCount; i++)
                {
                    // Each animation up to savedOafCount is moved back around the centre of the
                    // project screen. For a 1280×720 screen that centre is (640, 360).
                    MoveOaf(OAFS[i], GlobalTempVar.Pdata.Screen_hash.Width / 2, GlobalTempVar.Pdata.Screen_hash.Height / 2);
                }
                Window msgWin9 = new MessageBoxEx(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), LangClass.GetResourceByKey("COMMON_YOUQINGTISHI"), LangClass.GetResourceByKey("OAF_BAOCUNSHIBAI"), 1, 3, false, "", "", "", false, false); msgWin9.Topmost = true;
                msgWin9.ShowDialog();
                return;
            }
            // The success message is shown before the fields are cleared and the window closes.
            Window msgWin4 = new MessageBoxEx(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), LangClass.GetResourceByKey("COMMON_YOUQINGTISHI"), LangClass.GetResourceByKey("OAF_BAOCUNCHENGONG"), 1, 3, false, "", "", "", false, false); msgWin4.Topmost = true;
            msgWin4.ShowDialog();
            //清除数据
            OAFS = null;
            GetMB = null;
            OAFList = null;
            ParentOAFNode = null;
            showItems = null;
            bindList = null;
            bindOAFList = null;
            bingBgItem = null;
            bingShowBgItem = null;
            oldNameList = null;
            newNameList = null;
            reNameSelectNode = null;
            treeViewitem = null;
            getAllPicPaths = null;
            getPicPaths = null;
            addPicPaths = null;
            playActionList = null;
            playActionHash = null;
            Browsepic = null;
            frameList = null;
            clipAcion = null;
            clipActionData = null;
            _showData = null;
            // After the fields are set to null, GC.Collect is called to reclaim the released
            // images and lists before Close(). No handler may touch these fields afterwards.
            GC.Collect();
            Close();

        }
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            //删除newNameList中的文件
            foreach (string newOafName in newNameList)
            {
                // Only a folder named after each new animation is deleted. .oaf2 and PNG files
                // with that name are left as they are.
                if (Directory.Exists(GlobalTempVar.ProjectPath + "\\Graphics\\Oafs\\" + newOafName))
                {
                    FileClass.DelFolder (GlobalTempVar.ProjectPath + "\\Graphics\\Oafs\\" + newOafName,true );
                }
            }
            Close();
        }
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void btnMax_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The play button is reset to its stopped state, with Tag "1" and the default
                // icon, because StopGif halts playback during the relayout.
                playImg.Tag = "1";
                playImg.Source = new BitmapImage(new Uri("pack://application:,,,/StaticResource/Bitmap/播放_默认.png", UriKind.RelativeOrAbsolute));
                ShowCanvas.StopGif();
                // The layout below needs the project's screen size, so without project data
                // nothing changes.
                if (GlobalTempVar.Pdata == null)
                {
                    return;
                }
                // The window stays hidden while its sizes change and fades back in at the end.
                this.Visibility = Visibility.Collapsed;
                PresentationSource source = PresentationSource.FromVisual(this);
                // M11 and M22 give device pixels per WPF unit. The WinForms working area is in
                // device pixels, so dividing converts it: a 1920 px wide area at 150% scaling
                // becomes 1280 units.
                double dpiX = 1;
                double dpiY = 1;
                if(source != null)
                {
                    dpiX = source.CompositionTarget.TransformToDevice.M11;
                    dpiY = source.CompositionTarget.TransformToDevice.M22;
                }

                if (isWindowStateMax)//恢复
                {

                    btnMax1.Visibility = Visibility.Collapsed;
                    btnMax2.Visibility = Visibility.Visible;

                    // Restoring sets the fixed 900×640 layout and centres the window horizontally
                    // on the primary screen and vertically in the work area.
                    this.Width = 900;
                    this.Height = 640;
                    oaflist.Height = 309;
                    piclist.Height = 238;
                    borderMainShow.Height = 309;
                    borderMainShow.Width = 546;
                    gridListShow.Height = 557;
                    gridPic.Width = 546;
                    gridPic.Height = 309;
                    frameDetailSet.Width = 546;
                    setPicDetails.Width = 544;
                    bgmDetailSet.Width = 546;
                    bgmControl.Width = 469;
                    Left = (SystemParameters.PrimaryScreenWidth - this.Width) / 2;
                    Top = (SystemParameters.WorkArea.Height - this.Height) / 2;
                    isWindowStateMax = false;
                }
                else
                {
                    btnMax1.Visibility = Visibility.Visible;
                    btnMax2.Visibility = Visibility.Collapsed;

                    this.Width = System.Windows.Forms.SystemInformation.WorkingArea.Width / dpiX;
                    this.Height = System.Windows.Forms.SystemInformation.WorkingArea.Height/ dpiY;
                    Top = SystemParameters.WorkArea.Location.Y;
                    Left = SystemParameters.WorkArea.Location.X;
                    // 25, 48 and 10 are taken from the window height for the fixed bars and
                    // margins. What remains is split 60/40 between the animation list and the
                    // picture list.
                    gridListShow.Height = this.Height - 25 - 48 - 10 ;
                    oaflist.Height = (gridListShow.Height - 10) * 0.6;
                    piclist.Height = gridListShow.Height - 10 - oaflist.Height - 4;
                    // When the picture list would be 238 or less, the animation list is fixed at
                    // 309 and the picture list takes the rest. Height 690 gives 607 for the list
                    // area, then 358.2 and 234.8, so the lists become 309 and 284.
                    if (piclist.Height <= 238)
                    {
                        oaflist.Height = 309;
                        piclist.Height = gridListShow.Height - 10 - oaflist.Height - 4;
                    }
                    borderMainShow.Height = this.Height - 25 - 48 - 250 - 10 ;
                    borderMainShow.Width = this.Width - 174 - 170 - 10;
                    // The preview keeps the stage's aspect ratio, using the width scale unless
                    // that makes it too tall. A 1280×720 stage in a 1000×500 border first gives
                    // 1000×562.5, which is too tall, so the height scale of 0.694 gives 888.9×500.
                    double xScale = borderMainShow.Width / GlobalTempVar.Pdata.Screen_hash.Width;
                    double yScale = borderMainShow.Height / GlobalTempVar.Pdata.Screen_hash.Height;
                    double pScale = xScale;
                    double newGridWidth = GlobalTempVar.Pdata.Screen_hash.Width * pScale;
                    double newGridHeight = GlobalTempVar.Pdata.Screen_hash.Height * pScale ;
                    if (newGridWidth > borderMainShow.Width || newGridHeight > borderMainShow.Height)
                    {
                        pScale = yScale;
                        newGridWidth = GlobalTempVar.Pdata.Screen_hash.Width * pScale;
                        newGridHeight = GlobalTempVar.Pdata.Screen_hash.Height * pScale ;

                    }
                    gridPic.Width = newGridWidth;
                    gridPic.Height = newGridHeight;
                    frameDetailSet.Width = borderMainShow.Width - 2;
                    setPicDetails.Width = borderMainShow.Width - 2;
                    bgmDetailSet.Width = borderMainShow.Width - 2;
                    bgmControl.Width = borderMainShow.Width - 75 - 2;
                    isWindowStateMax = true;
                }
                // With animations present, the music control and frame details are rebuilt for the
                // current animation and action at the new width.
                if (OAFS != null && OAFS.Count > 0)
                {
                    bgmControl.InitBgm(OAFS[currentOAFIndex].BgmPath); 
                    setPicDetails.Init(OAFS[currentOAFIndex].Actions[currentActionIndex], OAFS[currentOAFIndex].Actions[currentActionIndex].Oaf2Frames.Count);
                }
                // The canvas that was showing, either the background editor or the main preview,
                // is redrawn at the new size.
                if (isSetBgm)
                {
                    this.InitBgmShowCanvas();
                }
                else
                {
                    this.InitCanvas();
                }
                // Opacity starts at 0 and animates from 0.01 to 1 over one second once the window
                // is visible again.
                this.Opacity = 0;
                DoubleAnimation opacityAnimation = new DoubleAnimation(0.01, 1, new Duration(TimeSpan.FromSeconds(1)));
                this.BeginAnimation(OpacityProperty, opacityAnimation);
                this.Visibility = Visibility.Visible;
            }
            catch (Exception ex)
            {
                // A layout failure closes the window and logs the message and stack trace.
                this.Close();
                LogClass.RuningLog("OAFMakerMainForm-btnMax_Click句柄操作异常，详细信息：" + ex.Message + "\r\n堆栈信息：" + ex.StackTrace);
            }

        }
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            //获取相对坐标
            Point point = e.GetPosition(TitleBar);
            // DragMove starts only when the left button is pressed inside the title bar's bounds,
            // measured relative to TitleBar.
            if (e.LeftButton == MouseButtonState.Pressed && point.X >= 0 && point.X < TitleBar.ActualWidth && point.Y >= 0 && point.Y < TitleBar.ActualHeight)
            {
                DragMove();
            }
        }

        private void TitleBar_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // i counts title-bar presses. Each press starts its own 300 ms timer that resets the
            // count to 0, so a second press inside that time makes i even and counts as a
            // double-click.
            i++;
            System.Windows.Threading.DispatcherTimer timer = new System.Windows.Threading.DispatcherTimer();
            timer.Interval = new TimeSpan(0, 0, 0, 0, 300);
            timer.Tick += (object s, EventArgs e1) =>
            {
                timer.IsEnabled = false;
                this.i = 0;
            };
            timer.IsEnabled = true;

            // On a double-click the current timer is stopped, the count is reset, and
            // maximize/restore is toggled as if the button had been clicked.
            if (i % 2 == 0)
            {
                timer.IsEnabled = false;
                this.i = 0;
                btnMax_Click(null,null );
            }
        }
       
        private void lblLink_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // The page opens through WebClass, using this window's native handle. Any failure
                // is only logged.
                WebClass.JumpTo6RWeb(316, new System.Windows.Interop.WindowInteropHelper(this).Handle, "");
            }
            catch (Exception error)
            {
                LogClass.RuningLog("OAF-lblLink_MouseLeftButtonUp操作异常，详细信息：" + error.Message + "\r\n堆栈信息：" + error.StackTrace);
                return;
            }
        }
    }
}
