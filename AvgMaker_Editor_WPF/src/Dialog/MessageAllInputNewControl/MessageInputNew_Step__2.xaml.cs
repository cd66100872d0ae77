/*
 * Sets up a message-window layout step: it previews a message box filled with sample text, sized
 * by a column count and a row count, and records whether the user changed any setting. The
 * constructor copies four user flags into check boxes, then Init builds a GameMessage from the
 * shared project data. Init also loads the stored "columns,rows" string into the two pickers and
 * draws the first preview. The noChange flag keeps the value-changed handler idle until Init has
 * set the pickers. Each edit handler raises the public IconsChanged flag, and none of the code
 * here resets it.
 */
using System;

using MELSAREL.AvgMaker.CommonUI;
using MELSAREL.AvgMaker.CommonUI.Message;
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.DataStructure.GlobalObject;
using MELSAREL.User;
using BrineLin;


namespace AvgMaker_Editor_WPF.Dialog.MessageAllInputNewControl
{
    /// <summary>
    /// MessageInputNew_Step__2.xaml 的交互逻辑
    /// </summary>
    public partial class MessageInputNew_Step_2
    {
        /// <summary>
        /// Renders the preview image. It is created in Init and re-filled by every UpdateText call.
        /// </summary>
        private GameMessage gameMsg;
        /// <summary>
        /// Stays true while the constructor and Init set the pickers, so their value-changed events
        /// neither redraw the preview nor raise IconsChanged.
        /// </summary>
        bool noChange = true;
        public bool IconsChanged = false;
        /// <summary>
        /// Sample text that is repeated and cut to fill each preview row.
        /// </summary>
        private readonly string testMsg = LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU");

        public MessageInputNew_Step_2()
        {
            InitializeComponent();
            SetNameChangeRowCheckBox.IsChecked = GlobalStaticVar.UserTR.NameChangeRow;
            UseSetOptionCheckBox.IsChecked = GlobalStaticVar.UserTR.UseSetOption;
            UseSetStoryCheckBox.IsChecked = GlobalStaticVar.UserTR.UseSetStory;
            SetStoryChangeRowCheckBox.IsChecked = GlobalStaticVar.UserTR.StoryChangeRow;
            Init();
        }
        public void Init()
        {
            // Created even when no project is loaded, in which case UpdateText returns without
            // drawing.
            gameMsg = new GameMessage(GlobalTempVar.Pdata) { IsShowWin = true };
            if (GlobalTempVar.Pdata != null)
            {
                // The default "20,2" means 20 columns and 2 rows, the same as the fallback in the
                // else branch.
                if (GlobalTempVar.Pdata.UserRm.TxtInputRowCol == null)
                    GlobalTempVar.Pdata.UserRm.TxtInputRowCol = "20,2";
                // The stored format is columns first, then rows, so "30,3" gives 30 columns and 3
                // rows; extra fields past the second are ignored.
                var ppz = GlobalTempVar.Pdata.UserRm.TxtInputRowCol.Split(',');
                if (ppz.Length >= 2)
                {
                    NumericUpDownColume.Value = Convert.ToInt32(ppz[0]);
                    NumericUpDownRow.Value = Convert.ToInt32(ppz[1]);
                }
                else
                {
                    NumericUpDownColume.Value = 20;
                    NumericUpDownRow.Value = 2;
                }
            }
            // Cleared before UpdateText so that later picker changes are handled.
            noChange = false;
            UpdateText();
        }

        private void UpdateText()
        {
            if (gameMsg == null || GlobalTempVar.Pdata == null) return;
            int colums = (int)NumericUpDownColume.Value;
            int rows = (int)NumericUpDownRow.Value;
            if (GlobalTempVar.Pdata != null)
                GlobalTempVar.Pdata.UserRm.TxtInputRowCol = colums + "," + rows;
            string oneRowString = "";
            string result = "";
            // Repeats the sample and then cuts it to the column count: with 5 columns and a
            // 3-character sample, the row grows to 6 characters and is trimmed to 5.
            while (oneRowString.Length < colums)
                oneRowString += testMsg;
            if (oneRowString.Length > colums)
                oneRowString = oneRowString.Substring(0, colums);
            // Puts rows-1 copies of the two-character sequence backslash-n between rows, so 2 rows
            // give "row\nrow".
            for (int i = 0; i < rows - 1; i++)
            {
                result += oneRowString + "\\n";
            }
            result += oneRowString;
            // The speaker label comes from a resource key, and the text colour comes from the
            // project's message font colour.
            gameMsg.SetMessage(LangClass.GetResourceByKey("DIALOG_XINGMING"), 
                GameMessageString.StringToColor(GlobalTempVar.Pdata.System.FontColor_MSG), result, "", false, false, 0, 0, true, 2);

            ImageShow.Source = gameMsg.GetTalkImgae();
        }

        private void NumericUpDown_ValueChanged(object sender, EventArgs e)
        {
            if (noChange || NumericUpDownRow == null || NumericUpDownColume == null)
                return;
            // Values outside 1 to 100 on either picker are ignored: the preview is not redrawn and
            // no change is recorded.
            if (NumericUpDownRow.Value > 100 || NumericUpDownRow.Value < 1 || NumericUpDownColume.Value > 100 || NumericUpDownColume.Value < 1)
                return;
            UpdateText();
            IconsChanged = true;
        }

        private void SetNameQuickSelectComboBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (SetNameQuickSelectComboBox.SelectedIndex > -1)
            {
                // Each item's text is split at commas. Exactly two parts fill the left and right
                // icons; any other count only raises the flag.
                var ppz = SetNameQuickSelectComboBox.SelectedItem.ToString().Split(',');
                if (ppz.Length == 2)
                {
                    SetNameLeftIcon.Text = ppz[0];
                    SetNameRightIcon.Text = ppz[1];
                }
                IconsChanged = true;
            }
            e.Handled = true;
        }

        private void SetOptionQuickSelectComboBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (SetOptionQuickSelectComboBox.SelectedIndex > -1)
            {
                var ppz = SetOptionQuickSelectComboBox.SelectedItem.ToString().Split(',');
                // Exactly three parts map to the start text, the option text and the end text.
                if (ppz.Length == 3)
                {
                    OptionStartTextBox.Text = ppz[0];
                    OptionTextBox.Text = ppz[1];
                    OptionEndTextBox.Text = ppz[2];
                }
                IconsChanged = true;
            }
            e.Handled = true;
        }

        private void SetStoryQuickSelectComboBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (SetStoryQuickSelectComboBox.SelectedIndex > -1)
            {
                var ppz = SetStoryQuickSelectComboBox.SelectedItem.ToString().Split(',');
                if (ppz.Length == 2)
                {
                    SetStoryLeftIcon.Text = ppz[0];
                    SetStoryRightIcon.Text = ppz[1];
                }
                IconsChanged = true;
            }
            e.Handled = true;
        }

        private void Icon_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            IconsChanged = true;
            e.Handled = true;
        }

        private void CheckBox_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            IconsChanged = true;
            e.Handled = true;
        }
    }
}
