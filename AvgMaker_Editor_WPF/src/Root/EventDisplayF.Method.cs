/*
 * Builds the picture preview data the editor needs for a chosen position in an event list.
 * GetSelectPicList replays the events up to that position into four picture-id tables: shown
 * pictures, moves, rotations and masks. MakeDataImgHard turns those tables into an array of
 * positioned ViewportBitmap objects, using the scale factor that SetMinZoom computes and stores in
 * ImageClass.MIN_ZOOM. GetFloatShowList and GetTextEvent replay the same list with the same
 * LogicFunctionInit, GetSelectEiffIndex and LogicFunction sequence, which decides which events are
 * in effect. They collect floating controls and the text lines currently on screen.
 */
using System;
using System.Collections.Generic;
using MELSAREL.AvgMaker.DataStructure;
using System.IO;
using MELSAREL.AvgMaker.DataStructure.EventClass;
using BrineLin;
using System.Linq;
using MELSAREL.AvgMaker.CommonUI.Special;
using BrineLin.DataStructure;
using MELSAREL.AvgMaker.DataStructure.CydeZa.Oaf;
using MELSAREL.AvgMaker.EventEdit.Base;
using MELSAREL.AvgMaker.CommonUI.Root;
using BrineLin.Manage;
using EventClass = MELSAREL.AvgMaker.DataStructure.EventClass;
using GlobalObject = MELSAREL.AvgMaker.DataStructure.GlobalObject;

