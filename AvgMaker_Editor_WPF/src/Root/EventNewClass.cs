/*
 * Defines static helpers for the event-list editor: lookup tables mapping event codes to display
 * colour, prefix text and a number, and mapping option positions to event codes. It also has
 * predicates that sort codes into branch starts, branch ends and branch interior rows, and
 * routines that insert an event into the hard or easy list. For branch events, each routine
 * inserts the start event, one row per choice with a placeholder beneath it, and the end marker,
 * then marks the project unsaved. The shared static Head is read each time the display table is
 * rebuilt, so its current value becomes the prefix of most labels.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using MELSAREL.AvgMaker.DataStructure;
using AvgMaker_Editor_WPF.UserControls;
using EventClass = MELSAREL.AvgMaker.DataStructure.EventClass;
using GlobalObject = MELSAREL.AvgMaker.DataStructure.GlobalObject;

namespace AvgMaker_Editor_WPF.Root
{
    public partial class EventNewClass
    {
        /// <summary>
        /// Equals the number of keys in the table SetHash builds (0 through 60, 61 entries).
        /// </summary>
        public const int MAX_EVENT_LENGTH = 61;
        public const string NOTE_START = "MELSAREL-E-T | ";
        public const string TE_START = "MELSAREL-N-T";

        private static bool canNext;
        private static bool canNextEiff;
        private static bool inSelect;
        /// <summary>
        /// Prefix put in front of most labels in SetListHash. The table is rebuilt on every call,
        /// so a new value of Head shows up in the next lookup without any cache to clear.
        /// </summary>
        public static string Head;

        public static MapNode GetAllMapNode()
        {
            // Delegates to the main form held in TempVar, so TempVar.MainForm must be set before
            // this is called.
            return TempVar.MainForm.GetAllMapNode();
        }

        public static MapNode GetMapNodeByMapID(int mapID)
        {
            return null;
        }

        /// <summary>
        /// Scans the list for events whose Code casts to 400 and treats each one as EventPicShow to
        /// read PicId. It keeps the largest PicId below 23 and returns the next id after it, capped
        /// at 22. For example, ids 3 and 7 give 8; no match gives 0 + 1 = 1; a maximum of 22 gives
        /// 22, not 23.
        /// </summary>
        public static int GetHalfMaxID(List<EventBase> _list)
        {
            int _maxId = 0;
            int _tempId = 0;
            _list.ForEach(item =>
            {
                // The "as" cast below gives null if an event with this code is not an
                // EventPicShow, and reading PicId from it would then throw a
                // NullReferenceException.
                if ((int)item.Code == 400)
                {
                    _tempId = (item as EventClass.EventPicShow).PicId;
                    // Ids of 23 and above are ignored, so the result can only be between 1 and 22.
                    if (_tempId < 23 && _tempId > _maxId)
                    {
                        _maxId = _tempId;
                    }
                }
            });
            // Only a maximum of exactly 22 is kept as is; every lower maximum moves up by one.
            if (_maxId != 22)
            {
                return (_maxId + 1);
            }
            return 22;
        }

        public static Hashtable SetListHash() //设置事件显示文字与颜色
        {
            // Each value is built from a colour, a label and an int. Labels for end and interior
            // rows (TextOptDifEnd, ConditionDifEnd, LoopEnd, ButtonDifStartElse, NoteContinue,
            // Black) leave out Head, while most other labels, ButtonDifEnd included, start with
            // it.
            return new Hashtable    
            {
                {EventID.Black, new itemMsg(Color.Black,"",0)},
                {EventID.Info, new itemMsg(Color.Black,Head + ">",0)}, 
                {EventID.Text, new itemMsg(Color.Black,Head + "文本: ",2)}, 
                {EventID.TextOptDifStart, new itemMsg(Color.Black,Head + "文字选项:   ",20)}, 
                {EventID.TextVoiceOptDifStart, new itemMsg(Color.Black,Head + "文字选项:   ",20)}, 
                {EventID.TextVirtualOptDifStart, new itemMsg(Color.Black,Head + "文字选项:   ",20)}, 
                {EventID.TextOptDifEnd, new itemMsg(Color.Black,"文字选项结束",0)}, 
                {EventID.Auto, new itemMsg(Color.Gray,Head + "自动播放剧情: ",1)}, 
                {EventID.Skip, new itemMsg(Color.Gray,Head + "快进剧情",1)}, 
                {EventID.Input, new itemMsg(Color.Black,Head + "数值输入: ",2)}, 
                {EventID.MsgBox, new itemMsg(Color.Black,Head + "提示消息框",0)}, 
                {EventID.Note, new itemMsg(Color.Green,Head + "注释: ",0)}, 
                {EventID.NoteContinue, new itemMsg(Color.DarkRed,"",1)}, 
                {EventID.MsgMiss, new itemMsg(Color.Blue,Head + "消失对话框",0)}, 
                {EventID.OpenURL, new itemMsg(Color.Blue,Head + "打开网页：",0)}, 
                {EventID.ShowMenu, new itemMsg(Color.Blue,Head + "菜单功能:",0)}, 
                {EventID.EnableFloat, new itemMsg(Color.Gray,Head + "悬浮组件开关：",1)}, 
                {EventID.RefreshUI, new itemMsg(Color.Blue,Head + "刷新UI画面",0)}, 
                {EventID.ReturnGameMain, new itemMsg(Color.Blue,Head + "返回游戏界面",0)}, 
                {EventID.BubleShow, new itemMsg(Color.Blue,Head + "气泡模式",0)}, 
                {EventID.BubbleAdd, new itemMsg(Color.Blue,Head + "发射气泡",6)}, 
                {EventID.ConditionDifStart, new itemMsg(Color.Blue,Head + "条件分歧:   ",5)}, 
                {EventID.ConditionDifEnd, new itemMsg(Color.Blue,"分歧结束",0)}, 
                {EventID.LoopStart, new itemMsg(Color.Blue,Head + "循环",0)}, 
                {EventID.LoopEnd, new itemMsg(Color.Blue,"以上反复",0)}, 
                {EventID.ButtonDifStart, new itemMsg(Color.Blue,Head + "图片选项:   ",65536)}, 
                {EventID.ButtonDifEnd, new itemMsg(Color.Blue,Head + "图片选项结束",0)}, 
                {EventID.Jump, new itemMsg(Color.Blue,Head + "跳转剧情: ",2)}, 
                {EventID.Calc, new itemMsg(Color.Blue,Head + "数值操作: ",4)}, 
                {EventID.Return, new itemMsg(Color.Blue,Head + "返回标题画面",1)}, 
                {EventID.LoopBreak, new itemMsg(Color.Blue,Head + "中断循环",1)}, 
                {EventID.Wait, new itemMsg(Color.Blue,Head + "等待: ",0)}, 
                {EventID.ButtonDifStartElse, new itemMsg(Color.Blue,"除此之外的剧情: ",0)}, 
                {EventID.ButtonDifStartElseEnd, new itemMsg(Color.Blue,"",2)}, 
                {EventID.Calc2, new itemMsg(Color.Blue,Head + "二周目数值: ",4)}, 
                {EventID.CallGame, new itemMsg(Color.Blue,Head + "呼叫游戏界面: ",0)}, 
                {EventID.SpeClearString, new itemMsg(Color.Blue,Head + "字符串：",0)}, 
                {EventID.CallSon, new itemMsg(Color.Blue,Head + "呼叫子剧情: ",1)}, 
                {EventID.CalcSupper, new itemMsg(Color.Blue,Head + "高级数值操作: ",4)}, 
                {EventID.adv_varEX, new itemMsg(Color.Blue,Head + "扩展变量操作: ",4)}, 
                {EventID.ConditionSupper, new itemMsg(Color.Blue,Head + "高级条件分歧:   ",2)}, 
                {EventID.SaveLoad, new itemMsg(Color.Blue,Head + "强制存档/读档: ",0)}, 
                {EventID.BubbleBuff, new itemMsg(Color.Gray,Head + "气泡式效果: ",1)}, 
                {EventID.LockYu, new itemMsg(Color.Gray,Head + "体力锁: ",1)}, 
                {EventID.LockPlot, new itemMsg(Color.Blue,Head + "剧情锁: ",1)}, 
                {EventID.Weather, new itemMsg(Color.OrangeRed,Head + "天气: ",1)}, 
                {EventID.Shake, new itemMsg(Color.OrangeRed,Head + "震动: ",0)}, 
                {EventID.Filter, new itemMsg(Color.OrangeRed,Head + "画面闪烁: ",2)}, 
                {EventID.BeginChange, new itemMsg(Color.OrangeRed,Head + "准备转场 ",0)}, 
                {EventID.EndChange, new itemMsg(Color.OrangeRed,Head + "开始转场:",0)}, 
                {EventID.ColorPost, new itemMsg(Color.OrangeRed,Head + "更改场景色调: ",3)}, 
                {EventID.ShowBGM, new itemMsg(Color.OrangeRed,Head + "插入到BGM鉴赏中 ",1)}, 
                {EventID.ShowCG, new itemMsg(Color.OrangeRed,Head + "插入到CG鉴赏中 ",1)}, 
                {EventID.DoCLZ, new itemMsg(Color.OrangeRed,Head + "解锁收集项 ",1)}, 
                {EventID.ShowPic, new itemMsg(Color.DarkViolet,Head + "显示图片: ",1)}, 
                {EventID.SubPic, new itemMsg(Color.DarkViolet,Head + "图片消除: ",1)}, 
                {EventID.MovePic, new itemMsg(Color.DarkViolet,Head + "移动图片: ",1)}, 
                {EventID.ShowFaceChat, new itemMsg(Color.DarkViolet,Head + "显示心情: ",1)}, 
                {EventID.RoatePic, new itemMsg(Color.DarkViolet,Head + "旋转图片:",3)}, 
                {EventID.ResFactory, new itemMsg(Color.DarkViolet,Head + "加载资源:",0)}, 
                {EventID.ShowCutFrame, new itemMsg(Color.DarkViolet,Head + "显示动态图片:",1)}, 
                {EventID.ShowCutFrame2, new itemMsg(Color.DarkViolet,Head + "显示动态图片2:",1)}, 
                {EventID.PlayMusic, new itemMsg(Color.DarkGreen,Head + "播放背景音乐: ",0)}, 
                {EventID.PlaySound, new itemMsg(Color.DarkGreen,Head + "播放音效: ",0)}, 
                {EventID.PlayVoice, new itemMsg(Color.DarkGreen,Head + "播放语音: ",0)}, 
                {EventID.PlayLoopSound, new itemMsg(Color.DarkGreen,Head + "播放循环音效: ",0)}, 
                {EventID.FadeOutMusic, new itemMsg(Color.DarkGreen,Head + "淡出背景音乐 ",0)}, 
                {EventID.StopSound, new itemMsg(Color.DarkGreen,Head + "停止音效",0)}, 
                {EventID.StopVoice, new itemMsg(Color.DarkGreen,Head + "停止语音",0)}, 
                {EventID.FadeInSound, new itemMsg(Color.DarkGreen,Head + "淡出循环音效 ",0)}
            };
        }

        /// <summary>
        /// Maps a zero-based position to an event code. Several positions share one code (for
        /// example 15–17, 22–24, 26–28 and 34–36 all give MovePic), so the table cannot be inverted
        /// to recover a position from a code. Positions 59 and 60 both give CallGame.
        /// </summary>
        public static Hashtable SetHash() //设置选项和事件关联
        {
            return new Hashtable
            {
                {0, EventID.Info},
                {1, EventID.Note},
                {2, EventID.Wait},
                {3, EventID.Weather},
                {4, EventID.Shake},
                {5, EventID.Filter},
                {6, EventID.FadeOutMusic},
                {7, EventID.FadeInSound},
                {8, EventID.StopSound},
                {9, EventID.StopVoice},
                {10, EventID.PlayMusic},
                {11, EventID.PlaySound},
                {12, EventID.PlayVoice},
                {13, EventID.PlayLoopSound},
                {14, EventID.BeginChange},
                {15, EventID.MovePic},
                {16, EventID.MovePic},
                {17, EventID.MovePic},
                {18, EventID.Wait},
                {19, EventID.ShowPic},
                {20, EventID.ShowPic},
                {21, EventID.ShowPic},
                {22, EventID.MovePic},
                {23, EventID.MovePic},
                {24, EventID.MovePic},
                {25, EventID.Wait},
                {26, EventID.MovePic},
                {27, EventID.MovePic},
                {28, EventID.MovePic},
                {29, EventID.Wait},
                {30, EventID.ShowPic},
                {31, EventID.ShowPic},
                {32, EventID.ShowPic},
                {33, EventID.ColorPost},
                {34, EventID.MovePic},
                {35, EventID.MovePic},
                {36, EventID.MovePic},
                {37, EventID.Wait},
                {38, EventID.EndChange},
                {39, EventID.ShowFaceChat},
                {40, EventID.Text},
                {41, EventID.TextOptDifStart},
                {42, EventID.NoteContinue},
                {43, EventID.ConditionDifStart},
                {44, EventID.ButtonDifStartElse},
                {45, EventID.ButtonDifStart},
                {46, EventID.ButtonDifStartElseEnd},
                {47, EventID.Calc},
                {48, EventID.Jump},
                {49, EventID.Calc2},
                {50, EventID.ShowBGM},
                {51, EventID.ShowCG},
                {52, EventID.Return},
                {53, EventID.MsgMiss},
                {54, EventID.TextOptDifEnd},
                {55, EventID.ConditionDifEnd},
                {56, EventID.ButtonDifEnd},
                {57, EventID.TextVoiceOptDifStart},
                {58, EventID.TextVirtualOptDifStart},
                {59, EventID.CallGame},
                {60, EventID.CallGame}
            };
        }

        public static itemMsg GetEventIteMsg(EventID code)
        {
            // Builds the whole display table again on each call and reads one entry, so the label
            // always reflects the current Head. The cost is one Hashtable allocation per lookup.
            return (itemMsg)SetListHash()[code];
        }

        //条件分歧入口
        public static bool IsDiffStart(EventID eventID)
        {
            // Counts ConditionSupper as a branch start, unlike IsEasyDiffStart. LoopStart is in
            // neither method, even though ReturnEventEnd pairs it with LoopEnd.
            return eventID == EventID.TextOptDifStart
                   || eventID == EventID.ConditionDifStart
                   || eventID == EventID.ConditionSupper
                   || eventID == EventID.ButtonDifStart
                   || eventID == EventID.TextVoiceOptDifStart
                   || eventID == EventID.TextVirtualOptDifStart;
        }

        //条件分歧入口
        public static bool IsEasyDiffStart(EventID eventID)
        {
            // Same as IsDiffStart without ConditionSupper. This is the only difference between
            // IsDiff and IsEasyDiff.
            return eventID == EventID.TextOptDifStart
                   || eventID == EventID.ConditionDifStart
                   || eventID == EventID.ButtonDifStart
                   || eventID == EventID.TextVoiceOptDifStart
                   || eventID == EventID.TextVirtualOptDifStart;
        }

        //条件分歧出口
        public static bool IsDiffEnd(EventID eventID)
        {
            // Lists just three end codes. LoopEnd is not counted here, so IsDiff and IsEasyDiff
            // return false for loop ends.
            return eventID == EventID.TextOptDifEnd
                   || eventID == EventID.ConditionDifEnd
                   || eventID == EventID.ButtonDifEnd;
        }

        //不保存的事件
        public static bool IsNotSave(EventID eventId)
        {
            // Info and Black return true. Info is the code used for the placeholder rows that
            // InsertButtonDiffEasy adds under each choice.
            return eventId == EventID.Info || eventId == EventID.Black;
        }

        public static bool IsNotSelectAdd(EventID eventId)
        {
            // Black plus the end and interior codes that the branch and loop insert routines
            // create themselves, together with LoopEnd.
            return eventId == EventID.Black
                   || eventId == EventID.ButtonDifStartElseEnd
                   || eventId == EventID.ButtonDifStartElse
                   || eventId == EventID.ButtonDifEnd
                   || eventId == EventID.ConditionDifEnd
                   || eventId == EventID.NoteContinue
                   || eventId == EventID.TextOptDifEnd
                   || eventId == EventID.LoopEnd;
        }

        public static bool IsDiffItemE(EventID eventID)
        {
            // Marks rows inside a branch that are neither its start nor its end: choice headers
            // and continuation lines.
            return eventID == EventID.NoteContinue
                   || eventID == EventID.ButtonDifStartElseEnd
                   || eventID == EventID.ButtonDifStartElse;
        }

        //条件分歧流程
        public static bool IsDiff(EventID eventID)
        {
            // True for any code that is part of a branch structure; loop codes are not counted.
            return IsDiffStart(eventID) || IsDiffEnd(eventID) || IsDiffItemE(eventID);
        }

        //条件分歧流程
        public static bool IsEasyDiff(EventID eventID)
        {
            return IsEasyDiffStart(eventID) || IsDiffEnd(eventID) || IsDiffItemE(eventID);
        }

        public static EventID ReturnEventEnd(EventID ecID)
        {
            // Codes with no case below fall through and return the EventID whose underlying value
            // is 0.
            EventID result = 0;
            switch (ecID)
            {
                //选择分歧
                case EventID.ButtonDifStart:
                    result = EventID.ButtonDifEnd;
                    break;
                //文字分歧
                case EventID.TextOptDifStart:
                case EventID.TextVoiceOptDifStart:
                case EventID.TextVirtualOptDifStart:
                    result = EventID.TextOptDifEnd;
                    break;
                //条件分岐
                case EventID.ConditionDifStart:
                // Ordinary and advanced condition branches both close with the same
                // ConditionDifEnd marker.
                case EventID.ConditionSupper:
                    result = EventID.ConditionDifEnd;
                    break;
                //循环添加
                case EventID.LoopStart:
                    result = EventID.LoopEnd;
                    break;
            }
            return result;
        }

        public static bool SelectEventAdd(EventBase eventBase, int insertIndex, bool isHard, EventListHard eventListHard, EventListEasy eventListEasy)
        {
            // Returns true when the event was inserted here, including its paired rows, and false
            // when nothing was inserted.
            switch (eventBase.Code)
            {
                //选择分歧
                case EventID.ButtonDifStart: 
                    AddButtonDiff(eventBase, insertIndex, isHard, eventListHard, eventListEasy);
                    return true;
                //文字分歧
                case EventID.TextOptDifStart: 
                case EventID.TextVoiceOptDifStart:
                case EventID.TextVirtualOptDifStart:
                    AddPlotDiff(eventBase, insertIndex, isHard, eventListHard, eventListEasy);
                    return true;
                //条件分歧,高级条件分歧
                case EventID.ConditionDifStart: 
                case EventID.ConditionSupper: 
                    AddConditionDiff(eventBase, insertIndex, isHard, eventListHard, eventListEasy);
                    return true;
                //循环
                case EventID.LoopStart: 
                    AddLoop(eventBase, insertIndex, isHard, eventListHard, eventListEasy);
                    return true;
                //文本，注释
                case EventID.Text:
                case EventID.Note:
                    InsertNotSelect(eventBase, insertIndex, isHard, eventListHard, eventListEasy);
                    return true;
                //图片加载
                case EventID.ShowPic: 
                    // Picture loading is handled here in easy mode only; hard mode returns false.
                    // The easy path ignores insertIndex and the eventListEasy argument. Instead it
                    // uses the selected indices of the main form's easy list and inserts a deep
                    // copy, so the caller's eventBase object is never placed in the list itself.
                    if (!isHard)
                    {
                        var indexList = TempVar.MainForm.eventList.listEasy.GetSelectIndex();
                        AddMoreEvent(TempVar.MainForm.eventList.listEasy, indexList, (EventBase)ProjectClass.DeepCopy(eventBase), null, PicIsFade(eventBase), false);
                        return true;
                    }
                    return false;
            }
            return false;
        }

        /// <summary>
        /// Does nothing unless the code is ButtonDifStart. The end marker is created here at the
        /// same indent as the start, so that both frame the choice rows at one level.
        /// </summary>
        public static void AddButtonDiff(EventBase eCmd, int insertIndex, bool isHard, EventListHard eventListHard, EventListEasy eventListEasy)
        {
            if (eCmd.Code != EventID.ButtonDifStart)
            {
                return;
            }
            var buttonDif = eCmd as EventClass.EventButtonDif;
            var buttonDifEnd = new EventClass.EventButtonDifEnd();
            ((EventBase)buttonDifEnd).Indent = eCmd.Indent;
            if (isHard)
            {
                // isSelecting stays true for the whole hard insertion, including the SelectedIndex
                // change and the SelectItems call, and is cleared right after.
                eventListHard.isSelecting = true;
                InsertButtonDiffHard(eCmd, insertIndex, buttonDif, buttonDifEnd, eventListHard);
                eventListHard.isSelecting = false;
            }
            else
            {
                InsertButtonDiffEasy(eCmd, insertIndex, buttonDif, buttonDifEnd, eventListEasy);
            }
            ProjectClass.SetUnSaveText();
        }

        private static void InsertButtonDiffEasy(EventBase eCmd, int insertIndex, EventClass.EventButtonDif ebDif, EventClass.EventButtonDifEnd ebDifEnd, EventListEasy eventListEasy)
        {
            // Layout for n choices starting at insertIndex p: start at p, each choice i header at
            // p+1+2i with a placeholder at p+2+2i, and the end at p+1+2n. For n = 2 and p = 5:
            // start 5, choice 6, placeholder 7, choice 8, placeholder 9, end 10.
            eventListEasy.EasyList.Insert(insertIndex, DiffAdd(ebDif, 0));
            for (int i = 0; i < ebDif.ButtonChoice.Count; i++)
            {
                var choose = new EventClass.EventButtonDifChoose();
                // Each ButtonChoice entry is comma-separated, and the part before the first comma
                // must be an integer index into the project's Buttons. Convert.ToInt32 throws
                // FormatException for non-numeric text.
                AvgButton button = GlobalObject.GlobalTempVar.Pdata.System.Buttons[Convert.ToInt32(ebDif.ButtonChoice[i].Split(',')[0])];
                choose.Index = i;
                ((EventBase)choose).Indent = eCmd.Indent + 1;
                choose.Name = button.Name;
                choose.Description = "：[" + button.Name + "] 的剧情";
                eventListEasy.EasyList.Insert(insertIndex + 1 + i * 2, DiffAdd(choose, 0));
                // The placeholder is an Info row, and IsNotSave is true for Info.
                eventListEasy.EasyList.Insert(insertIndex + 2 + i * 2, GetToolItem(eCmd.Indent + 2, eCmd, EventID.Info));
            }
            eventListEasy.EasyList.Insert(insertIndex + 1 + ebDif.ButtonChoice.Count * 2, DiffAdd(ebDifEnd, 0));
            // insertIndex + 2 is the first choice's placeholder row (7 in the example above), so
            // the user lands where content for the first choice goes.
            eventListEasy.easyList.SelectedIndex = insertIndex + 2;
        }

        private static void InsertButtonDiffHard(EventBase eCmd, int insertIndex, EventClass.EventButtonDif ebDif, EventClass.EventButtonDifEnd ebDifEnd, EventListHard eventListHard)
        {
            // Same row layout as the easy version, but each event is wrapped in a HardItem and the
            // placeholders come from GetOptionItem.
            eventListHard.allListHard.Insert(insertIndex, new HardItem(eCmd));
            for (int i = 0; i < ebDif.ButtonChoice.Count; i++)
            {
                var choose = new EventClass.EventButtonDifChoose();
                AvgButton button = GlobalObject.GlobalTempVar.Pdata.System.Buttons[Convert.ToInt32(ebDif.ButtonChoice[i].Split(',')[0])];
                choose.Index = i;
                ((EventBase)choose).Indent = eCmd.Indent + 1;
                choose.Name = button.Name;
                choose.Description = "：[" + button.Name + "] 的剧情";
                eventListHard.allListHard.Insert(insertIndex + 1 + i * 2, new HardItem(choose));
                eventListHard.allListHard.Insert(insertIndex + 2 + i * 2, GetOptionItem(eCmd.Indent + 2, eCmd));
            }
            eventListHard.allListHard.Insert(insertIndex + 1 + ebDif.ButtonChoice.Count * 2, new HardItem(ebDifEnd));
            // Unlike easy mode, this selects the branch start row itself and then passes that row
            // to SelectItems.
            eventListHard.listHard.SelectedIndex = insertIndex;
            eventListHard.SelectItems(insertIndex, eventListHard.allListHard[insertIndex]);
        }

        public static void AddPlotDiff(EventBase eCmd, int insertIndex, bool isHard, EventListHard eventListHard, EventListEasy eventListEasy)
        {
            // Accepts the three text-option start codes, which all close with the same
            // EventTextEnd marker, matching ReturnEventEnd mapping them to TextOptDifEnd.
            if (eCmd.Code != EventID.TextOptDifStart && eCmd.Code != EventID.TextVoiceOptDifStart && eCmd.Code != EventID.TextVirtualOptDifStart)
            {
                return;
            }
            var textEnd = new EventClass.EventTextEnd();
            ((EventBase)textEnd).Indent = eCmd.Indent;
            if (isHard)
            {
                // The isSelecting flag is raised around the hard insertion in the same way as in
                // AddButtonDiff.
                eventListHard.isSelecting = true;
                InsertPoltDiffHard(eCmd, insertIndex, textEnd, eventListHard);
                eventListHard.isSelecting = false;
            }
            else
            {
                InsertPlotDiffEasy(eCmd, insertIndex, textEnd, eventListEasy);
            }
            // Runs after insertion in either mode to mark the project as having unsaved changes.
            ProjectClass.SetUnSaveText();
        }
    }
}
