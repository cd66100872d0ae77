using System.Windows;
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.DataStructure.EventClass;
using MELSAREL.AvgMaker.DataStructure.GlobalObject;
using MELSAREL.AvgMaker.EventEdit.Base.CoreClass;

namespace MELSAREL.AvgMaker.EventEdit.Text
{
    /// <summary>
    /// Edits a line of dialogue: speaker, speaker colour, portrait, whether the box is shown, and
    /// the text. Both lists open it through the advanced map (EventListHard.EditSelected and the
    /// easy list's Command_Edit_Executed call Edit with isHard true).
    /// </summary>
    [EditorWindow("MELSAREL.AvgMaker.EventEdit.Text", InfoAttribute.ModeType.Hard, EventID.Text)]
    public partial class EditTextWindow : EditorWindowBase, IEdit
    {
        private EventText _mainEvent;

        public EditTextWindow()
        {
            this.InitializeComponent();
            this.Init(new EventText());
        }

        public void SetEvent(EventBase _event)
        {
            // Edits go to a clone, so Cancel leaves the caller's event unchanged and the advanced
            // list sees a new event after OK.
            EventText text = _event is EventText ? (EventText)_event.Clone() : new EventText();
            // A line with no speaker, colour or text is a new one (the easy list hands a new
            // EventText for a step without text): it gets what the text import gives a line.
            if (text.RoleName == "" && text.RoleColor == "" && text.Content == "")
            {
                text.RoleColor = GlobalTempVar.Pdata.System.FontColor_MSG;
                text.PortraitPos = GlobalTempVar.Pdata.UserRm.FaceIsLeft ? 0 : 1;
                text.ContentPos = 2;
                text.ShowDialog = true;
                text.IsPublicwebdisk = true;
            }
            this.Init(text);
        }

        public void SetText(string[] _uitext)
        {
            // A short array stops at the first missing index; the rest keep their XAML text.
            try
            {
                base.LblTitle = _uitext[0];
                this.btnOk.Content = _uitext[1];
                this.btnCancel.Content = _uitext[2];
                this.labelName.Content = _uitext[3];
                this.labelColor.Content = _uitext[4];
                this.labelPortrait.Content = _uitext[5];
                this.chbShowDialog.Content = _uitext[6];
                this.labelContent.Content = _uitext[7];
            }
            catch
            {
            }
        }

        private void EditTextWindow_Loaded(object sender, RoutedEventArgs e)
        {
            this._mainEvent = this.returnEvent as EventText;
            this.txtName.Text = this._mainEvent.RoleName;
            this.txtColor.Text = this._mainEvent.RoleColor;
            this.txtPortrait.Text = this._mainEvent.Portrait;
            this.chbShowDialog.IsChecked = this._mainEvent.ShowDialog;
            // The lines of a text are kept joined by a literal "\n" (the advanced list shows one
            // row per line); the box shows them as real lines.
            this.txtContent.Text = this._mainEvent.Content.Replace("\\n", "\r\n");
            this.txtContent.Focus();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            this._mainEvent.RoleName = this.txtName.Text;
            this._mainEvent.RoleColor = this.txtColor.Text;
            this._mainEvent.Portrait = this.txtPortrait.Text;
            this._mainEvent.ShowDialog = this.chbShowDialog.IsChecked == true;
            this._mainEvent.Content = this.txtContent.Text.Replace("\r\n", "\\n").Replace("\n", "\\n");
            this.isOk = true;
            this.returnEvent = this._mainEvent;
            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.isOk = false;
            this.Close();
        }
    }
}
