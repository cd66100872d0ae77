namespace MELSAREL.MessageBox
{
    /// <summary>
    /// Shows a MessageBoxEx as a dialog and answers true when it was closed with OK / Yes.
    /// The arguments are those of MessageBoxEx.
    /// </summary>
    public static class MELSARELMessageBox
    {
        public static bool? Show(string title, string caption, string message)
        {
            return ShowBox(new MessageBoxEx(title, caption, message));
        }

        public static bool? Show(string title, string caption, string message, int icon, int buttons,
            bool flag = false, string okText = "", string noText = "", string cancelText = "")
        {
            return ShowBox(new MessageBoxEx(title, caption, message, icon, buttons, flag, okText, noText, cancelText));
        }

        public static bool? Show(string title, string caption, string message, MELSARELMessageBoxIcon icon, MELSARELMessageBoxButtons buttons,
            bool flag = false, string okText = "", string noText = "", string cancelText = "")
        {
            return ShowBox(new MessageBoxEx(title, caption, message, icon, buttons, flag, okText, noText, cancelText));
        }

        public static bool? Show(string title, string caption, string message, MELSARELMessageBoxButtons buttons, MELSARELMessageBoxIcon icon,
            bool flag = false, string okText = "", string noText = "", string cancelText = "")
        {
            return ShowBox(new MessageBoxEx(title, caption, message, buttons, icon, flag, okText, noText, cancelText));
        }

        private static bool? ShowBox(MessageBoxEx box)
        {
            box.ShowDialog();
            return box.IsOk;
        }
    }
}
