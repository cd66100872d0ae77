using System.Windows;
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.DataStructure.EventClass;
using MELSAREL.AvgMaker.EventEdit.Base.CoreClass;

namespace MELSAREL.AvgMaker.EventEdit.Comment
{
    /// <summary>
    /// Edits the text of a comment.
    /// </summary>
    [EditorWindow("MELSAREL.AvgMaker.EventEdit.Comment", InfoAttribute.ModeType.Hard, EventID.Comment)]
    public partial class EditCommentWindow : EditorWindowBase, IEdit
    {
        private EventComment _mainEvent;

        public EditCommentWindow()
        {
            this.InitializeComponent();
            this.Init(new EventComment());
        }

        public void SetEvent(EventBase _event)
        {
            // Edits go to a clone, so Cancel leaves the caller's event unchanged.
            if (_event is EventComment)
            {
                this.Init(_event.Clone());
            }
        }

        public void SetText(string[] _uitext)
        {
            // A short array stops at the first missing index; the rest keep their XAML text.
            try
            {
                base.LblTitle = _uitext[0];
                this.btnOk.Content = _uitext[1];
                this.btnCancel.Content = _uitext[2];
                this.labelContent.Content = _uitext[3];
            }
            catch
            {
            }
        }

        private void EditCommentWindow_Loaded(object sender, RoutedEventArgs e)
        {
            this._mainEvent = this.returnEvent as EventComment;
            // The lines of a comment are kept joined by a literal "\n" (the advanced list shows
            // one row per line); the box shows them as real lines.
            this.txtContent.Text = this._mainEvent.Content.Replace("\\n", "\r\n");
            this.txtContent.Focus();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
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
