/*
 * Holds the six picture layers of one editor view, three backgrounds and three standing portraits,
 * each as a P_Item plus the event last recorded for it, and turns view states into slots of an
 * EventBase array. ToCdFirst fills slots for a first view from a single state. ToCData compares a
 * view with the one before it and lets is_Vd_Item choose fade-out, show, move, dispose or empty
 * slots for each layer. Slot positions come from EventNewClass.GetImageIndex, and each layer's
 * picture id is 1, 2, 23, 3, 4 or 5, the same codes the instance methods take as style. Move
 * events built along the way are recorded back into the view through SetViewDataPicEvent. ToCData
 * must run before is_Vd_Item, because is_Vd_Item records through the static currentVD that ToCData
 * sets.
 */
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.DataStructure.EventClass;
using System;
using System.Collections.Generic;

namespace AvgMaker_Editor_WPF.Root
{
    /// <summary>
    /// Marked [Serializable], so formatters that honour the attribute include the private fields as
    /// well, tempEventList among them.
    /// </summary>
    [Serializable]
    public class ViewData
    {
        /// <summary>
        /// Each layer pairs a P_Item holding the picture state with the event last recorded for it;
        /// the P_Item starts as a new instance and RemoveViewDataPic resets it to one, while the
        /// event starts null.
        /// </summary>
        public P_Item backFar = new P_Item();
        public EventBase backFarEvent;

        public P_Item backBack = new P_Item();
        public EventBase backBackEvent;

        public P_Item backBefore = new P_Item();
        public EventBase backBeforeEvent;

        public P_Item halfL = new P_Item();
        public EventBase halfLEvent;

        public P_Item halfR = new P_Item();
        public EventBase halfREvent;

        public P_Item halfM = new P_Item();
        public EventBase halfMEvent;

        /// <summary>
        /// Events recorded for this view; AddEventToList keeps at most one entry per Code and
        /// Parameter[0], and RemoveToList and the SetEvent methods find entries by comparing
        /// Parameter[0] with a picture id written as a decimal string.
        /// </summary>
        List<EventBase> tempEventList = new List<EventBase>();

        private int width = 60;         //图像长
        private int height = 45;        //图像宽

        /// <summary>
        /// Default duration for generated move events, parsed with Convert.ToInt32 whenever
        /// easyCombinPar supplies no time; is_Vd_Item sets it back to "10" on every call, so a
        /// value assigned elsewhere lasts only until the next call.
        /// </summary>
        public static string Move_Time = "10";

        #region ToCData
        /// <summary>
        /// Set by ToCData on every call and read by is_Vd_Item to record move events; before any
        /// ToCData call it is null, so is_Vd_Item needs ToCData to have run first.
        /// </summary>
        private static ViewData currentVD = null;
        /// <summary>
        /// 渐变状态下的出图逻辑
        /// </summary>
        /// <param name="vd"></param>
        /// <param name="vd_up"></param>
        /// <param name="picId"></param>
        /// <param name="ecs"></param>
        public static void ToCData(ViewData vd, ViewData vd_up, int picId, ref EventBase[] ecs)
        {
            // Stored before any layer is compared, because each is_Vd_Item call below records its
            // move events on this view.
            currentVD = vd;
            // Whether the background changed selects both the slot layout and, further down, the
            // list of wait slots.
            bool isChangeBack = EventNewClass.IsChangedBack(vd, vd_up);
            List<int[]> l = EventNewClass.GetImageIndex(isChangeBack);
            //-------------------------------背图----------------
            bool backIsFade = false;
            // The three background layers are compared first; for indices 0, 1 and 5 is_Vd_Item
            // returns true only on its isP_item result 2 path when the new picture fades in and
            // has a file, and any such result sets backIsFade.
            if (is_Vd_Item(vd.backFar, vd_up.backFar, ref ecs, l, 0))
                backIsFade = true;
            if (is_Vd_Item(vd.backBack, vd_up.backBack, ref ecs, l, 1))
                backIsFade = true;
            // backBefore uses index 5, so its events carry picture id 23. The halfL, halfR and
            // halfM calls that follow receive backIsFade as isChangeBack, which makes each of them
            // fade out the old portrait and fade in the new one whatever isP_item reports.
            if (is_Vd_Item(vd.backBefore, vd_up.backBefore, ref ecs, l, 5))
                backIsFade = true;
            //-------------------------------立图----------------
            is_Vd_Item(vd.halfL, vd_up.halfL, ref ecs, l, 2, backIsFade);
            is_Vd_Item(vd.halfR, vd_up.halfR, ref ecs, l, 3, backIsFade);
            is_Vd_Item(vd.halfM, vd_up.halfM, ref ecs, l, 4, backIsFade);

            //---------------------------Wait转Null----------
            List<int> waitIndex = EventNewClass.ImageWaitIndex(isChangeBack);
            // Each wait slot is either emptied when CanSetWaitNull allows it or, if it is empty,
            // filled with a wait as long as the longest EventMovePic Time among the three slots
            // just before it. Example: slots preIndex-3 to preIndex-1 holding moves with Time 10
            // and 30 and one show give a wait of 30. An occupied slot is kept as it is, and
            // preIndex must be at least 3.
            for (int i = 0; i < waitIndex.Count; i++)
            {
                if (EventNewClass.CanSetWaitNull(ecs, waitIndex[i]))
                {
                    ecs[waitIndex[i]] = null;
                }
                else
                {
                    int preIndex = waitIndex[i];
                    int timeWait = 0;
                    for (int j = preIndex - 1; j >= preIndex - 3; j--)
                    {
                        if (ecs[j] is EventMovePic && (ecs[j] as EventMovePic).Time > timeWait)
                        {
                            timeWait = (ecs[j] as EventMovePic).Time;
                        }
                    }
                    if (ecs[preIndex] == null && timeWait != 0)
                    {
                        // The wait copies Indent, IsFold and FoldIndent from ecs[1], so slot 1
                        // must hold an event here, as every event built in this class also
                        // requires.
                        ecs[preIndex] = EventNewClass.GetWait(ecs[1].Indent, timeWait, ecs[1].IsFold, ecs[1].FoldIndent);
                    }
                }
            }
            // A picId of -1 adds no extra wait. Ids 3 to 22 use slot 37 and scan slots 34 to 36;
            // any other id uses slot 25 and scans slots 22 to 24. Unlike the loop above, the slot
            // is overwritten whatever it holds, but only when a move with a non-zero Time is
            // found.
            if (picId != -1)
            {
                if (picId > 2 && picId < 23)
                {
                    int preIndex = 37;
                    int timeWait = 0;
                    for (int j = preIndex - 1; j >= preIndex - 3; j--)
                    {
                        if (ecs[j] is EventMovePic && (ecs[j] as EventMovePic).Time > timeWait)
                        {
                            timeWait = (ecs[j] as EventMovePic).Time;
                        }
                    }
                    if (timeWait != 0)
                    {
                        ecs[37] = EventNewClass.GetWait(ecs[1].Indent, timeWait, ecs[1].IsFold, ecs[1].FoldIndent);
                    }
                }
                else
                {
                    int preIndex = 25;
                    int timeWait = 0;
                    for (int j = preIndex - 1; j >= preIndex - 3; j--)
                    {
                        if (ecs[j] is EventMovePic && (ecs[j] as EventMovePic).Time > timeWait)
                        {
                            timeWait = (ecs[j] as EventMovePic).Time;
                        }
                    }
                    if (timeWait != 0)
                    {
                        ecs[25] = EventNewClass.GetWait(ecs[1].Indent, timeWait, ecs[1].IsFold, ecs[1].FoldIndent);
                    }
                }
            }
        }

