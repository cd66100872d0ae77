using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using MELSAREL.AvgMaker.DataStructure.GlobalObject;

namespace MELSAREL.AvgMaker.DataStructure.CydeZa.EndSetting
{
    /// <summary>
    /// Edits the game's endings: their names, new endings and removed ones. The edits are made
    /// on a copy (TempendSetinglist), which the opener takes when Isok is true.
    /// </summary>
    public class EndSettingWindow : Window
    {
        public bool Isok;

        public List<EndSetingDetail> TempendSetinglist;

        private readonly DataGrid grid;

        /// <param name="endingId">the ending selected when the window opens</param>
        public EndSettingWindow(int endingId)
        {
            TempendSetinglist = new List<EndSetingDetail>();
            if (GlobalTempVar.EndSetting != null && GlobalTempVar.EndSetting.EndSetinglist != null)
            {
                TempendSetinglist.AddRange(GlobalTempVar.EndSetting.EndSetinglist
                    .Select(d => new EndSetingDetail { Endingid = d.Endingid, EndingName = d.EndingName }));
            }

            Title = "结局设置";
            Width = 360;
            Height = 320;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            ResizeMode = ResizeMode.NoResize;
            ShowInTaskbar = false;

            grid = new DataGrid
            {
                AutoGenerateColumns = false,
                CanUserAddRows = true,
                CanUserDeleteRows = true,
                ItemsSource = TempendSetinglist,
                Margin = new Thickness(8)
            };
            grid.Columns.Add(new DataGridTextColumn { Header = "ID", Binding = new Binding("Endingid"), IsReadOnly = true });
            grid.Columns.Add(new DataGridTextColumn { Header = "结局名称", Binding = new Binding("EndingName"), Width = new DataGridLength(1, DataGridLengthUnitType.Star) });
            grid.SelectedItem = TempendSetinglist.FirstOrDefault(d => d.Endingid == endingId);

            Button ok = new Button { Content = "确定", Width = 75, Margin = new Thickness(4), IsDefault = true };
            ok.Click += (s, e) =>
            {
                grid.CommitEdit(DataGridEditingUnit.Row, true);
                GiveIds();
                Isok = true;
                Close();
            };
            Button cancel = new Button { Content = "取消", Width = 75, Margin = new Thickness(4), IsCancel = true };

            StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(4) };
            buttons.Children.Add(ok);
            buttons.Children.Add(cancel);
            DockPanel.SetDock(buttons, Dock.Bottom);
            DockPanel panel = new DockPanel();
            panel.Children.Add(buttons);
            panel.Children.Add(grid);
            Content = panel;
        }

        /// <summary>
        /// A named ending without an id gets the next free one; empty places keep -1.
        /// </summary>
        private void GiveIds()
        {
            int next = TempendSetinglist.Count == 0 ? 1 : System.Math.Max(1, TempendSetinglist.Max(d => d.Endingid) + 1);
            foreach (EndSetingDetail detail in TempendSetinglist)
            {
                if (detail.Endingid <= 0 && !string.IsNullOrEmpty(detail.EndingName))
                {
                    detail.Endingid = next++;
                }
                else if (detail.Endingid == 0)
                {
                    detail.Endingid = -1;
                }
            }
        }
    }
}
