using System.Windows;
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.DataStructure.EventClass;
using MELSAREL.AvgMaker.EventEdit.Base.CoreClass;

namespace MELSAREL.AvgMaker.EventEdit.Music
{
    /// <summary>
    /// Edits EventStartSE: the file from Audio\SE, the volume and the text.
    /// </summary>
    [EditorWindow("MELSAREL.AvgMaker.EventEdit.Music.StartSE", InfoAttribute.ModeType.Hard, EventID.startSE)]
    public partial class EditStartSEWindow : EditorWindowBase, IEdit
    {
        public EditStartSEWindow()
        {
            InitializeComponent();
            // Without SetEvent (or with null) OK gives this new event.
            this.Init(new EventStartSE());
        }

        public void SetEvent(EventBase _event)
        {
            if (_event is EventStartSE)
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
            this.soundPanel.Show((EventStartSoundBase)this.returnEvent, "SE");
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
