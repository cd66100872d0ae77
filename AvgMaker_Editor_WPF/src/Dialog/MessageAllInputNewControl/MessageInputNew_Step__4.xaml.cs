/*
 * Lets the user fill in dialogue rows in StoryGrid, where each row is a DetailData.
 * Double-clicking a BGM or background cell opens a picker dialog and writes the chosen path and
 * file name into the selected row. The role combo box assigns the picked Role to the selected row.
 * If the box loses focus holding text that matches no item, a new Role is added at the front of
 * NameColumn's item source and selected.
 */
using MELSAREL.AvgMaker.CommonUI.TextButtonDialog;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace AvgMaker_Editor_WPF.Dialog.MessageAllInputNewControl
{
    /// <summary>
    /// 输入对白界面
    /// </summary>
    public partial class MessageInputNew_Step_4 : UserControl
    {
        public MessageInputNew_Step_4()
        {
            InitializeComponent();
        }
        /// <summary>
        /// 选择音乐
        /// </summary>
        private void DataGridCell_MouseDoubleClick_BGM(object sender, MouseButtonEventArgs e)
        {
            MusicDialog messageBox = new MusicDialog("BGM", "", 90);
            messageBox.ShowDialog();
            if (messageBox.isOk)
            {
                // The selection is checked only after the dialog returns OK, and this early return
                // also skips the focus move and e.Handled below.
                if (this.StoryGrid.SelectedCells == null || this.StoryGrid.SelectedCells.Count == 0) return; // 没有选择 直接返回
                ((DetailData)this.StoryGrid.SelectedItem).BGM.Path = messageBox.selectNamePath;
                ((DetailData)this.StoryGrid.SelectedItem).BGM.ShowName = Path.GetFileName(messageBox.selectNamePath);
            }
            // This runs whether or not a file was chosen, so focus leaves the cell even after a
            // cancel.
            this.StoryGrid.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            e.Handled = true;
        }
        /// <summary>
        /// 选择图片
        /// </summary>
        private void DataGridCell_MouseDoubleClick_BGP(object sender, MouseButtonEventArgs e)
        {
            PictruesDialog pictureDialog = new PictruesDialog("Background", "", true, false, false);
            pictureDialog.ShowDialog();
            if (pictureDialog.ok)
            {
                if (this.StoryGrid.SelectedCells == null || this.StoryGrid.SelectedCells.Count == 0) return; // 没有选择 直接返回
                ((DetailData)this.StoryGrid.SelectedItem).BGP.Path = pictureDialog.selectFileName;
                ((DetailData)this.StoryGrid.SelectedItem).BGP.ShowName = Path.GetFileName(pictureDialog.selectFileName);
            }
            this.StoryGrid.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            e.Handled = true;
        }
        /// <summary>
        /// 选中项目发生改变
        /// </summary>
        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox comboBox = sender as ComboBox;
            // An index of -1 means no list item is chosen, for example while text is being typed,
            // so the row keeps its current role.
            if (comboBox.SelectedIndex > -1)
                ((DetailData)this.StoryGrid.SelectedItem).RoleName = (Role)comboBox.Items[comboBox.SelectedIndex];
            e.Handled = true;
        }
        /// <summary>
        /// 用文本创建默认角色
        /// </summary>
        private void ComboBox_LostFocus(object sender, RoutedEventArgs e)
        {
            ComboBox comboBox = sender as ComboBox;
            string str = comboBox.Text;
            // For example, typing "Guard" with no matching item leaves the index at -1, so a Role
            // named Guard is inserted at position 0 and selected. Selecting it raises
            // SelectionChanged, which assigns it to the row.
            if (str != "" && comboBox.SelectedIndex == -1)
            {
                Role role = new Role { Name = str };
                ((System.Collections.ObjectModel.ObservableCollection<Role>)NameColumn.ItemsSource).Insert(0, role);
                comboBox.SelectedIndex = 0;
            }
            e.Handled = true;
        }
    }
}
