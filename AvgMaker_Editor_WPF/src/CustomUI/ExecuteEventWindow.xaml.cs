using MELSAREL.AvgMaker.CommonUI.Root;
using MELSAREL.AvgMaker.DataStructure;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace AvgMaker_Editor_WPF.CustomUI
{
    /// <summary>
    /// Edits an event list of a custom UI (the events a screen runs when it opens or after, or a
    /// button's click) in the advanced event list. The list given is copied; after OK (IsOK)
    /// SourceEventList is the edited list. A search hit (its index, or the event itself) is
    /// selected when the window opens.
    /// </summary>
    public partial class ExecuteEventWindow : BaseWindow
    {
        public List<EventBase> SourceEventList;

        public bool IsOK;

        private readonly int searchIndex;

        public ExecuteEventWindow(List<EventBase> eventList, int searchEventIndex, EventBase searchEvent)
        {
            InitializeComponent();
            SourceEventList = (List<EventBase>)Root.ProjectClass.DeepCopy(eventList ?? new List<EventBase>());
            int found = searchEvent == null || eventList == null ? -1 : eventList.IndexOf(searchEvent);
            searchIndex = found >= 0 ? found : searchEventIndex;
            eventListHard.ShowMini = false;
            eventListHard.InitData(SourceEventList);
        }

        private void BaseWindow_Loaded(object sender, RoutedEventArgs e)
        {
            LblTitle = LangClass.GetResourceByKey("CUSTOMUI_GENERATINGEVENTS");
            if (searchIndex >= 0 && searchIndex < SourceEventList.Count)
            {
                eventListHard.SetSelectIndex(searchIndex);
                eventListHard.ScrollToSelect(searchIndex);
            }
        }

        private void SureBtn_Click(object sender, RoutedEventArgs e)
        {
            var events = eventListHard.GetAllEventList();
            SourceEventList = events == null ? new List<EventBase>() : events.Where(z => z.Code != EventType.string_empty).ToList();
            IsOK = true;
            DialogResult = true;
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
