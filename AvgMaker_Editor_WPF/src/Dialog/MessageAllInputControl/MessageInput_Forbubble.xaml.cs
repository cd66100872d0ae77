/*
 * Runs an editor panel that lists imported bubble message rows (OrangeMiniItem) in the dgTextIn
 * grid and lets the user set each row's speaker name, role, background, music and a shared bubble
 * layer. Assigning Listsource binds the grid, fills the bubble layer combo from the project's
 * NumberName table and recomputes IsoK, whose setter raises SetokButtton for any subscriber. Edits
 * are written straight into the row objects, and the grid is refreshed by clearing and rebinding
 * ItemsSource. Copy, paste and delete act on the grid's selected index, and rows are matched to
 * each other by Id. formatShowText2 and formatShowText wrap plain text into lines about cols units
 * wide.
 */
using AvgMaker_Editor_WPF.Root;
using ICSharpCode.SharpZipLib.Zip;
using Newtonsoft.Json;
using MELSAREL.AvgMaker.CommonUI;
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.DataStructure.GlobalObject;
using MELSAREL.AvgMaker.DataStructure.CydeZa;
using MELSAREL.AvgMaker.EventEdit.Base;
using MELSAREL.MessageBox;
using MELSAREL.User;
using BrineLin;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using RENVALOR;
using Clipboard = System.Windows.Clipboard;
using DataFormats = System.Windows.DataFormats;
using MessageBox = System.Windows.MessageBox;
using UserControl = System.Windows.Controls.UserControl;
using SymbolClass = AvgMaker_Editor_WPF.Dialog.MessageAllInputControl.MessageInput_Forbubble;

namespace AvgMaker_Editor_WPF.Dialog.MessageAllInputControl
{
    /// <summary>
    /// Bubble message import panel
    /// </summary>
    public partial class MessageInput_Forbubble : UserControl
    {
        public static List<string> SymbolOverList = new List<string> { "。", ".", "！", "!", "？", "?", "…", "~" };
        /// <summary>
        /// Opening marks; formatShowText never leaves one of these at the end of a wrapped line,
        /// and never pulls one up onto the end of a full line.
        /// </summary>
        public static List<string> SymbolStartList = new List<string> { "（", "(", "｛", "{", "【", "[", "《", "<", "〔", "〈", "“", "\"", "‘", "—" };
        public static List<string> SymbolEndList = new List<string> { "）", ")", "｝", "}", "】", "]", "》", ">", "〕", "〉", "”", "'", "’" };
        public ObservableCollection<OrangeMiniItem> listsource = new ObservableCollection<OrangeMiniItem>();
        /// <summary>
        /// Line width used by formatShowText, counted in units: a character that encodes to more
        /// than one byte under Encoding.Default counts one unit, and two single-byte characters
        /// together count one unit.
        /// </summary>
        public int cols = 29;
        public delegate void SetOkButton();

        /// <summary>
        /// Raised on every assignment to IsoK, even when the value does not change.
        /// </summary>
        public event SetOkButton SetokButtton;

        string copyText;
        /// <summary>
        /// Pre-tag
        /// </summary>
        int PreTag = 0;
        bool EditnameOrNOt = false;
        bool EditStoryName = false;
        string copyColName = "";
        /// <summary>
        /// Row remembered by Copy_Click, kept by reference, so edits made to that row after copying
        /// still show in what is later pasted.
        /// </summary>
        OrangeMiniItem TempPersonSetting = null;
        /// <summary>
        /// Whether the initialization is completed
        /// </summary>
        bool isInit = false;
        string preValue = "";

        public MessageInput_Forbubble()
        {
            InitializeComponent();
        }

        private void DataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
           
        }
        /// <summary>
        /// Maps bubble layer numbers (keys 3 to 22) to display names; built or taken over from the
        /// project's NumberName table in InitBubbleNumber.
        /// </summary>
        Hashtable NameHash;
        public List<ItemEx> nameList = new List<ItemEx>();
        List<string> Rolelist = new List<string>();