        /// <summary>
        /// 主立绘的不同模式的保存逻辑
        /// </summary>
        /// <param name="p1">参数一</param>
        /// <param name="p2">参数二</param>
        /// <param name="ecs">EventBase集合</param>
        /// <param name="l">EventBase Index</param>
        /// <param name="i">参数</param>
        /// <param name="isChangeBack"></param>
        public static bool is_Vd_Item(P_Item p1, P_Item p2, ref EventBase[] ecs, List<int[]> l, int i, bool isChangeBack = false)
        {
            bool result = false;
            // Maps the layer index i to its picture id: 0 backFar 1, 1 backBack 2, 2 halfL 3, 3
            // halfR 4, 4 halfM 5, 5 backBefore 23; any i outside 0 to 5 throws
            // IndexOutOfRangeException once an event is built.
            int[] toInt = { 1, 2, 3, 4, 5, 23 };
            if (i == 2 || i == 3 || i == 4)
            {
                Move_Time = "10";
            }
            else
            {
                Move_Time = "10";
            }

            // Portrait path taken when ToCData saw a background fade. It ignores isP_item and sets
            // p1.fade so the new portrait gets a move. It fills all three slots: l[i][0] moves the
            // old picture p2 to opacity 0 over Move_Time, l[i][1] shows p1, and l[i][2] moves p1
            // to its target. A missing file empties the matching slots. It returns true, which
            // ToCData ignores.
            if ((i == 2 || i == 3 || i == 4) && isChangeBack)//立绘前景
            {
                // p1 is the caller's own P_Item, here a layer of the ViewData passed to ToCData,
                // so the fade flag stays set on that view after this call.
                p1.fade = true;
                if (p2.file_name != "")
                {
                    EventMovePic ep = new EventMovePic();
                    ep.Indent = ecs[1].Indent;
                    ep.IsFold = ecs[1].IsFold;
                    ep.FoldIndent = ecs[1].FoldIndent;
                    ep.PicId = toInt[i];
                    ep.PicPath = p2.file_name;
                    ep.IsAssigned = false;
                    ep.X = p2.x;
                    ep.Y = p2.y;
                    ep.ZoomX = p2.zoomx;
                    ep.ZoomY = p2.zoomy;
                    ep.Opacity = 0; // CLS不管旧的FadeOut了多少
                    ep.IsMirror = p2.mirror;
                    ep.Time = Convert.ToInt32(Move_Time);
                    if (l != null)
                    {
                        ecs[l[i][0]] = ep;
                    }
                }
                else
                {
                    if (l != null)
                    {
                        ecs[l[i][0]] = null;
                    }
                }

                if (p1.file_name != "")
                {
                    // easyCombinPar is used only when it splits into exactly 14 fields; otherwise,
                    // and for any empty field, the P_Item values apply. Fields 2 to 6 feed the
                    // show (x, y, zoom x, zoom y, opacity), fields 7 to 11 the move in the same
                    // order, 12 its Time and 13 its mirror, where "0" means mirrored. Example:
                    // "a,b,10,20,100,100,0,40,20,100,100,255,30,1" shows at (10,20) with opacity
                    // 0, then moves to (40,20) and opacity 255 over 30, not mirrored. A
                    // non-numeric field makes Convert.ToInt32 throw FormatException.
                    string[] sc = string.IsNullOrEmpty(p1.easyCombinPar) ? null : p1.easyCombinPar.Split(',');

                    EventPicShow es = new EventPicShow();
                    es.Indent = ecs[1].Indent;
                    es.IsFold = ecs[1].IsFold;
                    es.FoldIndent = ecs[1].FoldIndent;
                    es.PicId = toInt[i];
                    es.PicPath = p1.file_name;
                    es.IsAssigned = false;
                    es.X = (sc != null && sc.Length == 14 && !string.IsNullOrEmpty(sc[2])) ? Convert.ToInt32(sc[2]) : p1.x;
                    es.Y = (sc != null && sc.Length == 14 && !string.IsNullOrEmpty(sc[3])) ? Convert.ToInt32(sc[3]) : p1.y;
                    es.ZoomX = (sc != null && sc.Length == 14 && !string.IsNullOrEmpty(sc[4])) ? Convert.ToInt32(sc[4]) : p1.zoomx;
                    es.ZoomY = (sc != null && sc.Length == 14 && !string.IsNullOrEmpty(sc[5])) ? Convert.ToInt32(sc[5]) : p1.zoomy;
                    es.Opacity = p1.fade ? ((sc != null && sc.Length == 14 && !string.IsNullOrEmpty(sc[6])) ? Convert.ToInt32(sc[6]) : 0) : p1.opacity;
                    es.IsMirror = p1.mirror;
                    es.Description = "";
                    // IsPublicwebdisk is true only when EventNewClass.GetResourceFrom returns "2"
                    // for the file name.
                    es.IsPublicwebdisk = EventNewClass.GetResourceFrom(p1.file_name) == "2" ? true : false;
                    if (l != null)
                    {
                        ecs[l[i][1]] = es;
                    }

                    if (p1.fade)
                    {
                        EventMovePic ep = new EventMovePic();
                        ep.Indent = ecs[1].Indent;
                        ep.IsFold = ecs[1].IsFold;
                        ep.FoldIndent = ecs[1].FoldIndent;
                        ep.PicId = toInt[i];
                        ep.PicPath = p1.file_name;
                        ep.IsAssigned = false;
                        ep.X = (sc != null && sc.Length == 14 && !string.IsNullOrEmpty(sc[7])) ? Convert.ToInt32(sc[7]) : p1.x;
                        ep.Y = (sc != null && sc.Length == 14 && !string.IsNullOrEmpty(sc[8])) ? Convert.ToInt32(sc[8]) : p1.y;
                        ep.ZoomX = (sc != null && sc.Length == 14 && !string.IsNullOrEmpty(sc[9])) ? Convert.ToInt32(sc[9]) : p1.zoomx;
                        ep.ZoomY = (sc != null && sc.Length == 14 && !string.IsNullOrEmpty(sc[10])) ? Convert.ToInt32(sc[10]) : p1.zoomy;
                        ep.Opacity = (sc != null && sc.Length == 14 && !string.IsNullOrEmpty(sc[11])) ? Convert.ToInt32(sc[11]) : p1.opacity;
                        ep.IsMirror = (sc != null && sc.Length == 14 && !string.IsNullOrEmpty(sc[13])) ? Convert.ToInt32(sc[13]) == 0 ? true : false : p1.mirror;
                        ep.Time = (sc != null && sc.Length == 14 && !string.IsNullOrEmpty(sc[12])) ? Convert.ToInt32(sc[12]) : Convert.ToInt32(Move_Time);
                        if (l != null)
                        {
                            ecs[l[i][2]] = ep;
                        }
                        // The move is also recorded on currentVD under its picture id, which
                        // replaces that layer's event and any list entry with the same Code and
                        // first parameter.
                        currentVD.SetViewDataPicEvent(ep.PicId, ep);
                    }
                    else
                    {
                        if (l != null)
                        {
                            ecs[l[i][2]] = null;
                        }
                    }
                }
                else
                {
                    if (l != null)
                    {
                        ecs[l[i][1]] = null;
                        ecs[l[i][2]] = null;
                    }
                }

                return true;
            }

            // Outside the forced portrait path, the branch depends on P_Item.isP_item(p1, p2),
            // which this chain may evaluate up to four times. Results 1, 2, 3 and 0 each have
            // their own branch; any other result leaves the slots untouched and returns false.
            if (P_Item.isP_item(p1, p2) == 1)
            {
                // Result 1: slot l[i][0] is always cleared and p1 is written only as a move in
                // slot l[i][2]. With fade the move uses easyCombinPar fields 7 to 13 and slot
                // l[i][1] keeps whatever it held; without fade l[i][1] is cleared and the move
                // takes p1's own values and Move_Time.
                ecs[l[i][0]] = null;
                if (p1.file_name != "")
                {
                    string[] sc = string.IsNullOrEmpty(p1.easyCombinPar) ? null : p1.easyCombinPar.Split(',');

                    EventMovePic esaw = new EventMovePic();

                    if (p1.fade)
                    {
                        esaw.Indent = ecs[1].Indent;
                        esaw.IsFold = ecs[1].IsFold;
                        esaw.FoldIndent = ecs[1].FoldIndent;
                        esaw.PicId = toInt[i];
                        esaw.PicPath = p1.file_name;
                        esaw.IsAssigned = false;
                        esaw.X = (sc != null && sc.Length == 14 && !string.IsNullOrEmpty(sc[7])) ? Convert.ToInt32(sc[7]) : p1.x;
                        esaw.Y = (sc != null && sc.Length == 14 && !string.IsNullOrEmpty(sc[8])) ? Convert.ToInt32(sc[8]) : p1.y;
                        esaw.ZoomX = (sc != null && sc.Length == 14 && !string.IsNullOrEmpty(sc[9])) ? Convert.ToInt32(sc[9]) : p1.zoomx;
                        esaw.ZoomY = (sc != null && sc.Length == 14 && !string.IsNullOrEmpty(sc[10])) ? Convert.ToInt32(sc[10]) : p1.zoomy;
                        esaw.Opacity = (sc != null && sc.Length == 14 && !string.IsNullOrEmpty(sc[11])) ? Convert.ToInt32(sc[11]) : p1.opacity;
                        esaw.IsMirror = (sc != null && sc.Length == 14 && !string.IsNullOrEmpty(sc[13])) ? Convert.ToInt32(sc[13]) == 0 ? true : false : p1.mirror;
                        esaw.Time = (sc != null && sc.Length == 14 && !string.IsNullOrEmpty(sc[12])) ? Convert.ToInt32(sc[12]) : Convert.ToInt32(Move_Time);
                    }
                    else
                    {
                        ecs[l[i][1]] = null;

                        esaw.Indent = ecs[1].Indent;
                        esaw.IsFold = ecs[1].IsFold;
                        esaw.FoldIndent = ecs[1].FoldIndent;
                        esaw.PicId = toInt[i];
                        esaw.PicPath = p1.file_name;
                        esaw.IsAssigned = false;
                        esaw.X = p1.x;
                        esaw.Y = p1.y;
                        esaw.ZoomX = p1.zoomx;
                        esaw.ZoomY = p1.zoomy;
                        esaw.Opacity = p1.opacity;
                        esaw.IsMirror = p1.mirror;
                        esaw.Time = Convert.ToInt32(Move_Time);
                    }
                    if (l != null)
                    {
                        ecs[l[i][2]] = esaw;
                    }
                    currentVD.SetViewDataPicEvent(esaw.PicId, esaw);
                }
                else
                {
                    if (l != null)
                    {
                        ecs[l[i][1]] = null;
                        ecs[l[i][2]] = null;
                    }
                }

                // fade is cleared on p1 after its move is built, so a later is_Vd_Item call that
                // reads this item, as p1 or as p2, sees no fade.
                p1.fade = false;
            }
            else if (P_Item.isP_item(p1, p2) == 2)
            {
                // Result 2 returns true only when p1 fades in and has a file. Slot l[i][0] handles
                // the previous picture p2 first: a move to opacity 0 when p1 fades, a dispose of
                // the picture id when p1 has no file, and otherwise nothing.
                result = p1.fade && (p1.file_name != "") ? true : false;

                if (p2.file_name != "")
                {
                    if (p1.fade)
                    {
                        string[] sc = string.IsNullOrEmpty(p2.easyCombinPar) ? null : p2.easyCombinPar.Split(',');

                        // The fade-out reads p2's own easyCombinPar rather than p1's, and it
                        // always ends at opacity 0, whatever field 11 holds.
                        EventMovePic es = new EventMovePic();
                        es.Indent = ecs[1].Indent;
                        es.IsFold = ecs[1].IsFold;
                        es.FoldIndent = ecs[1].FoldIndent;
                        es.PicId = toInt[i];
                        es.PicPath = p2.file_name;
                        es.IsAssigned = false;
                        es.X = (sc != null && sc.Length == 14 && !string.IsNullOrEmpty(sc[7])) ? Convert.ToInt32(sc[7]) : p2.x;
                        es.Y = (sc != null && sc.Length == 14 && !string.IsNullOrEmpty(sc[8])) ? Convert.ToInt32(sc[8]) : p2.y;
                        es.ZoomX = (sc != null && sc.Length == 14 && !string.IsNullOrEmpty(sc[9])) ? Convert.ToInt32(sc[9]) : p2.zoomx;
                        es.ZoomY = (sc != null && sc.Length == 14 && !string.IsNullOrEmpty(sc[10])) ? Convert.ToInt32(sc[10]) : p2.zoomy;
                        es.Opacity = 0;
                        es.IsMirror = (sc != null && sc.Length == 14 && !string.IsNullOrEmpty(sc[13])) ? Convert.ToInt32(sc[13]) == 0 ? true : false : p2.mirror;
                        es.Time = (sc != null && sc.Length == 14 && !string.IsNullOrEmpty(sc[12])) ? Convert.ToInt32(sc[12]) : Convert.ToInt32(Move_Time);


                        if (l != null)
                        {
                            ecs[l[i][0]] = es;
                        }
                    }
                    else if (p1.file_name == "")
                    {
                        // With no new file the old picture id is disposed outright instead of
                        // being moved.
                        EventDisposePic es = new EventDisposePic();
                        es.Indent = ecs[1].Indent;
                        es.IsFold = ecs[1].IsFold;
                        es.FoldIndent = ecs[1].FoldIndent;
                        es.PicId = toInt[i];
                        if (l != null)
                        {
                            ecs[l[i][0]] = es;
                        }
                    }
                    else
                    {
                        if (l != null)
                        {
                            ecs[l[i][0]] = null;
                        }
                    }
                }
                else
                {
                    if (l != null)
                    {
                        ecs[l[i][0]] = null;
                    }
                }



                // Slots l[i][1] and l[i][2] then handle p1: a show event, followed by a move built
                // from p1 when either p1 or p2 carries fade, or else an empty move slot. With no
                // p1 file both slots are cleared. This branch leaves p1.fade unchanged.
                if (p1.file_name != "")
                {
                    string[] sc = string.IsNullOrEmpty(p1.easyCombinPar) ? null : p1.easyCombinPar.Split(',');

                    EventPicShow es = new EventPicShow();
                    es.Indent = ecs[1].Indent;
                    es.IsFold = ecs[1].IsFold;
                    es.FoldIndent = ecs[1].FoldIndent;
                    es.PicId = toInt[i];
                    es.PicPath = p1.file_name;
                    es.IsAssigned = false;
                    es.X = (sc != null && sc.Length == 14 && !string.IsNullOrEmpty(sc[2])) ? Convert.ToInt32(sc[2]) : p1.x;
                    es.Y = (sc != null && sc.Length == 14 && !string.IsNullOrEmpty(sc[3])) ? Convert.ToInt32(sc[3]) : p1.y;
                    es.ZoomX = (sc != null && sc.Length == 14 && !string.IsNullOrEmpty(sc[4])) ? Convert.ToInt32(sc[4]) : p1.zoomx;
                    es.ZoomY = (sc != null && sc.Length == 14 && !string.IsNullOrEmpty(sc[5])) ? Convert.ToInt32(sc[5]) : p1.zoomy;
                    // The show starts at field 6, or 0, only when p1 fades in; without fade it
                    // uses p1.opacity, so the picture appears at its final opacity and needs no
                    // move.
                    es.Opacity = p1.fade ? ((sc != null && sc.Length == 14 && !string.IsNullOrEmpty(sc[6])) ? Convert.ToInt32(sc[6]) : 0) : p1.opacity;
                    es.IsMirror = p1.mirror;
                    es.Description = "";
                    es.IsPublicwebdisk = EventNewClass.GetResourceFrom(p1.file_name) == "2" ? true : false;
                    if (l != null)
                    {
                        ecs[l[i][1]] = es;
                    }

                    if (p1.fade)
                    {
                        EventMovePic ep = new EventMovePic();
                        ep.Indent = ecs[1].Indent;
                        ep.IsFold = ecs[1].IsFold;
                        ep.FoldIndent = ecs[1].FoldIndent;
                        ep.PicId = toInt[i];
                        ep.PicPath = p1.file_name;
                        ep.IsAssigned = false;
                        ep.X = (sc != null && sc.Length == 14 && !string.IsNullOrEmpty(sc[7])) ? Convert.ToInt32(sc[7]) : p1.x;
                        ep.Y = (sc != null && sc.Length == 14 && !string.IsNullOrEmpty(sc[8])) ? Convert.ToInt32(sc[8]) : p1.y;
                        ep.ZoomX = (sc != null && sc.Length == 14 && !string.IsNullOrEmpty(sc[9])) ? Convert.ToInt32(sc[9]) : p1.zoomx;
                        ep.ZoomY = (sc != null && sc.Length == 14 && !string.IsNullOrEmpty(sc[10])) ? Convert.ToInt32(sc[10]) : p1.zoomy;
                        ep.Opacity = (sc != null && sc.Length == 14 && !string.IsNullOrEmpty(sc[11])) ? Convert.ToInt32(sc[11]) : p1.opacity;
                        ep.IsMirror = (sc != null && sc.Length == 14 && !string.IsNullOrEmpty(sc[13])) ? Convert.ToInt32(sc[13]) == 0 ? true : false : p1.mirror;
                        ep.Time = (sc != null && sc.Length == 14 && !string.IsNullOrEmpty(sc[12])) ? Convert.ToInt32(sc[12]) : Convert.ToInt32(Move_Time);
                        if (l != null)
                        {
                            ecs[l[i][2]] = ep;
                        }
                        currentVD.SetViewDataPicEvent(ep.PicId, ep);

                    }
                    else if (p2.fade)
                    {
                        EventMovePic ep = new EventMovePic();
                        ep.Indent = ecs[1].Indent;
                        ep.IsFold = ecs[1].IsFold;
                        ep.FoldIndent = ecs[1].FoldIndent;
                        ep.PicId = toInt[i];
                        ep.PicPath = p1.file_name;
                        ep.IsAssigned = false;
                        ep.X = (sc != null && sc.Length == 14 && !string.IsNullOrEmpty(sc[7])) ? Convert.ToInt32(sc[7]) : p1.x;
                        ep.Y = (sc != null && sc.Length == 14 && !string.IsNullOrEmpty(sc[8])) ? Convert.ToInt32(sc[8]) : p1.y;
                        ep.ZoomX = (sc != null && sc.Length == 14 && !string.IsNullOrEmpty(sc[9])) ? Convert.ToInt32(sc[9]) : p1.zoomx;
                        ep.ZoomY = (sc != null && sc.Length == 14 && !string.IsNullOrEmpty(sc[10])) ? Convert.ToInt32(sc[10]) : p1.zoomy;
                        ep.Opacity = (sc != null && sc.Length == 14 && !string.IsNullOrEmpty(sc[11])) ? Convert.ToInt32(sc[11]) : p1.opacity;
                        ep.IsMirror = (sc != null && sc.Length == 14 && !string.IsNullOrEmpty(sc[13])) ? Convert.ToInt32(sc[13]) == 0 ? true : false : p1.mirror;
                        ep.Time = (sc != null && sc.Length == 14 && !string.IsNullOrEmpty(sc[12])) ? Convert.ToInt32(sc[12]) : Convert.ToInt32(Move_Time);
                        if (l != null)
                        {
                            ecs[l[i][2]] = ep;
                        }
                        currentVD.SetViewDataPicEvent(ep.PicId, ep);
                    }
                    else
                    {
                        if (l != null)
                        {
                            ecs[l[i][2]] = null;
                        }
                    }
                }
                else
                {
                    if (l != null)
                    {
                        ecs[l[i][1]] = null;
                        ecs[l[i][2]] = null;
                    }
                }
            }
            else if (P_Item.isP_item(p1, p2) == 3)
            {
                // Result 3: all three slots end up empty. A fading p1 that has a file still gets a
                // move built and recorded on currentVD, so the layer's stored event follows p1
                // even though nothing is written to ecs.
                if (p1 != null)
                {
                    if (p1.file_name != "")
                    {
                        string[] sc = string.IsNullOrEmpty(p1.easyCombinPar) ? null : p1.easyCombinPar.Split(',');

                        if (p1.fade)
                        {
                            EventMovePic ep = new EventMovePic();
                            ep.Indent = ecs[1].Indent;
                            ep.IsFold = ecs[1].IsFold;
                            ep.FoldIndent = ecs[1].FoldIndent;
                            ep.PicId = toInt[i];
                            ep.PicPath = p1.file_name;
                            ep.IsAssigned = false;
                            ep.X = (sc != null && sc.Length == 14 && !string.IsNullOrEmpty(sc[7])) ? Convert.ToInt32(sc[7]) : p1.x;
                            ep.Y = (sc != null && sc.Length == 14 && !string.IsNullOrEmpty(sc[8])) ? Convert.ToInt32(sc[8]) : p1.y;
                            ep.ZoomX = (sc != null && sc.Length == 14 && !string.IsNullOrEmpty(sc[9])) ? Convert.ToInt32(sc[9]) : p1.zoomx;
                            ep.ZoomY = (sc != null && sc.Length == 14 && !string.IsNullOrEmpty(sc[10])) ? Convert.ToInt32(sc[10]) : p1.zoomy;
                            ep.Opacity = (sc != null && sc.Length == 14 && !string.IsNullOrEmpty(sc[11])) ? Convert.ToInt32(sc[11]) : p1.opacity;
                            ep.IsMirror = (sc != null && sc.Length == 14 && !string.IsNullOrEmpty(sc[13])) ? Convert.ToInt32(sc[13]) == 0 ? true : false : p1.mirror;
                            ep.Time = (sc != null && sc.Length == 14 && !string.IsNullOrEmpty(sc[12])) ? Convert.ToInt32(sc[12]) : Convert.ToInt32(Move_Time);
                            currentVD.SetViewDataPicEvent(ep.PicId, ep);
                        }
                    }
                    // fade is cleared whether or not a move was recorded.
                    p1.fade = false;
                }
                if (l != null)
                {
                    ecs[l[i][0]] = null;
                    ecs[l[i][1]] = null;
                    ecs[l[i][2]] = null;
                }
            }
            else if (P_Item.isP_item(p1, p2) == 0)
            {
                // Result 0 only clears p1's fade and the three slots.
                if (p1 != null)
                {
                    p1.fade = false;
                }
                if (l != null)
                {
                    ecs[l[i][0]] = null;
                    ecs[l[i][1]] = null;
                    ecs[l[i][2]] = null;
                }
            }

            // result stays false on every path except result 2 with a fading p1 that has a file.
            return result;
        }

