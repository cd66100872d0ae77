/*
 * Helpers for the easy authoring view that add or delete events on one or more selected easy rows,
 * record undo/redo steps, and answer questions about pictures, background layers, waits and
 * indentation. The add and delete paths each snapshot the saved events before and after the edit,
 * write the edited list back through Tag and UpdateMapInfo into the selected map node, and push
 * one UpdateEvent record built from both snapshots. Much state is shared through TempVar.MainForm:
 * the easy and hard event lists and the story control. The predicates PicIsFade, PicIsFadeNew and
 * IsChangedBack read EasyCombinPar strings and ViewData to decide whether a picture or background
 * needs a fade.
 */
using AvgMaker_Editor;
using AvgMaker_Editor_WPF.UserControls;
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.DataStructure.EventClass;
using MELSAREL.AvgMaker.DataStructure.GlobalObject;
using BrineLin;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using MELSAREL.resDll;
using MELSAREL;

namespace AvgMaker_Editor_WPF.Root
{
    /// <summary>
    /// 本次优化主要是用于创作界面的简易结构，和对应的撤销重做功能等等。
    /// </summary>
    public partial class EventNewClass
    {
        #region 专门为简易界面编写的结构修改类

        #region 删除

        /// <summary>
        /// 当删除的是一个图片绘制事件的时候制定code2请附带绘制消息一并删除
        /// </summary>
        /// <param name="eventListEasy"></param>
        /// <param name="selectIndexs"></param>
        /// <param name="eventID"></param>
        /// <param name="picId"></param>
        /// <param name="code2"></param>
        public static void DeleteMoreEvent(EventListEasy eventListEasy, List<int> selectIndexs, EventID eventID,
            int picId = 0, EventID code2 = (EventID)(-1))
        {
            // Any exception is logged and swallowed; if it happens before AddRecord, the rows may
            // already be changed but no undo record is added.
            try
            {

                bool isOne = false;
                // Deep-copied snapshot of the savable events (IsNotSave filters the rest) taken
                // before any change, so later in-place edits cannot alter it; it becomes the undo
                // side of the record, and list2 the redo side.
                List<EventBase> listoriginal =
                    (List<EventBase>)
                        CommonClass.DeepCopy(eventListEasy.GetAllEventList().Where(t => !IsNotSave(t.Code)).ToList());
                int indexOld = eventListEasy.easyList.SelectedIndex;
                for (int i = 0; i < selectIndexs.Count; i++)
                {
                    // isOne is true only when exactly one row is selected; it is passed to
                    // DelSingleEvent and later decides whether the list gets focus.
                    if (selectIndexs.Count == 1)
                    {
                        isOne = true;
                    }
                    // Only rows whose second event (EventList[1]) is GroundSelect are edited;
                    // other selected rows are skipped without notice.
                    if (eventListEasy.EasyList[selectIndexs[i]].EventList[1].Code == EventID.GroundSelect)
                    {
                        // The main deletion passes true as its last argument and the companion
                        // code2 passes false; code2 defaults to -1, which means no companion event
                        // is removed.
                        eventListEasy.DelSingleEvent(eventID, picId, isOne, selectIndexs[i], true);
                        if (code2 != (EventID)(-1))
                        {
                            eventListEasy.DelSingleEvent(code2, picId, isOne, selectIndexs[i], false);
                        }
                        // The three per-row counters are zeroed after each edit, as the add path
                        // and SetCurrentIndex also do.
                        eventListEasy.EasyList[selectIndexs[i]].PicMusicCount = 0;
                        eventListEasy.EasyList[selectIndexs[i]].GameProcessCount = 0;
                        eventListEasy.EasyList[selectIndexs[i]].PicEffectCount = 0;

                        if (isOne)
                        {
                            break;
                        }
                    }
                }
                // Order matters: DataToTag stores the edited list in Tag, and UpdateMapInfo then
                // copies that Tag into the map node, so it must run after DataToTag.
                eventListEasy.UpdateEasyImage(true);
                eventListEasy.DataToTag();

                UpdateMapInfo();
                // The selection is read again after the edit, so the record can restore indexOld
                // on undo and indexNew on redo.
                int indexNew = eventListEasy.easyList.SelectedIndex;

                List<EventBase> list2 =
                    (List<EventBase>)
                        CommonClass.DeepCopy(eventListEasy.GetAllEventList().Where(t => !IsNotSave(t.Code)).ToList());

                MakeClass_New.AddRecord(new RecordItem(GetVar.GetMapID(), listoriginal, list2, RecordType.UpdateEvent,
                    indexOld, indexNew));

                if (isOne)
                {
                    eventListEasy.easyList.Focus();
                }
                eventListEasy.UpdateMainSence();
            }
            catch (Exception e)
            {
                // Message and stack trace go to the run log; the caller gets no error.
                LogClass.RuningLog("EventNewClass-DeleteMoreEvent操作异常，详细信息：" + e.Message + "\r\n堆栈信息：" + e.StackTrace);

            }
        }
        #endregion

