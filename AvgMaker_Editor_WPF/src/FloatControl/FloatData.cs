using System.ComponentModel;

namespace AvgMaker_Editor_WPF.FloatControl
{
    /// <summary>
    /// A bindable row of the floating button lists: a button (or one of its parts) with its
    /// order label, its position, its kind and what it shows.
    /// </summary>
    public class FloatData : INotifyPropertyChanged
    {
        private int _X;
        private int _Y;
        private string _Order = string.Empty;
        private string _ElementType = string.Empty;
        private string _ElementContent = string.Empty;

        public int X
        {
            get { return _X; }
            set
            {
                if (_X != value)
                {
                    _X = value;
                    ProChanged("X");
                }
            }
        }
        public int Y
        {
            get { return _Y; }
            set
            {
                if (_Y != value)
                {
                    _Y = value;
                    ProChanged("Y");
                }
            }
        }
        public string Order
        {
            get { return _Order; }
            set
            {
                if (_Order != value)
                {
                    _Order = value;
                    ProChanged("Order");
                }
            }
        }
        public string ElementType
        {
            get { return _ElementType; }
            set
            {
                if (_ElementType != value)
                {
                    _ElementType = value;
                    ProChanged("ElementType");
                }
            }
        }
        public string ElementContent
        {
            get { return _ElementContent; }
            set
            {
                if (_ElementContent != value)
                {
                    _ElementContent = value;
                    ProChanged("ElementContent");
                }
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        void ProChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
    }
}
