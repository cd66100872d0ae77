using System;
using System.ComponentModel;

namespace AvgMaker_Editor_WPF.Dialog
{
    /// <summary>
    /// One row of the last step of the import wizard (MessageAllInput_New): an option mark with its
    /// option, or a line of text with its speaker, story, music and background. SaveLoadData turns
    /// the rows into events.
    /// </summary>
    [Serializable]
    public class DetailData
    {
        public string StoryName { get; set; } = "";

        /// <summary>
        /// The option start, option or option end mark of the wizard; empty for a line of text.
        /// </summary>
        public string OptionTag { get; set; } = "";

        public string OptionContent { get; set; } = "";

        /// <summary>
        /// Which option of its choice the row belongs to (-1 outside options).
        /// </summary>
        public int ChioceIndex { get; set; }

        public int DeepIndex { get; set; }

        public Role RoleName { get; set; }

        public string Content { get; set; } = "";

        public BGM BGM { get; set; }

        public BGP BGP { get; set; }
    }

    /// <summary>
    /// A speaker of the imported script and the picture shown for it: its file, picture number and
    /// place.
    /// </summary>
    [Serializable]
    public class Role
    {
        public string Name { get; set; } = "";

        public string ImagePath { get; set; } = "";

        public int Position { get; set; }

        public int X { get; set; }

        public int Y { get; set; }
    }

    /// <summary>
    /// Music chosen for a row: the full path and the file name shown in the grid.
    /// </summary>
    [Serializable]
    public class BGM : INotifyPropertyChanged
    {
        private string showName = "";

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        public string Path { get; set; } = "";

        public string ShowName
        {
            get { return showName; }
            set
            {
                showName = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("ShowName"));
            }
        }
    }

    /// <summary>
    /// Background picture chosen for a row: the full path and the file name shown in the grid.
    /// </summary>
    [Serializable]
    public class BGP : INotifyPropertyChanged
    {
        private string showName = "";

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        public string Path { get; set; } = "";

        public string ShowName
        {
            get { return showName; }
            set
            {
                showName = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("ShowName"));
            }
        }
    }
}
