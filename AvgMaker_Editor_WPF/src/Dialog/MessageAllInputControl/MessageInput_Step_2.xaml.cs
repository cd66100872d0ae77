using System.Windows;
using System.Windows.Controls;
using MELSAREL.AvgMaker.DataStructure.GlobalObject;

namespace AvgMaker_Editor_WPF.Dialog.MessageAllInputControl
{
    /// <summary>
    /// Text import, first page: the script typed or pasted in, and the size of the dialogue box it
    /// is split for.
    /// </summary>
    public partial class MessageInput_Step_2 : UserControl
    {
        public delegate void SetButtonEnabled(bool enable);

        /// <summary>
        /// Raised when the text changes: true while there is text to analyse.
        /// </summary>
        public event SetButtonEnabled SetButton;

        /// <summary>
        /// True for dialogue text, false for chat bubbles (names are then always marked with 【】 and
        /// the box size is not used).
        /// </summary>
        public bool InputMesage { get; set; } = true;

        /// <summary>
        /// Characters per line and lines of the dialogue box.
        /// </summary>
        public int cols
        {
            get { return (int)nudCols.Value; }
        }

        public int rows
        {
            get { return (int)nudRows.Value; }
        }

        public MessageInput_Step_2()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Takes the box size kept with the project ("columns,rows", as the import wizard keeps it;
        /// 20 by 2 when there is none).
        /// </summary>
        public void init()
        {
            spOptions.Visibility = InputMesage ? Visibility.Visible : Visibility.Collapsed;
            nudCols.Value = 20;
            nudRows.Value = 2;
            string rowCol = GlobalTempVar.Pdata != null ? GlobalTempVar.Pdata.UserRm.TxtInputRowCol : null;
            if (rowCol != null)
            {
                string[] ppz = rowCol.Split(',');
                int value;
                if (ppz.Length >= 2 && int.TryParse(ppz[0], out value))
                    nudCols.Value = value;
                if (ppz.Length >= 2 && int.TryParse(ppz[1], out value))
                    nudRows.Value = value;
            }
        }

        private void tbText_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (SetButton != null)
                SetButton(tbText.Text.Trim() != "");
        }
    }
}