        /// <summary>
        /// Builds slots for a view that has no previous state to compare with. All six layers go
        /// through ToC using the GetImageIndex(false) layout. Wait slots are then emptied or filled
        /// exactly as in ToCData, and picId adds the same extra wait at slot 37 or 25. Move events
        /// are recorded on vd itself rather than on currentVD, so this path does not need ToCData
        /// to have run.
        /// </summary>
        public static void ToCdFirst(ViewData vd, ref EventBase[] ecs, int picId)
        {
            List<int[]> l = EventNewClass.GetImageIndex(false);
            //-------------------------------------------------------首图
            ToC(vd, vd.backFar, ref ecs, l, 0, 1);
            ToC(vd, vd.backBack, ref ecs, l, 1, 2);
            ToC(vd, vd.halfL, ref ecs, l, 2, 3);
            ToC(vd, vd.halfR, ref ecs, l, 3, 4);
            ToC(vd, vd.halfM, ref ecs, l, 4, 5);
            ToC(vd, vd.backBefore, ref ecs, l, 5, 23);

            // Same rule as in ToCData: empty a wait slot when CanSetWaitNull allows it, otherwise
            // fill an empty one with the longest move Time among the three slots before it.
            List<int> waitIndex = EventNewClass.ImageWaitIndex(false);
            for (int i = 0; i < waitIndex.Count; i++)
            {
                if (EventNewClass.CanSetWaitNull(ecs, waitIndex[i]))
                {
                    ecs[waitIndex[i]] = null;
                }
                else
                {
                    int preIndex = waitIndex[i];
                    int timeWait = 0;
                    for (int j = preIndex - 1; j >= preIndex - 3; j--)
                    {
                        if (ecs[j] is EventMovePic && (ecs[j] as EventMovePic).Time > timeWait)
                        {
                            timeWait = (ecs[j] as EventMovePic).Time;
                        }
                    }
                    if (ecs[preIndex] == null && timeWait != 0)
                    {
                        ecs[preIndex] = EventNewClass.GetWait(ecs[1].Indent, timeWait, ecs[1].IsFold, ecs[1].FoldIndent);
                    }
                }
            }

            if (picId != -1)
            {
                //表情立绘WAIT
                if (picId > 2 && picId < 23)
                {
                    // Slot 37 scans slots 34 to 36 here, while the normal-portrait branch below
                    // uses slot 25 and scans 22 to 24; either slot is overwritten only when a
                    // non-zero Time is found.
                    int preIndex = 37;
                    int timeWait = 0;
                    for (int j = preIndex - 1; j >= preIndex - 3; j--)
                    {
                        if (ecs[j] is EventMovePic && (ecs[j] as EventMovePic).Time > timeWait)
                        {
                            timeWait = (ecs[j] as EventMovePic).Time;
                        }
                    }
                    if (timeWait != 0)
                    {
                        ecs[37] = EventNewClass.GetWait(ecs[1].Indent, timeWait, ecs[1].IsFold, ecs[1].FoldIndent);
                    }
                }
                else
                {
                    //正常立绘WAIT
                    int preIndex = 25;
                    int timeWait = 0;
                    for (int j = preIndex - 1; j >= preIndex - 3; j--)
                    {
                        if (ecs[j] is EventMovePic && (ecs[j] as EventMovePic).Time > timeWait)
                        {
                            timeWait = (ecs[j] as EventMovePic).Time;
                        }
                    }
                    if (timeWait != 0)
                    {
                        ecs[25] = EventNewClass.GetWait(ecs[1].Indent, timeWait, ecs[1].IsFold, ecs[1].FoldIndent);
                    }
                }
            }
        }

