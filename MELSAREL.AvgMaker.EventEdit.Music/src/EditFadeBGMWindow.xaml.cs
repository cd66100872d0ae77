using System.Windows;
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.DataStructure.EventClass;
using MELSAREL.AvgMaker.EventEdit.Base.CoreClass;

namespace MELSAREL.AvgMaker.EventEdit.Music
{
    /// <summary>
    /// Edits EventFadeBGM: the fade time in frames and the text.
    /// </summary>
    [EditorWindow("MELSAREL.AvgMaker.EventEdit.Music.FadeBGM", InfoAttribute.ModeType.Hard, EventID.FadeOutVBGM)]
    public partial class EditFadeBGMWindow : EditorWindowBase, IEdit
    {
        private EventFadeBGM _mainEvent;

        public EditFadeBGMWindow()
        {
            InitializeComponent();
            // Without SetEvent (or with null) OK gives this new event.
            this.Init(new EventFadeBGM());
        }

        public void SetEvent(EventBase _event)
        {
            if (_event is EventFadeBGM)
            {
                // Edits go to a clone, so Cancel leaves the caller's event unchanged.
                this.Init(_event.Clone());
            }
        }

        public void SetText(string[] _uitext)
        {
            // A short array stops at the first missing text; the rest keep their XAML text.
            try
            {
                base.LblTitle = _uitext[0];
                this.btnOk.Content = _uitext[1];
                this.btnCancel.Content = _uitext[2];
                this.labelTime.Content = _uitext[3];
                this.labelFrame.Content = _uitext[4];
                this.labelDescription.Content = _uitext[5];
            }
            catch
            {
            }
        }

        private void EditorWindowBase_Loaded(object sender, RoutedEventArgs e)
        {
            this._mainEvent = (EventFadeBGM)this.returnEvent;
            this.nudTime.Value = this._mainEvent.Time;
            this.textBoxDescription.Text = this._mainEvent.Description;
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            this._mainEvent.Time = (int)this.nudTime.Value;
            this._mainEvent.Description = this.textBoxDescription.Text;
            this.isOk = true;
            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.isOk = false;
            this.Close();
        }
    }
}
