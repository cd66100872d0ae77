/*
 * Keeps a snapshot-based step history for an event list shown in a WinForms ListBox. Init must run
 * first to create the parallel lists. AddRecord appends a deep copy of the events, the list box
 * items (to HardList or EasyList depending on the current mode), the selected index and the top
 * index, then points index at the newest entry. BackStep and NextStep move index through the
 * snapshots and pass it to ChangeData.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using MELSAREL.AvgMaker.DataStructure;

using System.Windows.Forms;
using System.Xml.Serialization;
using MELSAREL.AvgMaker.DataStructure.GlobalObject;

namespace AvgMaker_Editor_WPF.Root
{
    public class MakeClass_old
    {
        static List<List<EventBase>> DataList;
        static List<object[]> HardList;
        static List<object[]> EasyList;
        static List<int> indexList;
        static List<int> topList;
        static int index;
        public static bool canBack, canNext;
        public static void Init()
        {
            HardList = new List<object[]>();
            EasyList = new List<object[]>();
            DataList = new List<List<EventBase>>();
            indexList = new List<int>();
            topList = new List<int>();
        }
        public static void AddRecord(List<EventBase> lec, ListBox.ObjectCollection loc, int i, int topIndex)
        {
            // Adding while index points before the last snapshot clears the whole history rather
            // than trimming it, so the new snapshot becomes the only one.
            if (index < DataList.Count - 1 && index != -1)
                ClearRecord();
            DataList.Add((List<EventBase>)ProjectClass.DeepCopy(lec));
            object[] os = new object[loc.Count];
            loc.CopyTo(os, 0);
            if (GlobalTempVar.Pdata.HardMode)
                HardList.Add(os);
            else
                EasyList.Add(os);
            indexList.Add(i);
            topList.Add(topIndex);

            // At 10 snapshots the oldest is dropped from DataList, indexList and the current
            // mode's list, so DataList keeps at most 9 entries.
            if (DataList.Count >= 10)
            {
                DataList.RemoveAt(0);
                if (GlobalTempVar.Pdata.HardMode)
                    HardList.RemoveAt(0);
                else
                    EasyList.RemoveAt(0);
                indexList.RemoveAt(0);
            }
            index = DataList.Count - 1;
            setEnable();
        }
        static void setEnable()
        {
            int count = DataList.Count;
        }

        public static void BackStep()
        {
            if (DataList.Count < 1)
                return;
            // From the newest snapshot, BackStep first steps to the one before it. With 3
            // snapshots and index 2, it loads snapshot 1 and leaves index at 0.
            if (index == DataList.Count - 1)
                index--;
            ChangeData(index);
            index--;

            setEnable();
        }
        public static void NextStep()
        {
            if (DataList.Count < 1)
                return;
            if (index < 0)
                index++;
            if (index >= DataList.Count - 1)
            {
                return;
            }
            index++;
            ChangeData(index);
            // Reaching the last snapshot removes it from DataList, indexList, topList and, when in
            // range, the current mode's list, then moves index back one.
            if (index == DataList.Count - 1)
            {
                DataList.RemoveAt(index);
                if (GlobalTempVar.Pdata.HardMode && index < HardList.Count)
                    HardList.RemoveAt(index);
                else if (!GlobalTempVar.Pdata.HardMode && index < EasyList.Count)
                    EasyList.RemoveAt(index);
                indexList.RemoveAt(index);
                topList.RemoveAt(index);
                index--;
            }

            setEnable();
        }
        static void ChangeData(int index)
        {
            if (GlobalTempVar.Pdata.HardMode)
            {
            }
            else
            {
            }
        }
        public static void ClearRecord()
        {
            // An index of -1 marks an empty history, and the null checks let this run before Init.
            index = -1;
            if (DataList != null)
                DataList.Clear();
            if (HardList != null)
                HardList.Clear();
            if (EasyList != null)
                EasyList.Clear();
            if (indexList != null)
                indexList.Clear();
            if (topList != null)
                topList.Clear();
            setEnable();
        }
    }
}