        /// <summary>
        /// 最为基本的展现逻辑
        /// </summary>
        /// <param name="vd"></param>
        /// <param name="p1"></param>
        public static void ToC(ViewData vd, P_Item p1, ref EventBase[] ecs, List<int[]> l, int i, int PicId)
        {
            // With a file, slot l[i][0] is cleared, l[i][1] gets a show event, and l[i][2] gets a
            // move if p1 fades, which is recorded on vd, or null otherwise. Without a file, slots
            // l[i][1] and l[i][2] are cleared and every vd list entry whose Parameter[0] is the
            // layer's id is dropped, while slot l[i][0] is left unchanged.
            int[] toInt = { 1, 2, 3, 4, 5, 23 };
            if (p1.file_name != "")
            {
                string[] sc = string.IsNullOrEmpty(p1.easyCombinPar) ? null : p1.easyCombinPar.Split(',');

                ecs[l[i][0]] = null;
                EventPicShow es = new EventPicShow();
                es.Indent = ecs[1].Indent;
                es.IsFold = ecs[1].IsFold;
                es.FoldIndent = ecs[1].FoldIndent;
                es.PicId = toInt[i];
                es.PicPath = p1.file_name;
                es.IsAssigned = false;
                es.X = (sc != null && sc.Length == 14 && !string.IsNullOrEmpty(sc[2])) ? Convert.ToInt32(sc[2]) : p1.x;
                es.Y = (sc != null && sc.Length == 14 && !string.IsNullOrEmpty(sc[3])) ? Convert.ToInt32(sc[3]) : p1.y;
                // Unlike is_Vd_Item, the show's zoom falls back to 100 rather than to p1.zoomx and
                // p1.zoomy when easyCombinPar does not supply it.
                es.ZoomX = (sc != null && sc.Length == 14 && !string.IsNullOrEmpty(sc[4])) ? Convert.ToInt32(sc[4]) : 100;
                es.ZoomY = (sc != null && sc.Length == 14 && !string.IsNullOrEmpty(sc[5])) ? Convert.ToInt32(sc[5]) : 100;
                es.Opacity = p1.fade ? ((sc != null && sc.Length == 14 && !string.IsNullOrEmpty(sc[6])) ? Convert.ToInt32(sc[6]) : 0) : p1.opacity;
                es.IsMirror = p1.mirror;
                es.Description = "";
                es.IsPublicwebdisk = EventNewClass.GetResourceFrom(p1.file_name) == "2" ? true : false;
                ecs[l[i][1]] = es;

                if (p1.fade)
                {
                    EventMovePic ep = new EventMovePic();
                    ep.Indent = ecs[1].Indent;
                    ep.IsFold = ecs[1].IsFold;
                    ep.FoldIndent = ecs[1].FoldIndent;
                    ep.PicId = toInt[i];
                    ep.PicPath = p1.file_name;
                    ep.IsAssigned = false;
                    ep.X = (sc != null && sc.Length == 14 && !string.IsNullOrEmpty(sc[7])) ? Convert.ToInt32(sc[7]) : p1.x;
                    ep.Y = (sc != null && sc.Length == 14 && !string.IsNullOrEmpty(sc[8])) ? Convert.ToInt32(sc[8]) : p1.y;
                    ep.ZoomX = (sc != null && sc.Length == 14 && !string.IsNullOrEmpty(sc[9])) ? Convert.ToInt32(sc[9]) : p1.zoomx;
                    ep.ZoomY = (sc != null && sc.Length == 14 && !string.IsNullOrEmpty(sc[10])) ? Convert.ToInt32(sc[10]) : p1.zoomy;
                    ep.Opacity = (sc != null && sc.Length == 14 && !string.IsNullOrEmpty(sc[11])) ? Convert.ToInt32(sc[11]) : p1.opacity;
                    ep.IsMirror = (sc != null && sc.Length == 14 && !string.IsNullOrEmpty(sc[13])) ? Convert.ToInt32(sc[13]) == 0 ? true : false : p1.mirror;
                    ep.Time = (sc != null && sc.Length == 14 && !string.IsNullOrEmpty(sc[12])) ? Convert.ToInt32(sc[12]) : Convert.ToInt32(Move_Time);
                    ecs[l[i][2]] = ep;
                    vd.SetViewDataPicEvent(ep.PicId, ep);
                }
                else
                {
                    ecs[l[i][2]] = null;
                }
            }
            else
            {
                ecs[l[i][1]] = null;
                ecs[l[i][2]] = null;
                // The id comes from toInt[i], so it is 1, 2, 3, 4, 5 or 23; entries of any code
                // with that first parameter are removed, not only picture events.
                vd.RemoveToList(toInt[i]);
            }
        }
        #endregion

