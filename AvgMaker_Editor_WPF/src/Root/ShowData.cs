using System.ComponentModel;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace AvgMaker_Editor_WPF.Root
{
    /// <summary>
    /// One item of the resource panel's list (and of the animation maker's picture list): a folder, a
    /// picture, a sound, a button of the project, the row that goes back, a pack of the online store or
    /// the store's shortcut. Path is the file or folder (for an online item, its copy in the download
    /// cache). Pic (the thumbnail, or a sound's play state), PicF (the small icon of the list view),
    /// MusicTime and ToolTip are filled in while the item is shown, so the item tells its view when they
    /// change.
    /// </summary>
    public class ShowData : INotifyPropertyChanged
    {
        public enum ShowType
        {
            Back,
            Folder,
            Pic,
            Music,
            Button,
            Materials
        }

        /// <summary>
        /// Where an item may be dragged to: every item of the panel goes to the main screen.
        /// </summary>
        public enum DragType
        {
            MainScreen
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private string name;

        private ImageSource pic;

        private BitmapImage picF;

        private string musicTime;

        private string toolTip;

        public ShowData(ShowType type, DragType dragType)
        {
            Type = type;
        }

        public ShowType Type { get; set; }

        public string Path { get; set; }

        public string Name
        {
            get { return name; }
            set { name = value; OnPropertyChanged("Name"); }
        }

        public ImageSource Pic
        {
            get { return pic; }
            set { pic = value; OnPropertyChanged("Pic"); }
        }

        public BitmapImage PicF
        {
            get { return picF; }
            set { picF = value; OnPropertyChanged("PicF"); }
        }

        /// <summary>
        /// The length of a sound, as m:ss.
        /// </summary>
        public string MusicTime
        {
            get { return musicTime; }
            set { musicTime = value; OnPropertyChanged("MusicTime"); }
        }

        public string ToolTip
        {
            get { return toolTip; }
            set { toolTip = value; OnPropertyChanged("ToolTip"); }
        }

        /// <summary>
        /// The category the item belongs to (Background, Half, BGM, ...).
        /// </summary>
        public string ResFloderName { get; set; }

        /// <summary>
        /// How much a picture is made smaller for its thumbnail.
        /// </summary>
        public double ScaleRate { get; set; }

        /// <summary>
        /// The index of a button in the project's buttons.
        /// </summary>
        public int BtnIndex { get; set; }

        /// <summary>
        /// The MD5 an online item is stored under, and its name in the store.
        /// </summary>
        public string Md5Data { get; set; }

        public string OnlineShowName { get; set; }

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
