using System;
using System.ComponentModel;

namespace MELSAREL.AvgMaker.DataStructure
{
    /// <summary>
    /// One row of the advanced event list: the event and the text the row shows.
    /// </summary>
    [Serializable]
    public class HardItem : INotifyPropertyChanged
    {
        private EventBase eventBase;
        private string descriptionContent;
        private bool isSelect;

        public HardItem(EventBase eventBase)
        {
            this.eventBase = eventBase;
            descriptionContent = GetDescriptionContent();
        }

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        public EventBase EventBase
        {
            get { return eventBase; }
            set
            {
                eventBase = value;
                OnPropertyChanged("EventBase");
            }
        }

        public string DescriptionContent
        {
            get { return descriptionContent; }
            set
            {
                descriptionContent = value;
                OnPropertyChanged("DescriptionContent");
            }
        }

        public bool IsSelect
        {
            get { return isSelect; }
            set
            {
                isSelect = value;
                OnPropertyChanged("IsSelect");
            }
        }

        /// <summary>
        /// The row text of the current event.
        /// </summary>
        public string GetDescriptionContent()
        {
            return eventBase == null ? "" : eventBase.GetDescription();
        }

        private void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
