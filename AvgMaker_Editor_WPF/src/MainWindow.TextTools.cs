using System.Windows.Input;
using AvgMaker_Editor_WPF.Dialog;

namespace AvgMaker_Editor_WPF
{
    /// <summary>
    /// The search and replace windows. No command of DataCommands names them, so they are on the
    /// framework's Find and Replace commands (Ctrl+F, Ctrl+H), without a menu entry.
    /// </summary>
    public partial class MainWindow
    {
        private void BindTextToolCommands()
        {
            Bind(ApplicationCommands.Find, ShowSearch);
            Bind(ApplicationCommands.Replace, ShowReplace);
        }

        /// <summary>
        /// Search over the scenes; a hit is selected in the scene's event list.
        /// </summary>
        private void ShowSearch()
        {
            SearchWin window = new SearchWin { Owner = this, ShowInTaskbar = false };
            window.SetHardItem += eventList.listHard.SetSelectByEvent;
            window.SetEasyItem += eventList.listEasy.SetSelectByEvent;
            window.ShowDialog();
        }

        /// <summary>
        /// Replace over the scenes; the selected scene's list is shown again afterwards.
        /// </summary>
        private void ShowReplace()
        {
            ReplaceWin window = new ReplaceWin { Owner = this, ShowInTaskbar = false };
            window.UpdateHardInit += eventList.listHard.InitData;
            window.UpdateEasyInit += eventList.listEasy.InitData;
            window.ShowDialog();
        }
    }
}
