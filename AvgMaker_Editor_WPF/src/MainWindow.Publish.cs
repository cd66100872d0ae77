using System;
using System.Windows.Input;
using AvgMaker_Editor_WPF.Dialog;
using AvgMaker_Editor_WPF.Root;
using MELSAREL.AvgMaker.DataStructure.GlobalObject;
using MELSAREL.User;
using ReleaseGameWin;

namespace AvgMaker_Editor_WPF
{
    /// <summary>
    /// Publishing, the cloud backups, sign-in, the skin and feedback. DataCommands names
    /// ReleaseGame (publish), MLocalOnLine (a project from online to local: the cloud backups)
    /// and ToolSet (the editor's own settings: its skin). No command there names the feedback
    /// window, so it is on the framework's Help command (F1), without a menu entry. Sign-in is
    /// asked for where a job needs it (OffLine).
    /// </summary>
    public partial class MainWindow
    {
        private void BindPublishCommands()
        {
            Bind(DataCommands.ReleaseGame, ShowPublish);
            Bind(DataCommands.MLocalOnLine, ShowCloudOpen, false);
            Bind(DataCommands.ToolSet, () => new SetSkinWindow { Owner = this }.ShowDialog(), false);
            Bind(ApplicationCommands.Help, () => new FeedBackWin { Owner = this }.ShowDialog(), false);
        }

        /// <summary>
        /// Whether a user is signed in, after OffLine has asked for a sign-in if none was.
        /// </summary>
        private bool SignIn()
        {
            if (GlobalStaticVar.userInfo == null || GlobalStaticVar.userInfo.SessionId == null)
            {
                OffLine off = new OffLine { Owner = this };
                off.logIn += Login;
                off.ShowDialog();
            }
            return GlobalStaticVar.userInfo != null && GlobalStaticVar.userInfo.SessionId != null;
        }

        /// <summary>
        /// Saves the project and opens the publish window; its check list and bad-word list jump
        /// to their scene and event here.
        /// </summary>
        private void ShowPublish()
        {
            if (!SignIn())
            {
                return;
            }
            SaveProject();
            NewPublishGame window = new NewPublishGame { Owner = this };
            window.SetSelectMap = (root, id) => storyControl.SetSelectMapNode(id);
            window.SetListSelectHard = eventList.listHard.SetSelectIndex;
            window.SetListSelectEasy = eventList.listEasy.SetListSelection;
            window.publishControl.SetProName = SetTitle;
            window.ShowDialog();
        }

        /// <summary>
        /// The signed-in user's cloud backups; the one downloaded (DownPro) is opened once the
        /// dialogs have closed.
        /// </summary>
        private void ShowCloudOpen()
        {
            if (!SignIn())
            {
                return;
            }
            CloudOpen cloud = new CloudOpen { Owner = this };
            cloud.CompleteLoadDataEvent += (path, isInvoke, isRefreshTree) => Dispatcher.BeginInvoke(new Action(() =>
            {
                if (AskSave())
                {
                    OpenProjectFile(path);
                    // The downloaded data is not yet saved in the project's own files.
                    if (GlobalTempVar.Pdata != null)
                    {
                        ProjectClass.SetUnSaveText();
                    }
                }
            }));
            cloud.InitLoad();
            cloud.ShowDialog();
        }
    }
}