        #region 添加
        /// <summary>
        /// 可能添加多个 都是同类操作
        /// </summary>
        public static void AddMoreEvent(EventListEasy eventListEasy, List<int> selectIndexs, EventBase em, EventBase em2 = null, bool isFade = true, bool isSet = true)
        {
            // An empty selection adds nothing and records no undo step.
            if (selectIndexs.Count <= 0)
            {
                return;
            }

            bool isChangeView = false;

            // Forpic events take their fade flag from the row's view data rather than from the
            // caller.
            if (em.Code == EventID.Forpic)
            {
                isChangeView = true;
            }

            if (selectIndexs.Count == 1)
            {
                if (isChangeView && isSet)
                {
                    // When isSet is true, the caller's isFade is replaced by the fade flag that
                    // the row's view data holds for the picture whose id is em.Parameter[0] read
                    // as an int.
                    isFade = eventListEasy.EasyList[selectIndexs[0]].V_data.getViewDataPic(Convert.ToInt32(em.Parameter[0])).fade;
                }

                // A single selection goes through addEvent with the chosen fade; this method
                // itself adds no undo record on this path.
                addEvent(em, true, isFade, -1, true, false);

                if (em2 != null)
                {
                    addEvent(em2, true, isFade, -1, true, false);
                }

                SetCurrentIndex(eventListEasy, selectIndexs[0]);

            }
            else if (IsEasyDiffStart(eventListEasy.EasyList[selectIndexs[0]].EventList[1].Code))
            {
                // When the first selected row's EventList[1] code passes IsEasyDiffStart, the
                // whole multi-selection is handled like a single add at that first row, using the
                // caller's isFade with no per-row lookup.
                addEvent(em, true, isFade, -1, true, false);
                if (em2 != null)
                {
                    addEvent(em2, true, isFade, -1, true, false);
                }
                SetCurrentIndex(eventListEasy, selectIndexs[0]);

            }
            else
            {

                // Per-row path: snapshot before edits, as in DeleteMoreEvent.
                List<EventBase> listoriginal =
                    (List<EventBase>)
                        CommonClass.DeepCopy(eventListEasy.GetAllEventList().Where(t => !IsNotSave(t.Code)).ToList());
                int indexOld = eventListEasy.easyList.SelectedIndex;
                for (int i = 0; i < selectIndexs.Count; i++)
                {
                    if (isChangeView && isSet)
                    {
                        // Fade is looked up per row here, so two rows can get different fade flags
                        // for the same picture.
                        isFade = eventListEasy.EasyList[selectIndexs[i]].V_data.getViewDataPic(Convert.ToInt32(em.Parameter[0])).fade;
                    }

                    if (eventListEasy.EasyList[selectIndexs[i]].EventList[1].Code == EventID.GroundSelect)
                    {
                        // Each row gets its own deep copy of em and em2, so no two rows share one
                        // event instance.
                        eventListEasy.AddEvent((EventBase)ProjectClass.DeepCopy(em), isFade, selectIndexs[i]);
                        if (em2 != null)
                        {
                            eventListEasy.AddEvent((EventBase)ProjectClass.DeepCopy(em2), isFade, selectIndexs[i]);
                        }
                        eventListEasy.EasyList[selectIndexs[i]].PicMusicCount = 0;
                        eventListEasy.EasyList[selectIndexs[i]].GameProcessCount = 0;
                        eventListEasy.EasyList[selectIndexs[i]].PicEffectCount = 0;
                    }
                }

                // Same write-back order as the delete path: DataToTag first, then UpdateMapInfo.
                eventListEasy.DataToTag();

                UpdateMapInfo();
                int indexNew = eventListEasy.easyList.SelectedIndex;

                List<EventBase> list2 =
                    (List<EventBase>)
                        CommonClass.DeepCopy(eventListEasy.GetAllEventList().Where(t => !IsNotSave(t.Code)).ToList());

                MakeClass_New.AddRecord(new RecordItem(GetVar.GetMapID(), listoriginal, list2, RecordType.UpdateEvent,
                    indexOld, indexNew));
            }

            // Every non-empty path ends by redrawing the easy images.
            eventListEasy.UpdateEasyImage(true);
        }

