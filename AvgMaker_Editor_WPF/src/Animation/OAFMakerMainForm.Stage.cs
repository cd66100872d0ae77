using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using AvgMaker_Editor_WPF.Root;
using BrineLin;
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.DataStructure.CydeZa.Oaf;
using MELSAREL.AvgMaker.DataStructure.GlobalObject;
using MELSAREL.MessageBox;
using RENVALOR;

namespace AvgMaker_Editor_WPF.Animation
{
    /// <summary>
    /// The animation maker's stage, picture list, picture parameters, playing, music and frame tools.
    /// Places: in the maker a picture lies on the stage, the project's screen with 0,0 at its top left;
    /// in the .oaf2 file it lies around the animation's origin, the middle of the screen. ChangeXY turns
    /// the loaded animations to stage places, ChangeXYSave turns one back before it is written.
    /// The stage shows the pictures of the selected frame (bindList, bindPics in layer order); the
    /// selected picture (currentMaterialIndex) is edited with the parameter boxes. With an animation
    /// selected (isSetBgm) the boxes edit its canvas: offset and size.
    /// </summary>
    public partial class OAFMakerMainForm
    {
        /// <summary>
        /// Frames an animation plays per second.
        /// </summary>
        private const int FramesPerSecond = 60;

        /// <summary>
        /// The pictures shown on the stage, in the order of bindList.
        /// </summary>
        private List<MELSARELAnimationFormatNew.FramePicNew> bindPics = new List<MELSARELAnimationFormatNew.FramePicNew>();

        /// <summary>
        /// While the parameter boxes are filled from the data, their handlers write nothing back.
        /// </summary>
        private bool isShowingValue;

        /// <summary>
        /// Whether playing starts again after the last frame (ckNoOff).
        /// </summary>
        private bool isLoop = true;

        #region 坐标

        private void ChangeXY()
        {
            foreach (MELSARELAnimationFormatNew oaf in OAFS)
            {
                MoveOaf(oaf, GlobalTempVar.Pdata.Screen_hash.Width / 2, GlobalTempVar.Pdata.Screen_hash.Height / 2);
            }
        }

        /// <summary>
        /// The animation just converted from an old .oaf file (the last one) is still in file places.
        /// </summary>
        private void ChangeXYOld()
        {
            MoveOaf(OAFS[OAFS.Count - 1], GlobalTempVar.Pdata.Screen_hash.Width / 2, GlobalTempVar.Pdata.Screen_hash.Height / 2);
        }

        private void ChangeXYSave(int index)
        {
            MoveOaf(OAFS[index], -GlobalTempVar.Pdata.Screen_hash.Width / 2, -GlobalTempVar.Pdata.Screen_hash.Height / 2);
        }

        private static void MoveOaf(MELSARELAnimationFormatNew oaf, int x, int y)
        {
            oaf.OffSetX += x;
            oaf.OffSetY += y;
            foreach (MELSARELAnimationFormatNew.ActionNew action in oaf.Actions)
            {
                foreach (MELSARELAnimationFormatNew.FrameNew frame in action.Oaf2Frames.Where(f => f != null))
                {
                    foreach (MELSARELAnimationFormatNew.FramePicNew pic in frame.Oaf2FramesPic)
                    {
                        pic.MaterialX += x;
                        pic.MaterialY += y;
                    }
                }
            }
        }

        #endregion

        #region 数据

        private bool IsZeroFrame(MELSARELAnimationFormatNew.ActionNew action)
        {
            return !action.Oaf2Frames.Any(f => f != null && f.Oaf2FramesPic.Count > 0);
        }

        /// <summary>
        /// Before saving, each action ends with its last frame that shows a picture (a new action starts
        /// with 360 empty frames).
        /// </summary>
        private void GetMaxFrame()
        {
            foreach (MELSARELAnimationFormatNew.ActionNew action in OAFS.SelectMany(o => o.Actions))
            {
                int last = action.Oaf2Frames.FindLastIndex(f => f != null && f.Oaf2FramesPic.Count > 0);
                if (last >= 0)
                {
                    action.Oaf2Frames.RemoveRange(last + 1, action.Oaf2Frames.Count - last - 1);
                }
            }
        }

        /// <summary>
        /// bindOAFList: every picture of every frame of the animation, to measure the animation by.
        /// </summary>
        private void getOAFBindList(int index)
        {
            bindOAFList = new List<OAFBindItem>();
            foreach (MELSARELAnimationFormatNew.ActionNew action in OAFS[index].Actions)
            {
                foreach (MELSARELAnimationFormatNew.FrameNew frame in action.Oaf2Frames.Where(f => f != null))
                {
                    bindOAFList.AddRange(frame.Oaf2FramesPic.Select(GetBindItem));
                }
            }
        }