        #region 操作逻辑
        /// <summary>
        /// 将临时数据，保存到结构化数据中
        /// </summary>
        /// <param name="style">临时数据类型</param>
        /// <param name="p">临时数据</param>
        /// <param name="tempEvent">临时事件</param>
        public void setViewDataPic(int style, P_Item p, EventBase tempEvent)
        {
            // Stores what ProjectClass.DeepCopy returns for p and tempEvent rather than the
            // arguments. Style selects the layer: 1 backFar, 2 backBack, 23 backBefore, 3 halfL, 4
            // halfR, 5 halfM; any other value changes nothing. A null event is stored on the layer
            // but not added to the list.
            P_Item tempP = (P_Item)ProjectClass.DeepCopy(p);
            EventBase newTempEvent = (EventBase)ProjectClass.DeepCopy(tempEvent);

            switch (style)
            {
                case 1:
                    backFar = tempP;
                    backFarEvent = newTempEvent;
                    AddEventToList(newTempEvent);
                    break;
                case 2:
                    backBack = tempP;
                    backBackEvent = newTempEvent;
                    AddEventToList(newTempEvent);
                    break;
                case 23:
                    backBefore = tempP;
                    backBeforeEvent = newTempEvent;
                    AddEventToList(newTempEvent);
                    break;
                case 3:
                    halfL = tempP;
                    halfLEvent = newTempEvent;
                    AddEventToList(newTempEvent);
                    break;
                case 4:
                    halfR = tempP;
                    halfREvent = newTempEvent;
                    AddEventToList(newTempEvent);
                    break;
                case 5:
                    halfM = tempP;
                    halfMEvent = newTempEvent;
                    AddEventToList(newTempEvent);
                    break;
            }
        }

