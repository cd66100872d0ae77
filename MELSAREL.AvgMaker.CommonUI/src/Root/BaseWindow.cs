using System.Windows;

namespace MELSAREL.AvgMaker.CommonUI.Root
{
    /// <summary>
    /// The base of the editor's windows. The window keeps the system title bar, which gives the
    /// dragging and the close button; LblTitle is the text shown in it.
    /// </summary>
    public class BaseWindow : Window
    {
        public string LblTitle
        {
            get { return this.Title; }
            set { this.Title = value; }
        }
    }
}
