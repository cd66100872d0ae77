/*
 * Derives how rows of the editor's easy-view list relate across diff sections and what pictures
 * each row shows, all as static helpers on the shared EventNewClass partial. Each row is an
 * EasyItem whose EventList is a fixed-slot array; the event in slot 1 supplies the Code and Indent
 * that drive the section logic. GetBeforeIndex and GetDiffFirstLast walk the list to find the
 * earlier row a given row continues from. UpdateDiffMinPic stores that link in PreItem and DrawUp,
 * and ChangeToVData uses the same link to carry untouched picture slots forward into a ViewData.
 * GetSelectEventPS turns a ViewData back into picture-show events, while the remaining helpers
 * write events into an item's slots and read life-line and picture state from the event list up to
 * a chosen position.
 */
using AvgMaker_Editor_WPF;
using AvgMaker_Editor_WPF.Root.Configs;
using AvgMaker_Editor_WPF.Root.Const;
using AvgMaker_Editor_WPF.Root.Navigate;
using AvgMaker_Editor_WPF.Root.Project;
using AvgMaker_Editor_WPF.Root.Projects;
using AvgMaker_Editor_WPF.Root.TempHelpers;
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.DataStructure.Event.Model;
using MELSAREL.AvgMaker.DataStructure.EventClass;
using static AvgMaker_Editor_WPF.FileName;
using MELSAREL.AvgMaker.DataStructure.Interface;
using MELSAREL.AvgMaker.DataStructure.Project;
using MELSAREL.AvgMaker.DataStructure.Project.Prj;
using MELSAREL.MessageBox;
using BrineLin;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace AvgMaker_Editor_WPF.Root
{
    public partial class EventNewClass
    {
        #region Diff

        /// <summary>
        /// Returns the list position of the earlier row that the row at index continues from, or -1
        /// when there is none. Two early tests return -1 for a diff-start row that directly follows
        /// a diff-end row at the same indent. Otherwise the choice depends on the row above. After
        /// a diff-end row, the search goes through GetDiffFirstLast. For an indented row that
        /// IsDiffFirst accepts, it finds a usable code-107 row within the compare indent. In every
        /// other case it finds the nearest code-107 row at exactly this row's indent.
        /// </summary>
        public static int GetBeforeIndex(int index, ObservableCollection<EasyItem> easyList)
        {
            // Row 0 has nothing above it, so it never has a predecessor, and negative indexes
            // return -1 as well.
            if (index <= 0)
            {
                return -1;
            }
            int myIndent = 0;
            // Example: if row 4 is a diff-start row at indent 1 and row 3 is a diff-end row at
            // indent 1, GetBeforeIndex(5) returns -1; a different indent on row 3 lets the search
            // below continue.
            if (GetList(index - 1, easyList) != null && IsEasyDiffStart(GetList(index - 1, easyList)[1].Code))
            {
                myIndent = GetList(index - 1, easyList)[1].Indent;
                if (GetList(index - 2, easyList) != null && IsDiffEnd(GetList(index - 2, easyList)[1].Code))
                {
                    if (GetList(index - 2, easyList)[1].Indent == myIndent)
                    {
                        return -1;
                    }
                }
            }
            // This is the same test shifted one entry back, for a choice row between the entry
            // that opens the branch and this one; the indent is read from the opening entry.
            if (GetList(index - 2, easyList) != null && IsEasyDiffStart(GetList(index - 2, easyList)[1].Code) && IsDiffItemE(GetList(index - 1, easyList)[1].Code))
            {
                myIndent = GetList(index - 2, easyList)[1].Indent;
                if (GetList(index - 3, easyList) != null && IsDiffEnd(GetList(index - 3, easyList)[1].Code))
                {
                    if (GetList(index - 3, easyList)[1].Indent == myIndent)
                    {
                        return -1;
                    }
                }
            }
            EasyItem easyItem = GetEasy(index, easyList);
            int BeforeIndex = -1;
            EasyItem preItem = GetEasy(index - 1, easyList);
            if (easyItem == null)
            {
                return -1;
            }
            // After a diff-end row, the walk starts two rows up and stops at the nearest row at
            // the current indent whose code is not 211. The indent is raised by one for codes 200
            // and 217 or by two for codes 204, 101, 1010 and 1011, and GetDiffFirstLast then finds
            // the section's last row. Example: current indent 1 and a code-200 row at position 2
            // give GetDiffFirstLast(2, 2, easyList). If no row qualifies, control falls through to
            // return -1.
            if (preItem != null && preItem.CanUse && preItem.EventList[1] != null && IsDiffEnd(preItem.EventList[1].Code))
            {
                int nowIndent = easyItem.EventList[1].Indent;
                for (int i = index - 2; i >= 0; i--)
                {
                    EventBase t = GetList(i, easyList)[1];
                    if ((int)t.Code != 211 && t.Indent == nowIndent)
                    {
                        if ((int)t.Code == 200 || (int)t.Code == 217)
                        {
                            nowIndent++;
                        }
                        else if ((int)t.Code == 204 || (int)t.Code == 101 || (int)t.Code == 1010 || (int)t.Code == 1011)
                        {
                            nowIndent += 2;
                        }
                        return GetDiffFirstLast(i, nowIndent, easyList);
                    }
                }
            }


            else if (easyItem.EventList[1].Indent > 0 && IsDiffFirst(index, easyList))
            {
                for (int i = index - 2; i >= 0; i--)
                {
                    EasyItem preEasyIfOrWhile = GetEasy(i, easyList);
                    if (preEasyIfOrWhile != null && preEasyIfOrWhile.CanUse && preEasyIfOrWhile.EventList[1] != null && preEasyIfOrWhile.EventList[1].Code == (EventID)107
                        && preEasyIfOrWhile.EventList[1].Indent <= GetCompareIndent(GetList(index - 1, easyList)[1].Code, easyItem.EventList[1].Indent))
                    {
                        BeforeIndex = i;
                        break;
                    }

                }
            }
            else
            { 
                // Every other row links to the nearest code-107 row at exactly its own indent,
                // starting from the row directly above; unlike the branch above, this test does
                // not look at CanUse.
                for (int i = index - 1; i >= 0; i--)
                {
                    EasyItem preEasyIfOrWhile = GetEasy(i, easyList);
                    if (preEasyIfOrWhile != null && preEasyIfOrWhile.EventList != null && preEasyIfOrWhile.EventList[1].Code == (EventID)107
                        && preEasyIfOrWhile.EventList[1].Indent == easyItem.EventList[1].Indent)
                    {
                        BeforeIndex = i;
                        break;
                    }
                }
            }
            return BeforeIndex;
        }

        #endregion

        #region 显示配图

        /// <summary>
        /// Rebuilds picture-show events from the item's ViewData, one for each slot that has a file
        /// name, appended in this order: backBack as picture 2, backBefore as 23, backFar as 1,
        /// halfL as 3, halfM as 5 and halfR as 4. A slot is added only when EventList holds no
        /// type400 event whose first parameter is that slot's number, since a found event always
        /// carries that number rather than "0". Returns null for a null item or ViewData, otherwise
        /// a list that may be empty.
        /// </summary>
        public static List<EventPicShow> GetSelectEventPS(EasyItem easyItem)
        {
            List<EventPicShow> makeType = null;
            if (easyItem != null && easyItem.V_data != null)
            {
                // Every new event takes the indent of the first non-null entry in EventList; First
                // throws InvalidOperationException when all entries are null.
                EventBase eb = easyItem.EventList.First(t => t != null);
                makeType = new List<EventPicShow>();
                //背景
                if (easyItem.V_data.backBack != null && !string.IsNullOrEmpty(easyItem.V_data.backBack.file_name))
                {
                    EventBase e40200 = easyItem.EventList.Where(e => e != null && e.Code == EventID.type400
                                                                   && e.Parameter[0] == "2").FirstOrDefault();
                    if (e40200 == null || e40200.Parameter[0] == "0")
                    {
                        makeType.Add(NewPicShow(easyItem.V_data.backBack, eb, 2));
                    }
                }
                //背景model
                if (easyItem.V_data.backBefore != null && !string.IsNullOrEmpty(easyItem.V_data.backBefore.file_name))
                {
                    EventBase e4023 = easyItem.EventList.Where(e => e != null && e.Code == EventID.type400
                                                                  && e.Parameter[0] == "23").FirstOrDefault();
                    if (e4023 == null || e4023.Parameter[0] == "0")
                    {
                        makeType.Add(NewPicShow(easyItem.V_data.backBefore, eb, 23));
                    }
                }
                //远景
                if (easyItem.V_data.backFar != null && !string.IsNullOrEmpty(easyItem.V_data.backFar.file_name))
                {
                    EventBase e4001 = easyItem.EventList.Where(e => e != null && e.Code == EventID.type400
                                                                   && e.Parameter[0] == "1").FirstOrDefault();
                    if (e4001 == null || e4001.Parameter[0] == "0")
                    {
                        makeType.Add(NewPicShow(easyItem.V_data.backFar, eb, 1));
                    }
                }
                //半身l
                if (easyItem.V_data.halfL != null && !string.IsNullOrEmpty(easyItem.V_data.halfL.file_name))
                {
                    EventBase e4003 = easyItem.EventList.Where(e => e != null && e.Code == EventID.type400
                                                                  && e.Parameter[0] == "3").FirstOrDefault();
                    if (e4003 == null || e4003.Parameter[0] == "0")
                    {
                        makeType.Add(NewPicShow(easyItem.V_data.halfL, eb, 3));
                    }
                }
                //半身M
                if (easyItem.V_data.halfM != null && !string.IsNullOrEmpty(easyItem.V_data.halfM.file_name))
                {
                    EventBase e4005 = easyItem.EventList.Where(e => e != null && e.Code == EventID.type400
                                                                 && e.Parameter[0] == "5").FirstOrDefault();
                    if (e4005 == null || e4005.Parameter[0] == "0")
                    {
                        makeType.Add(NewPicShow(easyItem.V_data.halfM, eb, 5));
                    }
                }
                //半身R
                if (easyItem.V_data.halfR != null && !string.IsNullOrEmpty(easyItem.V_data.halfR.file_name))
                {
                    EventBase e4004 = easyItem.EventList.Where(e => e != null && e.Code == EventID.type400
                                                                 && e.Parameter[0] == "4").FirstOrDefault();
                    if (e4004 == null || e4004.Parameter[0] == "0")
                    {
                        makeType.Add(NewPicShow(easyItem.V_data.halfR, eb, 4));
                    }
                }
            }
            return makeType;
        }

        /// <summary>
        /// Copies position, zoom, opacity and mirror settings from a ViewData slot into a new
        /// picture-show event; the indent comes from eb, or 0 when eb is null, and IsAssigned
        /// starts false.
        /// </summary>
        static EventPicShow NewPicShow(P_Item itemData, EventBase eb, int picId)
        {
            EventPicShow eventBase = new EventPicShow();
            eventBase.Indent = eb == null ? 0 : eb.Indent;
            eventBase.PicId = picId;
            eventBase.PicPath = itemData.file_name;
            eventBase.IsAssigned = false;
            eventBase.X = itemData.x;
            eventBase.Y = itemData.y;
            eventBase.ZoomX = itemData.zoomx;
            eventBase.ZoomY = itemData.zoomy;
            eventBase.Opacity = itemData.opacity;
            eventBase.IsMirror = itemData.mirror;
            return eventBase;
        }
        #endregion

        #region diff

        /// <summary>
        /// Sets PreItem and DrawUp on each diff-start row from index onward, pointing each one at
        /// the earlier row that GetBeforeIndex finds. The scan stops at the first diff-start row
        /// that is also a diff-end row. It also stops after a processed row whose indent is below
        /// that of the row just before index.
        /// </summary>
        public static void UpdateDiffMinPic(ObservableCollection<EasyItem> easyList, int index = -1)
        {

            if (easyList == null || easyList.Count <= 0)
            {
                return;
            }
            // With the default index of -1 the method does nothing, and the last row is never
            // processed because this check and the loop bound both stop at Count - 1. Example:
            // with 10 rows, index 9 returns at once and index 8 processes only row 8.
            if (index < 0 || index >= easyList.Count - 1)
            {
                return;
            }
            int nowIndent = 0;
            // The indent of the row just before index is the floor for the scan; when index is 0
            // the floor stays 0.
            if (index > 0 && GetEasy(index - 1, easyList) != null)
            {
                nowIndent = GetEasy(index - 1, easyList).GetEasyIndent();
            }
            for (int i = index; i < easyList.Count - 1; i++)
            {
                // Each row is handled inside its own try, and the empty catch swallows any
                // exception, so the scan goes on with the next row.
                try
                {
                    EasyItem c_easyItem = GetEasy(i, easyList);
                    if (c_easyItem == null || !c_easyItem.CanUse || c_easyItem.EventList[1] == null)
                    {
                        continue;
                    }
                    if (!IsEasyDiffStart(c_easyItem.EventList[1].Code))
                    {
                        continue;
                    }
                    // Only rows that pass IsEasyDiffStart reach this test, so the scan ends only
                    // at a row both methods accept; other diff-end rows were already skipped by
                    // the continue above.
                    if (IsDiffEnd(c_easyItem.EventList[1].Code))
                    {
                        break;
                    }
                    int beforeIndex = 0;
                    beforeIndex = GetBeforeIndex(i, easyList);
                    // A link is stored only when GetBeforeIndex returns a usable row; otherwise
                    // PreItem and DrawUp keep whatever values they had.
                    if (beforeIndex >= 0 && GetEasy(beforeIndex, easyList) != null && GetEasy(beforeIndex, easyList).CanUse)
                    {
                        EasyItem before_easyItem = GetEasy(beforeIndex, easyList);
                        c_easyItem.PreItem = before_easyItem;
                        c_easyItem.DrawUp = true;

                    }
                    // The indent check runs after linking, so the first row that drops below the
                    // starting indent is still linked before the scan stops.
                    if (c_easyItem.EventList[1].Indent < nowIndent)
                    {
                        break;
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// Finds the last row of the section that begins at startIndex at indent deep, or returns
        /// -1. It scans forward for the first type0 row at that indent, and if the row before it is
        /// not a diff-end row, that row is the answer. Example: startIndex 5, deep 2 and a type0
        /// row at position 9 whose row 8 is not a diff end give 8.
        /// </summary>
        private static int GetDiffFirstLast(int startIndex, int deep, ObservableCollection<EasyItem> easyList)
        {
            int lastIndex = -1;
            for (int i = startIndex; i < easyList.Count; i++)
            {

                // A row for which GetList yields null is passed over instead of ending the scan.
                EventBase t = GetList(i, easyList) == null ? null : GetList(i, easyList)[1];
                if (t != null && t.Indent == deep && t.Code == EventID.type0)
                {
                    // When the row before the type0 row is a diff-end row, the code searches back
                    // between that row and startIndex for a diff-start row at this indent. It
                    // raises deep by the same rule as GetBeforeIndex and recurses from that row.
                    // If no such row exists, the break leaves lastIndex at -1.
                    if (!IsDiffEnd(GetList(i - 1, easyList)[1].Code))
                    {
                        return i - 1;
                    }
                    else
                    {
                        for (int j = i - 2; j > startIndex; j--)
                        {
                            EventBase preTMp = GetList(j, easyList)[1];
                            if (IsEasyDiffStart(preTMp.Code) && preTMp.Indent == deep)
                            {
                                if ((int)preTMp.Code == 200 || (int)preTMp.Code == 217)
                                {
                                    deep++;
                                }
                                else if ((int)preTMp.Code == 204 || (int)preTMp.Code == 101 || (int)preTMp.Code == 1010 || (int)preTMp.Code == 1011)
                                {
                                    deep += 2;
                                }
                                return GetDiffFirstLast(j, deep, easyList);
                            }
                        }
                        break;
                    }

                }
            }
            return lastIndex;
        }
        #endregion

        #region helper
        /// <summary>
        /// Builds the ViewData for entry listIndex of showPicEvnetList. Each show, move or dispose
        /// event in the entry goes to SetEvent along with ecms. Show events, and move events with
        /// non-zero opacity, fill one of six slots keyed by picture number 1, 2, 3, 4, 5 or 23. For
        /// a non-zero index, slots that no event touched are filled from the ViewData of the row
        /// GetBeforeIndex links to.
        /// </summary>
        public static ViewData ChangeToVData(int listIndex, int index, EventBase[] ecms
                                            , ObservableCollection<EasyItem> easyList)
        {
            ViewData viewData = new ViewData();
            bool isChangeScene = false;
            // Only the upper bound is checked, so listIndex must not be negative; past the end, an
            // empty ViewData comes back.
            if (listIndex >= showPicEvnetList.Count)
            {
                return viewData;
            }
            List<EventBase> tEcms = showPicEvnetList[listIndex];
            if (listIndex > 0)//是否切换场景
            {
                string[] mTemp = GetPicName(showPicEvnetList[listIndex - 1]);
                string[] tTemp = GetPicName(tEcms);
                // A scene change is flagged only when the previous entry has a name at position 0,
                // 1 or 5 of GetPicName's result and the current entry differs at any of those
                // positions. Example: previous "a", "", "" against current "b", "", "" flags a
                // change, while a previous entry empty at all three positions never does.
                if (mTemp[0] != "" || mTemp[1] != "" || mTemp[5] != "")
                {
                    if (tTemp[0] != mTemp[0] || tTemp[1] != mTemp[1] || tTemp[5] != mTemp[5])
                    {
                        isChangeScene = true;
                    }
                }
            }
            // The scene-change flag selects both the per-slot index arrays and the wait values;
            // pictures 1, 2 and 23 get the first pair from ImageWaitIndex and pictures 3, 4 and 5
            // the second pair.
            List<int[]> tIndex = GetImageIndex(isChangeScene);
            List<int> lIndex = ImageWaitIndex(isChangeScene);
            int[] waitAndMove = { lIndex[0], lIndex[1] };
            int[] waitIOMove = { lIndex[2], lIndex[3] };
            // Both flag arrays map positions 0 to 5 onto pictures 1, 2, 3, 4, 5 and 23.
            // endforTovData carries SetEvent's result from one event to the next event for the
            // same picture. feEnd records which slots this entry has handled.
            bool[] endforTovData = new bool[6];//1,2,3,4,5,23
            bool[] feEnd = new bool[6];//1,2,3,4,5,23
            for (int i = 0; i < tEcms.Count; i++)//目前图片赋值
            {
                EventBase item = tEcms[i];
                // next is the event that follows in the same entry, or null for the last one, and
                // is handed to SetEvent.
                EventBase next = i == tEcms.Count - 1 ? null : tEcms[i + 1];
                if ((int)item.Code == 400 || (int)item.Code == 402 || (int)item.Code == 401)
                {
                    int PIndex = -1;
                     // Dispose events keep an opacity of -1, so the zero-opacity test further down
                     // only matters for show and move events.
                     int Opacity = -1;
                    if ((int)item.Code == 400)
                    {
                        PIndex = ((EventPicShow)item).PicId;
                        Opacity = ((EventPicShow)item).Opacity;
                    }
                    else if ((int)item.Code == 402)
                    {
                        PIndex = ((EventMovePic)item).PicId;
                        Opacity = ((EventMovePic)item).Opacity;
                    }
                    else
                    {
                        PIndex = ((EventDisposePic)item).PicId;
                    }
                    // Picture numbers other than 1, 2, 3, 4, 5 and 23 pass through every switch in
                    // this loop without any effect.
                    switch (PIndex)
                    {
                        case 1:
                            endforTovData[0] = SetEvent(item, next, tIndex[0], waitAndMove, endforTovData[0], ref ecms);
                            break;
                        case 2:
                            endforTovData[1] = SetEvent(item, next, tIndex[1], waitAndMove, endforTovData[1], ref ecms);
                            break;
                        case 3:
                            endforTovData[2] = SetEvent(item, next, tIndex[2], waitIOMove, endforTovData[2], ref ecms);
                            break;
                        case 4:
                            endforTovData[3] = SetEvent(item, next, tIndex[3], waitIOMove, endforTovData[3], ref ecms);
                            break;
                        case 5:
                            endforTovData[4] = SetEvent(item, next, tIndex[4], waitIOMove, endforTovData[4], ref ecms);
                            break;
                        case 23:
                            endforTovData[5] = SetEvent(item, next, tIndex[5], waitAndMove, endforTovData[5], ref ecms);
                            break;
                        default:
                            break;
                    }
                  
                    // Show and move events with non-zero opacity replace the slot's picture,
                    // record the event and mark the slot as handled. Example: a move event for
                    // picture 4 with opacity 128 sets halfR and halfREvent and marks feEnd[3].
                    if ((int)item.Code != 401 && Opacity != 0)
                    {
                        switch (PIndex)
                        {
                            case 1:
                                viewData.backFar = ChangeToP_item(item);
                                viewData.backFarEvent = item;
                                viewData.AddEventToList(item);
                                feEnd[0] = true;
                                break;
                            case 2:
                                viewData.backBack = ChangeToP_item(item);
                                viewData.backBackEvent = item;
                                viewData.AddEventToList(item);
                                feEnd[1] = true;
                                break;
                            case 3:
                                viewData.halfL = ChangeToP_item(item);
                                viewData.halfLEvent = item;
                                viewData.AddEventToList(item);
                                feEnd[2] = true;
                                break;
                            case 4:
                                viewData.halfR = ChangeToP_item(item);
                                viewData.halfREvent = item;
                                viewData.AddEventToList(item);
                                feEnd[3] = true;
                                break;
                            case 5:
                                viewData.halfM = ChangeToP_item(item);
                                viewData.halfMEvent = item;
                                viewData.AddEventToList(item);
                                feEnd[4] = true;
                                break;
                            case 23:
                                viewData.backBefore = ChangeToP_item(item);
                                viewData.backBeforeEvent = item;
                                viewData.AddEventToList(item);
                                feEnd[5] = true;
                                break;
                        }
                        continue;
                    }
                    // Dispose events, and move events with zero opacity, only mark the slot as
                    // handled so that it is not filled from the earlier row. A dispose also clears
                    // fade on the slot's current picture, so that slot must already be set on
                    // viewData.
                    if ((int)item.Code == 402 || (int)item.Code == 401)
                    {
                        bool isDispose = (int)item.Code == 401 ? true : false;
                        int PIndex2 = -1;
                        if ((int)item.Code == 402)
                        {
                            PIndex2 = ((EventMovePic)item).PicId;
                        }
                        else
                        {
                            PIndex2 = ((EventDisposePic)item).PicId;
                        }
                        switch (PIndex2)
                        {
                            case 1:
                                feEnd[0] = true;
                                if (isDispose)
                                {
                                    viewData.backFar.fade = false;
                                }
                                break;
                            case 2:
                                feEnd[1] = true;
                                if (isDispose)
                                {
                                    viewData.backBack.fade = false;
                                }
                                break;
                            case 3:
                                feEnd[2] = true;
                                if (isDispose)
                                {
                                    viewData.halfL.fade = false;
                                }
                                break;
                            case 4:
                                feEnd[3] = true;
                                if (isDispose)
                                {
                                    viewData.halfR.fade = false;
                                }
                                break;
                            case 5:
                                feEnd[4] = true;
                                if (isDispose)
                                {
                                    viewData.halfM.fade = false;
                                }
                                break;
                            case 23:
                                feEnd[5] = true;
                                if (isDispose)
                                {
                                    viewData.backBefore.fade = false;
                                }
                                break;
                        }
                        continue;
                    }
                    // Only a show event with zero opacity reaches this switch, because move and
                    // dispose events have already continued; it fills the slot like any other show
                    // event.
                    switch (PIndex)
                    {
                        case 1:
                            viewData.backFar = ChangeToP_item(item);
                            viewData.backFarEvent = item;
                            viewData.AddEventToList(item);
                            feEnd[0] = true;
                            break;
                        case 2:
                            viewData.backBack = ChangeToP_item(item);
                            viewData.backBackEvent = item;
                            viewData.AddEventToList(item);
                            feEnd[1] = true;
                            break;
                        case 3:
                            viewData.halfL = ChangeToP_item(item);
                            viewData.halfLEvent = item;
                            viewData.AddEventToList(item);
                            feEnd[2] = true;
                            break;
                        case 4:
                            viewData.halfR = ChangeToP_item(item);
                            viewData.halfREvent = item;
                            viewData.AddEventToList(item);
                            feEnd[3] = true;
                            break;
                        case 5:
                            viewData.halfM = ChangeToP_item(item);
                            viewData.halfMEvent = item;
                            viewData.AddEventToList(item);
                            feEnd[4] = true;
                            break;
                        case 23:
                            viewData.backBefore = ChangeToP_item(item);
                            viewData.backBeforeEvent = item;
                            viewData.AddEventToList(item);
                            feEnd[5] = true;
                            break;
                    }
                }
            }
            if (index != 0)
            {//配置消失
                int[] fadeIndex = new int[] { 1, 2, 3, 4, 5, 23 };
                // Each slot left unmarked is filled with the picture and event that DeepCopy
                // returns from the linked row's ViewData, with fade cleared. When there is no
                // linked row, the slot gets a new P_Item and a null event, and that null is still
                // passed to AddEventToList. Row 0 skips this step and keeps only its own slots.
                for (int i = 0; i < feEnd.Length; i++)
                {
                    if (!feEnd[i])
                    {
                        // GetBeforeIndex runs again for each unmarked slot, with the same
                        // arguments each time.
                        EasyItem prep = GetEasy(GetBeforeIndex(index, easyList), easyList);
                        P_Item pp = new P_Item();
                        EventBase eventPP = null;
                        if (prep != null)
                        {
                            pp = (P_Item)ProjectClass.DeepCopy(prep.V_data.getViewDataPic(fadeIndex[i]));
                            eventPP = (EventBase)ProjectClass.DeepCopy(prep.V_data.GetViewDataPicEvent(fadeIndex[i]));
                            pp.fade = false;
                        }
                        switch (i)
                        {
                            case 0:
                                viewData.backFar = pp;
                                viewData.backFarEvent = eventPP;
                                viewData.AddEventToList(eventPP);
                                break;
                            case 1:
                                viewData.backBack = pp;
                                viewData.backBackEvent = eventPP;
                                viewData.AddEventToList(eventPP);
                                break;
                            case 2:
                                viewData.halfL = pp;
                                viewData.halfLEvent = eventPP;
                                viewData.AddEventToList(eventPP);
                                break;
                            case 3:
                                viewData.halfR = pp;
                                viewData.halfREvent = eventPP;
                                viewData.AddEventToList(eventPP);
                                break;
                            case 4:
                                viewData.halfM = pp;
                                viewData.halfMEvent = eventPP;
                                viewData.AddEventToList(eventPP);
                                break;
                            case 5:
                                viewData.backBefore = pp;
                                viewData.backBeforeEvent = eventPP;
                                viewData.AddEventToList(eventPP);
                                break;
                        }
                    }
                }
            }
            return viewData;
        }
        #endregion
        #region Add Event
        /// <summary>
        /// Hands em to AddEventBase for easyItem when exactly one row is selected in the main
        /// form's list. With several rows selected, a new item is inserted at selected[0] with the
        /// indent of easyItem's slot-1 event and receives em instead, leaving easyItem unchanged.
        /// With no selection nothing happens.
        /// </summary>
        public static void AddMoreEvent(EasyItem easyItem, EventBase em, bool isRemove = false)
        {
            List<int> selected = TempVar.MainForm.eventList.listEasy.GetSelectIndex();
            if (selected.Count <= 0)
            {
                return;
            }
            if (selected.Count == 1)
            {
                AddEventBase(easyItem, em,isRemove);
            }
            else
            {
                // After Insert, position selected[0] holds the new item, which is why the next
                // line reads it back from that same position.
                TempVar.MainForm.eventList.listEasy.EasyList.Insert(selected[0], GetNewItemEx(easyItem.EventList[1].Indent));
                AddEventBase(TempVar.MainForm.eventList.listEasy.EasyList[selected[0]], em, isRemove);
            }
        }
       
        /// <summary>
        /// Stores a DeepCopy of em in the fixed EventList slot for its code. Codes 501 to 504 go to
        /// slots 10 to 13; 207, 206 and 213 go to 47, 48 and 49; 307 and 308 go to 50 and 51; and
        /// 208 goes to 52. Only codes 210, 301, 302 and 303, stored in slots 2 to 5, honour
        /// RemoveEvent by setting the slot to null instead. Any other code changes nothing.
        /// </summary>
        static void AddEventBase(EasyItem easyItem, EventBase em,bool RemoveEvent)
        {
            if ((int)em.Code == 501)
            {
                easyItem.EventList[10] = (EventBase)BrineLin.CommonClass.DeepCopy(em);
            }
            if ((int)em.Code == 502)
            {
                easyItem.EventList[11] = (EventBase)BrineLin.CommonClass.DeepCopy(em);
            }
            if ((int)em.Code == 504)
            {
                easyItem.EventList[13] = (EventBase)BrineLin.CommonClass.DeepCopy(em);
            }
            if ((int)em.Code == 503)
            {
                easyItem.EventList[12] = (EventBase)BrineLin.CommonClass.DeepCopy(em);
            }
            if ((int)em.Code == 207)
            {
                easyItem.EventList[47] = (EventBase)BrineLin.CommonClass.DeepCopy(em);
            }
            if ((int)em.Code == 213)
            {
                easyItem.EventList[49] = (EventBase)BrineLin.CommonClass.DeepCopy(em);
            }
            if ((int)em.Code == 206)
            {
                easyItem.EventList[48] = (EventBase)BrineLin.CommonClass.DeepCopy(em);
            }
            if ((int)em.Code == 307)
            {
                easyItem.EventList[50] = (EventBase)BrineLin.CommonClass.DeepCopy(em);
            }
            if ((int)em.Code == 308)
            {
                easyItem.EventList[51] = (EventBase)BrineLin.CommonClass.DeepCopy(em);
            }
            if ((int)em.Code == 208)
            {
                easyItem.EventList[52] = (EventBase)BrineLin.CommonClass.DeepCopy(em);
            }
            if ((int)em.Code == 210)
            {
                if (RemoveEvent)
                {
                    easyItem.EventList[2] = null;
                }
                else
                {
                    easyItem.EventList[2] = (EventBase)BrineLin.CommonClass.DeepCopy(em);
                }
            }
            if ((int)em.Code == 301)
            {
                if (RemoveEvent)
                {
                    easyItem.EventList[3] = null;
                }
                else
                {
                    easyItem.EventList[3] = (EventBase)BrineLin.CommonClass.DeepCopy(em);
                }
            }
            if ((int)em.Code == 302)
            {
                if (RemoveEvent)
                {
                    easyItem.EventList[4] = null;
                }
                else
                {
                    easyItem.EventList[4] = (EventBase)BrineLin.CommonClass.DeepCopy(em);
                }
            }
            if ((int)em.Code == 303)
            {
                if (RemoveEvent)
                {
                    easyItem.EventList[5] = null;
                }
                else
                {
                    easyItem.EventList[5] = (EventBase)BrineLin.CommonClass.DeepCopy(em);
                }
            }
        }

        /// <summary>
        /// Routes one event to the main form's list. A code-214 event with isDel calls
        /// DelSingleEvent for type 214, passing the first parameter as an integer. A type100 event
        /// with empty first and third parameters calls DelSingleEvent for type 100. Anything else
        /// goes to AddEvent with isFade and eIndex. Whichever path runs, SetUnSaveText follows.
        /// </summary>
        public static void addEvent(EventBase cmd, bool update = true, bool isFade = true, int eIndex = -1,
              bool isMakeBack = true, bool isDel = false)
       {

            int bindex = TempVar.MainForm.eventList.listEasy.easyList.SelectedIndex;
            bindex = bindex >= 0 ? bindex : 0;
            if ((int)cmd.Code == 214 && isDel)
            {
                // Convert.ToInt32 throws FormatException when the first parameter is not an
                // integer string, and SetUnSaveText is then never reached.
                TempVar.MainForm.eventList.listEasy.DelSingleEvent(EventID.type214, Convert.ToInt32(cmd.Parameter[0]), true, -1, false);
            }
            else if (cmd.Code == EventID.type100 && cmd.Parameter[0] == "" && cmd.Parameter[2] == "")//文本
            {
                TempVar.MainForm.eventList.listEasy.DelSingleEvent((EventID)100, 0, true, -1, false);
            }
            else
            {
                TempVar.MainForm.eventList.listEasy.AddEvent(cmd, isFade, eIndex);
            }
            ProjectClass.SetUnSaveText();
        }


        #endregion
        #region 推荐配置

        public static typeF GetUIFrom(string path)
        {
            return (typeF)2;
        }
        #endregion
        /// <summary>
        /// 判断是否生命线效果
        /// </summary>
        /// <returns></returns>

        public static bool InLifeLineEffect()
        {
            // Walks back from the entry before the selected position to the nearest code-219 event
            // and returns true only when that event's first parameter is "1". With no such event,
            // or an empty list, the result is false. The selected entry itself is never examined.
            // Example: selection at 6 and a code-219 event at 3 with "1" give true, unless entry 4
            // or 5 is also code 219.
            bool isLifeLine = false;
            List<EventBase> ebs = ShowEventList();
            if (ebs == null || ebs.Count == 0)
            {
                return isLifeLine;
            }
            int index = GetListIndexForCont();
            for (int i = index - 1; i >= 0; i--)
            {
                // A selected position past the end of the list is tolerated by skipping the
                // indexes that do not exist.
                if (i > ebs.Count - 1)
                {
                    continue;
                }
                if ((int)ebs[i].Code == 219)
                {
                    if (ebs[i].Parameter[0] == "1")
                    {
                        isLifeLine = true;
                    }
                    else
                    {
                        isLifeLine = false;
                    }
                    break;
                }
            }
            return isLifeLine;
        }

        /// <summary>
        /// 获取指定的生命线
        /// </summary>
        /// <returns></returns>
        public static List<EventBase> GetLifeLineEventsBySelectedIndex()
        {
            // Collects events from the selected index back to the nearest code-219 event,
            // including that event. Inserting at the front keeps list order. With no code-219
            // event the whole prefix is returned. Positions past the end of the list are skipped.
            int index = GetListIndexForCont();
            List<EventBase> es = ShowEventList();
            List<EventBase> es2 = new List<EventBase>();
            // Starting at index itself, unlike InLifeLineEffect, means that a selected code-219
            // event yields a list holding only that event.
            for (int i = index; i >= 0; i--)
            {
                if (i > es.Count - 1)
                {
                    continue;
                }
                es2.Insert(0, es[i]);
                if ((int)es[i].Code == 219)
                {
                    break;
                }
            }
            return es2;
        }
        #region showPic
        /// <summary>
        /// Replays picture events up to and including the selected position and returns two tables
        /// keyed by the picture number in each event's first parameter. Table 0 holds the latest
        /// show event (code 400 or 406) for each number, and table 1 the latest move event (code
        /// 402) since then. Only events that LogicFunction accepts are counted. A null map reads
        /// ShowEventList(), and index -1 uses GetListIndexForCont().
        /// </summary>
        public static Hashtable[] GetSelectPicLits(List<EventBase> map = null, int index = -1)
        {
            List<EventBase> eventListP = map == null ? ShowEventList() : map;
            Hashtable[] tempPicIndex = new Hashtable[2];
            tempPicIndex[0] = new Hashtable();
            tempPicIndex[1] = new Hashtable();
            int selectedIndex = index == -1 ? GetListIndexForCont() : index;
            bool isEiff = false;
            // LogicFunctionInit runs once per call, before the eiff table is built and before
            // every LogicFunction call in the loop.
            LogicFunctionInit();
            int eiffType = selectedIndex;
            Hashtable eiffHT = GetSelectEiffIndex(eventListP, eiffType);
            for (int i = 0; i <= selectedIndex; i++)
            {
                if (i > eventListP.Count - 1)
                {
                    break;
                }
                EventBase data = eventListP[i];
                int id = 0;
                // isEiff is true for any event that is an eiff start, message or end, and it is
                // passed to LogicFunction together with the eiff table.
                isEiff = IsEiffMsg(data.Code) || IsEiffEnd(data.Code) || IsEiffStart(data.Code);
                if (LogicFunction(eventListP, data, isEiff, eiffHT, i))
                {
                    if ((int)data.Code == 406 || (int)data.Code == 400 || (int)data.Code == 402 || (int)data.Code == 401)
                    {
                        // Convert.ToInt32 throws FormatException when a picture event's first
                        // parameter is not an integer; other codes keep id 0 and never touch the
                        // tables.
                        id = Convert.ToInt32(data.Parameter[0]);
                    }
                    // A new show event for a number discards any earlier move for it. Example:
                    // show 3, move 3, show 3 leaves the second show in table 0 and no key 3 in
                    // table 1.
                    if ((int)data.Code == 400)
                    {
                        tempPicIndex[0][id] = data;
                        tempPicIndex[1].Remove(id);
                    }
                    if ((int)data.Code == 406)
                    {
                        tempPicIndex[0][id] = data;
                        tempPicIndex[1].Remove(id);
                    }
                    if ((int)data.Code == 402)
                    {
                        // A move is recorded even when table 0 holds no show event for that
                        // number.
                        tempPicIndex[1][id] = data;
                    }
                    if ((int)data.Code == 401)
                    {
                        // A dispose removes the number from both tables, so a later move alone
                        // puts it back only in table 1.
                        tempPicIndex[0].Remove(id);
                        tempPicIndex[1].Remove(id);
                    }
                }
            }
            return tempPicIndex;
        }
        #endregion

    }
}