        /// <summary>
        /// 将临时数据，从结构化数据中移除
        /// </summary>
        /// <param name="style">临时数据类型</param>
        public void RemoveViewDataPic(int style)
        {
            // Resets the layer to a new P_Item and a null event and drops list entries whose
            // Parameter[0] equals style, so style serves as the picture id as well; unknown styles
            // change nothing.
            switch (style)
            {
                case 1:
                    backFar = new P_Item();
                    backFarEvent = null;
                    RemoveToList(style);
                    break;
                case 2:
                    backBack = new P_Item();
                    backBackEvent = null;
                    RemoveToList(style);
                    break;
                case 23:
                    backBefore = new P_Item();
                    backBeforeEvent = null;
                    RemoveToList(style);
                    break;
                case 3:
                    halfL = new P_Item();
                    halfLEvent = null;
                    RemoveToList(style);
                    break;
                case 4:
                    halfR = new P_Item();
                    halfREvent = null;
                    RemoveToList(style);
                    break;
                case 5:
                    halfM = new P_Item();
                    halfMEvent = null;
                    RemoveToList(style);
                    break;
            }
        }

        public void SetViewDataPicEvent(int style, EventBase tempEvent)
        {
            // Replaces only the layer's event and leaves its P_Item as it is. is_Vd_Item and ToC
            // call this with the move's PicId, which is always one of the six handled styles.
            EventBase newTempEvent = (EventBase)ProjectClass.DeepCopy(tempEvent);
            switch (style)
            {
                case 1:
                    backFarEvent = newTempEvent;
                    AddEventToList(newTempEvent);
                    break;
                case 2:
                    backBackEvent = newTempEvent;
                    AddEventToList(newTempEvent);
                    break;
                case 23:
                    backBeforeEvent = newTempEvent;
                    AddEventToList(newTempEvent);
                    break;
                case 3:
                    halfLEvent = newTempEvent;
                    AddEventToList(newTempEvent);
                    break;
                case 4:
                    halfREvent = newTempEvent;
                    AddEventToList(newTempEvent);
                    break;
                case 5:
                    halfMEvent = newTempEvent;
                    AddEventToList(newTempEvent);
                    break;
            }
        }

