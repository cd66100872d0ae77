using AvgMaker_Editor_WPF.Dialog;

namespace AvgMaker_Editor_WPF.Root
{
    /// <summary>
    /// The editor's main window, and the progress bar of the save or load that is running, for the
    /// windows and classes that reach them.
    /// </summary>
    public static class TempVar
    {
        public static MainWindow MainForm;

        public static SaveProBar Savebar;
    }
}
