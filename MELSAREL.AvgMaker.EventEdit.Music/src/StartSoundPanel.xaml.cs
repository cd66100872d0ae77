using System.Collections.Generic;
using System.Windows.Controls;
using MELSAREL.AvgMaker.DataStructure.EventClass;

namespace MELSAREL.AvgMaker.EventEdit.Music
{
    /// <summary>
    /// The fields the four start windows (BGM, SE, BGS, voice) share: the file, the volume and the
    /// text the lists show instead of the file.
    /// </summary>
    public partial class StartSoundPanel : UserControl
    {
        public StartSoundPanel()
        {
            InitializeComponent();
            this.nudVol.MaxValue = 100;
        }

        /// <summary>
        /// Texts 3 to 5 of the window's language entry: file, volume, text.
        /// </summary>
        public void SetText(string[] _uitext)
        {
            this.labelPath.Content = _uitext[3];
            this.labelVol.Content = _uitext[4];
            this.labelDescription.Content = _uitext[5];
        }

        /// <summary>
        /// Offers the files of the project's Audio\folder. A file the event names that the folder
        /// no longer has stays in the list, so OK keeps it.
        /// </summary>
        public void Show(EventStartSoundBase _event, string folder)
        {
            List<string> files = AudioFiles.Get(folder);
            if (_event.Path != "" && !files.Contains(_event.Path))
            {
                files.Insert(0, _event.Path);
            }
            this.comboBoxPath.ItemsSource = files;
            this.comboBoxPath.SelectedItem = _event.Path;
            this.nudVol.Value = _event.Vol;
            this.textBoxDescription.Text = _event.Description;
        }

        public void Save(EventStartSoundBase _event)
        {
            _event.Path = (this.comboBoxPath.SelectedItem as string) ?? "";
            _event.Vol = (int)this.nudVol.Value;
            _event.Description = this.textBoxDescription.Text;
        }
    }
}
