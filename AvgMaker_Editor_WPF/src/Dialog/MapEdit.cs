/*
 * Edits a MapNode in place by making it the window's DataContext, and reports through IsOk whether
 * the user confirmed with a non-empty name.
 */
using System.Windows;
using System.Windows.Controls;

using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.EventEdit.Base;
using MELSAREL.AvgMaker.DataStructure.GlobalObject;
using MELSAREL.AvgMaker.DataStructure.Constants;
using MELSAREL.MessageBox;
using MELSAREL.AvgMaker.CommonUI;
using MELSAREL.AvgMaker.CommonUI.Root;
using MELSAREL.AvgMaker.DataStructure.Manager;

namespace AvgMaker_Editor_WPF.Dialog
{
    public partial class MapEdit : BaseWindow
    {
        /// <summary>
        /// The map is edited in place through DataContext bindings. Changes to its name (Text) reach
        /// mapNode on every keystroke, even if the dialog is cancelled.
        /// </summary>
        private MapNode mapNode;
        private string title = "";
        /// <summary>
        /// Set to true only by btnYes_Click; the caller reads it after the dialog closes to tell
        /// confirmation apart from cancelling or closing the window.
        /// </summary>
        public bool IsOk = false;
        /// <summary>
        /// Only stores the node and the title; the binding is made later in Window_Loaded through
        /// Init, once the window has loaded.
        /// </summary>
        public MapEdit(MapNode mapN,string t)
        {
            InitializeComponent();
            mapNode = mapN;
            title = t;

        }
        private void Init()
        {
            this.DataContext = mapNode;
            LblTitle = title;
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Init();
        }

        private void btnNo_Click(object sender, RoutedEventArgs e)
        {
            
            this.Close();
        }

        /// <summary>
        /// An empty name leaves the dialog open with IsOk still false; any other name closes it
        /// with IsOk true.
        /// </summary>
        private void btnYes_Click(object sender, RoutedEventArgs e)
        {
            if (txtMapName.Text.Length <= 0 || txtMapName.Text=="")
                return;
            IsOk = true; 
            this.Close();
        }
    }
}