namespace AvgMaker_Editor_WPF.Root
{
    public partial class EventNewClass
    {
        /// <summary>
        /// Turns the four tables from GetSelectPicList into bitmaps indexed by picture id. hash[0]
        /// creates each image, hash[1] then moves or reloads it, and hash[2] and hash[3] add
        /// rotation and mask to images that already exist. A picture whose file is missing or fails
        /// to load leaves its slot null. Exceptions are logged, and the array built so far is
        /// returned.
        /// </summary>
        public static ViewportBitmap[] MakeDataImgHard(System.Collections.Hashtable[] hash, bool isMin = false, int _maxW = 60, int _maxH = 34,List<EventBase> _list=null)
        {
            // Shared static flag: setting it here makes the first bubble event of this call fetch
            // the bubble list once, and later bubble events reuse that list.
            DrawBubble = true;
            List<BindItem> bubbleList = new List<BindItem>();

            // With isMin the scale fits the project screen into _maxW by _maxH, for example about
            // 0.047 for a 1280x720 screen at 60x34; otherwise it is 1 and positions stay unscaled.
            float zoom = SetMinZoom(isMin, _maxW, _maxH);
            // Slots are picture ids. A key outside 0 to 29 throws here, the catch below ends the
            // loop, and only the pictures built before it are returned.
            ViewportBitmap[] fin = new ViewportBitmap[30];
            try
            {
                // Without loaded project data there is no screen size or project path, so every
                // slot stays null.
                if (GlobalObject.GlobalTempVar.Pdata != null)
                {
                    if (hash == null) return fin;
                    foreach (System.Collections.DictionaryEntry i in hash[0])
                    {
                        int key = (int)i.Key;
                        EventBase tE = (EventBase)i.Value;
                        if ((int)tE.Code == (int)EventID.EvPic_Show)
                        {
                            EventPicShow tmpE = (EventPicShow)tE;
                            if (tmpE.IsUserStrAssigned)
                            {
                                // A picture flagged IsUserStrAssigned gets a fixed built-in
                                // placeholder image instead of a project file; IsAssigned pictures
                                // are pinned to 0,0 instead of their scaled X and Y.
                                fin[key] = new ViewportBitmap(new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/StaticResource/Bitmap/string_pic_min.jpg")), tmpE.IsAssigned ? 0 : (int)(tmpE.X * zoom), tmpE.IsAssigned ? 0 : (int)(tmpE.Y * zoom));
                            }
                            else
                            {
                                System.Windows.Media.Imaging.BitmapImage tmpBmp = new System.Windows.Media.Imaging.BitmapImage();
                                // The path is ProjectPath\Graphics\PicPath; a missing file skips
                                // this picture and leaves its slot null.
                                if (!File.Exists(GlobalObject.GlobalTempVar.ProjectPath + @"\Graphics\" + tmpE.PicPath)) continue;
                                // Thumbnail mode loads the image already shrunk by zoom, and full
                                // mode loads it at original size.
                                if(isMin)
                                {
                                    tmpBmp = ImageClass.LoadImageMin(GlobalObject.GlobalTempVar.ProjectPath + @"\Graphics\" + tmpE.PicPath, zoom);
                                }
                                else
                                {
                                    tmpBmp=ImageClass.LoadBitmapSource(GlobalObject.GlobalTempVar.ProjectPath + @"\Graphics\" + tmpE.PicPath);
                                }
                              
                                if (tmpBmp != null) fin[key] = new ViewportBitmap(tmpBmp, tmpE.IsAssigned ? 0 : (int)(tmpE.X * zoom), tmpE.IsAssigned ? 0 : (int)(tmpE.Y * zoom));
                            }
                            // ZoomX and ZoomY are passed both as size and as zoom factors, so
                            // later code can compare ViewportBitmap.ZoomX against 100.
                            fin[key].SetWH(tmpE.ZoomX, tmpE.ZoomY);
                            fin[key].SetZoomXY(tmpE.ZoomX, tmpE.ZoomY);
                            fin[key].Opacity = tmpE.Opacity;
                            fin[key].Mirror = tmpE.IsMirror;
                            fin[key].Tag = tmpE;
                            fin[key].PicPath = GlobalObject.GlobalTempVar.ProjectPath + @"\Graphics\" + tmpE.PicPath;
                        }
                        // GetSelectPicList never puts move events into hash[0]; this branch
                        // handles tables that do, with the same steps as a plain show.
                        if ((int)tE.Code == (int)EventID.EvPic_MovePic)
                        {
                            EventMovePic tmpE = (EventMovePic)tE;

                            System.Windows.Media.Imaging.BitmapImage tmpBmp = null;
                            if (!File.Exists(GlobalObject.GlobalTempVar.ProjectPath + @"\Graphics\" + tmpE.PicPath)) continue;
                            if (isMin)
                            {
                                tmpBmp = ImageClass.LoadImageMin(GlobalObject.GlobalTempVar.ProjectPath + @"\Graphics\" + tmpE.PicPath, zoom);
                            }
                            else
                            {
                                tmpBmp = ImageClass.LoadBitmapSource(GlobalObject.GlobalTempVar.ProjectPath + @"\Graphics\" + tmpE.PicPath);
                            }
                            if (tmpBmp != null) fin[key] = new ViewportBitmap(tmpBmp, tmpE.IsAssigned ? 0 : (int)(tmpE.X * zoom), tmpE.IsAssigned ? 0 : (int)(tmpE.Y * zoom));
                            fin[key].SetWH(tmpE.ZoomX, tmpE.ZoomY);
                            fin[key].SetZoomXY(tmpE.ZoomX, tmpE.ZoomY);
                            fin[key].Opacity = tmpE.Opacity;
                            fin[key].Mirror = tmpE.IsMirror;
                            fin[key].Tag = tmpE;
                            fin[key].PicPath = GlobalObject.GlobalTempVar.ProjectPath + @"\Graphics\" + tmpE.PicPath;
                        }

                        if (tE.Code == EventID.EvPic_Oaf)
                        {
                            EventOaf tmpE = (EventOaf)tE;
                            // Animation pictures are read from the image cache keyed by their full
                            // path; only a cache miss triggers the rendering below.
                            System.Windows.Media.Imaging.BitmapImage bi = ImageClass.LoadOafCacheBitmapSource(GlobalObject.GlobalTempVar.ProjectPath + @"\Graphics\" + tmpE.PicPath);


                            //当图片不存在时，序列化TAG文件字段缓存
                            if (bi == null)
                            {
                                MELSARELAnimationFormatNew oaf = new MELSARELAnimationFormatNew(GlobalObject.GlobalTempVar.ProjectPath + @"\Graphics\" + tmpE.PicPath);
                                // Parameter 14 holds the actions to show, separated by '|'; each
                                // chosen action contributes its last frame, and the frames are
                                // stacked in that order on one canvas.
                                string[] showAction = tE.Parameter[14].Split('|');
                                System.Windows.Media.Imaging.RenderTargetBitmap renderTargetBitmap = new System.Windows.Media.Imaging.RenderTargetBitmap(oaf.Oaf2Width, oaf.Oaf2Height, 96, 96, System.Windows.Media.PixelFormats.Default);
                                System.Windows.Media.DrawingVisual drawingVisual = new System.Windows.Media.DrawingVisual();
                                using (System.Windows.Media.DrawingContext drawingContext = drawingVisual.RenderOpen())
                                {
                                    if (showAction != null)
                                    {
                                        for (int i2 = 0; i2 < showAction.Length; i2++)
                                        {
                                            for (int j = 0; j < oaf.Actions.Count; j++)
                                            {
                                                // Only the first character of each entry is compared
                                                // with the action index as text, so an entry "3..."
                                                // selects action 3 and actions numbered 10 or above
                                                // are never matched.
                                                if (showAction[i2][0].ToString() == j.ToString())
                                                {
                                                    System.Windows.Media.Imaging.BitmapImage bitmap = new System.Windows.Media.Imaging.BitmapImage();
                                                    // Dispatcher.Invoke runs the GifControl work
                                                    // synchronously on the UI thread, so bitmap is set
                                                    // before the null check below.
                                                    System.Windows.Application.Current.Dispatcher.Invoke(new Action(() => {
                                                      var gifControl= new MELSAREL.AvgMaker.CommonUI.PicControl.GifControl();
                                                        var bindItem = gifControl.GetBgmItem(oaf);
                                                        // The last frame of the action is used as the still
                                                        // image that represents it.
                                                        int lastFrame=     oaf.Actions[j].Oaf2Frames.Count-1;
                                                        bitmap=  gifControl.GetPicError(oaf.Actions[j].Oaf2Frames[lastFrame].Oaf2FramesPic, oaf.Oaf2Width, oaf.Oaf2Height, bindItem);
                                                    }));
                                                    if (bitmap != null)
                                                    {
                                                        drawingContext.DrawImage(bitmap, new System.Windows.Rect(0, 0, oaf.Oaf2Width, oaf.Oaf2Height));
                                                    }
                                                }
                                            }
                                        }                                      
                                    }
                                }
                                renderTargetBitmap.Render(drawingVisual);
                                bi = ImageClass.ConventToBitmapImage(renderTargetBitmap);
                                // Storing the composed image under the animation's path lets later
                                // calls take the cached branch instead of decoding the file again.
                                ImageClass.AddOafImageCache(GlobalObject.GlobalTempVar.ProjectPath + @"\Graphics\" + tmpE.PicPath, bi);
                            }
                            if(isMin)
                            {
                                // Cached images are full size, so thumbnail mode shrinks them
                                // here; for example, zoom 0.05 turns a 800x600 image into about
                                // 40x30.
                                bi = ImageClass.ZoomBitmap(bi, zoom);
                            }
                            if (bi != null) fin[key] = new ViewportBitmap(bi, tmpE.IsAssigned ? 0 : (int)(tmpE.X * zoom), tmpE.IsAssigned ? 0 : (int)(tmpE.Y * zoom));
                            // Unlike plain pictures, no SetZoomXY call is made for animations;
                            // only size, opacity, mirror, tag and path are set.
                            fin[key].SetWH(tmpE.ZoomX, tmpE.ZoomY);
                            fin[key].Opacity = tmpE.Opacity;
                            fin[key].Mirror = tmpE.IsMirror;
                            fin[key].Tag = tmpE;
                            fin[key].PicPath = GlobalObject.GlobalTempVar.ProjectPath + @"\Graphics\" + tmpE.PicPath;
                        }

                        if ((int)tE.Code == (int)EventID.EvPic_NewBubble)
                        {
                            if (DrawBubble == true)
                            {

                                // Called at most once per MakeDataImgHard call because DrawBubble
                                // is cleared right after, so every bubble event in this call draws
                                // from the same list.
                                bubbleList = BubbleLogicClass.GetAllBubbleByEventList(_list);
                                DrawBubble = false;
                            }
                            EventBubbleMode tmpE = (EventBubbleMode)tE;
                            System.Windows.Media.Imaging.BitmapImage bi = null;
                            // Bubbles are rendered only when the list has at least two items;
                            // otherwise the bubble's slot stays null.
                            if (bubbleList != null && bubbleList.Count > 1)
                            {
                                System.Windows.Media.DrawingVisual drawingVisual = new System.Windows.Media.DrawingVisual();
                                // Both computed sizes must be above zero before they are used as
                                // render bitmap dimensions; otherwise the bubble is skipped.
                                if ((int)(tmpE.AreaWidth - tmpE.AreaRight - (tmpE.AreaLeft * zoom))>0&&(int)((tmpE.AreaHeight - tmpE.AreaTop - tmpE.AreaBottom) * zoom)>0)
                                {

                                    System.Windows.Media.Imaging.RenderTargetBitmap rendertargetbitmap1 = new System.Windows.Media.Imaging.RenderTargetBitmap((int)(tmpE.AreaWidth - tmpE.AreaRight - (tmpE.AreaLeft * zoom)), (int)((tmpE.AreaHeight - tmpE.AreaTop - tmpE.AreaBottom) * zoom), 96, 96, System.Windows.Media.PixelFormats.Default);
                                    using (System.Windows.Media.DrawingContext drawingContext = drawingVisual.RenderOpen())
                                    {
                                        for (int i3 = 0; i3 < bubbleList.Count; i3++)
                                        {
                                            BindItem item = bubbleList[i3];
                                            if (item.ImageContent != null)
                                            {


                                                int width = ((System.Windows.Media.Imaging.BitmapImage)item.ImageContent).PixelWidth;
                                                int height = ((System.Windows.Media.Imaging.BitmapImage)item.ImageContent).PixelHeight;
                                                //如果为背景图
                                                if(item.BindData.ToString().Contains("NewAirBubbleBackgroud"))
                                                {
                                                    // Background items belong to the bubble whose ID
                                                    // follows the prefix, for example BindData
                                                    // "NewAirBubbleBackgroud7" matches ID 7, and are
                                                    // drawn scaled at the canvas origin.
                                                    if(tmpE.ID.ToString()==item.BindData.ToString().Replace("NewAirBubbleBackgroud", ""))
                                                    drawingContext.DrawImage(((System.Windows.Media.Imaging.BitmapImage)item.ImageContent), new System.Windows.Rect(0, 0, width * zoom, height * zoom));
                                                }
                                                else
                                                {
                                                    // Other items match by stripping the "NewAirBubble"
                                                    // prefix and are drawn at their own ImageLocation,
                                                    // scaled by zoom like their size.
                                                    if(tmpE.ID.ToString()==item.BindData.ToString().Replace("NewAirBubble", ""))
                                                    {
                                                        drawingContext.DrawImage(((System.Windows.Media.Imaging.BitmapImage)item.ImageContent), new System.Windows.Rect(item.ImageLocation.X * zoom, item.ImageLocation.Y * zoom, width * zoom, height * zoom));
                                                    }
                                                }                                             
                                           
                                            }
                                        }
                                    }
                                    rendertargetbitmap1.Render(drawingVisual);

                                    //原始图片 
                                    System.Windows.Media.Imaging.BitmapImage  originalbitmapimage = ImageClass.ConventToBitmapImage(rendertargetbitmap1);

                                    System.Windows.Media.DrawingVisual drawingVisual2 = new System.Windows.Media.DrawingVisual();
                                    // The second canvas covers the whole scaled bubble area, and
                                    // the first render is placed inside it at the scaled AreaLeft
                                    // and AreaTop offsets.
                                    System.Windows.Media.Imaging.RenderTargetBitmap renderTargetBitmap2 = new System.Windows.Media.Imaging.RenderTargetBitmap((int)(tmpE.AreaWidth * zoom), (int)(tmpE.AreaHeight * zoom), 96, 96, System.Windows.Media.PixelFormats.Default);
                                    using (System.Windows.Media.DrawingContext drawingContext = drawingVisual2.RenderOpen())
                                    {
                                        drawingContext.DrawRectangle(System.Windows.Media.Brushes.Transparent, null, new System.Windows.Rect(0d, 0d, (int)(tmpE.AreaWidth * zoom), (int)(tmpE.AreaHeight * zoom)));
                                        drawingContext.DrawImage(originalbitmapimage, new System.Windows.Rect(tmpE.AreaLeft * zoom, tmpE.AreaTop * zoom, originalbitmapimage.Width, originalbitmapimage.Height));
                                    }
                                    renderTargetBitmap2.Render(drawingVisual2);
                                    bi = ImageClass.ConventToBitmapImage(renderTargetBitmap2);

                                    // The cache name is the user-assigned number name for the
                                    // bubble's ID when it is non-empty, otherwise the ID itself.
                                    string FileName = GlobalObject.GlobalTempVar.Pdata.UserRm.NumberName[tmpE.ID].ToString().Length != 0 ? GlobalObject.GlobalTempVar.Pdata.UserRm.NumberName[tmpE.ID].ToString() : tmpE.ID.ToString();

                                    // Bubble images are cached under a synthetic
                                    // Graphics\<name>.png path, which is also set as PicPath
                                    // below.
                                    ImageClass.AddOafImageCache(GlobalObject.GlobalTempVar.ProjectPath + @"\Graphics\" + FileName + ".png", bi);
                                    if (bi != null) fin[key] = new ViewportBitmap(bi, (int)(tmpE.X * zoom), (int)(tmpE.Y * zoom));
                                    // Bubbles always use size 100, opacity 255 and the bubble's
                                    // scaled X and Y, ignoring IsAssigned and mirroring.
                                    fin[key].SetWH(100, 100);
                                    fin[key].Opacity = 255;
                                    fin[key].Tag = tmpE;
                                    fin[key].PicPath = GlobalObject.GlobalTempVar.ProjectPath + @"\Graphics\" + FileName + ".png";
                                }
                            }
                        }
                    }
                    // Moves come second so they act on the images made from hash[0].
                    foreach (System.Collections.DictionaryEntry i in hash[1])
                    {
                        int key = (int)i.Key;
                        EventBase tE = (EventBase)i.Value;
                        if ((int)tE.Code == (int)EventID.EvPic_MovePic)
                        {
                            EventMovePic tmpE = (EventMovePic)tE;

                            System.Windows.Media.Imaging.BitmapImage tmpBmp = null;
                            // In hard mode no image is loaded here, and a move only repositions
                            // the image hash[0] already produced; GetSelectPicList keeps moves
                            // there only for shown pictures.
                            if (!GlobalObject.GlobalTempVar.Pdata.HardMode)
                            {
                                // The move is skipped only when the file is missing and the cache
                                // already holds an entry under the relative PicPath; any other
                                // case goes on to load.
                                if (!File.Exists(GlobalObject.GlobalTempVar.ProjectPath + @"\Graphics\" + tmpE.PicPath) && ImageClass.CacheBigImageDic.ContainsKey(tmpE.PicPath) == true) continue;
             
                                if (isMin)
                                {
                                    if (GlobalObject.GlobalTempVar.Pdata.Screen_hash.Width < GlobalObject.GlobalTempVar.Pdata.Screen_hash.Height)
                                    {
                                        tmpBmp = ImageClass.LoadImageMin(GlobalObject.GlobalTempVar.ProjectPath + @"\Graphics\" + tmpE.PicPath, zoom);
                                    }
                                    else
                                    {
                                        tmpBmp = ImageClass.LoadImageMin(GlobalObject.GlobalTempVar.ProjectPath + @"\Graphics\" + tmpE.PicPath, zoom);
                                    }
                                }
                                else
                                {
                                    tmpBmp = ImageClass.LoadBitmapSource(GlobalObject.GlobalTempVar.ProjectPath + @"\Graphics\" + tmpE.PicPath);
                                }
                                if (tmpBmp != null) fin[key] = new ViewportBitmap(tmpBmp, tmpE.IsAssigned ? 0 : (int)(tmpE.X * zoom), tmpE.IsAssigned ? 0 : (int)(tmpE.Y * zoom));
                            }

                            // In thumbnail mode a non-100 zoom on the move or on the existing
                            // image reloads the shrunk bitmap, replacing it in the existing slot
                            // or creating the slot if none exists.
                            if ((tmpE.ZoomX != 100 || tmpE.ZoomY != 100 || fin[key] != null && (fin[key].ZoomX != 100 || fin[key].ZoomY != 100)) && isMin)
                            {
                                tmpBmp = ImageClass.LoadImageMin(GlobalObject.GlobalTempVar.ProjectPath + @"\Graphics\" + tmpE.PicPath, zoom);
                                if (tmpBmp != null)
                                {
                                    if (fin[key] != null)
                                        fin[key].bitmap = tmpBmp;
                                    else
                                        fin[key] = new ViewportBitmap(tmpBmp, tmpE.IsAssigned ? 0 : (int)(tmpE.X * zoom), tmpE.IsAssigned ? 0 : (int)(tmpE.Y * zoom));
                                }
                            }
                            if (fin[key] != null)
                            {
                                // The move's coordinates override those set from hash[0], using
                                // the same scaled-or-zero rule as a show.
                                fin[key].SetXY(tmpE.IsAssigned ? 0 : (int)(tmpE.X * zoom), tmpE.IsAssigned ? 0 : (int)(tmpE.Y * zoom), 1, 0, 0);
                                fin[key].SetWH(tmpE.ZoomX, tmpE.ZoomY);
                                fin[key].Opacity = tmpE.Opacity;
                                fin[key].Mirror = tmpE.IsMirror;
                                fin[key].Tag = tmpE;
                                fin[key].PicPath = GlobalObject.GlobalTempVar.ProjectPath + @"\Graphics\" + tmpE.PicPath;
                            }
                        }
                    }
                    // Rotation and mask are only applied to slots that already hold an image;
                    // entries for empty slots are ignored.
                    foreach (System.Collections.DictionaryEntry i in hash[2])
                    {
                        int key = (int)i.Key;
                        EventBase tE = (EventBase)i.Value;
                        if (fin[key] != null && (int)tE.Code == (int)EventID.EvPic_RotatePic)
                        {
                            EventRotatePic tmpE = (EventRotatePic)tE;
                            fin[key].RotateType = tmpE.PointRate;
                            // The angle is copied only when RationAngleValueOrNot is 0; for other
                            // values RotateAngle keeps its existing value while type and point are
                            // still updated.
                            if (tmpE.RationAngleValueOrNot == 0)
                            {
                                fin[key].RotateAngle = tmpE.RationAngle;
                            }
                            fin[key].RotateCoord = tmpE.RotationPoint;
                        }
                    }

                    foreach (System.Collections.DictionaryEntry i in hash[3])
                    {
                        int key = (int)i.Key;
                        EventBase tE = (EventBase)i.Value;
                        if (fin[key] != null && (int)tE.Code == (int)EventID.EvPic_MaskPic)
                        {
                            EventMaskPic tmpE = (EventMaskPic)tE;
                            fin[key].MaskColor = tmpE.MaskColor;
                            fin[key].MaskOpacity = tmpE.OpacityValue;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is logged, and the array built so far is returned.
                LogClass.RuningLog("EventNewClass-MakeDataImgHard操作异常，详细信息：" + ex.Message + "\r\n堆栈信息：" + ex.StackTrace);
            }

            return fin;
        }

        /// <summary>
        /// Computes the thumbnail scale that fits the project screen into zoomW by zoomH, writes it
        /// to the shared ImageClass.MIN_ZOOM and returns it.
        /// </summary>
        public static float SetMinZoom(bool isMin = true, int zoomW = 0, int zoomH = 0)
        {
            // MIN_ZOOM is reset on every call, so full-size calls also leave it at 1.
            ImageClass.MIN_ZOOM = 1.0f;

            if (GlobalObject.GlobalTempVar.Pdata == null || !isMin)
            {
                return 1.0f;
            }
            else
            {
                float x_zoom = (float)zoomW / GlobalObject.GlobalTempVar.Pdata.Screen_hash.Width;//求出X轴缩放比
                float y_zoom = (float)zoomH / GlobalObject.GlobalTempVar.Pdata.Screen_hash.Height;
                // The width ratio is used when it also keeps the height within bounds: a 1280x720
                // screen into 60x34 gives 0.046875 and a height of 33, so x is kept; a 720x1280
                // screen gives 0.083, a height of 106 over 34, so 34/1280 is used instead.
                if ((int)(GlobalObject.GlobalTempVar.Pdata.Screen_hash.Width * x_zoom) <= zoomW && (int)(GlobalObject.GlobalTempVar.Pdata.Screen_hash.Height * x_zoom) <= zoomH)
                {
                    ImageClass.MIN_ZOOM = x_zoom;//用x_zoom缩放
                }
                else
                {
                    ImageClass.MIN_ZOOM = y_zoom;//用y_zoom缩放

                }

            }
            return ImageClass.MIN_ZOOM;

        }

        /// <summary>
        /// Converts a GDI bitmap to a WPF BitmapImage by encoding it as PNG into memory and
        /// decoding it from a copy of those bytes.
        /// </summary>
        private static System.Windows.Media.Imaging.BitmapImage BitmapToBitmapImage(System.Drawing.Bitmap Bi)
        {
            MemoryStream MS = new MemoryStream();
            Bi.Save(MS, System.Drawing.Imaging.ImageFormat.Png);

            System.Windows.Media.Imaging.BitmapImage BImg = new System.Windows.Media.Imaging.BitmapImage();
            BImg.BeginInit();

            BImg.StreamSource = new MemoryStream(MS.ToArray());
            BImg.EndInit();
            MS.Dispose();
            // The source bitmap is disposed here, so the caller must not use it after this call.
            Bi.Dispose();

            return BImg;
        }

        /// <summary>
        /// Replays events 0 through index and returns four tables keyed by picture id: [0] show,
        /// animation and bubble events, [1] moves, [2] rotations, [3] masks. Each table keeps the
        /// latest in-effect event per id, and MakeDataImgHard reads them in that order.
        /// </summary>
        public static System.Collections.Hashtable[] GetSelectPicList(List<EventBase> eventList, int index)
        {
            // A null list or negative index returns null instead of empty tables; MakeDataImgHard
            // returns an empty array for null.
            if (eventList == null || index < 0) return null;
            System.Collections.Hashtable[] hash = new System.Collections.Hashtable[4];
            hash[0] = new System.Collections.Hashtable();
            hash[1] = new System.Collections.Hashtable();
            hash[2] = new System.Collections.Hashtable();
            hash[3] = new System.Collections.Hashtable();

            try
            {
                bool flag = false;
                // LogicFunctionInit must run before GetSelectEiffIndex and LogicFunction so that
                // branch evaluation starts fresh for this replay.
                LogicFunctionInit();
                System.Collections.Hashtable h = GetSelectEiffIndex(eventList, index);

                for (int i = 0; i <= index; i++)
                {
                    // An index past the end of the list simply stops the replay at the last event.
                    if (i > eventList.Count - 1) break;
                    EventBase ev = eventList[i];

                    if (ev != null)
                    {
                        int key;
                        flag = (IsEiffMsg(ev.Code) || IsEiffEnd(ev.Code) || IsEiffStart(ev.Code));
                        // Events that LogicFunction rejects for this position are skipped, so
                        // pictures inside inactive branches are not shown.
                        if (LogicFunction(eventList, ev, flag, h, i))
                        {
                            #region 显示图片

                            if ((int)ev.Code == (int)EventID.EvPic_Show)
                            {
                                key = Convert.ToInt32(((EventPicShow)ev).PicId);
                                // A new show replaces the earlier entry for that id and drops its
                                // pending move, so a move made before a re-show does not carry
                                // over.
                                hash[0][key] = ev;
                                hash[1].Remove(key);
                            }
                            if (ev.Code == EventID.EvPic_Oaf)
                            {
                                key = Convert.ToInt32(((EventOaf)ev).PicId);
                                hash[0][key] = ev;
                                hash[1].Remove(key);
                            }
                            if ((int)ev.Code == (int)EventID.EvPic_NewBubble)
                            {
                                EventBubbleMode tmpE = (EventBubbleMode)ev;
                                key = Convert.ToInt32(tmpE.ID);
                                
                                // Only a bubble with Switch 1 is recorded; other Switch values
                                // leave any earlier entry for that id in place.
                                if (tmpE.Switch == 1)
                                {
                                    hash[0][key] = ev;
                                    hash[1].Remove(key);
                                }
                            }
                            if ((int)ev.Code == (int)EventID.EvPic_MovePic)
                            {
                                key = Convert.ToInt32(((EventMovePic)ev).PicId);
                                // In hard mode a move is kept only for a picture already shown, so
                                // MakeDataImgHard never loads an image from a move alone;
                                // otherwise every move is kept.
                                if (GlobalObject.GlobalTempVar.Pdata != null && GlobalObject.GlobalTempVar.Pdata.HardMode)
                                {
                                    if (hash[0].Contains(key)) hash[1][key] = ev;
                                }
                                else
                                {
                                    hash[1][key] = ev;
                                }
                            }
                            if ((int)ev.Code == (int)EventID.EvPic_RotatePic)
                            {
                                key = Convert.ToInt32(((EventRotatePic)ev).PicId);
                                hash[2][key] = ev;
                            }
                            else if ((int)ev.Code == (int)EventID.EvPic_Show)
                            {
                                key = Convert.ToInt32(((EventPicShow)ev).PicId);
                                // A fresh show clears an earlier rotation for the same id, and the
                                // same happens for masks below.
                                if (hash[2].Count > 0 && hash[2].Contains(key)) hash[2].Remove(key);
                            }

                            if ((int)ev.Code == (int)EventID.EvPic_MaskPic)
                            {
                                key = Convert.ToInt32(((EventMaskPic)ev).PicId);
                                hash[3][key] = ev;
                            }
                            else if ((int)ev.Code == (int)EventID.EvPic_Show)
                            {
                                key = Convert.ToInt32(((EventPicShow)ev).PicId);
                                if (hash[3].Count > 0 && hash[3].Contains(key)) hash[3].Remove(key);
                            }

                            // Disposing removes the picture, its move and its rotation; a mask
                            // entry stays, but MakeDataImgHard applies it only when an image
                            // exists for that id.
                            if ((int)ev.Code == (int)EventID.EvPic_Dispose)
                            {
                                key = Convert.ToInt32(((EventDisposePic)ev).PicId);
                                hash[0].Remove(key);
                                hash[1].Remove(key);
                                hash[2].Remove(key);
                            }
                            #endregion
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // On failure the tables filled so far are still returned.
                LogClass.RuningLog("EventNewClass-GetSelectPicList操作异常，详细信息："+ex.Message+"\r\n堆栈信息："+ex.StackTrace);
            }
            return hash;
        }

        /// <summary>
        /// Collects every in-effect floating control event from the start of the list through
        /// index, in list order, using the same branch replay as GetSelectPicList.
        /// </summary>
        public static List<EventClass.EventFloatControl> GetFloatShowList(List<EventBase> eventList, int index)
        {
            // Null list or negative index returns null; an exception during the replay is logged
            // and the list collected so far is returned.
            if (eventList == null || index < 0) return null;
            List<EventClass.EventFloatControl> list = new List<EventClass.EventFloatControl>();

            try
            {
                bool flag = false;
                LogicFunctionInit();
                System.Collections.Hashtable h = GetSelectEiffIndex(eventList, index);

                int maxIndex = index;
                for (int i = 0; i <= index; i++)
                {
                    if (i > eventList.Count - 1) break;
                    EventBase ev = eventList[i];

                    flag = (IsEiffMsg(ev.Code) || IsEiffEnd(ev.Code) || IsEiffStart(ev.Code));

                    if (LogicFunction(eventList, ev, flag, h, i))
                    {
                        #region 浮动组件

                        // Only EvControl_FloatStr events are kept; each one is cast to
                        // EventFloatControl, so other types with this code would throw into the
                        // catch.
                        if (ev.Code == EventID.EvControl_FloatStr)
                        {
                            EventClass.EventFloatControl t = (EventClass.EventFloatControl)ev;
                            list.Add(t);
                        }
                        #endregion
                    }
                }
            }
            catch (Exception ex)
            {
                LogClass.RuningLog("EventNewClass-GetFloatShowList操作异常，详细信息："+ex.Message+"\r\n堆栈信息："+ex.StackTrace);
            }

            return list;
        }

        /// <summary>
        /// Returns the text events on screen at the current position: text lines since the last
        /// in-effect EvCont_Next, for example Text A, Next, Text B, Text C with the position on C
        /// gives B and C.
        /// </summary>
        public static List<EventBase> GetTextEvent(ref int StressSpeakerID)
        {
            List<EventBase> _list = new List<EventBase>();
            // The list and the position come from ShowEventList and GetListIndexForCont. There is
            // no try block, so exceptions reach the caller.
            List<EventBase> li = ShowEventList();
            int index = GetListIndexForCont();

            bool flag = false;

            LogicFunctionInit();
            System.Collections.Hashtable h = GetSelectEiffIndex(li, index);
            for (int i = 0; i <= index; i++)
            {
                if (i > li.Count - 1) break;

                flag = (IsEiffMsg(li[i].Code) || IsEiffEnd(li[i].Code) || IsEiffStart(li[i].Code));
                if (LogicFunction(li, li[i], flag, h, i))
                {

                    // StressSpeakerID is only written when the event at the current position is an
                    // in-effect text; otherwise the caller's value is left as it was.
                    if (i == index)
                    {
                        if (li[i].Code == EventID.EvCont_Text)
                        {
                            //当前事件是通常文本
                            EventClass.EventText tmpText = li[i] as EventClass.EventText;

                            // A text with stress speaker enabled reports its LayerID, and any
                            // other text reports 0.
                            if (tmpText.ExtraParam != null && tmpText.ExtraParam.IsStressSpeakerOn)
                            {
                                StressSpeakerID = tmpText.ExtraParam.LayerID;
                            }
                            else
                            {
                                StressSpeakerID = 0;
                            }
                        }
                    }


                

                    if (li[i].Code == EventID.EvCont_Text)
                    {
                        _list.Add(li[i]);
                    }

                    // A next event clears the collected lines, so only text after the last
                    // in-effect EvCont_Next remains.
                    if (li[i].Code == EventID.EvCont_Next)
                    {
                        _list.Clear();
                    }
                }
            }

            return _list;
        }

        /// <summary>
        /// Returns true only when the largest key and the chosen minimum key are the same entry and
        /// that event is EvFile_ELSE.
        /// </summary>
        private static bool IsNextEles(List<EventBase> ec, int index, System.Collections.Hashtable hash)
        {
            int Min = index;
            int Max = -1;
            foreach (System.Collections.DictionaryEntry i in hash)
            {
                // Min starts at index and takes a key only when key minus index is below the
                // current Min: with index 5 and the single key 7, Min and Max both become 7; with
                // the key 20, Min stays 5 and the result is false.
                if ((int)i.Key - index < Min) Min = (int)i.Key;
                if ((int)i.Key > Max) Max = (int)i.Key;
            }
            // An empty table leaves Max at -1, so a non-negative index returns false without
            // reading the list.
            return (Max == Min && ec[Min].Code == EventID.EvFile_ELSE);
        }
    }
}
