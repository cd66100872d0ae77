using System.Windows;
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.DataStructure.EventClass;
using MELSAREL.AvgMaker.EventEdit.Base.CoreClass;

namespace MELSAREL.AvgMaker.EventEdit.OpenUrl
{
    /// <summary>
    /// Edits the address of the web page an EventOpenUrl opens (its Parameter 0).
    /// </summary>
    [EditorWindow("MELSAREL.AvgMaker.EventEdit.OpenUrl", InfoAttribute.ModeType.Hard, EventID.OpenURL)]
    public partial class EditOpenUrlWindow : EditorWindowBase, IEdit
    {
        private EventOpenUrl _mainEvent;

        public EditOpenUrlWindow()
        {
            this.InitializeComponent();
            this.Init(new EventOpenUrl());
        }

        public void SetEvent(EventBase _event)
        {
            // Edits go to a clone, so Cancel leaves the caller's event unchanged.
            if (_event is EventOpenUrl)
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
                this.labelUrl.Content = _uitext[3];
            }
            catch
            {
            }
        }

        private void EditOpenUrlWindow_Loaded(object sender, RoutedEventArgs e)
        {
            this._mainEvent = this.returnEvent as EventOpenUrl;
            this.txtUrl.Text = this._mainEvent.GetParameterContentById(0);
            this.txtUrl.Focus();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            this._mainEvent.Parameter[0] = this.txtUrl.Text;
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
