using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Media.Imaging;
using AvgMaker_Editor_WPF;

namespace MELSAREL.AvgMaker.DataStructure.CydeZa.Oaf
{
    /// <summary>
    /// A node of the animation maker's tree: an animation (its actions below it) or an action
    /// (IsAction). Id is the position of the animation or action, ParentId that of the animation
    /// an action belongs to; IsOafAdd and IsActionAdd mark the trailing "add" nodes.
    /// </summary>
    [Serializable]
    public class OAFNode : INotifyPropertyChanged, ICloneable
    {
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        private string name;

        private string size;

        private string framecount;

        private bool selected;

        public int Id { get; set; }

        public int ParentId { get; set; }

        public bool IsAction { get; set; }

        public bool IsOafAdd { get; set; }

        public bool IsActionAdd { get; set; }

        public ObservableCollection<OAFNode> ChildNodes { get; set; } = new ObservableCollection<OAFNode>();

        public string Name
        {
            get { return name; }
            set { name = value; OnPropertyChanged("Name"); }
        }

        /// <summary>
        /// The file size shown beside an animation.
        /// </summary>
        public string Size
        {
            get { return size; }
            set { size = value; OnPropertyChanged("Size"); }
        }

        /// <summary>
        /// The frame count shown beside an action.
        /// </summary>
        public string Framecount
        {
            get { return framecount; }
            set { framecount = value; OnPropertyChanged("Framecount"); }
        }

        public bool isSelect
        {
            get { return selected; }
            set { selected = value; OnPropertyChanged("isSelect"); }
        }

        /// <summary>
        /// A copy of the node with its own child list (holding the same children).
        /// </summary>
        public object Clone()
        {
            return new OAFNode
            {
                Id = Id,
                ParentId = ParentId,
                IsAction = IsAction,
                IsOafAdd = IsOafAdd,
                IsActionAdd = IsActionAdd,
                ChildNodes = new ObservableCollection<OAFNode>(ChildNodes),
                Name = Name,
                Size = Size,
                Framecount = Framecount,
                isSelect = isSelect
            };
        }

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// A picture placed on the animation maker's canvas and how it is shown.
    /// </summary>
    [Serializable]
    public class OAFBindItem
    {
        /// <summary>
        /// The loaded picture (not kept when the item is copied).
        /// </summary>
        [NonSerialized]
        public BitmapSource PicShource;

        public double ImageLocationX;

        public double ImageLocationY;

        public double Width;

        public double Height;

        public double PicShowZoomW;

        public double PicShowZoomH;

        public double Opacity;

        public double RotateAngle;

        public int Mirrortype;

        public bool IsUniformScale;
    }

    /// <summary>
    /// What is kept about an animation chosen as a picture (the new mall's decoration): the
    /// still picture the maker saves beside it (Graphics\Oafs\&lt;name&gt;_容错.png), shown where
    /// the animation cannot play.
    /// </summary>
    [Serializable]
    public class OafDetailInfo
    {
        public FileName FaultTolerantGraph;
    }
}