        private static void SetCurrentIndex(EventListEasy eEasy, int index)
        {
            // Selects the row and zeroes its counters, then refreshes through the global
            // TempVar.MainForm list rather than through eEasy.
            eEasy.easyList.SelectedIndex = index;
            eEasy.EasyList[index].PicMusicCount = 0;
            eEasy.EasyList[index].GameProcessCount = 0;
            eEasy.EasyList[index].PicEffectCount = 0;
            TempVar.MainForm.eventList.listEasy.UpdateMainSence();
        }


        #endregion

        #region 辅助函数
        public static void UpdateMapInfo()
        {
            // Refresh is switched off while BaseList is replaced and switched back on afterwards.
            TempVar.MainForm.storyControl.IsRefreshData = false;
            MapNode info = TempVar.MainForm.storyControl.GetSelectedMapNode();
            // The node's IsHard flag picks which list's Tag is copied; that Tag must already hold
            // a List<EventBase>, which is why callers run DataToTag first.
            if (info.IsHard)
            {
                info.BaseList = (List<EventBase>)TempVar.MainForm.eventList.listHard.Tag;
            }
            else
            {
                info.BaseList = (List<EventBase>)TempVar.MainForm.eventList.listEasy.Tag;
            }
            TempVar.MainForm.storyControl.IsRefreshData = true;
        }

        /// <summary>
        /// 判定背景图层是否变化，只有当存在配置、且有某个新图层配置不一致且允许切换的时候 背景图层才会变化
        /// </summary>
        /// <param name="vd"></param>
        /// <returns></returns>
        public static bool IsChangedBack(ViewData vd, ViewData vd_up)
        {
            // Example: vd_up.backFar is "a", vd.backFar is "b" with fade true gives true; the same
            // names with vd.backFar.fade false and the other vd layers empty gives false.
            bool change = false;

            // With no earlier view data there is nothing to compare, so no change.
            if (vd_up == null)
            {
                return false;
            }

            // The earlier view must have at least one non-empty background layer.
            if (vd_up.backFar.file_name != "" || vd_up.backBack.file_name != "" || vd_up.backBefore.file_name != "")
            {
                if (vd.backFar.file_name != vd_up.backFar.file_name
                    || vd.backBack.file_name != vd_up.backBack.file_name
                    || vd.backBefore.file_name != vd_up.backBefore.file_name
                    )
                {
                    // The fade test looks at any layer of vd with a file name, not only the layer
                    // whose name differs.
                    if ((vd.backBack.fade && vd.backBack.file_name != "")
                        || (vd.backBefore.fade && vd.backBefore.file_name != "")
                        || (vd.backFar.fade && vd.backFar.file_name != ""))
                    {
                        change = true;
                    }
                }
            }

            return change;
        }

        /// <summary>
        /// 是否可以自动排布等待事件
        /// 主要需要检查是否已经通过连接的方式发出了等待指令
        /// </summary>
        /// <param name="waitIndex"></param>
        /// <returns></returns>
        public static bool CanSetWaitNull(EventBase[] cmds, int waitIndex)
        {
            // Looks back at most three slots from waitIndex, and the first non-null one decides:
            // true only if it is a JoinTrigger. waitIndex must be at least 3. Example: slot
            // waitIndex-1 null and slot waitIndex-2 a wait gives false.
            for (int i = 1; i <= 3; i++)
            {
                if (cmds[waitIndex - i] != null)
                {
                    return cmds[waitIndex - i].Code == EventID.JoinTrigger;
                }
            }
            // All three previous slots empty allows an automatic wait.
            return true;
        }
        #endregion

        #region 全局

