/*
 * Modal dialog that displays a caller-supplied list of TextBox controls in the lbText list box and
 * hands back the list box's items on request. The list is bound only in the Loaded handler, after
 * the localized title is set. OK and Cancel set DialogResult to true or false, which closes a
 * window opened with ShowDialog. Callers then read the edited boxes through GetTextList.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using BrineLin;
using MELSAREL.AvgMaker.DataStructure;
namespace AvgMaker_Editor_WPF.Dialog
{
    /// <summary>
    /// 高级事件编辑
    /// </summary>
    public partial class SeniorEventText : MELSAREL.AvgMaker.CommonUI.Root.BaseWindow
    {
        /// <summary>
        /// Replaced wholesale by the second constructor, so the dialog shows the caller's own
        /// TextBox instances rather than copies.
        /// </summary>
        List<TextBox> appTextList = new List<TextBox>();

        public SeniorEventText()
        {
            InitializeComponent();
        }
        public SeniorEventText(List<TextBox> txtList)
        {
            InitializeComponent();
            appTextList = txtList;
        }
        
        

        /// <summary>
        /// 初始化
        /// </summary>
        private void Init()
        {
            // A null or empty list leaves lbText's ItemsSource untouched, so GetTextList then
            // returns whatever lbText already holds.
            if (appTextList != null)
            {
                if (appTextList.Count > 0)
                {
                    this.lbText.ItemsSource = appTextList;
                }
            }
        }


        /// <summary>
        /// 获取指定信息
        /// </summary>
        /// <returns></returns>
        public List<TextBox> GetTextList()
        {
            List<TextBox> textList = new List<TextBox>();
            // Builds a new list from lbText.Items. Any item that is not a TextBox becomes a null
            // entry because of the as cast.
            for (int i = 0; i < lbText.Items.Count; i++)
            {
                textList.Add(lbText.Items[i] as TextBox);
            }
            return textList;
        }


        private void BaseWindow_Loaded(object sender, RoutedEventArgs e)
        {
            this.LblTitle = MELSAREL.AvgMaker.DataStructure.LangClass.GetResourceByKey("DIALOG_GAOJISHIJIANBIANJI");
            Init();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        private void btnQx_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }





}