        /// <summary>
        /// The leftmost turned X of the pictures in bindOAFList in [0] and their total width in [1]
        /// (as GetMaxHeight for Y and height).
        /// </summary>
        private int[] GetMaxWidth(int i)
        {
            int maxW = 0;
            int minX = 0;
            int maxWidth;
            int[] axisX = new int[2];
            List<OAFBindItem> bindOAFItem = bindOAFList.OrderBy(c => c.ImageLocationX).ToList();
            OAFBindItem maxWItemMin = ShowCanvas.GetWH(bindOAFItem[0]);
            Point offSetXYMin = ShowCanvas.RotateOffset;
            OAFBindItem maxWItemMax = ShowCanvas.GetWH(bindOAFItem[bindOAFItem.Count - 1]);
            Point offSetXYMax = ShowCanvas.RotateOffset;
            if (maxWItemMin != null && maxWItemMax != null)
            {
                if (maxWItemMin.ImageLocationX - offSetXYMin.X <= maxWItemMax.ImageLocationX - offSetXYMax.X)
                {
                    minX = (int)(maxWItemMin.ImageLocationX - offSetXYMin.X);
                    maxW = (int)(maxWItemMax.ImageLocationX - offSetXYMax.X + (maxWItemMax.PicShource != null ? maxWItemMax.PicShource.PixelWidth : 0));
                }
                else
                {
                    minX = (int)(maxWItemMax.ImageLocationX - offSetXYMax.X);
                    maxW = (int)(maxWItemMin.ImageLocationX - offSetXYMin.X + (maxWItemMin.PicShource != null ? maxWItemMin.PicShource.PixelWidth : 0));
                }
            }
            foreach (var boitem in bindOAFList)
            {
                OAFBindItem offBindItem = ShowCanvas.GetWH(boitem);
                Point offSetXY = ShowCanvas.RotateOffset;
                if (offBindItem.PicShource != null && (int)(boitem.ImageLocationX - offSetXY.X + offBindItem.PicShource.PixelWidth) > maxW)
                {
                    maxW = (int)(boitem.ImageLocationX - offSetXY.X + offBindItem.PicShource.PixelWidth);
                }
            }
            maxWidth = Math.Abs(maxW - minX);
            axisX[0] = minX;
            axisX[1] = maxWidth < 0 ? 0 : maxWidth;
            return axisX;
        }

        /// <summary>
        /// The animation's canvas (its offset and size) as an item of the stage; with isSelect it
        /// becomes the item the stage marks (bingBgItem).
        /// </summary>
        private OAFBindItem getBgmBindItem(int index, bool isSelect)
        {
            OAFBindItem item = ShowCanvas.GetBgmItem(OAFS[index]);
            if (isSelect)
            {
                bingBgItem = item;
            }
            return item;
        }

        /// <summary>
        /// A picture of a frame as an item of the stage, with its picture loaded from Graphics\Oafs.
        /// </summary>
        private static OAFBindItem GetBindItem(MELSARELAnimationFormatNew.FramePicNew pic)
        {
            return new OAFBindItem
            {
                PicShource = ImageClass.LoadBitmapSource(GlobalTempVar.ProjectPath + "\\Graphics\\Oafs\\" + pic.MaterialPath),
                ImageLocationX = pic.MaterialX,
                ImageLocationY = pic.MaterialY,
                Width = pic.MaterialW,
                Height = pic.MaterialH,
                PicShowZoomW = pic.MaterialZoomW,
                PicShowZoomH = pic.MaterialZoomH,
                Opacity = pic.MaterialOpacity,
                RotateAngle = pic.MaterialRotate,
                Mirrortype = pic.MaterialMirrorType,
                IsUniformScale = pic.IsUniformScale != null && pic.IsUniformScale.Trim() == "1"
            };
        }

        private MELSARELAnimationFormatNew.ActionNew CurrentAction()
        {
            if (OAFS == null || currentOAFIndex < 0 || currentOAFIndex >= OAFS.Count || currentActionIndex < 0 || currentActionIndex >= OAFS[currentOAFIndex].Actions.Count)
            {
                return null;
            }
            return OAFS[currentOAFIndex].Actions[currentActionIndex];
        }

        private MELSARELAnimationFormatNew.FramePicNew SelectedPic()
        {
            return currentMaterialIndex >= 0 && currentMaterialIndex < bindPics.Count ? bindPics[currentMaterialIndex] : null;
        }

        /// <summary>
        /// The tree shows the new frame count of the action and the new size of its animation.
        /// </summary>
        private void UpdateNodeText()
        {
            MELSARELAnimationFormatNew.ActionNew action = CurrentAction();
            if (action == null)
            {
                return;
            }
            GetAllPicSize(false);
            OAFList[currentOAFIndex].Size = "文件大小[" + GetMB[currentOAFIndex] + "]";
            OAFNode actionNode = OAFList[currentOAFIndex].ChildNodes.FirstOrDefault(n => n.IsAction && !n.IsActionAdd && n.Id == currentActionIndex);
            if (actionNode != null)
            {
                actionNode.Framecount = action.Oaf2Frames.Count + "帧";
            }
        }

        #endregion

        #region 舞台

        /// <summary>
        /// The stage shows the pictures of the selected frame of the selected action, bottom layer first.
        /// </summary>
        private void InitCanvas()
        {
            bindList = new List<OAFBindItem>();
            bindPics = new List<MELSARELAnimationFormatNew.FramePicNew>();
            MELSARELAnimationFormatNew.ActionNew action = CurrentAction();
            if (action != null && curentFrameIndex >= 0 && curentFrameIndex < action.Oaf2Frames.Count && action.Oaf2Frames[curentFrameIndex] != null)
            {
                bindPics = action.Oaf2Frames[curentFrameIndex].Oaf2FramesPic.OrderBy(p => p.MaterialZIndex).ToList();
                bindList = bindPics.Select(GetBindItem).ToList();
            }
            ShowCanvas.Init(bindList);
            if (currentMaterialIndex >= bindPics.Count)
            {
                currentMaterialIndex = bindPics.Count - 1;
            }
            ShowPicValue();
        }

