using MELSAREL.AvgMaker.CommonUI.Root;
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.DataStructure.GlobalObject;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace AvgMaker_Editor_WPF.CustomUI
{
    /// <summary>
    /// Chooses the project buttons and the pictures (Graphics\Other) that go with an exported UI
    /// besides those its controls name (the ones its controls choose through a variable or a
    /// string). After it closes with IsOk, exBtnSelList holds the chosen buttons and exPicSelList
    /// the chosen pictures, each with its ResItem as Tag.
    /// </summary>
    public partial class ExportWindow : BaseWindow
    {
        public bool IsOk;

        public List<AvgButton> exBtnSelList = new List<AvgButton>();

        public List<ListBoxItem> exPicSelList = new List<ListBoxItem>();

        public ExportWindow()
        {
            InitializeComponent();
            foreach (AvgButton button in GlobalTempVar.Pdata.System.Buttons.Where(b => !string.IsNullOrEmpty(b.Name)))
            {
                lbButtons.Items.Add(new ListBoxItem { Content = button.Name, Tag = button });
            }
            string folder = Path.Combine(GlobalTempVar.ProjectPath, "Graphics", "Other");
            if (Directory.Exists(folder))
            {
                foreach (string file in Directory.GetFiles(folder, "*.*", SearchOption.AllDirectories).OrderBy(f => f))
                {
                    string name = file.Substring(folder.Length + 1);
                    lbPictures.Items.Add(new ListBoxItem { Content = name, Tag = new ResItem(file, name, 0) });
                }
            }
        }

        private void SureBtn_Click(object sender, RoutedEventArgs e)
        {
            exBtnSelList = lbButtons.SelectedItems.Cast<ListBoxItem>().Select(i => (AvgButton)i.Tag).ToList();
            exPicSelList = lbPictures.SelectedItems.Cast<ListBoxItem>().ToList();
            IsOk = true;
            Close();
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void BaseWindow_Loaded(object sender, RoutedEventArgs e)
        {
            LblTitle = LangClass.GetResourceByKey("CUSTOMUI_SAVEUI");
        }
    }
}
