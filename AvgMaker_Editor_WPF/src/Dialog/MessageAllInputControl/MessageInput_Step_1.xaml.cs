using System.Collections.Generic;
using System.Text;
using System.Windows.Controls;
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.User;

namespace AvgMaker_Editor_WPF.Dialog.MessageAllInputControl
{
    /// <summary>
    /// Text import, second page: the script split into lines, each with its story, speaker, text,
    /// background and music, to be checked and corrected before the events are made.
    /// </summary>
    public partial class MessageInput_Step_1 : UserControl
    {
        /// <summary>
        /// Characters per line of the dialogue box; a wide character counts one, a narrow one half.
        /// </summary>
        public int cols = 20;

        /// <summary>
        /// The speakers of the script, offered for the selected line.
        /// </summary>
        public List<ItemEx> nameList = new List<ItemEx>();

        public MessageInput_Step_1()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Breaks one paragraph into lines of at most cols characters, joined by a blank line
        /// ("\r\n\r\n", the mark MessageAllInput counts rows by). Punctuation that does not open a
        /// phrase stays at the end of the full line, and an opening mark does not end a line.
        /// </summary>
        public string formatShowText(string text)
        {
            List<string> lines = new List<string>();
            string line = "";
            int width = 0;
            foreach (char c in text)
            {
                string ch = c.ToString();
                int w = CharWidth(ch);
                bool closing = char.IsPunctuation(c) && MessageInput_Forbubble.SymbolStartList.IndexOf(ch) == -1;
                if (width + w > cols * 2 && line.Length > 0 && !closing)
                {
                    string carry = "";
                    string last = line.Substring(line.Length - 1);
                    if (line.Length > 1 && MessageInput_Forbubble.SymbolStartList.IndexOf(last) != -1)
                    {
                        carry = last;
                        line = line.Substring(0, line.Length - 1);
                    }
                    lines.Add(line);
                    line = carry;
                    width = carry.Length > 0 ? CharWidth(carry) : 0;
                }
                line += ch;
                width += w;
            }
            if (line.Length > 0)
                lines.Add(line);
            return string.Join("\r\n\r\n", lines);
        }

        /// <summary>
        /// Width in half characters, counted as MessageAllInput.GetTextLength does.
        /// </summary>
        private static int CharWidth(string ch)
        {
            return Encoding.Default.GetBytes(ch).Length > 1 ? 2 : 1;
        }

        /// <summary>
        /// Shows how many stories and lines the script has.
        /// </summary>
        public void GetTotolShow()
        {
            List<OrangeMiniItem> items = dgTextIn.ItemsSource as List<OrangeMiniItem>;
            if (items == null)
            {
                lblCount.Content = "";
                return;
            }
            int stories = 0;
            foreach (OrangeMiniItem item in items)
            {
                if (!string.IsNullOrEmpty(item.StroyName))
                    stories++;
            }
            lblCount.Content = LangClass.GetResourceByKey("MENU_GONG") + stories + LangClass.GetResourceByKey("MENU_GEJUQING") + "，" + items.Count + LangClass.GetResourceByKey("MENU_HANGFENXIDUAN");
        }

        /// <summary>
        /// Offers the speakers in nameList again.
        /// </summary>
        public void BindName()
        {
            cbName.ItemsSource = null;
            cbName.ItemsSource = nameList;
        }

        /// <summary>
        /// The chosen speaker becomes the speaker of the selected line.
        /// </summary>
        private void cbName_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            OrangeMiniItem item = dgTextIn.SelectedItem as OrangeMiniItem;
            ItemEx name = cbName.SelectedItem as ItemEx;
            if (item == null || name == null)
                return;
            item.Name = name.Name;
            dgTextIn.CommitEdit(DataGridEditingUnit.Row, true);
            dgTextIn.Items.Refresh();
        }
    }
}
