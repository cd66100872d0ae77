using System.ComponentModel;

namespace MELSAREL.AvgMaker.EventEdit.Language
{
    public class StatementTipInfo : INotifyPropertyChanged
    {
        public StatementTipInfo()
        {
        }

        /// <summary>
        /// The key stays null; only the content is set.
        /// </summary>
        public StatementTipInfo(string content)
        {
            sectionContent = content;
        }

        public StatementTipInfo(string section, string content)
        {
            sectionKey = section;
            sectionContent = content;
        }

        private string _sectionKey;

        public string sectionKey
        {
            get { return _sectionKey; }
            set
            {
                // The event fires only when the value actually changes.
                if (_sectionKey != value)
                {
                    _sectionKey = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("sectionKey"));
                }
            }
        }

        private string _sectionContent;

        public string sectionContent
        {
            get { return _sectionContent; }
            set
            {
                if (_sectionContent != value)
                {
                    _sectionContent = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("sectionContent"));
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            // Listeners get the property name as a literal, which must match the property for
            // bindings to refresh.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, e);
            }
        }
    }
}