        /// <summary>
        /// 获取一个等待事件
        /// </summary>
        /// <param name="indent"></param>
        /// <param name="time"></param>
        /// <param name="isfold"></param>
        /// <param name="foldIndent"></param>
        /// <returns></returns>
        public static EventBase GetWait(int indent, int time, int isfold, int foldIndent)
        {
            // Copies all four values straight onto a new EventWait.
            EventWait em = new EventWait();
            em.Indent = indent;
            em.IsFold = isfold;
            em.FoldIndent = foldIndent;
            em.Time = time;
            return em;
        }

        /// <summary>
        /// 长等待
        /// </summary>
        /// <param name="indent"></param>
        /// <returns></returns>
        public static EventBase GetWait(int indent, bool isBack)
        {
            EventWait em = new EventWait();
            em.Indent = indent;
            // Time is 10 whichever isBack is; IsFold and FoldIndent keep their defaults.
            em.Time = isBack ? 10 : 10;
            return em;
        }
        #endregion

        /// <summary>
        /// 判定是否为简易创作结构中的消息 整个都变化了
        /// </summary>
        /// <param name="eb"></param>
        /// <returns></returns>
        public static bool PicIsFadeNew(EventBase eb)
        {
            // Only EventPicShow events with at least 14 comma-separated EasyCombinPar fields can
            // return true; anything else returns false.
            bool isChange = false;
            try
            {
                if (eb is EventPicShow)
                {
                    EventPicShow eps = eb as EventPicShow;

                    if (!string.IsNullOrEmpty(eps.EasyCombinPar))
                    {
                        //获取位置变化信息
                        string[] pars = eps.EasyCombinPar.Split(',');
                        // Fields 2–6 hold X, Y, ZoomX, ZoomY and Opacity, fields 7–11 hold the
                        // fade start for the same values, and field 13 is the mirror flag, where 0
                        // means mirrored; other fields are not read here.
                        if (pars != null && pars.Length >= 14)
                        {
                            // The comparison target comes from the row GetBeforeIndex returns for
                            // the currently selected row.
                            int index = TempVar.MainForm.eventList.listEasy.GetBeforeIndex(TempVar.MainForm.eventList.listEasy.easyList.SelectedIndex);

                            //当为正常创作界面出现的可编辑按钮
                            if (index>=0 && index <= TempVar.MainForm.eventList.listEasy.EasyList.Count)
		                    {
                                EasyItem tempItem =TempVar.MainForm.eventList.listEasy.EasyList[index];  
                                // Looks up the move event for the same PicId at that row's
                                // EventList[1] indent.
                                EventMovePic epm=(EventMovePic)TempVar.MainForm.eventList.listEasy.GetPicMoveEvent(index,eps.PicId,tempItem.EventList[1].Indent);

                                if (epm != null)
                                {
                                    // A mismatch with the move event leaves the branch empty and
                                    // falls through to the fade-start test below; a full match
                                    // returns false.
                                    if (Convert.ToInt32(pars[2]) != epm.X ||
                                        Convert.ToInt32(pars[3]) != epm.Y ||
                                        Convert.ToInt32(pars[4]) != epm.ZoomX ||
                                        Convert.ToInt32(pars[5]) != epm.ZoomY ||
                                        Convert.ToInt32(pars[6]) != epm.Opacity ||
                                        Convert.ToInt32(pars[13]) != (epm.IsMirror?0:1)
                                        )
                                    {
                                    }
                                    else
                                    {
                                        return isChange;
                                    }
                                }
                                else
                                {
                                    // Without a move event, the picture's show event at that row
                                    // is compared instead; a full match means the picture was
                                    // carried over, so no fade.
                                    EventPicShow epsM = (EventPicShow)TempVar.MainForm.eventList.listEasy.GetPicEvent(index, eps.PicId, tempItem.EventList[1].Indent);

                                    if (epsM != null
                                        && Convert.ToInt32(pars[2]) == epsM.X &&
                                        Convert.ToInt32(pars[3]) == epsM.Y &&
                                        Convert.ToInt32(pars[4]) == epsM.ZoomX &&
                                        Convert.ToInt32(pars[5]) == epsM.ZoomY &&
                                        Convert.ToInt32(pars[6]) == epsM.Opacity &&
                                        Convert.ToInt32(pars[13]) == (epsM.IsMirror ? 0 : 1)
                                        )
                                    {
                                        //代表这张图片是一张穿过来的图片
                                        return isChange;
                                    }
                                }

		                    }

                            //当该图片为新事件写的图片时 后四个参数为渐变起点位置信息
                            if (Convert.ToInt32(pars[2]) != Convert.ToInt32(pars[7]) ||
                                Convert.ToInt32(pars[3]) != Convert.ToInt32(pars[8])
                                || Convert.ToInt32(pars[4]) != Convert.ToInt32(pars[9])
                                || Convert.ToInt32(pars[5]) != Convert.ToInt32(pars[10])
                                || Convert.ToInt32(pars[6]) != Convert.ToInt32(pars[11])
                                )
                            {
                                // Example: pars[2] is 120 and pars[7] is 0, so the X differs from
                                // the fade start and the picture counts as changed.
                                isChange = true;
                            }
                        }
                    }
                }
            }
            catch { }
            // Parse or index errors are swallowed by the empty catch, giving false.
            return isChange;
        }



