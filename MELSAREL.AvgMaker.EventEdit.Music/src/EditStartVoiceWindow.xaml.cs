using System.Windows;
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.DataStructure.EventClass;
using MELSAREL.AvgMaker.EventEdit.Base.CoreClass;

namespace MELSAREL.AvgMaker.EventEdit.Music
{
    /// <summary>
    /// Edits EventStartVoice: the file from Audio\Voice, the volume and the text.
    /// </summary>
    [EditorWindow("MELSAREL.AvgMaker.EventEdit.Music.StartVoice", InfoAttribute.ModeType.Hard, EventID.startVoice)]
    public partial class EditStartVoiceWindow : EditorWindowBase, IEdit
    {
        public EditStartVoiceWindow()
        {
            InitializeComponent();
            // Without SetEvent (or with null) OK gives this new event.
            this.Init(new EventStartVoice());
        }

        public void SetEvent(EventBase _event)
        {
            if (_event is EventStartVoice)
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
                this.soundPanel.SetText(_uitext);
            }
            catch
            {
            }
        }

        private void EditorWindowBase_Loaded(object sender, RoutedEventArgs e)
        {
            this.soundPanel.Show((EventStartSoundBase)this.returnEvent, "Voice");
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            this.soundPanel.Save((EventStartSoundBase)this.returnEvent);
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
