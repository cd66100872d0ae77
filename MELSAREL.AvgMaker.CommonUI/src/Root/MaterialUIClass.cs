using System;
using MELSAREL.User;

namespace MELSAREL.AvgMaker.CommonUI.Root
{
    /// <summary>
    /// Where the editor opens the material library (the WinForms windows of Material, Material.UI.Search).
    /// </summary>
    public class MaterialUIClass
    {
        /// <summary>Called when the material library has changed the project (the editor marks it unsaved).</summary>
        public static Action SaveSetGameName;

        /// <summary>
        /// Opens the material library for the signed-in user: the editor's user, else the one signed in to the
        /// library before, else the library's own sign-in window asks. Without a sign-in nothing opens.
        /// </summary>
        public static void OpenMateriaLib()
        {
            Material.Common.UserInfo user = Material.Common.GlobalInfo.CurrentUserInfo;
            if (GlobalStaticVar.userInfo != null && GlobalStaticVar.userInfo.SessionId != null)
            {
                user.UID = GlobalStaticVar.userInfo.UID;
                user.SessionID = GlobalStaticVar.userInfo.SessionId;
            }
            else if (string.IsNullOrEmpty(user.SessionID))
            {
                Material.LoginWindow.session = null;
                new Material.LoginWindow().ShowDialog();
                user.UID = Material.LoginWindow.uid;
                user.SessionID = Material.LoginWindow.session;
            }
            if (string.IsNullOrEmpty(user.SessionID))
                return;
            new Material.UI.Search.SearchWindow().ShowDialog();
        }
    }
}