        /// <summary>
        /// With an animation selected the stage shows its canvas around the first frame of its first action.
        /// </summary>
        private void InitBgmShowCanvas()
        {
            bindList = new List<OAFBindItem>();
            bindPics = new List<MELSARELAnimationFormatNew.FramePicNew>();
            MELSARELAnimationFormatNew oaf = OAFS[currentOAFIndex];
            if (oaf.Actions.Count > 0 && oaf.Actions[0].Oaf2Frames.Count > 0 && oaf.Actions[0].Oaf2Frames[0] != null)
            {
                bindList = oaf.Actions[0].Oaf2Frames[0].Oaf2FramesPic.OrderBy(p => p.MaterialZIndex).Select(GetBindItem).ToList();
            }
            ShowCanvas.Init(bindList);
            getBgmBindItem(currentOAFIndex, true);
        }

        /// <summary>
        /// The boxes show the animation's canvas: X and Y its offset, W and H its size.
        /// </summary>
        private void showBgmValue()
        {
            isShowingValue = true;
            nudX.Value = OAFS[currentOAFIndex].OffSetX;
            nudY.Value = OAFS[currentOAFIndex].OffSetY;
            nudW.Value = OAFS[currentOAFIndex].Oaf2Width;
            nudH.Value = OAFS[currentOAFIndex].Oaf2Height;
            nudWZoom.Value = 100;
            nudHZoom.Value = 100;
            nudOpacity.Value = 255;
            nudRotate.Value = 0;
            checkBoxUniformScale.IsChecked = false;
            checkBoxHorizontalMirror.IsChecked = false;
            checkBoxVerticalMirror.IsChecked = false;
            isShowingValue = false;
        }

        /// <summary>
        /// The boxes show the selected picture; the stage marks it.
        /// </summary>
        private void ShowPicValue()
        {
            MELSARELAnimationFormatNew.FramePicNew pic = SelectedPic();
            ShowCanvas.SetSelectItem(pic == null ? null : bindList[currentMaterialIndex]);
            if (pic == null)
            {
                return;
            }
            isShowingValue = true;
            nudX.Value = pic.MaterialX;
            nudY.Value = pic.MaterialY;
            nudW.Value = pic.MaterialW;
            nudH.Value = pic.MaterialH;
            nudWZoom.Value = pic.MaterialZoomW;
            nudHZoom.Value = pic.MaterialZoomH;
            nudOpacity.Value = pic.MaterialOpacity;
            nudRotate.Value = pic.MaterialRotate;
            checkBoxUniformScale.IsChecked = pic.IsUniformScale != null && pic.IsUniformScale.Trim() == "1";
            // Mirror codes: 0 none, 1 vertical, 2 horizontal, 3 both.
            checkBoxHorizontalMirror.IsChecked = pic.MaterialMirrorType == 2 || pic.MaterialMirrorType == 3;
            checkBoxVerticalMirror.IsChecked = pic.MaterialMirrorType == 1 || pic.MaterialMirrorType == 3;
            isShowingValue = false;
        }