        /// <summary>
        /// Set background picture and background music
        /// </summary>
        /// <param name="name"></param>
        /// <param name="id"></param>
        /// <param name="isBgm"></param>
        private void setValue(string name, int id , bool isBgm=false)
        {
            // With no selected cell the call does nothing, even though the target row is found by
            // id and not by the selection.
            if (dgTextIn.SelectedCells == null || dgTextIn.SelectedCells.Count == 0)
            {
                return;
            }
            string showFileName = FileClass.GetSubFileName(name, GlobalTempVar.ProjectPath);
            // This cast requires ItemsSource to be a collection of OrangeMiniItem.
            IEnumerable<OrangeMiniItem> nameList = (IEnumerable<OrangeMiniItem>)(dgTextIn.ItemsSource);
            bool isbgChanged = false;
            // The row whose Id matches gets the file. For a background, the rows after it also get
            // the new display name, until a row that sets its own background is reached. Example:
            // Ids 1 to 4, id 2, row 4 has IsSetBackgroud: row 2 gets Background and BgShow, row 3
            // gets only BgShow, and the loop stops at row 4.
            foreach (OrangeMiniItem item in nameList)
            {
               
                  if (item.Id == id)
                  {
                      if (isBgm)
                      {
                          // Stores the path relative to the project's Audio\BGM folder by removing
                          // that prefix; BGM is set on the matching row only, and the loop ends
                          // there.
                          item.BGM = name.Replace(GlobalTempVar.ProjectPath + "\\Audio\\BGM\\", "");
                          item.BgmShow = showFileName;
                          break;
                      }
                      item.BgShow = showFileName;
                      // Background is stored relative to Graphics\Background, while BgShow holds
                      // the shorter name from FileClass.GetSubFileName.
                      item.Background = name.Replace(GlobalTempVar.ProjectPath + "\\Graphics\\Background\\", "");
                      isbgChanged = true;
                  }
                  else if (isbgChanged)
                  {
                      //如果有设置背景  则退出循环
                      if (item.IsSetBackgroud)
                      {
                          break;
                      }
                      item.BgShow = showFileName;
                  }

            }
            // The rows raise no change notifications. Clearing and
            // rebinding ItemsSource forces the grid to redraw the edited values.
            dgTextIn.ItemsSource = null;
            dgTextIn.ItemsSource = nameList;
        }

        /// <summary>
        /// Get total
        /// </summary>
        public void GetTotolShow()
        {
            int index = 0;
            // With no list, the label keeps its previous text.
            if (listsource == null)
            {
                return;
            }
            foreach (var line in listsource)
            {
                // A row counts as the start of a story when its StroyName is not empty; the label
                // shows that count and the total row count, joined with localized resource text.
                if (!string.IsNullOrEmpty(line.StroyName))
                {
                    index++;
                }
            }

            lblCount.Content = LangClass.GetResourceByKey("MENU_GONG") + index.ToString() + LangClass.GetResourceByKey("MENU_GEJUQING") + "，" + listsource.Count.ToString() + LangClass.GetResourceByKey("MENU_HANGFENXIDUAN");
        }

        private void dgTextIn_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {

        }
        private void DataGrid_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {

        }

        /// <summary>
        /// format text by the rules
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>

