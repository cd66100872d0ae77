using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using MELSAREL.AvgMaker.CommonUI.Root;
using MELSAREL.AvgMaker.DataStructure;

namespace AvgMaker_Editor_WPF.Root
{
    /// <summary>
    /// One row of the easy event list. EventList has a place for each kind of event
    /// (EventNewClass.SetHash gives the kind of each place, MAX_EVENT_LENGTH places); place 1
    /// holds the row's own event: the "ORG-E-T | " comment of a step, the branch event of a branch
    /// row, the add row ("&gt;") or the lock of a lock row. A row the easy view cannot show
    /// (CanUse false) keeps its events unchanged in OtherEList. V_data is the picture state the
    /// step leaves.
    /// The fields hold no WPF type, so that the rows can be built and stored without WPF.
    /// </summary>
    [Serializable]
    public class EasyItem : INotifyPropertyChanged
    {
        private string text;
        private object name;
        private string nameColor;
        private List<EventTab> eventTabs;
        private EventBase[] eventList;
        private ViewData v_data;
        private bool isSelected;
        private bool canUse;
        private bool isDraw;
        private bool drawUp;
        private bool pItem;
        private EasyItem preItem;
        private List<EventBase> otherEList = new List<EventBase>();
        private int firstColumnWidth;

        /// <summary>
        /// The BitmapImage of the row's picture, not stored or copied with the row.
        /// </summary>
        [NonSerialized]
        private object miniImage;

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <param name="text">what the row shows</param>
        /// <param name="name">the speaker of the row's text</param>
        /// <param name="eventTabs">the labels of the row's other events</param>
        /// <param name="eventList">the row's places (MAX_EVENT_LENGTH)</param>
        /// <param name="vData">the picture state the row leaves</param>
        /// <param name="isSelected">selected in the list</param>
        /// <param name="canUse">the easy view can edit the row</param>
        /// <param name="isDraw">the row shows its picture</param>
        public EasyItem(string text, string name, List<EventTab> eventTabs, EventBase[] eventList, ViewData vData, bool isSelected, bool canUse, bool isDraw)
        {
            this.text = text;
            this.name = name;
            this.eventTabs = eventTabs ?? new List<EventTab>();
            this.eventList = eventList ?? new EventBase[EventNewClass.MAX_EVENT_LENGTH];
            v_data = vData ?? new ViewData();
            this.isSelected = isSelected;
            this.canUse = canUse;
            this.isDraw = isDraw;
            nameColor = "";
        }

        public string Text
        {
            get { return text; }
            set
            {
                text = value;
                OnPropertyChanged("Text");
            }
        }

        public object Name
        {
            get { return name; }
            set
            {
                name = value;
                OnPropertyChanged("Name");
            }
        }

        public string NameColor
        {
            get { return nameColor; }
            set
            {
                nameColor = value;
                OnPropertyChanged("NameColor");
            }
        }

        public List<EventTab> EventTabs
        {
            get { return eventTabs; }
            set
            {
                eventTabs = value;
                OnPropertyChanged("EventTabs");
                OnPropertyChanged("PicMusicCount");
                OnPropertyChanged("GameProcessCount");
                OnPropertyChanged("PicEffectCount");
            }
        }

        public EventBase[] EventList
        {
            get { return eventList; }
            set
            {
                eventList = value;
                OnPropertyChanged("EventList");
            }
        }

        public ViewData V_data
        {
            get { return v_data; }
            set { v_data = value; }
        }

        public List<EventBase> OtherEList
        {
            get { return otherEList; }
            set { otherEList = value; }
        }

        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                isSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }

        public bool CanUse
        {
            get { return canUse; }
            set { canUse = value; }
        }

        /// <summary>
        /// The row shows its picture.
        /// </summary>
        public bool IsDraw
        {
            get { return isDraw; }
            set
            {
                isDraw = value;
                OnPropertyChanged("IsDraw");
            }
        }

        /// <summary>
        /// The row is linked to PreItem, the step whose pictures it goes on from.
        /// </summary>
        public bool DrawUp
        {
            get { return drawUp; }
            set
            {
                drawUp = value;
                OnPropertyChanged("DrawUp");
            }
        }

        /// <summary>
        /// A row of a branch (choice, else, end or add row) rather than a step of its own.
        /// </summary>
        public bool PItem
        {
            get { return pItem; }
            set
            {
                pItem = value;
                OnPropertyChanged("PItem");
            }
        }

        public EasyItem PreItem
        {
            get { return preItem; }
            set
            {
                preItem = value;
                OnPropertyChanged("PreItem");
            }
        }

        /// <summary>
        /// The row's picture (GetMiniImage), null while it is not drawn.
        /// </summary>
        public BitmapImage MiniImage
        {
            get { return miniImage as BitmapImage; }
            set
            {
                miniImage = value;
                OnPropertyChanged("MiniImage");
            }
        }