        /// <summary>
        /// A picture of the list, a frame picture or a picture file dropped on the stage goes into the
        /// selected frame, centred where it was dropped, on the lowest layer that frame has free.
        /// </summary>
        private void ShowCanvas_Drop(object sender, DragEventArgs e)
        {
            MELSARELAnimationFormatNew.ActionNew action = CurrentAction();
            if (isSetBgm || action == null || curentFrameIndex < 0)
            {
                return;
            }
            MELSARELAnimationFormatNew.FramePicNew dropped = e.Data.GetData(typeof(MELSARELAnimationFormatNew.FramePicNew)) as MELSARELAnimationFormatNew.FramePicNew;
            string file = dropped != null ? GlobalTempVar.ProjectPath + "\\Graphics\\Oafs\\" + dropped.MaterialPath : null;
            ShowData data = e.Data.GetData(typeof(ShowData)) as ShowData;
            if (data != null)
            {
                file = data.Path;
            }
            string[] files = e.Data.GetData(DataFormats.FileDrop) as string[];
            if (file == null && files != null)
            {
                file = ImportPictures(files).FirstOrDefault();
            }
            BitmapImage bitmap = ImageClass.LoadBitmapSource(file);
            if (bitmap == null)
            {
                return;
            }
            while (action.Oaf2Frames.Count <= curentFrameIndex)
            {
                action.Oaf2Frames.Add(new MELSARELAnimationFormatNew.FrameNew(new List<MELSARELAnimationFormatNew.FramePicNew>()));
            }
            if (action.Oaf2Frames[curentFrameIndex] == null)
            {
                action.Oaf2Frames[curentFrameIndex] = new MELSARELAnimationFormatNew.FrameNew(new List<MELSARELAnimationFormatNew.FramePicNew>());
            }
            List<MELSARELAnimationFormatNew.FramePicNew> pics = action.Oaf2Frames[curentFrameIndex].Oaf2FramesPic;
            int layer = dropped != null && dropped.MaterialZIndex >= 0 ? dropped.MaterialZIndex : 0;
            while (pics.Any(p => p.MaterialZIndex == layer))
            {
                layer++;
            }
            while (action.AnimationLayer.Count <= layer)
            {
                action.AnimationLayer.Add("动画层" + (action.AnimationLayer.Count + 1));
            }
            int width = dropped != null && dropped.MaterialW > 0 ? dropped.MaterialW : bitmap.PixelWidth;
            int height = dropped != null && dropped.MaterialH > 0 ? dropped.MaterialH : bitmap.PixelHeight;
            // The stage shows the project's screen at the control's size.
            double scale = ShowCanvas.ActualWidth > 0 ? ShowCanvas.ActualWidth / GlobalTempVar.Pdata.Screen_hash.Width : 1;
            Point point = e.GetPosition(ShowCanvas);
            MELSARELAnimationFormatNew.FramePicNew pic = new MELSARELAnimationFormatNew.FramePicNew(FileClass.GetFilePath(file, GlobalTempVar.ProjectPath), layer,
                (int)(point.X / scale - width / 2), (int)(point.Y / scale - height / 2), width, height,
                dropped != null ? dropped.MaterialZoomW : 100, dropped != null ? dropped.MaterialZoomH : 100, dropped != null ? dropped.MaterialOpacity : 255,
                dropped != null ? dropped.MaterialRotate : 0, dropped != null ? dropped.MaterialMirrorType : 0, dropped != null ? dropped.IsUniformScale : "0", "", "");
            pics.Add(pic);
            setPicDetails.Init(action, action.Oaf2Frames.Count);
            InitCanvas();
            currentMaterialIndex = bindPics.IndexOf(pic);
            ShowPicValue();
            UpdateNodeText();
        }

        /// <summary>
        /// Copies picture files into the animation's folder (Graphics\Oafs\name) unless they are there;
        /// they count to the animation's size (addPicPaths).
        /// </summary>
        /// <returns>the pictures in the folder</returns>
        private List<string> ImportPictures(string[] files)
        {
            string folder = GlobalTempVar.ProjectPath + "\\Graphics\\Oafs\\" + OAFS[currentOAFIndex].Oaf2Name;
            List<string> imported = new List<string>();
            foreach (string file in files.Where(f => File.Exists(f) && ImageClass.IsBmpMELSARELSupport(f)))
            {
                string target = folder + "\\" + Path.GetFileName(file);
                if (!File.Exists(target))
                {
                    FileClass.CopyFile(file, target);
                }
                imported.Add(target);
                if (!addPicPaths.Contains(target))
                {
                    addPicPaths.Add(target);
                }
            }
            return imported;
        }

        private void UpdateMainSenceByFrame(object sender, EventArgs e)
        {
            InitCanvas();
        }

        /// <summary>
        /// The time line has renamed the layer in the action itself; nothing else shows layer names.
        /// </summary>
        private void UpdateLayerName(object sender, int layer)
        {
        }

        /// <summary>
        /// The time line has swapped two layers of the action; the selected picture stays selected.
        /// </summary>
        private void ChangeLayerOrderEvent(object sender, int[] layers)
        {
            MELSARELAnimationFormatNew.FramePicNew pic = SelectedPic();
            InitCanvas();
            currentMaterialIndex = bindPics.IndexOf(pic);
            ShowPicValue();
        }

        /// <summary>
        /// The frame's settings: how many frames the action has.
        /// </summary>
        private void FrameSetEvent(object sender, int frame)
        {
            MELSARELAnimationFormatNew.ActionNew action = CurrentAction();
            if (action == null)
            {
                return;
            }
            SetFrameCount setFrame = new SetFrameCount(action.Oaf2Frames.Count);
            setFrame.ShowDialog();
            if (!setFrame.isOK || setFrame.setFrameCount < 1)
            {
                return;
            }
            while (action.Oaf2Frames.Count < setFrame.setFrameCount)
            {
                action.Oaf2Frames.Add(new MELSARELAnimationFormatNew.FrameNew(new List<MELSARELAnimationFormatNew.FramePicNew>()));
            }
            action.Oaf2Frames.RemoveRange(setFrame.setFrameCount, action.Oaf2Frames.Count - setFrame.setFrameCount);
            curentFrameIndex = Math.Min(frame, action.Oaf2Frames.Count - 1);
            setPicDetails.Init(action, action.Oaf2Frames.Count);
            InitCanvas();
            UpdateNodeText();
        }

        private void SelectingFrameEvent(object sender, int frame)
        {
            curentFrameIndex = frame;
            InitCanvas();
        }

        /// <summary>
        /// The time line has moved a frame ({ from, to }); the moved frame stays selected.
        /// </summary>
        private void DragOneFrameDataEvent(object sender, int[] frames)
        {
            curentFrameIndex = frames[1];
            InitCanvas();
        }

        private void UpdateSourceDataEvent(object sender, EventArgs e)
        {
            UpdateNodeText();
        }

        #endregion