        /// <summary>
        /// 根据类型，返回相应数据Pic结构
        /// </summary>
        /// <param name="style">类型</param>
        public P_Item getViewDataPic(int style)
        {
            // Unknown styles return a fresh empty P_Item; known styles return the stored instance
            // itself, so changes to it change this view.
            P_Item p = new P_Item();
            switch (style)
            {
                case 1:
                    p = this.backFar;
                    break;
                case 2:
                    p = this.backBack;
                    break;
                case 23:
                    p = this.backBefore;
                    break;
                case 3:
                    p = this.halfL;
                    break;
                case 4:
                    p = this.halfR;
                    break;
                case 5:
                    p = this.halfM;
                    break;
            }
            return p;
        }

        public EventBase GetViewDataPicEvent(int style)
        {
            // Returns null for unknown styles or unset layers. Style 1 returns the result of
            // ProjectClass.DeepCopy, while the other styles return the stored event itself.
            EventBase tempEvent = null;

            switch (style)
            {
                case 1:
                    tempEvent = (EventBase)ProjectClass.DeepCopy(backFarEvent);
                    break;
                case 2:
                    tempEvent = backBackEvent;
                    break;
                case 23:
                    tempEvent = backBeforeEvent;
                    break;
                case 3:
                    tempEvent = halfLEvent;
                    break;
                case 4:
                    tempEvent = halfREvent;
                    break;
                case 5:
                    tempEvent = halfMEvent;
                    break;
            }
            return tempEvent;
        }