        string formatShowText2(string text)
        {
            string text2 = "";
            // A triple CRLF separates paragraphs. Each paragraph is wrapped on its own, and its
            // existing double CRLF breaks are removed first, so text that was wrapped before is
            // wrapped again from scratch.
            var textRow = System.Text.RegularExpressions.Regex.Split(text, "\r\n\r\n\r\n");
            for (int i = 0; i < textRow.Length; i++)
            {
                if (textRow[i].Length != 0)
                {
                    // Empty paragraphs are dropped. Example: "AB" + triple CRLF + triple CRLF +
                    // "CD" splits into "AB", "", "CD" and is rebuilt with a single separator
                    // between AB and CD.
                    text2 = text2 + formatShowText(textRow[i].Replace("\r\n\r\n", "")) + "\r\n\r\n\r\n";
                }
            }
            if (text2.LastIndexOf("\r\n\r\n\r\n") != -1)
            {
                // Removes the separator appended after the last paragraph; 6 is the length of a
                // triple CRLF.
                text2 = text2.Remove(text2.LastIndexOf("\r\n\r\n\r\n"), 6);
            }
            return text2;
        }
        public string formatShowText(string text)
        {
            int textLength = 0;
            int simpleTextLength = 0;
            string text2 = "";
            while (text.Length > 0)
            {
                // Takes one UTF-16 char at a time from the front of the remaining text; the char
                // is removed at the end of the loop body, or at once on the early break path
                // below.
                string ch = text.Substring(0, 1);
                var valueObject = System.Text.Encoding.Default.GetBytes(ch);
                if (valueObject != null)
                {
                    if (valueObject.Length > 1)
                    {
                        textLength++;
                    }
                    else
                    {
                        // Single-byte characters build up in simpleTextLength, and every second
                        // one adds one unit to textLength.
                        simpleTextLength++;
                    }
                    if (simpleTextLength == 2)
                    {
                        textLength++;
                        simpleTextLength = 0;
                    }
                    // Once the line is one unit short of cols, an opening mark starts a new line
                    // instead of ending this one. The break goes before the mark, and the count
                    // restarts at 0. The continue skips the removal at the loop's end, so only one
                    // char is consumed.
                    if (textLength >= cols - 1 && char.IsPunctuation(ch, 0) && SymbolClass.SymbolStartList.IndexOf(ch) != -1)
                    {
                        text2 = text2 + "\r\n\r\n" + ch;
                        textLength = 0;
                        text = text.Remove(0, 1);
                        continue;
                    }
                    else
                    {
                        text2 = text2 + ch;
                        // The line is full. Punctuation that directly follows and is not an
                        // opening mark (for example a comma or closing quote) is pulled onto this
                        // line, so a new line never starts with it. It is removed at index 1,
                        // because index 0 is the current char, which is removed at the loop's end.
                        if (textLength >= cols)
                        {
                            if (text.Length > 1)
                            {
                                string tempStr = text.Substring(1, 1);
                                while (char.IsPunctuation(tempStr, 0) && SymbolClass.SymbolStartList.IndexOf(tempStr) == -1)
                                {
                                    text2 += tempStr;
                                    text = text.Remove(1, 1);
                                    if (text.Length <= 1)
                                    {
                                        break;
                                    }
                                    tempStr = text.Substring(1, 1);
                                }
                            }
                            // The break is added only when more than two chars remain, counting
                            // the current one, so a line that is one char short does not produce a
                            // near-empty last line.
                            if (text.Length > 2)
                            {
                                text2 += "\r\n\r\n";
                            }
                            textLength = 0;
                        }
                        else if (textLength >= cols - 1 && text.Length > 1)
                        {
                            string tempStr = text.Substring(0, 1);
                            if (text.Length != 1 && char.IsPunctuation(tempStr, 0) && SymbolClass.SymbolStartList.IndexOf(tempStr) != -1)
                            {
                                if (text.Length > 3)
                                {
                                    text2 += "\r\n\r\n";
                                }
                                textLength = 0;
                            }
                        }
                    }
                }
                text = text.Remove(0, 1);
            }
            if (text2.LastIndexOf("\r\n\r\n") != -1 && (text2.Length - text2.LastIndexOf("\r\n\r\n") - 2) <= 1)
            {
                text2 = text2.Remove(text2.LastIndexOf("\r\n\r\n"), 2);
            }
            return text2;
        }

       

        private void Copy_Click(object sender, RoutedEventArgs e)
        {
            // Index 0 is excluded, so the first row cannot be copied this way.
            if (dgTextIn.SelectedIndex > 0)
            {
                TempPersonSetting = Listsource[dgTextIn.SelectedIndex];
            }
        }