        /// <summary>
        /// 判定是否为简易创作结构中的消息
        /// </summary>
        /// <param name="eb"></param>
        /// <returns></returns>
        public static bool PicIsFade(EventBase eb)
        {
            // Non-picture events are false, pictures whose path does not start with "Half" are
            // always true, and "Half" pictures are true only when their position differs from the
            // fade start.
            bool isFade = false;
            try
            {
                if (eb is EventPicShow)
                {
                    EventPicShow eps = eb as EventPicShow;
                    if (eps.PicPath.StartsWith("Half"))
                    {
                        if (!string.IsNullOrEmpty(eps.EasyCombinPar))
                        {
                            //获取位置变化信息
                            string[] pars = eps.EasyCombinPar.Split(',');
                            if (pars != null && pars.Length >= 14)
                            {
                                // Same fields 2–6 against 7–11 as PicIsFadeNew, but with no
                                // comparison against earlier rows.
                                if (Convert.ToInt32(pars[2]) != Convert.ToInt32(pars[7]) ||
                                    Convert.ToInt32(pars[3]) != Convert.ToInt32(pars[8])
                                    || Convert.ToInt32(pars[4]) != Convert.ToInt32(pars[9])
                                    || Convert.ToInt32(pars[5]) != Convert.ToInt32(pars[10])
                                    || Convert.ToInt32(pars[6]) != Convert.ToInt32(pars[11])
                                    )
                                {
                                    isFade = true;
                                }
                            }
                        }
                    }
                    else
                    {
                        isFade = true;
                    }
                }
            }
            catch { }
            // A malformed number in EasyCombinPar throws before isFade is set, so the caught case
            // returns false.
            return isFade;
        }

        /// <summary>
        /// 获取当前添加指令需要的缩进量
        /// </summary>
        /// <returns></returns>
        public static int GetDeep()
        {
            // The indent comes from the hard list or the easy list, chosen by Pdata.HardMode.
            int deep = 0;
            if (GlobalTempVar.Pdata.HardMode)
            {
                //如果没有任何选择 那么默认为0
                if (TempVar.MainForm.eventList.listHard.listHard.SelectedIndex == -1)
                {
                    return 0;
                }

                // Uses the selected hard-list row's event indent; a row with no event leaves the
                // depth at 0.
                EventBase e = TempVar.MainForm.eventList.listHard.allListHard[TempVar.MainForm.eventList.listHard.listHard.SelectedIndex].EventBase;
                if (e != null)
                {
                    deep = e.Indent;
                }
            }
            else
            {
                if (TempVar.MainForm.eventList.listEasy.easyList.SelectedItem == null)
                {
                    // With no easy row selected, the depth is the row count minus one, so an empty
                    // list gives -1.
                    deep = TempVar.MainForm.eventList.listEasy.EasyList.Count - 1;
                }
                else
                {
                    // Otherwise the depth is the indent of the selected row's second event
                    // (EventList[1]), the same event the add and delete paths test for
                    // GroundSelect.
                    deep =TempVar.MainForm.eventList.listEasy.EasyList[TempVar.MainForm.eventList.listEasy.easyList.SelectedIndex].EventList[1].Indent;
                }
            }

            return deep;
        }
        #endregion
    }
}