        public void AddEventToList(EventBase tempEvent)
        {
            if (tempEvent != null)
            {
                // Walks backwards, dropping every entry with the same Code and Parameter[0], then
                // appends the new one, so the newest event for a code and first parameter sits at
                // the end and is the only one. Example: adding a move for id 3 removes an earlier
                // move for id 3 but keeps a show for id 3 if their Codes differ. Entries need at
                // least one parameter.
                for (int i = tempEventList.Count - 1; i >= 0; i--)
                {
                    if (tempEventList[i].Code == tempEvent.Code && tempEventList[i].Parameter[0] == tempEvent.Parameter[0])
                    {
                        tempEventList.Remove(tempEventList[i]);
                    }
                }
                tempEventList.Add(tempEvent);
            }
        }

        public void RemoveToList(int picId)
        {
            // Removes entries of any type whose Parameter[0] equals picId as a decimal string, so
            // 23 matches "23"; looping backwards with RemoveAt keeps the indices still to be
            // visited valid.
            for (int i = tempEventList.Count - 1; i >= 0; i--)
            {
                if (tempEventList[i].Parameter[0] == picId.ToString())
                {
                    tempEventList.RemoveAt(i);
                }
            }
        }

        public void SetEventOpacity(int tempPicId, int opacity, bool isFade)
        {
            // isFade picks which events change, moves when true and shows when false; each
            // matching entry with Parameter[0] equal to the id gets the opacity written as text
            // into Parameter[7]. Entries added through setViewDataPic or SetViewDataPicEvent are
            // the same objects as the layer's event field, so that field changes too.
            for (int i = tempEventList.Count - 1; i >= 0; i--)
            {
                if (isFade)
                {
                    if (tempEventList[i] is EventMovePic && tempEventList[i].Parameter[0] == tempPicId.ToString())
                    {
                        tempEventList[i].Parameter[7] = opacity.ToString();
                        continue;
                    }
                }
                else
                {
                    if (tempEventList[i] is EventPicShow && tempEventList[i].Parameter[0] == tempPicId.ToString())
                    {
                        tempEventList[i].Parameter[7] = opacity.ToString();
                        continue;
                    }
                }
            }
        }

        public void SetEventMirror(int tempPicId, bool mirror, bool isFade)
        {
            // Selects entries the same way as SetEventOpacity and writes the mirror flag into
            // Parameter[8] as "1" for true and "0" for false.
            for (int i = tempEventList.Count - 1; i >= 0; i--)
            {
                if (isFade)
                {
                    if (tempEventList[i] is EventMovePic && tempEventList[i].Parameter[0] == tempPicId.ToString())
                    {
                        tempEventList[i].Parameter[8] = mirror ? "1" : "0";
                        continue;
                    }
                }
                else
                {
                    if (tempEventList[i] is EventPicShow && tempEventList[i].Parameter[0] == tempPicId.ToString())
                    {
                        tempEventList[i].Parameter[8] = mirror ? "1" : "0";
                        continue;
                    }
                }
            }
        }

        public void SetEventXLocation(int tempPicId, int tempX, int tempY, bool isFade)
        {
            // Selects entries the same way and writes both coordinates, tempX into Parameter[3]
            // and tempY into Parameter[4].
            for (int i = tempEventList.Count - 1; i >= 0; i--)
            {
                if (isFade)
                {
                    if (tempEventList[i] is EventMovePic && tempEventList[i].Parameter[0] == tempPicId.ToString())
                    {
                        tempEventList[i].Parameter[3] = tempX.ToString();
                        tempEventList[i].Parameter[4] = tempY.ToString();
                        continue;
                    }
                }
                else
                {
                    if (tempEventList[i] is EventPicShow && tempEventList[i].Parameter[0] == tempPicId.ToString())
                    {
                        tempEventList[i].Parameter[3] = tempX.ToString();
                        tempEventList[i].Parameter[4] = tempY.ToString();
                        continue;
                    }
                }
            }
        }

        public List<EventBase> GetEventList()
        {
            // Returns the live list, not a copy, so callers that add or remove entries directly
            // bypass the one-entry-per-code-and-id rule of AddEventToList.
            return tempEventList;
        }
        #endregion
    }
}
