using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;

namespace MELSAREL.AvgMaker.DataStructure
{
    /// <summary>
    /// A story (scene) in the story tree: its events and its child stories.
    /// </summary>
    [Serializable]
    public class MapNode : INotifyPropertyChanged
    {
        private string text = "";
        private bool isExpanded;
        // Kept as a number so that the node can be stored and copied without the WPF assemblies;
        // the property converts it to Visibility.
        private int showToggleButton;

        public MapNode()
        {
            BaseList = new List<EventBase>();
            ChildNodes = new List<MapNode>();
        }

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        public int Id { get; set; }

        public int ParentId { get; set; }

        public bool IsHard { get; set; }

        public List<EventBase> BaseList { get; set; }

        public List<MapNode> ChildNodes { get; set; }

        public string Text
        {
            get { return text; }
            set
            {
                text = value;
                OnPropertyChanged("Text");
            }
        }

        public bool IsExpanded
        {
            get { return isExpanded; }
            set
            {
                isExpanded = value;
                OnPropertyChanged("IsExpanded");
            }
        }

        public Visibility ShowToggleButton
        {
            get { return (Visibility)showToggleButton; }
            set
            {
                showToggleButton = (int)value;
                OnPropertyChanged("ShowToggleButton");
            }
        }

        /// <summary>
        /// A copy of the node with copies of its events and of its child nodes.
        /// </summary>
        public object Clone()
        {
            MapNode copy = (MapNode)MemberwiseClone();
            copy.PropertyChanged = null;
            copy.BaseList = new List<EventBase>();
            if (BaseList != null)
            {
                foreach (EventBase item in BaseList)
                {
                    copy.BaseList.Add(item == null ? null : item.Clone());
                }
            }
            copy.ChildNodes = new List<MapNode>();
            if (ChildNodes != null)
            {
                foreach (MapNode child in ChildNodes)
                {
                    copy.ChildNodes.Add(child == null ? null : (MapNode)child.Clone());
                }
            }
            return copy;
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
