/*
 * Collects a title, a message and two numeric contact fields, validates them, and sends them
 * through WebClass.UpFeedBack along with the tool version and the current time. The Loaded handler
 * fills the title and content boxes with gray localized placeholder text. The focus handlers clear
 * that text when a box is entered and restore it when the box is left empty. btnOk_Click relies on
 * the same placeholder state to tell untouched content from real input. Two text links open web
 * pages through WebClass.JumpTo6RWeb.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using MELSAREL.AvgMaker.DataStructure.GlobalObject;
using MELSAREL.MessageBox;
using MELSAREL.AvgMaker.CommonUI;
using MELSAREL.AvgMaker.CommonUI.Root;
using MELSAREL.AvgMaker.DataStructure;
using BrineLin;
using JalsaRia;
using System.Windows.Media;

namespace AvgMaker_Editor_WPF.Dialog
{
    /// <summary>
    /// FeedBackWin
    /// </summary>
    public partial class FeedBackWin : BaseWindow
    {
        public FeedBackWin()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Runs after the window has loaded, so the named controls exist; the gray brush set here
        /// is what the focus handlers test later to recognise placeholder text.
        /// </summary>
        private void BaseWindow_Loaded(object sender, RoutedEventArgs e)
        {
            LblTitle = LangClass.GetResourceByKey("DIALOG_FANKUIXINXI");
            tbTitle.Text = LangClass.GetResourceByKey("DIALOG_QINGSHURU");
            tbTitle.Foreground = Brushes.Gray;
            tbContent.Text = LangClass.GetResourceByKey("DIALOG_GANXIEJIANYI");
            tbContent.Foreground = Brushes.Gray;
        }
        /// <summary>
        /// Clears the box only when both the placeholder text and the gray colour match, so a title
        /// the user typed that happens to equal the placeholder, shown in black, is kept.
        /// </summary>
        private void tbTitle_GotFocus(object sender, RoutedEventArgs e)
        {
            if (tbTitle.Text == LangClass.GetResourceByKey("DIALOG_QINGSHURU") && tbTitle.Foreground == Brushes.Gray)            
            {
                tbTitle.Text = "";
                tbTitle.Foreground = Brushes.Black;
            }
        }
        /// <summary>
        /// Restores the placeholder only for a box that is empty and black, meaning one the user
        /// entered and cleared; whitespace-only text counts as input and stays.
        /// </summary>
        private void tbTitle_LostFocus(object sender, RoutedEventArgs e)
        {
            if (tbTitle.Text == "" && tbTitle.Foreground == Brushes.Black)
            {
                tbTitle.Text = LangClass.GetResourceByKey("DIALOG_QINGSHURU");
                tbTitle.Foreground = Brushes.Gray;
            }
        }

        /// <summary>
        /// Same placeholder swap as the title box, using the content placeholder resource.
        /// </summary>
        private void tbContent_GotFocus(object sender, RoutedEventArgs e)
        {
            if (tbContent.Text == LangClass.GetResourceByKey("DIALOG_GANXIEJIANYI") && tbContent.Foreground == Brushes.Gray)
            {
                tbContent.Text = "";
                tbContent.Foreground = Brushes.Black;
            }
        }
        private void tbContent_LostFocus(object sender, RoutedEventArgs e)
        {
            if (tbContent.Text == "" && tbContent.Foreground == Brushes.Black)
            {
                tbContent.Text = LangClass.GetResourceByKey("DIALOG_GANXIEJIANYI");
                tbContent.Foreground = Brushes.Gray;
            }
        }

        /// <summary>
        /// The checks run in order, and the first failure shows a message box and returns with the
        /// dialog still open; only a successful upload reaches Close.
        /// </summary>
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // Matches only strings of ASCII digits; it would also match an empty string, but each
            // field is tested only after it has been found non-empty.
            System.Text.RegularExpressions.Regex reg = new System.Text.RegularExpressions.Regex(@"^[0-9]*$"); 
            // Rejects untouched content, meaning empty or still equal to the placeholder.
            // Whitespace-only content passes here and is caught by the trimmed check further down.
            if (tbContent.Text.ToString()=="" || tbContent.Text.ToString() == LangClass.GetResourceByKey("DIALOG_GANXIEJIANYI"))
            {
                MELSARELMessageBox.Show(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), LangClass.GetResourceByKey("COMMON_YOUQINGTISHI"), LangClass.GetResourceByKey("DIALOG_FANKUIBUWEIKONG"), 1, 3, false, "", "", "");
                return;
            }
            // At least one of the two contact fields must be non-empty after trimming; either one
            // alone is enough.
            if (tbQQ.Text.Trim().ToString() == "" && tbTel.Text.Trim().ToString()=="") {
                MELSARELMessageBox.Show(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), LangClass.GetResourceByKey("COMMON_YOUQINGTISHI"), LangClass.GetResourceByKey("DIALOG_LIUXIALIANXIFANGSHI"), 1, 3, false, "", "", "");
                return;
            }

            if (tbQQ.Text.Trim().ToString() != "")
            {
                if (!reg.IsMatch(tbQQ.Text.Trim().ToString()))
                {
                    MELSARELMessageBox.Show(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), LangClass.GetResourceByKey("COMMON_YOUQINGTISHI"), LangClass.GetResourceByKey("DIALOG_LIANXIFANGSHISHUZI"), 1, 3, false, "", "", "");
                    return;
                }
                // The trimmed length must lie between 5 and 20 inclusive, so "1234" is rejected
                // and "12345" is accepted.
                if (tbQQ.Text.Trim().ToString().Length < 5 || tbQQ.Text.Trim().ToString().Length > 20)
                {
                    MELSARELMessageBox.Show(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), LangClass.GetResourceByKey("COMMON_YOUQINGTISHI"), LangClass.GetResourceByKey("DIALOG_QUERENQQCHANGDU"), 1, 3, false, "", "", "");
                    return;
                }
            }
            if (tbTel.Text.Trim().ToString() != "")
            {
                if (!reg.IsMatch(tbTel.Text.Trim().ToString()))
                {
                    MELSARELMessageBox.Show(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), LangClass.GetResourceByKey("COMMON_YOUQINGTISHI"), LangClass.GetResourceByKey("DIALOG_LIANXIFANGSHISHUZI"), 1, 3, false, "", "", "");
                    return;
                }
                // Same digit and 5-to-20 length rules as tbQQ, with its own message key for the
                // length error.
                if (tbTel.Text.Trim().ToString().Length < 5 || tbTel.Text.Trim().ToString().Length > 20)
                {
                    MELSARELMessageBox.Show(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), LangClass.GetResourceByKey("COMMON_YOUQINGTISHI"), LangClass.GetResourceByKey("DIALOG_QUERENMAILCHANGDU"), 1, 3, false, "", "", "");
                    return;
                }
            }
            // Catches content made only of whitespace, for example "   ", which passed the
            // untrimmed check above.
            if (tbContent.Text.Trim().ToString() == "")
            {
                MELSARELMessageBox.Show(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), LangClass.GetResourceByKey("COMMON_YOUQINGTISHI"), LangClass.GetResourceByKey("DIALOG_NEIRONGBUWEIKONG"), 1, 3, false, "", "", "");
                return;
            }
            // All fields are trimmed before sending, and the title is sent as it stands, so an
            // untouched title goes out as the placeholder text. A false result keeps the dialog
            // open so the user can retry.
            if (WebClass.UpFeedBack(tbTitle.Text.Trim(), tbContent.Text.Trim(), tbQQ.Text.Trim(),tbTel.Text.Trim(),GlobalTempVar.ToolVersion,DateTime.Now, null))
            {
                MELSARELMessageBox.Show(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), LangClass.GetResourceByKey("COMMON_YOUQINGTISHI"), LangClass.GetResourceByKey("DIALOG_XIEXIEFANKUI"), 1, 3, false, "", "", "");
            }
            else
            {
                MELSARELMessageBox.Show(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), LangClass.GetResourceByKey("COMMON_YOUQINGTISHI"), LangClass.GetResourceByKey("DIALOG_WUANGLUOYICHANG"), 1, 3, false, "", "", "");
                return;
            }
            this.Close();
        }
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Passes this window's native handle and code 54 to JumpTo6RWeb; any exception is logged
        /// rather than escaping the click handler.
        /// </summary>
        private void TextBlock_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                WindowInteropHelper wih = new WindowInteropHelper(this);
                WebClass.JumpTo6RWeb(54, wih.Handle, "");
                
            }
            catch (Exception ex)
            {
                LogClass.RuningLog("FeedBackWin-TextBlock_MouseLeftButtonUp操作异常，详细信息：" + ex.Message + "\r\n堆栈信息：" + ex.StackTrace);
            }
        }

        /// <summary>
        /// Same as the other link handler, but with code 56.
        /// </summary>
        private void SupportFailedBlock_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                WindowInteropHelper wih = new WindowInteropHelper(this);
                WebClass.JumpTo6RWeb(56, wih.Handle, "");

            }
            catch (Exception ex)
            {
                LogClass.RuningLog("FeedBackWin-SupportFailedBlock_MouseLeftButtonDown操作异常，详细信息：" + ex.Message + "\r\n堆栈信息：" + ex.StackTrace);
            }
        }

        /// <summary>
        /// Hover highlight: sets a lighter blue, and the MouseLeave handler below sets the text
        /// back to Blue.
        /// </summary>
        private void SupportFailedBlock_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            (sender as TextBlock).Foreground = new SolidColorBrush(System.Windows.Media.Color.FromRgb(98, 180, 247));

        }

        private void SupportFailedBlock_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            (sender as TextBlock).Foreground = Brushes.Blue;

        }
    }
}