        #region 播放

        private void StartPlay()
        {
            MELSARELAnimationFormatNew.ActionNew action = CurrentAction();
            if (action == null || action.Oaf2Frames.Count == 0)
            {
                return;
            }
            playImg.Tag = "0";
            ShowCanvas.PlayGif(action.Oaf2Frames.Count, TimeSpan.FromSeconds(1.0 / FramesPerSecond));
        }

        private void StopPlay()
        {
            ShowCanvas.StopGif();
            playImg.Tag = "1";
        }

        /// <summary>
        /// Playing shows each frame in turn; without looping it stops on the last one.
        /// </summary>
        private void UpdatePlayActionFrame(object sender, int frame)
        {
            MELSARELAnimationFormatNew.ActionNew action = CurrentAction();
            if (action == null)
            {
                StopPlay();
                return;
            }
            curentFrameIndex = frame;
            InitCanvas();
            if (!isLoop && frame >= action.Oaf2Frames.Count - 1)
            {
                StopPlay();
            }
        }

        /// <summary>
        /// Tag "1": the button plays; otherwise it stops.
        /// </summary>
        private void playImg_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (playImg.Tag == null || playImg.Tag.ToString() == "1")
            {
                StartPlay();
            }
            else
            {
                StopPlay();
                InitCanvas();
            }
        }

        private void playImg_MouseEnter(object sender, MouseEventArgs e)
        {
            playImg.Opacity = 0.7;
        }

        private void playImg_MouseLeave(object sender, MouseEventArgs e)
        {
            playImg.Opacity = 1;
        }

        /// <summary>
        /// Stops playing and goes back to the first frame.
        /// </summary>
        private void btnPre_Click(object sender, RoutedEventArgs e)
        {
            StopPlay();
            curentFrameIndex = 0;
            InitCanvas();
        }

        private void ckNoOff_Checked(object sender, RoutedEventArgs e)
        {
            isLoop = ckNoOff.IsChecked == true;
        }

        /// <summary>
        /// The play button of an action in the tree selects the action and plays or stops it.
        /// </summary>
        private void BtnPlay_Click(object sender, RoutedEventArgs e)
        {
            OAFNode node = (sender as FrameworkElement)?.DataContext as OAFNode;
            if (node == null || !node.IsAction || node.IsActionAdd)
            {
                return;
            }
            ItemFocus(node);
            playImg_MouseLeftButtonDown(playImg, null);
        }

        /// <summary>
        /// The stage's background: transparent, black or white (a picture of the screen's size).
        /// </summary>
        private void rbtBgm_Click(object sender, RoutedEventArgs e)
        {
            if (sender == rbtnTransparent)
            {
                BackImage.Source = null;
                return;
            }
            BackImage.Source = ImageClass.GetFillColorImage(GlobalTempVar.Pdata.Screen_hash.Width, GlobalTempVar.Pdata.Screen_hash.Height, sender == rbtnBlack ? Brushes.Black : Brushes.White);
        }

