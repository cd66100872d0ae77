using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using MELSAREL.AvgMaker.CommonUI.Root;
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.DataStructure.CydeZa.GameSystemData;

namespace AvgMaker_Editor_WPF.Dialog
{
    /// <summary>
    /// The chat roles of the bubble import (MessageAllInput in bubble mode): name, place, bubble
    /// frame and face of each. The window works on the list it is given; Rolelist is that list,
    /// changed, and is to be taken only when IsOK is true.
    /// </summary>
    public partial class SendAirBubbleSetPerson : BaseWindow
    {
        public bool IsOK;

        public List<PersonSetting> Rolelist;

        private int selectIndex;

        private int shownIndex = -1;

        public SendAirBubbleSetPerson(List<PersonSetting> rolelist, int index)
        {
            InitializeComponent();
            Rolelist = rolelist ?? new List<PersonSetting>();
            selectIndex = index;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            LblTitle = "人物设置";
            foreach (PersonSetting person in Rolelist)
                lbRole.Items.Add(person.Name);
            if (selectIndex >= 0 && selectIndex < Rolelist.Count)
                lbRole.SelectedIndex = selectIndex;
        }

        private void lbRole_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            KeepShown();
            shownIndex = lbRole.SelectedIndex;
            if (shownIndex < 0)
                return;
            PersonSetting person = Rolelist[shownIndex];
            txtName.Text = person.Name;
            cbLocation.SelectedIndex = (int)person.Location;
            txtBubble.Text = person.BubblePath;
            txtFace.Text = person.FacePath;
        }

        /// <summary>
        /// Writes the boxes back into the role they show.
        /// </summary>
        private void KeepShown()
        {
            if (shownIndex < 0)
                return;
            PersonSetting person = Rolelist[shownIndex];
            person.Name = txtName.Text;
            if (cbLocation.SelectedIndex >= 0)
                person.Location = (PersonLocation)cbLocation.SelectedIndex;
            person.BubblePath = txtBubble.Text;
            person.FacePath = txtFace.Text;
            if ((string)lbRole.Items[shownIndex] != person.Name)
                lbRole.Items[shownIndex] = person.Name;
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            KeepShown();
            IsOK = true;
            Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