        /// <summary>
        /// The width of the picture column: 0 while no pictures are shown.
        /// </summary>
        public int FirstColumnWidth
        {
            get { return firstColumnWidth; }
            set
            {
                firstColumnWidth = value;
                OnPropertyChanged("FirstColumnWidth");
            }
        }

        /// <summary>
        /// The row's place from the left: its indent.
        /// </summary>
        public Thickness Padding
        {
            get { return new Thickness(GetEasyIndent() * 20, 0, 0, 0); }
        }

        /// <summary>
        /// The number of the row's pictures and sounds. Setting it (the lists set 0 after the
        /// row's events change) counts them again.
        /// </summary>
        public int PicMusicCount
        {
            get { return CountEvents(IsPicMusic); }
            set { OnPropertyChanged("PicMusicCount"); OnPropertyChanged("PicMusicStr"); }
        }

        /// <summary>
        /// The number of the row's events of the game's flow (values, jumps, locks, calls).
        /// </summary>
        public int GameProcessCount
        {
            get { return CountEvents(IsGameProcess); }
            set { OnPropertyChanged("GameProcessCount"); OnPropertyChanged("GameProcessStr"); }
        }

        /// <summary>
        /// The number of the row's screen effects (weather, shake, flash, colour, transitions).
        /// </summary>
        public int PicEffectCount
        {
            get { return CountEvents(IsPicEffect); }
            set { OnPropertyChanged("PicEffectCount"); OnPropertyChanged("PicEffectStr"); }
        }

        public string PicMusicStr
        {
            get { return DescribeEvents(IsPicMusic); }
        }

        public string GameProcessStr
        {
            get { return DescribeEvents(IsGameProcess); }
        }

        public string PicEffectStr
        {
            get { return DescribeEvents(IsPicEffect); }
        }

        /// <summary>
        /// The row's indent: that of its own event.
        /// </summary>
        public int GetEasyIndent()
        {
            return eventList != null && eventList.Length > 1 && eventList[1] != null ? eventList[1].Indent : 0;
        }

        /// <summary>
        /// The row's events, place by place.
        /// </summary>
        public IEnumerable<EventBase> GetAllEvents()
        {
            return eventList == null ? Enumerable.Empty<EventBase>() : eventList.Where(e => e != null);
        }

        /// <summary>
        /// The events the row stands for in the scene's list, in the order they play: the events
        /// of its places, without the rows that are only shown (the add row, continued lines)
        /// when isSave is set.
        /// </summary>
        public List<EventBase> ToTag(bool isSave)
        {
            return GetAllEvents().Where(e => !isSave || !EventNewClass.IsNotSave(e.Code)).ToList();
        }

        /// <summary>
        /// The picture of the scene as the row leaves it, small; null when the row shows no
        /// picture or the project has none.
        /// </summary>
        public BitmapImage GetMiniImage()
        {
            if (!isDraw || v_data == null || MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.Pdata == null)
            {
                return null;
            }
            List<EventBase> pictures = v_data.GetEventList().Where(e => e != null).ToList();
            if (pictures.Count == 0)
            {
                return null;
            }
            ViewportBitmap[] shown = EventNewClass.MakeDataImgHard(EventNewClass.GetSelectPicList(pictures, pictures.Count - 1), true, 60, 34, pictures);
            return ViewportBitmap.Combine(shown, EventNewClass.SetMinZoom(true, 60, 34));
        }

        private int CountEvents(Func<EventBase, bool> kind)
        {
            return OwnEvents().Count(kind);
        }

        private string DescribeEvents(Func<EventBase, bool> kind)
        {
            return string.Join("\n", OwnEvents().Where(kind).Select(e => EventNewClass.GetEventFormatStr(e).Text));
        }

        /// <summary>
        /// The row's events other than its own event and its text.
        /// </summary>
        private IEnumerable<EventBase> OwnEvents()
        {
            if (eventList == null)
            {
                return Enumerable.Empty<EventBase>();
            }
            return eventList.Where((e, i) => e != null && i != 1 && e.Code != EventID.Text && !EventNewClass.IsNotSave(e.Code));
        }

        private static bool IsPicMusic(EventBase e)
        {
            int code = (int)e.Code;
            return (code >= 400 && code < 500) || (code >= 501 && code < 600);
        }

        private static bool IsPicEffect(EventBase e)
        {
            int code = (int)e.Code;
            return code >= 301 && code <= 306;
        }

        private static bool IsGameProcess(EventBase e)
        {
            return !IsPicMusic(e) && !IsPicEffect(e) && e.Code != EventID.MsgMiss && !(e.Code == EventID.Wait);
        }

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