        /// <summary>
        /// Hides (lblClose) or shows (lblShow) the stage's background.
        /// </summary>
        private void lblClose_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            bool isClose = sender == lblClose;
            BackImage.Visibility = isClose ? Visibility.Hidden : Visibility.Visible;
            lblClose.Visibility = isClose ? Visibility.Collapsed : Visibility.Visible;
            lblShow.Visibility = isClose ? Visibility.Visible : Visibility.Collapsed;
        }

        #endregion

        #region 背景音乐

        /// <summary>
        /// A sound dropped on the music track becomes the animation's music (kept relative to the
        /// project's Audio folder; a sound from elsewhere is copied into Audio\BGM).
        /// </summary>
        private void bgmControl_Drop(object sender, DragEventArgs e)
        {
            string[] files = e.Data.GetData(DataFormats.FileDrop) as string[];
            if (files == null || files.Length == 0 || !Regex.IsMatch(FileClass.GetEndFile(files[0]), @"^((?i)wav|(?i)mp3)$"))
            {
                return;
            }
            string audio = GlobalTempVar.ProjectPath + "\\Audio\\";
            string file = files[0];
            if (!file.StartsWith(audio, StringComparison.OrdinalIgnoreCase))
            {
                string target = audio + "BGM\\" + Path.GetFileName(file);
                if (!FileClass.CopyFile(file, target))
                {
                    return;
                }
                file = target;
            }
            OAFS[currentOAFIndex].BgmPath = file.Substring(audio.Length);
            bgmControl.InitBgm(OAFS[currentOAFIndex].BgmPath);
        }

        private void bgmControlMenu_Opened(object sender, RoutedEventArgs e)
        {
            ((MenuItem)((ContextMenu)sender).Items[0]).IsEnabled = !string.IsNullOrEmpty(OAFS[currentOAFIndex].BgmPath);
        }

        private void DeleteBgm_Click(object sender, RoutedEventArgs e)
        {
            OAFS[currentOAFIndex].BgmPath = "";
            bgmControl.InitBgm("");
        }

        #endregion

        #region 参数

        private void nudX_ValueChanged(object sender, EventArgs e)
        {
            if (isShowingValue)
            {
                return;
            }
            if (isSetBgm)
            {
                OAFS[currentOAFIndex].OffSetX = (int)nudX.Value;
                ShowCanvas.SetSelectItem(getBgmBindItem(currentOAFIndex, true));
                return;
            }
            ChangeSelectedPic(p => p.MaterialX = (int)nudX.Value);
        }

        private void nudY_ValueChanged(object sender, EventArgs e)
        {
            if (isShowingValue)
            {
                return;
            }
            if (isSetBgm)
            {
                OAFS[currentOAFIndex].OffSetY = (int)nudY.Value;
                ShowCanvas.SetSelectItem(getBgmBindItem(currentOAFIndex, true));
                return;
            }
            ChangeSelectedPic(p => p.MaterialY = (int)nudY.Value);
        }

        private void nudW_ValueChanged(object sender, EventArgs e)
        {
            if (isShowingValue)
            {
                return;
            }
            if (isSetBgm)
            {
                OAFS[currentOAFIndex].Oaf2Width = (int)nudW.Value;
                ShowCanvas.SetSelectItem(getBgmBindItem(currentOAFIndex, true));
                return;
            }
            SetPicSize(nudW.Value, null);
        }

        private void nudH_ValueChanged(object sender, EventArgs e)
        {
            if (isShowingValue)
            {
                return;
            }
            if (isSetBgm)
            {
                OAFS[currentOAFIndex].Oaf2Height = (int)nudH.Value;
                ShowCanvas.SetSelectItem(getBgmBindItem(currentOAFIndex, true));
                return;
            }
            SetPicSize(null, nudH.Value);
        }

        /// <summary>
        /// A zoom (percent of the picture's pixels) sets the width, as BatchOperation does.
        /// </summary>
        private void nudWZoom_ValueChanged(object sender, EventArgs e)
        {
            BitmapImage bitmap = SelectedBitmap();
            if (isShowingValue || isSetBgm || bitmap == null)
            {
                return;
            }
            SetPicSize(nudWZoom.Value * bitmap.PixelWidth / 100, null);
        }

        private void nudHZoom_ValueChanged(object sender, EventArgs e)
        {
            BitmapImage bitmap = SelectedBitmap();
            if (isShowingValue || isSetBgm || bitmap == null)
            {
                return;
            }
            SetPicSize(null, nudHZoom.Value * bitmap.PixelHeight / 100);
        }

        private void nudOpacity_ValueChanged(object sender, EventArgs e)
        {
            if (isShowingValue || isSetBgm)
            {
                return;
            }
            ChangeSelectedPic(p => p.MaterialOpacity = (int)Math.Min(255, nudOpacity.Value));
        }

        private void nudRotate_ValueChanged(object sender, EventArgs e)
        {
            if (isShowingValue || isSetBgm)
            {
                return;
            }
            ChangeSelectedPic(p => p.MaterialRotate = (int)nudRotate.Value % 360);
        }

        private void checkBoxMirror_Checked(object sender, RoutedEventArgs e)
        {
            if (isShowingValue || isSetBgm)
            {
                return;
            }
            int mirror = (checkBoxHorizontalMirror.IsChecked == true ? 2 : 0) + (checkBoxVerticalMirror.IsChecked == true ? 1 : 0);
            ChangeSelectedPic(p => p.MaterialMirrorType = mirror);
        }

        private void checkBoxUniformScale_Checked(object sender, RoutedEventArgs e)
        {
            if (isShowingValue || isSetBgm)
            {
                return;
            }
            ChangeSelectedPic(p => p.IsUniformScale = "1");
        }

        private void checkBoxUniformScale_Unchecked(object sender, RoutedEventArgs e)
        {
            if (isShowingValue || isSetBgm)
            {
                return;
            }
            ChangeSelectedPic(p => p.IsUniformScale = "0");
        }

        private void cbIsSupport_Checked(object sender, RoutedEventArgs e)
        {
            if (CurrentAction() != null)
            {
                CurrentAction().IsSupport = 1;
            }
        }

        private void cbIsSupport_Unchecked(object sender, RoutedEventArgs e)
        {
            if (CurrentAction() != null)
            {
                CurrentAction().IsSupport = 0;
            }
        }

        private BitmapImage SelectedBitmap()
        {
            MELSARELAnimationFormatNew.FramePicNew pic = SelectedPic();
            return pic == null ? null : ImageClass.LoadBitmapSource(GlobalTempVar.ProjectPath + "\\Graphics\\Oafs\\" + pic.MaterialPath);
        }

        private void ChangeSelectedPic(Action<MELSARELAnimationFormatNew.FramePicNew> change)
        {
            MELSARELAnimationFormatNew.FramePicNew pic = SelectedPic();
            if (pic == null)
            {
                return;
            }
            change(pic);
            int index = currentMaterialIndex;
            InitCanvas();
            currentMaterialIndex = index;
            ShowPicValue();
        }

        /// <summary>
        /// Sets the selected picture's shown width or height; its zoom follows from the picture's
        /// pixels, and with uniform scale the other side keeps the picture's proportion.
        /// </summary>
        private void SetPicSize(double? width, double? height)
        {
            BitmapImage bitmap = SelectedBitmap();
            if (bitmap == null)
            {
                return;
            }
            ChangeSelectedPic(p =>
            {
                bool isUniform = p.IsUniformScale != null && p.IsUniformScale.Trim() == "1" && p.MaterialW > 0 && p.MaterialH > 0;
                double ratio = isUniform ? (double)p.MaterialW / p.MaterialH : 0;
                if (width.HasValue)
                {
                    p.MaterialW = (int)Math.Max(0, width.Value);
                    if (isUniform)
                    {
                        p.MaterialH = (int)(p.MaterialW / ratio);
                    }
                }
                else
                {
                    p.MaterialH = (int)Math.Max(0, height.Value);
                    if (isUniform)
                    {
                        p.MaterialW = (int)(p.MaterialH * ratio);
                    }
                }
                p.MaterialZoomW = p.MaterialW * 100 / Math.Max(1, bitmap.PixelWidth);
                p.MaterialZoomH = p.MaterialH * 100 / Math.Max(1, bitmap.PixelHeight);
            });
        }

        #endregion

        #region 图片列表

        /// <summary>
        /// The picture list shows the pictures in the animation's folder (Graphics\Oafs\name).
        /// </summary>
        private void LoadLocalImageData()
        {
            showItems.Clear();
            getPicPaths.Clear();
            string folder = GlobalTempVar.ProjectPath + "\\Graphics\\Oafs\\" + OAFS[currentOAFIndex].Oaf2Name;
            if (Directory.Exists(folder))
            {
                foreach (string file in FileClass.GetFolderFiles(folder).Where(ImageClass.IsBmpMELSARELSupport).OrderBy(f => f, StringComparer.Ordinal))
                {
                    getPicPaths.Add(file);
                    showItems.Add(new ShowData(ShowData.ShowType.Pic, ShowData.DragType.MainScreen)
                    {
                        Name = FileClass.SetStringLength(FileClass.GetFileNameEx(file), nameLargeLength),
                        Path = file,
                        Pic = ImageClass.LoadBitmapSource(file, 85, 72, true)
                    });
                }
            }
            picListView.ItemsSource = showItems;
        }

        /// <summary>
        /// Clicking a picture of the list selects it on the stage when the frame shows it.
        /// </summary>
        private void picListView_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            _showData = picListView.SelectedItem as ShowData;
            if (_showData == null || isSetBgm)
            {
                return;
            }
            int index = bindPics.FindIndex(p => string.Equals(GlobalTempVar.ProjectPath + "\\Graphics\\Oafs\\" + p.MaterialPath, _showData.Path, StringComparison.OrdinalIgnoreCase));
            if (index >= 0)
            {
                currentMaterialIndex = index;
                ShowPicValue();
            }
        }

        private void picListView_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            picListView.Focus();
        }

        private void listViewCommand_Delete_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = picListView.SelectedItem != null;
            e.Handled = true;
        }

        /// <summary>
        /// Deletes the selected pictures from the animation's folder.
        /// </summary>
        private void listViewCommand_Delete_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            List<ShowData> selected = picListView.SelectedItems.OfType<ShowData>().ToList();
            if (selected.Count == 0 || MELSARELMessageBox.Show(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), LangClass.GetResourceByKey("COMMON_TISHI"), LangClass.GetResourceByKey("DIALOG_QUEDINGSHANCHU"), MELSARELMessageBoxIcon.Information, MELSARELMessageBoxButtons.YesNo, false, "", "", "") != true)
            {
                return;
            }
            foreach (ShowData data in selected)
            {
                FileClass.DelFile(data.Path);
                addPicPaths.Remove(data.Path);
            }
            LoadLocalImageData();
            InitCanvas();
            UpdateNodeText();
        }

        private void ListBoxItem_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            startPoint = e.GetPosition(picListView);
        }

        private void ListBoxItem_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            startPoint = new Point();
        }

        /// <summary>
        /// A picture of the list is dragged to the stage.
        /// </summary>
        private void ListBoxItem_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (startPoint == new Point() || e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }
            Vector diff = startPoint - e.GetPosition(picListView);
            ListBoxItem item = sender as ListBoxItem;
            if (item != null && item.DataContext is ShowData && (Math.Abs(diff.X) > SystemParameters.MinimumHorizontalDragDistance || Math.Abs(diff.Y) > SystemParameters.MinimumVerticalDragDistance))
            {
                startPoint = new Point();
                Browsepic.Visibility = Visibility.Hidden;
                DragDrop.DoDragDrop(item, new DataObject(typeof(ShowData), item.DataContext), DragDropEffects.Copy);
            }
        }

        /// <summary>
        /// Picture files dropped on the list are copied into the animation's folder.
        /// </summary>
        private void ListBoxItem_Drop(object sender, DragEventArgs e)
        {
            string[] files = e.Data.GetData(DataFormats.FileDrop) as string[];
            if (files == null || currentOAFIndex >= OAFS.Count)
            {
                return;
            }
            ImportPictures(files);
            LoadLocalImageData();
        }

        /// <summary>
        /// The picture under the mouse is shown larger beside the list.
        /// </summary>
        private void Grid_MouseMove(object sender, MouseEventArgs e)
        {
            ListBoxItem item = sender as ListBoxItem;
            ShowData data = item == null ? null : item.DataContext as ShowData;
            if (data == null || item == lbiLast || listViewMenu.IsOpen)
            {
                return;
            }
            lbiLast = item;
            System.Drawing.Point mouse = System.Windows.Forms.Control.MousePosition;
            Point inItem = e.GetPosition(item);
            Browsepic.SetImage(ImageClass.ZoomBitmapEX(data.Path, 450, 450), (int)(mouse.X - e.GetPosition(picListView).X + picListView.ActualWidth), (int)(mouse.Y - inItem.Y), FileClass.GetFileNameEx(data.Path));
        }

        private void Grid_MouseLeave(object sender, MouseEventArgs e)
        {
            lbiLast = null;
            Browsepic.Visibility = Visibility.Hidden;
        }

        #endregion

        #region 菜单与工具

        void MenuDownItem_Click(object sender, RoutedEventArgs e)
        {
            OAFNode treeSeltectedNode = (OAFNode)this.listTree.SelectedItem;
            OAFNode ParentActionNode = this.OAFList[treeSeltectedNode.ParentId];
            if (treeSeltectedNode == null || ParentActionNode == null || !treeSeltectedNode.IsAction || treeSeltectedNode.IsActionAdd)
            {
                return;
            }
            int Index = GetNodeIndex(ParentActionNode.ChildNodes, treeSeltectedNode);
            // The last action cannot move down: only the "add" entry follows it.
            if (Index >= ParentActionNode.ChildNodes.Count - 2)
            {
                return;
            }
            ParentActionNode.ChildNodes.Remove(treeSeltectedNode);
            ParentActionNode.ChildNodes.Insert(Index + 1, treeSeltectedNode);
            ItemFocus(treeSeltectedNode);
            ChangeID(ParentActionNode, false);

            MELSARELAnimationFormatNew.ActionNew actionCur = OAFS[currentOAFIndex].Actions[Index];
            OAFS[currentOAFIndex].Actions.RemoveAt(Index);
            OAFS[currentOAFIndex].Actions.Insert(Index + 1, actionCur);
        }

        void MenuBottomItem_Click(object sender, RoutedEventArgs e)
        {
            OAFNode treeSeltectedNode = (OAFNode)this.listTree.SelectedItem;
            OAFNode ParentActionNode = this.OAFList[treeSeltectedNode.ParentId];
            if (treeSeltectedNode == null || ParentActionNode == null || !treeSeltectedNode.IsAction || treeSeltectedNode.IsActionAdd)
            {
                return;
            }
            int Index = GetNodeIndex(ParentActionNode.ChildNodes, treeSeltectedNode);
            if (Index >= ParentActionNode.ChildNodes.Count - 2)
            {
                return;
            }
            // The action goes last, before the "add" entry.
            ParentActionNode.ChildNodes.Remove(treeSeltectedNode);
            ParentActionNode.ChildNodes.Insert(ParentActionNode.ChildNodes.Count - 1, treeSeltectedNode);
            ItemFocus(treeSeltectedNode);
            ChangeID(ParentActionNode, false);

            MELSARELAnimationFormatNew.ActionNew actionCur = OAFS[currentOAFIndex].Actions[Index];
            OAFS[currentOAFIndex].Actions.RemoveAt(Index);
            OAFS[currentOAFIndex].Actions.Add(actionCur);
        }

        /// <summary>
        /// Tweens the selected picture's layer from the selected frame to the last one.
        /// </summary>
        private void btnSetTween_Click(object sender, RoutedEventArgs e)
        {
            MELSARELAnimationFormatNew.ActionNew action = CurrentAction();
            if (action == null)
            {
                return;
            }
            MELSARELAnimationFormatNew.FramePicNew pic = SelectedPic();
            SetTween setTween = new SetTween(action, pic == null ? -1 : pic.MaterialZIndex + 1, curentFrameIndex, action.Oaf2Frames.Count - 1);
            setTween.ShowDialog();
            if (setTween.isOk)
            {
                SetAction(setTween.setAcion);
            }
        }

        /// <summary>
        /// Changes the pictures of the selected picture's layer from the selected frame to the last one.
        /// </summary>
        private void btnBatchOperation_Click(object sender, RoutedEventArgs e)
        {
            MELSARELAnimationFormatNew.ActionNew action = CurrentAction();
            if (action == null)
            {
                return;
            }
            MELSARELAnimationFormatNew.FramePicNew pic = SelectedPic();
            int layer = pic == null ? -1 : pic.MaterialZIndex + 1;
            BatchOperation batch = new BatchOperation(action, layer, layer, curentFrameIndex, action.Oaf2Frames.Count - 1);
            batch.ShowDialog();
            if (batch.isOk)
            {
                SetAction(batch.setAcion);
            }
        }

        /// <summary>
        /// The edited copy of the action takes the place of the selected action.
        /// </summary>
        private void SetAction(MELSARELAnimationFormatNew.ActionNew action)
        {
            OAFS[currentOAFIndex].Actions[currentActionIndex] = action;
            setPicDetails.Init(action, action.Oaf2Frames.Count);
            int index = currentMaterialIndex;
            InitCanvas();
            currentMaterialIndex = Math.Min(index, bindPics.Count - 1);
            ShowPicValue();
            UpdateNodeText();
        }

        #endregion
    }
}
