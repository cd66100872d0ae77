/*
 * Hosts two menu variants, a hard one and an easy one, stacked in the same grid, with visibility
 * deciding which one shows. The project's global HardMode flag decides which menu receives enable
 * and selection calls. Switching modes writes that flag, swaps visibility and marks the project
 * unsaved.
 */
using AvgMaker_Editor_WPF.Root;
using MELSAREL.AvgMaker.DataStructure.GlobalObject;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace AvgMaker_Editor_WPF.UserControls {
    /// <summary>
    /// EventMenu.xaml 的交互逻辑
    /// </summary>
    public partial class EventMenu : UserControl {
        /// <summary>
        /// Both menus are created once and kept for the control's lifetime, so switching modes
        /// hides rather than recreates them and each keeps its state.
        /// </summary>
        private EventHardMenu hardMenu = new EventHardMenu();
        private EventEasyMenu easyMenu = new EventEasyMenu();

        public EventMenu() {
            InitializeComponent();
            // Init runs only at runtime, not in the designer preview.
            if (!DesignerProperties.GetIsInDesignMode(this)) {
                Init();
            }
        }

        private void Init() {
            // Clearing first leaves the grid holding exactly the two menus, which share one cell.
            gridEventMenu.Children.Clear();
            gridEventMenu.Children.Add(hardMenu);
            hardMenu.Visibility = Visibility.Visible;

            gridEventMenu.Children.Add(easyMenu);
            easyMenu.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// 设置按钮可用性
        /// </summary>
        /// <param name="isEnabled">是否可用</param>
        public void SetMenuEnabled(bool isEnabled) {
            if (GlobalTempVar.Pdata.HardMode) {
                hardMenu.SetEnabled(isEnabled);
            }
            else {
                easyMenu.SetEnabled(isEnabled);
            }
        }

        /// <summary>
        /// 设置按钮全部不可用
        /// </summary>
        public void SetMenuEnabeAllFalse() {
            // Both menus are disabled regardless of mode, so the hidden one stays disabled after a
            // mode switch.
            hardMenu.SetEnabled(false);
            easyMenu.SetEnabled(false);
        }

        /// <summary>
        /// 更改菜单显示类型
        /// </summary>
        /// <param name="isHard">是否是困难模式</param>
        public void ChangeHardMenu(bool isHard) {
            if (isHard) {
                GlobalTempVar.Pdata.HardMode = true;
                easyMenu.Visibility = Visibility.Hidden;
                hardMenu.Visibility = Visibility.Visible;
            }
            else {
                GlobalTempVar.Pdata.HardMode = false;
                hardMenu.Visibility = Visibility.Hidden;
                easyMenu.Visibility = Visibility.Visible;
            }
            // The mode lives in project data, so changing it counts as an unsaved edit.
            ProjectClass.SetUnSaveText();
        }

        public void DoEvents() {
            // Editors are initialised in both menus, not just the visible one.
            hardMenu.InitEditors();
            easyMenu.InitEditors();
        }

        /// <summary>
        /// 更改选中的菜单按钮项
        /// </summary>
        /// <param name="tempType">脚本块类型</param>
        internal void ChangeMenuItem(int tempType) {
            // Only the menu for the current mode changes selection; the other keeps its previous
            // item.
            if (GlobalTempVar.Pdata.HardMode) {
                hardMenu.ChangeMenuItem(tempType);
            }
            else {
                easyMenu.ChangeMenuItem(tempType);
            }
        }
    }
}
