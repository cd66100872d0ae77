namespace MELSAREL.MessageBox
{
    /// <summary>
    /// The icon of a message box. The values are the numbers the callers pass where they give an int
    /// (the fourth argument of Show and of MessageBoxEx).
    /// </summary>
    public enum MELSARELMessageBoxIcon
    {
        None = -1,
        Warning = 0,
        Information = 1,
        Error = 2,
        Question = 3
    }

    /// <summary>
    /// The buttons of a message box. The values are the numbers the callers pass where they give an
    /// int (the fifth argument): 3 is a single OK, 2 Yes/No, 1 Yes/No/Cancel; 0 and 4 give OK/Cancel.
    /// </summary>
    public enum MELSARELMessageBoxButtons
    {
        None = -1,
        OKCancel = 0,
        YesNoCancel = 1,
        YesNo = 2,
        OK = 3
    }
}
