/*
 * Builds the editor's preview of the game screen from a list of events, treating the last event in
 * the list as the one being shown. Generate first clears the previous sprites and option lists,
 * then fills button choices, dialog messages, text choices, a flash overlay and, in HardMode,
 * floating buttons, each into a field that the display side reads back. The order inside Generate
 * matters: SetMsg runs before SetTextDifImage because text-choice placement reads message to keep
 * choices above a low dialog window, and text choices are only built when no button choices were
 * found. Choice images are drawn with System.Drawing by MergeTextAndImage and DrawTextFont, using
 * the font from GetCorrectFont, and converted to WPF BitmapImage. All project data comes from
 * GlobalTempVar.Pdata, so Generate builds nothing while no project is loaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.CommonUI.Message;
using MELSAREL.AvgMaker.DataStructure.CydeZa;
using MELSAREL.AvgMaker.DataStructure.GlobalObject;
using MELSAREL.AvgMaker.DataStructure.EventClass;
using System.Windows.Media.Imaging;
using MELSAREL.AvgMaker.DataStructure.CydeZa.FloatButton;
using DSE = MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.CommonUI.Root;
using System.Windows.Media;
using System.Windows;
using BrineLin;
using System.Windows.Forms;
using SDC = System.Drawing;
using System.Drawing;
using System.Drawing.Drawing2D;
using WMedia = System.Windows.Media;
using Color = System.Drawing.Color;

namespace AvgMaker_Editor_WPF.UserControls
{
    /// <summary>
    /// 容器类，用于整合显示对象，方便后续编辑器的存储和调用
    /// </summary>
    public class MainScreenObject
    {
        #region Variable
        /// <summary>
        /// Fixed at 50 slots. ClearAll disposes and nulls every non-null slot at the start of each
        /// Generate call, so a sprite stored here does not survive a regenerate.
        /// </summary>
        private OSprite[] screenSprites = new OSprite[50];
        private OSprite name;
        private OSprite face;
        /// <summary>
        /// Set by SetMsg: message holds the normal dialog, messageUp and messageDown the two boxes
        /// of a double dialog, and each is null when no matching text event is still visible.
        /// </summary>
        public GameMessage message;
        public GameMessage messageUp;
        public GameMessage messageDown;

        //选项容器
        private List<BindItem> buttonBiList = new List<BindItem>();
        /// <summary>
        /// Filled by SetTextDifImage only when SetButtonImage produced no button choices in the
        /// same Generate call.
        /// </summary>
        private List<BindItem> textDiffBiList = new List<BindItem>();
        public ViewportBitmap[] ScreenPic = new ViewportBitmap[30];
        /// <summary>
        /// Starts null; Generate in non-HardMode and GetFloatButtonBI create it on first use and
        /// otherwise clear it.
        /// </summary>
        private List<BindItem> floatBiList;
        private OSprite dragArea;
        /// <summary>
        /// Half-transparent full-screen fill built from a flash event, or null when no flash
        /// applies.
        /// </summary>
        private BindItem flash;

        //压力控制器
        public int StressSpeakerID=0;
        /// <summary>
        /// True after Generate when any button choices or text choices were built.
        /// </summary>
        public bool IsSelectDiff;
        #endregion
        #region Properties
        /// <summary>
        /// 对话框里的角色名对象，用System.Drawing.Graphics处理
        /// </summary>
        public OSprite Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// 对话框里的立绘对象
        /// </summary>
        public OSprite Face
        {
            get { return face; }
            set { face = value; }
        }
        /// <summary>
        /// 除对话框外所有的显示对象
        /// </summary>
        public OSprite[] ScreenSprites
        {
            get { return screenSprites; }
            set { screenSprites = value; }
        }

        /// <summary>
        /// 按钮选项容器
        /// </summary>
        public List<BindItem> ButtonBiList
        {
            get { return buttonBiList; }
            set { buttonBiList = value; }
        }
        /// <summary>
        /// 文本选项容器
        /// </summary>
        public List<BindItem> TextDiffBiList
        {
            get { return textDiffBiList; }
            set { textDiffBiList = value; }
        }

        /// <summary>
        /// 浮空按钮容器
        /// </summary>
        public List<BindItem> FloatBiList
        {
            get { return floatBiList; }
            set { floatBiList = value; }
        }
        /// <summary>
        /// 拖动编辑块容器
        /// </summary>
        public OSprite DragArea
        {
            get { return dragArea; }
            set { dragArea = value; }
        }
        /// <summary>
        /// 闪烁色块容器
        /// </summary>
        public BindItem Flash
        {
            get { return flash; }
            set { flash = value; }
        }
        #endregion
        #region Public Method
        /// <summary>
        /// Rebuilds every preview object for _list and returns without clearing anything when no
        /// project is loaded, so the previous preview stays on screen. _list must not be null,
        /// since its Count is read directly below. Button choices take precedence over text
        /// choices.
        /// </summary>
        public void Generate(List<EventBase> _list)
        {
            if (GlobalTempVar.Pdata == null) return;
            ClearAll();
            Dictionary<int, OSprite> tempoDic = new Dictionary<int, OSprite>();
            SetButtonImage(_list);
            // Must run before SetTextDifImage, which reads message to decide whether choices go
            // above the dialog window.
            SetMsg();
            if (buttonBiList.Count > 0)
            {
                IsSelectDiff = true;
            }
            else
            {
                SetTextDifImage(_list);
                // Text choices are only looked for when there are no button choices.
                IsSelectDiff = textDiffBiList.Count != 0 ? true : false;
            }
            // When the last event is itself a flash event, its overlay is shown in both normal
            // mode and HardMode.
            if (_list.Count > 0 && _list[_list.Count-1].Code== EventID.闪烁效果显示)
            {
                var fev = _list[_list.Count - 1] as DSE.EventClass.EventFlash;
                // The fill covers the full Screen_hash size from the origin, colored from the
                // event's Color string.
                flash = new BindItem(BindType.Image, ImageClass.GetFillColorImage(GlobalTempVar.Pdata.Screen_hash.Width, GlobalTempVar.Pdata.Screen_hash.Height, new SolidColorBrush(GameMessageString.StringToColorNew(fev.Color, 125))), new System.Windows.Point(0, 0));
            }
            else if (GlobalTempVar.Pdata.HardMode == false)
            {
                // Outside HardMode the first flash event anywhere in the list wins. Each earlier
                // non-flash event resets flash to null, so a list with no flash event ends with
                // null. With an empty list the loop body never runs and flash keeps its value from
                // the previous Generate.
                foreach (DSE.EventBase evb in _list)
                {
                    if (evb.Code == EventID.闪烁效果显示)
                    {
                        var fev = evb as DSE.EventClass.EventFlash;
                        flash = new BindItem(BindType.Image, ImageClass.GetFillColorImage(GlobalTempVar.Pdata.Screen_hash.Width, GlobalTempVar.Pdata.Screen_hash.Height, new SolidColorBrush(GameMessageString.StringToColorNew(fev.Color, 125))), new System.Windows.Point(0, 0));
                        break;
                    }
                    else
                    {
                        flash = null;
                    }
                }
            }
            else
            {
                // In HardMode a flash only shows when it is the last event.
                flash = null;
            }
            if (GlobalTempVar.Pdata.HardMode == true)
            {
                List<DSE.EventClass.EventFloatControl> efcL = new List<DSE.EventClass.EventFloatControl>();
                // The selected row of the HardMode event list is passed with _list to
                // GetFloatShowList, which returns the float-control events that GetFloatButton
                // replays.
                int index = AvgMaker_Editor_WPF.Root.TempVar.MainForm.eventList.listHard.GetSelectIndex();
                efcL = AvgMaker_Editor_WPF.Root.EventNewClass.GetFloatShowList(_list, index);
                // GetFloatButton returns null when there are no float-control events;
                // GetFloatButtonBI then leaves floatBiList empty.
                List<DSE.CydeZa.FloatButton.FloatButtonData> fbdList = GetFloatButton(efcL);
                GetFloatButtonBI(fbdList);
            }
            else
            {
                // Floating buttons are only previewed in HardMode; otherwise the list is left
                // empty but not null.
                if (floatBiList == null)
                    floatBiList = new List<BindItem>();
                else
                    floatBiList.Clear();
            }
        }
        /// <summary>
        /// 对话框文字图形化
        /// </summary>
        public void SetMsg()
        {
            // Replays the text events from GetTextEvent in order to find which dialog boxes are
            // still visible at the end. A normal text replaces the normal box, and a double-dialog
            // text replaces the upper or lower box. A box whose event has IsDisapperAfterClick is
            // dropped when a later text takes over. Example: [normal A, upper B with the flag,
            // normal C] leaves message = C and messageUp = null.
            DSE.EventClass.EventText textNormal = null, textUp = null, textDown = null;
            //通过判断文字事件反序确定大框、小框事件信息
            StressSpeakerID = 0;
            var evb1 = Root.EventNewClass.GetTextEvent(ref StressSpeakerID);
            for (int i = 0; i < evb1.Count; i++)
            {
                // Each entry must be an EventText; the as-cast yields null otherwise and the next
                // line reads et.ExtraParam.
                DSE.EventClass.EventText et = evb1[i] as DSE.EventClass.EventText;
                if (et.ExtraParam != null && et.ExtraParam.IsDoubleDialog)
                {
                    if (et.ExtraParam.IsDoubleDialog == true)
                    {
                        if (et.ExtraParam.IsDialogUp == true)
                        {
                            // A new upper box hides the lower box only when that lower box was
                            // marked to vanish after a click; otherwise both boxes stay.
                            textUp = et;
                            //当大框再出现时，小框消失
                            if (textDown != null && textDown.ExtraParam != null && textDown.ExtraParam.IsDisapperAfterClick == true)
                            {
                                textDown = null;
                            }
                        }
                        else
                        {
                            textDown = et;
                            //当小框再出现时，大框消失
                            if (textUp != null && textUp.ExtraParam != null && textUp.ExtraParam.IsDisapperAfterClick == true)
                            {
                                textUp = null;
                            }
                        }
                    }
                }
                else
                {
                    // A normal text clears either double-dialog box marked IsDisapperAfterClick
                    // and then becomes the normal box. Boxes without that flag stay alongside it,
                    // and a later double-dialog text never clears the normal box.
                    if (textUp != null && textUp.ExtraParam != null && textUp.ExtraParam.IsDisapperAfterClick == true)
                    {
                        textUp = null;
                    }
                    if (textDown != null && textDown.ExtraParam != null && textDown.ExtraParam.IsDisapperAfterClick == true)
                    {
                        textDown = null;
                    }
                    textNormal = et;
                }
            }


            // Each surviving event becomes a GameMessage built against the current project. Unused
            // boxes are set to null so messages from the previous preview do not persist.
            if (textNormal != null)
            {
                message = new GameMessage(GlobalTempVar.Pdata, textNormal);
            }
            else
            {
                message = null;
            }

            if (textUp != null)
            {
                messageUp = new GameMessage(GlobalTempVar.Pdata, textUp);
            }
            else
            {
                messageUp = null;
            }

            if (textDown != null)
            {
                messageDown = new GameMessage(GlobalTempVar.Pdata, textDown);
            }
            else
            {
                messageDown = null;
            }

        }
        #endregion

        #region Private Method

        /// <summary>
        /// 释放所有图片
        /// </summary>
        private void ClearAll()
        {
            // Disposes the sprites and empties the button and text choice lists. The message
            // fields, flash and floatBiList are reassigned by the later steps of Generate instead.
            for (int i = 0; i < screenSprites.Length; i++)
            {
                if (screenSprites[i] != null)
                {
                    screenSprites[i].Dispose();
                    screenSprites[i] = null;
                }
            }
            buttonBiList.Clear();
            textDiffBiList.Clear();
        }

        /// <summary>
        /// 生成按钮选项的绑定容器
        /// </summary>
        /// <param name="_list"></param>
        private void SetButtonImage(List<DSE.EventBase> _list)
        {
            ///搜索紧邻的按钮选择事件
            if (_list == null || _list.Count == 0) return;
            // Only acts when the last event is a button-selection event. It then scans backward
            // for the nearest button-option event at the selection's indent and builds one image
            // per button item.
            if (_list[_list.Count - 1].Code != EventID.按钮选择) return;

            //获取按钮选择事件的缩进
            int indent = AvgMaker_Editor_WPF.Root.TempVar.MainForm.eventList.GetSelectionIndent();

            // Starts just before the selection event; an option event at another indent is passed
            // over, and the first one at the same indent ends the scan through the return below.
            for (int i = _list.Count - 2; i >= 0; i--)
            {
                if (_list[i].Code == EventID.按钮选项)
                {
                    if (_list[i].Indent == indent)
                    {
                        List<string[]> buttonList;
                        buttonList = (_list[i] as DSE.EventClass.EventButtonDif).GetButtonItem();

                        // Cleared again here, so only the items of this one option event end up in
                        // the list.
                        buttonBiList.Clear();

                        buttonList.ForEach(item =>
                        {
                            try
                            {
                                // Each item holds the button index, then X and Y as strings. For
                                // example {"2","100","40"} loads the idle image of
                                // System.Buttons[2] and places it at (100,40).
                                int selectindex = Convert.ToInt32(item[0]);
                                int buttonAbsX = Convert.ToInt32(item[1]);
                                int buttonAbsY = Convert.ToInt32(item[2]);
                                // The image is loaded from Project_path\Graphics\Button\ with the
                                // button's NoneImage name, and the BindItem keeps the option event
                                // it came from.
                                BindItem bi = new BindItem(BindType.Image, ImageClass.LoadBitmapSource(GlobalTempVar.Pdata.Project_path + "\\Graphics\\Button\\" + GlobalTempVar.Pdata.System.Buttons[selectindex].NoneImage.name), new System.Windows.Point(buttonAbsX, buttonAbsY),null,null,null,_list[i], true);
                                // Button choices, text choices and map images in this file all use
                                // ZIndex 41. Only button choices are set clickable and movable.
                                bi.ZIndex = 41;
                                bi.CanClick = true;
                                bi.IsCanMove = true;
                                buttonBiList.Add(bi);
                            }
                            catch (Exception ) { }//不抛出异常，防止单个异常阻止整体运行
                        });
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// 文字选项的绑定容器
        /// </summary>
        /// <param name="_list"></param>
        private void SetTextDifImage(List<DSE.EventBase> _list)
        {
            // Any exception is logged by the catch at the end of the method; choice images already
            // added stay in textDiffBiList.
            try
            {
                #region 预处理
            //Step 1.搜索紧邻的文字选项事件
                MainProject pData = GlobalTempVar.Pdata;
                if (_list == null || _list.Count == 0) return;
                // Only acts when the last event is a text-option display event.
                if (_list[_list.Count - 1].Code != EventID.文字选项显示) return;
                #endregion
                #region 正式处理
            //Step 2.开始进行反向搜索
                for (int i = _list.Count - 2; i >= 0; i--)
                {
                    List<string> skinPath = new List<string>();
                    //Step 3.确认选项事件都属于当前文字选项事件之下
                    {
                        // Three choice event kinds are accepted. Only one at the same indent as
                        // the display event counts, and the first such event found going backward
                        // is the only one processed, since every path through its handling ends
                        // the loop.
                        if (_list[i].Code == EventID.文字选项 || _list[i].Code == EventID.文字选项扩展 || _list[i].Code == EventID.文字选项扩展Ex)
                        {
                            if (_list[i].Indent != _list[_list.Count - 1].Indent)
                            {
                                continue;
                            }
                                //Step 5.载入按钮图形数据并生成文字形态的按钮选项
                            BitmapImage skin = ImageClass.LoadBitmapSource(pData.Project_path + "\\Graphics\\Button\\" + pData.System.Buttons[pData.System.Talk.SelectPic].NoneImage.name);
                            if (skin == null)
                            {
                                break; //选项按钮无图像情况下放弃遍历
                            }
                            if (_list[i].Code == EventID.文字选项)
                            {
                                skinPath = (_list[i] as DSE.EventClass.EventTextDif).TextDifChoice;
                            }
                            else if (_list[i].Code == EventID.文字选项扩展)
                            {
                                    skinPath = (_list[i] as DSE.EventClass.EventTextDifEx).ChoiceText;
                            }else if(_list[i].Code==EventID.文字选项扩展Ex)
                                {
                                        var evObj = _list[i] as DSE.EventClass.EventTextDifEx2;
                                        bool isCustom = evObj.IsCustomOpen;
                                        skinPath = evObj.ChoiceText;
                                }
                            // The gap between choices is a quarter of the skin height, and the
                            // block height is n skins plus n-1 gaps. Example: skin 40 px high with
                            // 3 choices gives gap 10 and total 3*40 + 2*10 = 140.
                            int paddingH = skin.PixelHeight / 4;
                            int newImgWidth, newImgHeight, totalHeight;
                                if (_list[i].Code == EventID.文字选项扩展)
                                {
                                    // When the last choice text of this event kind contains "结束项",
                                    // that text is left out of the height. Example: 4 texts, skin
                                    // 40, gap 10 gives 3*40 + 2*10 = 160.
                                    if(skinPath != null&&skinPath.Count>0 &&skinPath[skinPath.Count-1].Contains("结束项"))
                                    totalHeight = skin.PixelHeight * (skinPath.Count - 1) + paddingH * (skinPath.Count - 2);
                                    else 
                                        totalHeight = skin.PixelHeight * skinPath.Count + paddingH * (skinPath.Count -1);
                                }
                                else
                                    totalHeight = skin.PixelHeight * skinPath.Count + paddingH * (skinPath.Count -1);


                                // Horizontal centering on the screen. Example: screen 800 wide and
                                // skin 200 wide gives x = 300 for every choice.
                                newImgWidth = (pData.Screen_hash.Width - skin.PixelWidth) / 2;
                            newImgHeight = (pData.Screen_hash.Height - totalHeight) / 2;
                                if (message!=null)
                                {
                                    // When a dialog window is shown and its top lies in the lower
                                    // half of the screen, the block is centered in the space above
                                    // the window. Example: TalkWin.Y 420 and total 140 give y =
                                    // 140; otherwise the block is centered on the full screen
                                    // height, so a 600-high screen gives 230.
                                    newImgHeight = (message.IsShowWin && (message.TalkWin.Y > pData.Screen_hash.Height / 2)) ? (message.TalkWin.Y - totalHeight) / 2 : (pData.Screen_hash.Height - totalHeight) / 2;
                                }
                                //Step 6.逐一生成选项文本图像
                                BitmapImage bitImg;
                            BindItem tempB;
                                if (_list[i].Code == EventID.文字选项)
                                {
                                    // break ends the whole scan, so an event with no choice texts
                                    // produces no images.
                                    if (skinPath.Count <= 0) break;
                                    for (int count = 0; count < skinPath.Count; count++)
                                    {
                                        int x = newImgWidth;
                                        // Each row moves down by one skin plus one gap. Example:
                                        // start 230, skin 40, gap 10 puts rows at 230, 280 and
                                        // 330.
                                        int y = newImgHeight + count * (skin.PixelHeight + paddingH);
                                        bitImg = MergeTextAndImage(skin, skinPath[count], pData);
                                        tempB = new BindItem(BindType.Image, bitImg, new System.Windows.Point(x, y),null,null,null,_list[i]);
                                        tempB.ZIndex = 41;
                                        textDiffBiList.Add(tempB);
                                    }
                                }
                                else if (_list[i].Code == EventID.文字选项扩展)
                                {
                                    var evObj = _list[i] as DSE.EventClass.EventTextDifEx;
                                        skinPath = evObj.ChoiceText;
                                        // With a countdown the last text is taken off before
                                        // drawing; ChoiceText builds a new list on each read, so
                                        // the event keeps all its texts.
                                        if(evObj.CountDownTime>0)skinPath.RemoveAt(skinPath.Count-1);
                                    if (skinPath.Count <= 0) break;
                                    for (int count = 0; count < skinPath.Count; count++)
                                    {
                                        int x = newImgWidth;
                                        int y = newImgHeight + count * (skin.PixelHeight + paddingH);
                                        // With IsCenter off, the choices start at the event's own
                                        // X and Y and keep the same row spacing.
                                        if (!evObj.IsCenter)
                                        {
                                            x = evObj.X;
                                            y = evObj.Y + count * (skin.PixelHeight + paddingH);
                                        }
                                        bitImg = MergeTextAndImage(skin, skinPath[count], pData);
                                        tempB = new BindItem(BindType.Image, bitImg, new System.Windows.Point(x, y), null, null, null, _list[i]);
                                        tempB.ZIndex = 41;
                                        textDiffBiList.Add(tempB);
                                    }
                                }
                                else if (_list[i].Code == EventID.文字选项扩展Ex)
                                {
                                        var evObj = _list[i] as DSE.EventClass.EventTextDifEx2;
                                        bool isCustom = evObj.IsCustomOpen;
                                        skinPath = evObj.ChoiceText;
                                        if (evObj.CountDownTime > 0) skinPath.RemoveAt(skinPath.Count - 1);
                                    // The map image comes from Project_path\Graphics\UI\ and sits
                                    // at its absolute position. It is added before the
                                    // choice-count check, so it shows even when no choice text
                                    // remains.
                                    if (evObj.IsMapOpen)
                                    {
                                        var mapImg = ImageClass.LoadBitmapSource(pData.Project_path + "\\Graphics\\UI\\" + evObj.ImageName);
                                        var tempBind = new BindItem(BindType.Image, mapImg, new System.Windows.Point(evObj.AbsMapX, evObj.AbsMapY), null, null, null, _list[i]);
                                        tempBind.ZIndex = 41;
                                        textDiffBiList.Add(tempBind);
                                    }
                                        if (skinPath.Count <= 0) break;
                                        // Custom mode gives each PersonalSet entry its own button
                                        // image, text offset and absolute position, and the break
                                        // after the loop skips the shared centered layout.
                                        if (isCustom)
                                        {
                                            int count = evObj.DifCount;
                                            //该分支用于替代原文字选项系统采用自定义选项位置和选项按钮的模式
                                            var persenalData= evObj.PersonalSet;
                                            // skinPath[j] needs at least as many choice texts as
                                            // PersonalSet entries; otherwise the indexer throws
                                            // and the catch logs it, keeping the images added so
                                            // far.
                                            for (int j = 0; j < persenalData.Count; j++)
                                            {
                                                // An out-of-range ButtonIndex falls back to
                                                // System.Talk.SelectPic. Example: with 5 buttons, an
                                                // index of -1 or 7 both use SelectPic.
                                                int btnIndex = persenalData[j].ButtonIndex < 0 || persenalData[j].ButtonIndex >= pData.System.Buttons.Count ? pData.System.Talk.SelectPic : persenalData[j].ButtonIndex;
                                                BitmapImage btnImg= ImageClass.LoadBitmapSource(pData.Project_path + "\\Graphics\\Button\\" + pData.System.Buttons[btnIndex].NoneImage.name);
                                                int x = persenalData[j].RETextX;
                                                int y = persenalData[j].RETextY;
                                                // With IsCenter off for this entry, the text is
                                                // drawn at (RETextX, RETextY) inside the button
                                                // image; otherwise it is centered on it.
                                                BitmapImage img = MergeTextAndImage(btnImg, skinPath[j], pData, persenalData[j].IsCenter,x,y);
                                                int bX = persenalData[j].AbsButtonX;
                                                int bY = persenalData[j].AbsButtonY;
                                                tempB = new BindItem(BindType.Image, img, new System.Windows.Point(bX, bY), null, null, null, _list[i]);
                                                tempB.ZIndex = 41;
                                                textDiffBiList.Add(tempB);
                                            }
                                            break;
                                        }
                                        for (int count = 0; count < skinPath.Count; count++)
                                        {
                                            int x = newImgWidth;
                                            int y = newImgHeight + count * (skin.PixelHeight + paddingH);
                                            if (!evObj.IsCenter)
                                            {
                                                x = evObj.X;
                                                y = evObj.Y + count * (skin.PixelHeight + paddingH);
                                            }
                                            bitImg = MergeTextAndImage(skin, skinPath[count], pData);
                                            tempB = new BindItem(BindType.Image, bitImg, new System.Windows.Point(x, y), null, null, null, _list[i]);
                                            tempB.ZIndex = 41;
                                            textDiffBiList.Add(tempB);
                                        }
                                    

                                }
                                // Stops the backward scan after the first matching choice event
                                // has been handled.
                                break;
                        }
                    }
                }
                #endregion
            }
            catch (System.Exception e)
            {
                BrineLin.LogClass.RuningLog("MainScreenObject-SetTextDifImage操作发生异常，详细信息：" + e.Message + "\r\n堆栈信息：" + e.StackTrace);
            }
        }
        /// <summary>
        /// Get浮空按钮ID组
        /// </summary>
        /// <returns></returns>
        private List<FloatButtonData> GetFloatButton(List<EventFloatControl> efcL)
        {
            // Returns null when there is no project, no FBtnList or no events. Otherwise it
            // replays the float-control events in order: a negative SelectID opens or closes all
            // buttons, and any other SelectID opens or closes the button at that index. The result
            // keeps the order in which buttons were opened. Example: with buttons B0 to B2, [open
            // all, close 1] gives [B0, B2], and [close all, open 2, open 0] gives [B2, B0].
            if (GlobalTempVar.Pdata == null || GlobalTempVar.Pdata.System.FBtnList == null || efcL == null || efcL.Count <= 0)
                return null;
            List<FloatButtonData> fbdList = new List<FloatButtonData>();
            foreach (EventFloatControl evfc in efcL)
            {
                //全区域切换
                if (evfc.SelectID < 0)
                {
                    if (evfc.IsOpen)
                    {
                        // Opening all appends only the buttons that are not already open, so
                        // earlier openings keep their place at the front.
                        for (int i = 0; i < GlobalTempVar.Pdata.System.FBtnList.Count; i++)
                        {
                            FloatButtonData fbcifData = GlobalTempVar.Pdata.System.FBtnList[i];
                            if (fbdList.Contains(fbcifData))
                                continue;
                            else
                                fbdList.Add(fbcifData);
                        }
                    }
                    else
                        fbdList.Clear();
                }
                else
                {
                    if (evfc.IsOpen)
                    {
                        // The loop only looks for the index equal to SelectID; a SelectID at or
                        // beyond FBtnList.Count changes nothing.
                        for (int i = 0; i < GlobalTempVar.Pdata.System.FBtnList.Count; i++)
                        {
                            if (evfc.SelectID == i)
                            {
                                FloatButtonData fbcifData = GlobalTempVar.Pdata.System.FBtnList[i];
                                if (fbdList.Contains(fbcifData))
                                    break;
                                else
                                    fbdList.Add(fbcifData);

                                break;
                            }
                        }
                    }
                    else
                    {
                        for (int i = 0; i < GlobalTempVar.Pdata.System.FBtnList.Count; i++)
                        {
                            if (evfc.SelectID == i)
                            {
                                FloatButtonData fbcifData = GlobalTempVar.Pdata.System.FBtnList[i];
                                // Closing a button that is not open changes nothing.
                                if (!fbdList.Contains(fbcifData))
                                    break;
                                else
                                    fbdList.Remove(fbcifData);

                                break;
                            }
                        }
                    }
                }
            }
            return fbdList;
        }

        /// <summary>
        /// Resets floatBiList to empty and then appends the element images of each button in
        /// fbdList order. A null fbdList leaves the list empty.
        /// </summary>
        public void GetFloatButtonBI(List<FloatButtonData> fbdList)
        {
            if (floatBiList == null)
                floatBiList = new List<BindItem>();
            else
                floatBiList.Clear();

            if (fbdList == null)
                return;
            foreach (FloatButtonData fbcifData in fbdList)
            {
                getFloatBI(fbcifData);
            }
        }

        private void getFloatBI(FloatButtonData FBCIf)
        {
            foreach (FloatButtonElementData fbedata in FBCIf.ElementList)
            {
                // Every element starts with the bundled placeholder image, placed at the button
                // position plus the element offset. The switch replaces it for most types, but a
                // picture marked IsStrImage, a bar without an Image name and any unknown type keep
                // the placeholder.
                BindItem iBindItem = new BindItem(MELSAREL.AvgMaker.CommonUI.Root.BindType.Image, new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/StaticResource/Bitmap/string_pic.jpg")), new System.Windows.Point(FBCIf.X + fbedata.X, FBCIf.Y + fbedata.Y));
                string txt = "";
                System.Windows.Size ss;
                switch (fbedata.Type)
                {
                    case FloatButtonElementData.controlType.picture_type:
                        if (!fbedata.IsStrImage)
                        {
                            // Element pictures come from Project_path\Graphics\Other\.
                            iBindItem.ImageContent = ImageClass.LoadBitmapSource(GlobalTempVar.Pdata.Project_path + "\\Graphics\\Other\\" + fbedata.Image);
                        }
                        break;
                    case FloatButtonElementData.controlType.string_type:
                        // Shows the string slot as a 1-based, three-digit tag followed by its
                        // text. Example: StrIndex "4" gives "[T005:" plus GameStr.Data[4] plus
                        // "]", and an index past the end adds nothing after the colon.
                        txt = "[T" + string.Format("{0:D3}", Convert.ToInt32(fbedata.StrIndex) + 1) + ":" + (Convert.ToInt32(fbedata.StrIndex) < GlobalTempVar.Pdata.GameStr.Data.Count ? GlobalTempVar.Pdata.GameStr.Data[Convert.ToInt32(fbedata.StrIndex)] : null) + "]";
                        // The text is measured first so the drawn bitmap is exactly the size of
                        // the label.
                        ss = ImageClass.GetTextSize(txt, GlobalTempVar.Pdata.System.FontName, GlobalTempVar.Pdata.System.FontSize);
                        iBindItem.ImageContent = ImageClass.DrawTextToViewport(txt, GlobalTempVar.Pdata.System.FontName, GlobalTempVar.Pdata.System.FontSize, GameMessageString.StringToColorNew(fbedata.FontColor), 0, 0, new System.Windows.Rect(0, 0, ss.Width, ss.Height), null);
                        break;
                    case FloatButtonElementData.controlType.variable_type:
                        // Variable elements show only their 1-based slot number, so VarIndex 0
                        // becomes "[V001]".
                        txt = "[V" + string.Format("{0:D3}", Convert.ToInt32(fbedata.VarIndex) + 1) + "]";
                        ss = ImageClass.GetTextSize(txt, GlobalTempVar.Pdata.System.FontName, GlobalTempVar.Pdata.System.FontSize);
                        iBindItem.ImageContent = ImageClass.DrawTextToViewport(txt, GlobalTempVar.Pdata.System.FontName, GlobalTempVar.Pdata.System.FontSize, GameMessageString.StringToColorNew(fbedata.FontColor), 0, 0, new System.Windows.Rect(0, 0, ss.Width, ss.Height), null);
                        break;
                    case FloatButtonElementData.controlType.varBar_type:
                        if (!string.IsNullOrEmpty(fbedata.Image))
                        {
                            iBindItem.ImageContent = ImageClass.LoadBitmapSource(GlobalTempVar.Pdata.Project_path + "\\Graphics\\Other\\" + fbedata.Image);
                        }
                        break;
                    default:
                        break;
                }
                floatBiList.Add(iBindItem);
            }
        }
        #endregion
        #region Public Static Method

        //选择文本选项的生成对象
        public BitmapImage MergeTextAndImage(BitmapImage bitImg, string text,MainProject pData,bool isCenter=true,int x=-1,int y=-1)
        {
            //Step 1.确定图片尺寸
            int imgw = bitImg != null ? bitImg.PixelWidth : pData.System.FontSize * text.Length;
            // The canvas takes the skin's pixel size. Without a skin it is FontSize times the text
            // length wide and FontSize high, so FontSize 24 with "Yes" gives 72 by 24. The skin is
            // copied in, the text is drawn centered or at (x, y) when isCenter is false, and the
            // result is returned as a new BitmapImage.
            int imgh = bitImg != null ? bitImg.PixelHeight : pData.System.FontSize;
            //Step 2.插入图片
            Image imgPhoto = null;
            // The skin is copied only from its StreamSource; a skin without one leaves the text on
            // a transparent canvas.
            if (bitImg != null && bitImg.StreamSource!=null)
                imgPhoto = Image.FromStream(bitImg.StreamSource);
            System.Drawing.Bitmap newPhoto = new System.Drawing.Bitmap(imgw, imgh);
            Graphics graphics = System.Drawing.Graphics.FromImage(newPhoto);

            graphics.SmoothingMode = SmoothingMode.HighQuality;
            graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;

            if (imgPhoto != null)
            {
                graphics.DrawImage(imgPhoto, 0, 0, imgPhoto.Width, imgPhoto.Height);
                imgPhoto.Dispose();
            }
            //Step 3.写入文字
            Font f = MainScreenObject.GetCorrectFont(true);
            // Measuring with NoPadding can return zero width. In that case it falls back to
            // Graphics.MeasureString rounded up, and then to a FontSize square, so centering
            // always has a size to work with.
            SDC.Size textSize = TextRenderer.MeasureText(graphics, text, f, new System.Drawing.Size(0, 0), TextFormatFlags.NoPadding);
            var textsizeF= graphics.MeasureString(text, f);
            if (textSize.Width == 0)
            {
                if (textsizeF.Width == 0)
                {
                    textSize = new SDC.Size(GlobalTempVar.Pdata.System.FontSize,GlobalTempVar.Pdata.System.FontSize);
                }
                else
                {
                    textSize = new SDC.Size((int)Math.Ceiling(textsizeF.Width), (int)Math.Ceiling(textsizeF.Height));
                }
            }
            // Centers the measured text on the canvas. Example: canvas 200 by 40 and text 80 by 20
            // give (60,10); text larger than the canvas gets a negative offset.
            SDC.Point point = new SDC.Point((imgw - textSize.Width) / 2, (imgh - textSize.Height) / 2);
            if (!isCenter)
            {
                point = new SDC.Point(x, y);
            }
            // Uses the project's UI font color, and the style comes from the project FontStyle
            // because no style is passed.
            this.DrawTextFont(graphics, text, f, GameMessageString.StringToColor(pData.System.FontColor_UI), new System.Drawing.PointF(point.X, point.Y));
            // Converted before graphics and newPhoto are disposed, since the conversion reads
            // newPhoto.
            BitmapImage newbitImg = ImageClass.ConventToBitmapImage(newPhoto);

            graphics.Dispose();
            newPhoto.Dispose();
            return newbitImg;
        }

        public void DrawTextFont(Graphics g, string s, Font f, Color c, PointF pf,int fontstyle=-1)
        {
                // A fontstyle of -1 means the project FontStyle. Styles 1 to 3 draw a drop shadow
                // one pixel down and right in black, gray or white. Styles 4 to 6 draw the text at
                // all eight one-pixel offsets in those colors to form an outline. Any other value
                // draws plain text, and the main text is always drawn last so it sits on top.
                int fs = fontstyle == -1 ? GlobalTempVar.Pdata.System.FontStyle : fontstyle;
                // Any exception while drawing is ignored, and the canvas keeps whatever was drawn
                // before it.
                try
                {
                    if (fs == 1)
                    {
                        g.DrawString(s, f, new SolidBrush(Color.Black), new PointF(pf.X + 1, pf.Y + 1));
                        g.DrawString(s, f, new SolidBrush(c), pf);

                    }
                    else if (fs == 2)
                    {
                        g.DrawString(s, f, new SolidBrush(Color.Gray), new PointF(pf.X + 1, pf.Y + 1));
                        g.DrawString(s, f, new SolidBrush(c), pf);

                    }
                    else if (fs == 3)
                    {
                        g.DrawString(s, f, new SolidBrush(Color.White), new PointF(pf.X + 1, pf.Y + 1));
                        g.DrawString(s, f, new SolidBrush(c), pf);
                    }
                    else if (fs == 4)
                    {
                        Color foreColorend = Color.Black;
                        g.DrawString(s, f, new SolidBrush(foreColorend), new PointF(pf.X + 1, pf.Y + 1));
                        g.DrawString(s, f, new SolidBrush(foreColorend), new PointF(pf.X + 1, pf.Y));
                        g.DrawString(s, f, new SolidBrush(foreColorend), new PointF(pf.X + 1, pf.Y - 1));
                        g.DrawString(s, f, new SolidBrush(foreColorend), new PointF(pf.X, pf.Y - 1));
                        g.DrawString(s, f, new SolidBrush(foreColorend), new PointF(pf.X - 1, pf.Y - 1));
                        g.DrawString(s, f, new SolidBrush(foreColorend), new PointF(pf.X - 1, pf.Y));
                        g.DrawString(s, f, new SolidBrush(foreColorend), new PointF(pf.X - 1, pf.Y + 1));
                        g.DrawString(s, f, new SolidBrush(foreColorend), new PointF(pf.X, pf.Y + 1));
                        g.DrawString(s, f, new SolidBrush(c), pf);
                    }
                    else if (fs == 5)
                    {
                        Color foreColorend = Color.Gray;
                        g.DrawString(s, f, new SolidBrush(foreColorend), new PointF(pf.X + 1, pf.Y + 1));
                        g.DrawString(s, f, new SolidBrush(foreColorend), new PointF(pf.X + 1, pf.Y));
                        g.DrawString(s, f, new SolidBrush(foreColorend), new PointF(pf.X + 1, pf.Y - 1));
                        g.DrawString(s, f, new SolidBrush(foreColorend), new PointF(pf.X, pf.Y - 1));
                        g.DrawString(s, f, new SolidBrush(foreColorend), new PointF(pf.X - 1, pf.Y - 1));
                        g.DrawString(s, f, new SolidBrush(foreColorend), new PointF(pf.X - 1, pf.Y));
                        g.DrawString(s, f, new SolidBrush(foreColorend), new PointF(pf.X - 1, pf.Y + 1));
                        g.DrawString(s, f, new SolidBrush(foreColorend), new PointF(pf.X, pf.Y + 1));
                        g.DrawString(s, f, new SolidBrush(c), pf);
                    }
                    else if (fs == 6)
                    {
                        Color foreColorend = Color.White;
                        g.DrawString(s, f, new SolidBrush(foreColorend), new PointF(pf.X + 1, pf.Y + 1));
                        g.DrawString(s, f, new SolidBrush(foreColorend), new PointF(pf.X + 1, pf.Y));
                        g.DrawString(s, f, new SolidBrush(foreColorend), new PointF(pf.X + 1, pf.Y - 1));
                        g.DrawString(s, f, new SolidBrush(foreColorend), new PointF(pf.X, pf.Y - 1));
                        g.DrawString(s, f, new SolidBrush(foreColorend), new PointF(pf.X - 1, pf.Y - 1));
                        g.DrawString(s, f, new SolidBrush(foreColorend), new PointF(pf.X - 1, pf.Y));
                        g.DrawString(s, f, new SolidBrush(foreColorend), new PointF(pf.X - 1, pf.Y + 1));
                        g.DrawString(s, f, new SolidBrush(foreColorend), new PointF(pf.X, pf.Y + 1));
                        g.DrawString(s, f, new SolidBrush(c), pf);
                    }
                    else
                    {
                        g.DrawString(s, f, new SolidBrush(c), pf);
                    }
                }
                catch
                {
                }
        }

        /// <summary>
        /// 获取正确的库中的字体
        /// </summary>
        /// <param name="isShowTip">为true时直接使用工程字体，不检查是否已安装</param>
        /// <returns></returns>
        public static SDC.Font GetCorrectFont(bool isShowTip = true)
        {
            // With isShowTip true, the default and the value MergeTextAndImage passes, the project
            // font is returned without any check. Otherwise the installed families are searched
            // for an exact name match.
            SystemData SD = GlobalTempVar.Pdata.System;
            if (isShowTip)
            {
                return SDC.Font.FromLogFont(new LogFont(SD.FontName, SD.FontSize));
            }
            string exfontname = SD.FontName;
            System.Drawing.Text.InstalledFontCollection myFont = new System.Drawing.Text.InstalledFontCollection();
            SDC.FontFamily[] families = myFont.Families;
            System.Collections.ArrayList FontList = new System.Collections.ArrayList();
            //填充字体名
            int i = families.Length;
            //遍历字体库
            bool isCurfind = false;
            for (int j = 0; j < i; j++)
            {
                string e = families[j].Name;
                if (exfontname == e)
                {
                    isCurfind = true;
                    break;
                }
            }
            string defname = SDC.SystemFonts.DefaultFont.Name;
            LogFont newFont = new LogFont(defname, SD.FontSize);
            if (isCurfind)
            {
                newFont = new LogFont(SD.FontName, SD.FontSize);
            }
            else
            {
                // A missing font is replaced in the project data itself: SD.FontName is
                // overwritten with the system default font name, so later calls use that font.
                SD.FontName = defname;
                // The topmost modal notice is shown only when the default font name differs from
                // the one that was missing.
                if (exfontname != SD.FontName)
                {
                    Window win = new MELSAREL.MessageBox.MessageBoxEx(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), LangClass.GetResourceByKey("CUSTOMUI_PROMPT"), LangClass.GetResourceByKey("DIALOG_DANGQIANGONGCHENGZITI") + "\n【" + exfontname + "】\n" + LangClass.GetResourceByKey("DIALOG_JIANCEWEIANZHUANGZITIQINGANZHUANG") + LangClass.GetResourceByKey("DIALOG_LINSHISHEZHIMORENZITI") + "【" + defname + "】");
                    win.Topmost = true;
                    win.ShowDialog();
                }
            }
            return SDC.Font.FromLogFont(newFont);
        }

        /// <summary>
        /// 合并对象
        /// </summary>
        /// <param name="lists">容器</param>
        /// <returns></returns>
        public BitmapImage MergePics(List<BindItem> lists)
        {
            
            // Sizes the canvas to the largest pixel width and height and the largest DPI among the
            // items. Each image is then drawn at its ImageLocation, so parts that reach past those
            // bounds are cut off. Every ImageContent must be a BitmapImage because of the casts.
            int _maxW=0, _maxH=0;
            double _maxDpiX=0, _maxDpiY=0;
            lists.ForEach(bitem =>
                {
                    BitmapImage bitImg = (BitmapImage)bitem.ImageContent;
                    _maxW = bitImg.PixelWidth > _maxW ? bitImg.PixelWidth : _maxW;
                    _maxH = bitImg.PixelHeight > _maxH ?bitImg.PixelHeight : _maxH;
                    _maxDpiX = bitImg.DpiX > _maxDpiX ? bitImg.DpiX : _maxDpiX;
                    _maxDpiY = bitImg.DpiY > _maxDpiY ? bitImg.DpiY : _maxDpiY;
                });

            RenderTargetBitmap renderImg = new RenderTargetBitmap(_maxW,_maxH, _maxDpiX, _maxDpiY, PixelFormats.Pbgra32);

            DrawingVisual drawingVisual = new DrawingVisual();
            DrawingContext drawingContext = drawingVisual.RenderOpen();

            lists.ForEach(bitem =>
                {
                    BitmapImage bitImg = (BitmapImage)bitem.ImageContent;
                    // Width and Height here are device-independent sizes, which differ from the
                    // pixel size when an image's DPI is not 96.
                    drawingContext.DrawImage(bitImg, new Rect(bitem.ImageLocation.X, bitem.ImageLocation.Y, bitImg.Width, bitImg.Height));
                }
            );

            // The context must be closed before Render so the recorded drawing is committed to the
            // visual.
            drawingContext.Close();
            renderImg.Render(drawingVisual);

            return ImageClass.ConventToBitmapImage(renderImg);
        }
        #endregion
    }
}
