/*
 * Fills StoryTextBox with story text, either by importing a .txt, .doc or .docx file or by
 * pasting, and backs a copy and select-all context menu. For a text file, GetEncoding opens it and
 * GetType reads every byte. GetType picks UTF-8 when IsUTF8Bytes accepts the bytes or a UTF-8 byte
 * order mark is present, UTF-16 on the matching marks, and the system default otherwise. Word
 * files are read through Spire.Doc. Imported text is appended after any existing text, and a read
 * failure shows a message box instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Spire.Doc;
using System.IO;
using Microsoft.Win32;
using MELSAREL.MessageBox;
using MELSAREL.AvgMaker.DataStructure;

namespace AvgMaker_Editor_WPF.Dialog.MessageAllInputNewControl
{
    /// <summary>
    /// MessageInputNew_Step_1.xaml 的交互逻辑
    /// </summary>
    public partial class MessageInputNew_Step_1
    {
        public MessageInputNew_Step_1()
        {
            InitializeComponent();

        }


        /// <summary>
        /// 获取txt文件编码格式
        /// </summary>
        private Encoding GetEncoding(string fileName)
        {
            FileStream fillfileName = File.Open(fileName, FileMode.Open, FileAccess.Read);
            Encoding type = GetType(fillfileName);
            fillfileName.Close();
            return type;
        }

        /// <summary>
        /// 获取流的编码格式
        /// </summary>
        private Encoding GetType(FileStream fs)
        {
            Encoding reVal = Encoding.Default;
            BinaryReader r = new BinaryReader(fs, Encoding.Default);
            int i;
            // The whole file goes into memory; if its length doesn't fit in an int, TryParse
            // leaves i at 0 and nothing is read.
            int.TryParse(fs.Length.ToString(), out i);
            byte[] ss = r.ReadBytes(i);
            // The UTF-8 scan runs first, so ASCII or any valid UTF-8 content counts as UTF-8 even
            // without the EF BB BF mark; the byte order mark checks only run when the scan fails,
            // and they index the first three bytes.
            if (IsUTF8Bytes(ss) || (ss[0] == 0xEF && ss[1] == 0xBB && ss[2] == 0xBF))
            {
                reVal = Encoding.UTF8;
            }
            else if (ss[0] == 0xFE && ss[1] == 0xFF && ss[2] == 0x00)
            {
                reVal = Encoding.BigEndianUnicode;
            }
            else if (ss[0] == 0xFF && ss[1] == 0xFE && ss[2] == 0x41)
            {
                reVal = Encoding.Unicode;
            }
            r.Close();
            return reVal;
        }

        /// <summary>
        /// 是否UTF8
        /// </summary>    
        private bool IsUTF8Bytes(byte[] data)
        {
            // A value of 1 means the next byte starts a new character; a larger value is the
            // number of continuation bytes still expected plus one.
            int charByteCounter = 1;
            byte curByte;
            for (int i = 0; i < data.Length; i++)
            {
                curByte = data[i];
                if (charByteCounter == 1)
                {
                    if (curByte >= 0x80)
                    {
                        // Counts the leading 1 bits of a lead byte, truncating to 8 bits after
                        // each shift: 0xE4 becomes 0xC8 (counter 2), then 0x90 (counter 3), then
                        // 0x20, which stops the loop, so two continuation bytes must follow.
                        while (((curByte <<= 1) & 0x80) != 0)
                        {
                            charByteCounter++;
                        }

                        // A lone continuation byte such as 0x80 shifts to 0x00 and leaves the
                        // counter at 1, so it is rejected, as is a lead byte with more than six
                        // leading bits.
                        if (charByteCounter == 1 || charByteCounter > 6)
                        {
                            return false;
                        }
                    }
                }
                else
                {
                    if ((curByte & 0xC0) != 0x80)
                    {
                        return false;
                    }
                    charByteCounter--;
                }
            }
            // Data ending partway through a multi-byte character throws rather than returning
            // false; ImportButton_Click catches it and shows its error dialog. ASCII data,
            // including an empty array, returns true.
            if (charByteCounter > 1)
            {
                throw new Exception("非预期的byte格式");
            }
            return true;
        }



        #region 按钮事件
        /// <summary>
        /// 导入文案按钮
        /// </summary>
        private void ImportButton_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog win = new OpenFileDialog()
            {
                Filter = "橙光文档|*.doc;*.docx;*.txt",
                CheckFileExists = true,
            };
            if (win.ShowDialog().Value)
            {
                // The extension is compared exactly, so a name ending in .TXT matches neither
                // branch and imports nothing.
                string extension = Path.GetExtension(win.SafeFileName);
                System.Text.StringBuilder builder = new StringBuilder();
                try
                {
                    if (extension == ".txt")
                    {
                        using (StreamReader sr = new StreamReader(win.FileName, this.GetEncoding(win.FileName)))
                        {
                            // Every line is re-terminated with \r\n, whatever line endings the
                            // file used.
                            while (sr.Peek() > 0)
                            {
                                string str = sr.ReadLine();
                                builder.Append(str + "\r\n");
                            }
                        }
                    }
                    else if (extension == ".doc" || extension == ".docx")
                    {
                        using (Document doc = new Document())
                        {
                            doc.LoadFromFile(win.FileName);

                            builder.Append(doc.GetText());

                            // Spire.Doc's extracted text loses its first 71 characters; shorter
                            // text makes Remove throw, which the catch below reports.
                            builder.Remove(0, 71);
                        }
                    }
                }
                catch
                {
                    // The Yes/No answer is not read: the handler returns either way, leaving the
                    // text box unchanged and e.Handled unset.
                    MessageBoxEx TipDialog = new MessageBoxEx(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"),
                        LangClass.GetResourceByKey("COMMON_YOUQINGTISHI"),
                        "导入文本出现错误，再试一下？",
                        MELSARELMessageBoxIcon.Information,
                        MELSARELMessageBoxButtons.YesNo,
                        false,
                        "",
                        "",
                        "",
                        false,
                        false);

                    TipDialog.ShowDialog();

                    return;
                }
                // An empty import changes nothing; otherwise the new text is appended, separated
                // from existing text by \r\n.
                if (builder.Length > 0)
                {
                    if (StoryTextBox.Text.Length == 0)
                    {
                        StoryTextBox.Text = builder.ToString();
                    }
                    else
                    {
                        StoryTextBox.Text += "\r\n" + builder.ToString();
                    }
                }
            }
            e.Handled = true;
        }
        #endregion

        #region 右键菜单
        /// <summary>
        /// 复制文本
        /// </summary>
        private void Copy_Click(object sender, RoutedEventArgs e)
        {
            if (StoryTextBox.SelectedText == "")
            {
                return;
            }
            Clipboard.SetDataObject(StoryTextBox.SelectedText);
            e.Handled = true;
        }

        /// <summary>
        /// 全选按钮
        /// </summary>
        private void SelectAllItem_Click(object sender, RoutedEventArgs e)
        {
            StoryTextBox.SelectAll();

            e.Handled = true;
        }
        #endregion

        #region 直接按键调用的按钮
        /// <summary>
        /// 粘贴按钮
        /// </summary>
        private void CommandPaste_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Paste is enabled only while the clipboard holds text, which stops being true once
            // CommandPaste_Executed clears it.
            if (Clipboard.GetDataObject().GetDataPresent(DataFormats.Text))
            {
                e.CanExecute = true;
            }
            else
            {
                e.CanExecute = false;
            }
        }
        /// <summary>
        /// 粘贴按钮
        /// </summary>
        private void CommandPaste_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            IDataObject iData = Clipboard.GetDataObject();
            // With no selection the text is inserted by rebuilding Text, which loses the caret, so
            // the old position is saved first: caret at 5 plus pasted "abc" leaves the caret at 8.
            if (StoryTextBox.SelectedText.Length == 0)
            {
                int insertPlace = StoryTextBox.SelectionStart;

                string str = iData.GetData(DataFormats.Text).ToString();

                StoryTextBox.Text = StoryTextBox.Text.Insert(StoryTextBox.SelectionStart, str);

                StoryTextBox.SelectionStart = insertPlace + str.Length;
            }
            else
            {
                StoryTextBox.SelectedText = iData.GetData(DataFormats.Text).ToString();
            }

            // The clipboard is emptied after every paste, so copied text can be pasted only once.
            Clipboard.Clear();
        }
        #endregion
    }
}