        private void CommandPaste_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = canPaste();
        }

        private void CommandPaste_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                //Row copy paste
                if (Listsource != null && Listsource.Count > 0 && dgTextIn.SelectedIndex > 0 && TempPersonSetting != null)
                {
                    // The pasted row is a copy with a number of its own, so editing one row
                    // leaves the other as it was.
                    OrangeMiniItem pasted = (OrangeMiniItem)ProjectClass.DeepCopy(TempPersonSetting);
                    // The new Id is one above the largest existing Id, so it is unique among the
                    // rows; Ids 1, 2 and 5 give 6. Insert places the copy before the selected row,
                    // so it can never go above row 0.
                    pasted.Id = Listsource.Max(t => t.Id) + 1;
                    Listsource.Insert(dgTextIn.SelectedIndex, pasted);
                }
            }
            catch
            {

            }
        }
        private bool canPaste()
        {
            if (TempPersonSetting != null) return true;
            else return false;
        }

        private void DeleteRow_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new MessageBoxEx(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), LangClass.GetResourceByKey("COMMON_YOUQINGTISHI"), LangClass.GetResourceByKey("DIALOG_QUEDINGSHANCHU"), MELSARELMessageBoxIcon.Question, MELSARELMessageBoxButtons.YesNo);
            // The row is removed only after the user confirms in the modal dialog.
            dialog.ShowDialog();
            if (dialog.IsOk)
            {
                //Row Delete
                if (Listsource != null && dgTextIn.SelectedIndex >= 0 && dgTextIn.SelectedIndex < Listsource.Count)
                {
                    Listsource.RemoveAt(dgTextIn.SelectedIndex);
                    dgTextIn.ItemsSource = null;
                    dgTextIn.ItemsSource = Listsource;
                    GetTotolShow();
                }
            }
        }

        public ObservableCollection<OrangeMiniItem> Listsource
        {
            get
            {
                return listsource;
            }
            set
            {
                // Order matters: the grid is bound first, then the bubble layer combo is filled,
                // then IsoK is recomputed, which raises SetokButtton.
                listsource = value;
                dgTextIn.ItemsSource = listsource;
                InitBubbleNumber();
                IsoK = CheckcanImport();
            }
        }

        /// <summary>
        /// Items for com_numberlist; InitBubbleNumber appends to this list and does not clear it.
        /// </summary>
        List<Bubblelayer> bubblenumber = new List<Bubblelayer>();

        bool isoK = false;

        public bool IsoK
        {
            get
            {
                return isoK;
            }
            set
            {
                isoK = value;
                if (SetokButtton != null)
                {
                    SetokButtton();
                }
            }
        }

        /// <summary>
        /// Initialize the bubble comboBox
        /// </summary>
        private void InitBubbleNumber()
        {
            // The project table is created when absent, so the code below can rely on it.
            if (GlobalTempVar.Pdata.UserRm.NumberName == null)
            {
                GlobalTempVar.Pdata.UserRm.NumberName = new Hashtable();
            }
            //Count to 20
            if (GlobalTempVar.Pdata.UserRm.NumberName.Count != 20)
            {
                // When the stored table does not hold exactly 20 entries, a new one with keys 3 to
                // 22 is built. Each stored key k moves to k + 2, and the table then replaces the
                // stored one. Example: a stored {1: "Main"} becomes NameHash[3] = "Main"; a stored
                // key 21 would map to 23, which is not present, and is dropped.
                if (NameHash == null)
                {
                    NameHash = new Hashtable();
                }
                for (int n = 3; n < 23; n++)
                {
                    NameHash.Add(n, "");
                }
                if (GlobalTempVar.Pdata.UserRm.NumberName != null)
                {
                    foreach (DictionaryEntry de in GlobalTempVar.Pdata.UserRm.NumberName)
                    {

                        if (NameHash.ContainsKey(Convert.ToInt32(de.Key) + 2))
                        {
                            NameHash[Convert.ToInt32(de.Key) + 2] = de.Value;
                        }
                    }
                    GlobalTempVar.Pdata.UserRm.NumberName = NameHash;
                }
            }
            else
            {
                NameHash = GlobalTempVar.Pdata.UserRm.NumberName;
            }

            // One combo entry per key. A blank name falls back to the key's number as text, so
            // every entry shows something.
            foreach (DictionaryEntry de in NameHash)
            {
                Bubblelayer bl = new Bubblelayer();
                bl.Id = Convert.ToInt32(de.Key);
                if (de.Value.ToString().Length > 0)
                {
                    bl.Name = de.Value.ToString();
                }
                else
                {
                    bl.Name = de.Key.ToString();
                }
                bubblenumber.Add(bl);
            }
            //Turn upside down number
            bubblenumber.Reverse();
            com_numberlist.ItemsSource = bubblenumber;
            com_numberlist.DisplayMemberPath = "Name";
            // Selects the first entry after reversal as the default layer.
            com_numberlist.SelectedIndex = 0;
        }

        /// <summary>
        /// Rebinding only name
        /// </summary>
        public void BindName()
        {
            isInit = true;
            isInit = false;
        }

        /// <summary>
        /// Setting project role
        /// </summary>
        private void InitRolist()
        {
            // Collects each project person's non-empty name; the list is appended to and not
            // cleared first.
            if (GlobalTempVar.Pdata.System.PersonList != null && GlobalTempVar.Pdata.System.PersonList.Count > 0)
            {
                foreach (var item in GlobalTempVar.Pdata.System.PersonList)
                {
                    if (item.Name.Length > 0)
                    {
                        Rolelist.Add(item.Name);
                    }
                }
            }
        }

        /// <summary>
        ///Name combo box change
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Returns while isInit is set, so no row is renamed while the name list is being
            // rebound, and returns when nothing is chosen in cbName.
            if (isInit == true || cbName.SelectedItem == null) return;
            // This cast requires ItemsSource to be a collection of OrangeMiniItem. Only the first row
            // whose Id matches the selected row is renamed.
            IEnumerable<OrangeMiniItem> nameList = (IEnumerable<OrangeMiniItem>)(dgTextIn.ItemsSource);
            try
            {
                foreach (OrangeMiniItem item in nameList)
                {
                    if (dgTextIn.SelectedItem != null && ((OrangeMiniItem)dgTextIn.SelectedItem).Id == item.Id)
                    {
                        // The row takes the ToString() text of the chosen combo item as its name.
                        item.Name = cbName.SelectedItem.ToString();
                        break;
                    }
                }
            }
            catch (Exception)
            {

            }
            // Rebinding makes the grid show the changed name, because the rows raise no change
            // notifications.
            dgTextIn.ItemsSource = null;
            dgTextIn.ItemsSource = nameList;
        }
        /// <summary>
        /// Check if the name can be imported completely
        /// </summary>
        /// <returns></returns>
        bool CheckcanImport()
        {

            // Returns false at the first row with an empty RoleName; a null or empty list counts
            // as importable.
            if (Listsource != null)
            {
                foreach (var item in Listsource )
                {
                    if (item.RoleName.Length <= 0)
                    {
                        return false;
                    }
                }
            }

            return true;
        }
        private void com_ts_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Throws when no row is selected; the catch below swallows that, so the combo
                // change then has no effect.
                int index = ((OrangeMiniItem)dgTextIn.SelectedItem).Id;

                string lastName = "";
                MELSAREL.AvgMaker.DataStructure.CydeZa.GameSystemData.PersonSetting person = null;
                if (e.AddedItems.Count > 0)
                {
                    person = (MELSAREL.AvgMaker.DataStructure.CydeZa.GameSystemData.PersonSetting)e.AddedItems[0];
                }
                if (person==null)
                {
                    return;
                }
              

                // Only the first row with the selected Id takes the person's name as its RoleName.
                // If that row has no speaker name yet, the person's name is used as the name too.
                foreach (OrangeMiniItem item in Listsource)
                {
                    //Find the currently selected single or multiple
                    if (item.Id == index && e.AddedItems.Count > 0)
                    {
                        item.RoleName = person.Name;
                        if (item.Name.Length == 0)
                        {
                            item.Name = person.Name;
                        }
                        lastName = item.Name;
                        break;
                    }
                }

                //All role names in the same group update role name

                foreach (OrangeMiniItem item in Listsource)
                {
                    //Updated only when the name is not empty
                    if (lastName.Length <= 0) break;
                    // Every row with the same speaker name gets the same role. Example: rows named
                    // "Amy", "Amy" and "Ben"; choosing person P on the first sets RoleName to P's
                    // name on both Amy rows and leaves Ben unchanged.
                    if (item.Name == lastName)
                    {
                        item.RoleName = person.Name;
                    }
                }
                dgTextIn.ItemsSource = null;
                dgTextIn.ItemsSource = Listsource;
                // A role assignment can complete the import check, so IsoK is recomputed here and
                // SetokButtton is raised.
                IsoK = CheckcanImport();
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// Holds the Id of the chosen Bubblelayer, which is a NameHash key from 3 to 22.
        /// </summary>
        public int Bubbellayer { get; set; }

        private void com_numberlist_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            if (com_numberlist.SelectedItem != null)
            {
                Bubblelayer bl = (Bubblelayer)(com_numberlist.SelectedItem);
                // The key is stored as it is, without the offset that ConvertBubbleID applies.
                Bubbellayer = bl.Id;
            }
        }
    }

    /// <summary>
    /// Binding id storage number
    /// </summary>
    public class ConvertBubbleID : IValueConverter
    {
        public object Convert(object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            // Shifts a layer key down by 3 for display, so key 3 shows as 0 and key 22 as 19. The
            // value must be a boxed int, or the cast throws.
            return (int)(value) - 3;
        }

        public object ConvertBack(object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            // Reverses Convert by adding 3, so 0 maps back to key 3.
            return (int)(value) + 3;
        }
    }

    //For comboBox
    public class Bubblelayer
    {
        int id;

        /// <summary>
        /// The NameHash key that this combo entry stands for.
        /// </summary>
        public int Id
        {
            get { return id; }
            set { id = value; }
        }
        string name;

        /// <summary>
        /// The text shown in com_numberlist through DisplayMemberPath; it is the stored name or,
        /// when that is blank, the key as text.
        /// </summary>
        public string Name
        {
            get { return name; }
            set { name = value; }
        }
    }
}
