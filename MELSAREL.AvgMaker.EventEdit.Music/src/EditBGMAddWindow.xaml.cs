using System.Windows;
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.DataStructure.EventClass;
using MELSAREL.AvgMaker.EventEdit.Base.CoreClass;

namespace MELSAREL.AvgMaker.EventEdit.Music
{
    /// <summary>
    /// Confirms EventBGMAdd, which has no fields to set.
    /// </summary>
    [EditorWindow("MELSAREL.AvgMaker.EventEdit.Music.BGMAdd", InfoAttribute.ModeType.Hard, EventID.ShowBGM)]
    public partial class EditBGMAddWindow : EditorWindowBase, IEdit
    {
        public EditBGMAddWindow()
        {
            InitializeComponent();
            // Without SetEvent (or with null) OK gives this new event.
            this.Init(new EventBGMAdd());
        }

        public void SetEvent(EventBase _event)
        {
            if (_event is EventBGMAdd)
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
            }
            catch
            {
            }
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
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
