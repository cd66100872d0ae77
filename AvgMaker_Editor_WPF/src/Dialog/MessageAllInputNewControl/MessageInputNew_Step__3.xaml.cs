/*
 * Assigns each role a picture and a place on the screen, and shows that place in a draggable
 * preview. NameList holds the Role objects and Names holds their display strings at the same
 * indexes. The list box binds Names, and its selected index is used to address NameList, so both
 * collections must be filled in the same order. Choosing an entry loads its image and fills in
 * default coordinates. It then either shows the raw values, when the advanced grid is visible, or
 * clicks the left, middle or right radio button. The radio buttons and mouse drags move the
 * preview, and ChangePosion stores the position code and coordinates on the role.
 */
using System.Windows;
using System.Windows.Input;
using MELSAREL.AvgMaker.CommonUI;
using System.Collections.ObjectModel;
using MELSAREL.AvgMaker.DataStructure;
using BrineLin;
using MELSAREL.AvgMaker.DataStructure.GlobalObject;

namespace AvgMaker_Editor_WPF.Dialog.MessageAllInputNewControl
{
    /// <summary>
    /// MessageInputNew_Step__3.xaml 的交互逻辑
    /// </summary>
    public partial class MessageInputNew_Step_3
    {
        /// <summary>
        /// Roles being edited, kept at the same index as their display strings in Names.
        /// </summary>
        public ObservableCollection<Role> NameList { get; set; } = new ObservableCollection<Role>();

        /// <summary>
        /// List box text for each role; it gets a suffix appended when the role has a picture.
        /// </summary>
        public ObservableCollection<string> Names { get; set; } = new ObservableCollection<string>();

        /// <summary>
        /// Created in UserControl_Loaded, so it is null before the control loads.
        /// </summary>
        public MELSAREL.AvgMaker.CommonUI.PicControl.ImageControl PreviewPic;

        public MessageInputNew_Step_3()
        {
            InitializeComponent();

        }

        /// <summary>
        /// Stores the position code and the preview's current coordinates, truncated to int, on the
        /// selected role; it does nothing when no row is selected. The radio handlers move the
        /// preview first, so the new coordinates are the ones saved.
        /// </summary>
        public void ChangePosion(int id)
        {
            if (NameList != null)
            {
                if(NameListBox.SelectedIndex > -1)
                {
                    NameList[NameListBox.SelectedIndex].Position = id;
                    NameList[NameListBox.SelectedIndex].X = (int)PreviewPic.X;
                    NameList[NameListBox.SelectedIndex].Y = (int)PreviewPic.Y;                  
                }
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The size is read from the grid's laid-out ActualWidth and row height, which is why
            // this runs on Loaded and not in the constructor.
            PreviewPic = new MELSAREL.AvgMaker.CommonUI.PicControl.ImageControl
            {
                Width = PicGrid.ActualWidth,
                Height = PicGrid.RowDefinitions[1].ActualHeight,
                VerticalAlignment = VerticalAlignment.Stretch,
                HorizontalAlignment = HorizontalAlignment.Stretch
            };
            PreviewPic.mouseImageMove += MouseImageMove;
            PicGrid.Children.Add(PreviewPic);
            System.Windows.Controls.Grid.SetRow(PreviewPic, 1);
            NameListBox.ItemsSource = Names;
            e.Handled = true;
        }

        private void NameListBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Clears the preview and sends it a synthetic left mouse-down before the new selection
            // is loaded.
            PreviewPic.ImageSourceShow = null;
            PreviewPic.RaiseEvent(new MouseButtonEventArgs(Mouse.PrimaryDevice, 0, MouseButton.Left) { RoutedEvent = Mouse.MouseDownEvent, Source = this });
            PicTextBtn.SetText("", true);
            if (NameListBox.SelectedIndex > -1)
            {
                int index = NameListBox.SelectedIndex;
                PicTextBtn.SetText(NameList[index].ImagePath, true);
                PreviewPic.ImageSourceShow = ImageClass.LoadBitmapSource(NameList[index].ImagePath);
                if (PreviewPic.ImageSourceShow != null)
                {
                    // A stored 0 counts as unset and is replaced with a centred, bottom-aligned
                    // default. For example, an 800x600 screen and a 200x400 image give X=300 and
                    // Y=200.
                    if (NameList[index].X == 0)
                        NameList[index].X = (GlobalTempVar.Pdata.Screen_hash.Width - ((System.Windows.Media.Imaging.BitmapImage)PreviewPic.ImageSourceShow).PixelWidth) / 2;
                    if (NameList[index].Y == 0)
                        NameList[index].Y = GlobalTempVar.Pdata.Screen_hash.Height - ((System.Windows.Media.Imaging.BitmapImage)PreviewPic.ImageSourceShow).PixelHeight;
                }
                else
                {
                    // Without a loadable image, the role's coordinates are reset to 0.
                    NameList[index].X = 0;
                    NameList[index].Y = 0;
                }
                // The advanced view shows the raw values. Otherwise code 3 clicks Left, code 4
                // clicks Right, and any other code clicks Middle, which through ChangePosion
                // rewrites the position to 5.
                if (AdvanGrid.Visibility == Visibility.Visible)
                {
                    PicIDNumUpDown.Value = NameList[index].Position;
                    XNumUpDown.Value = NameList[index].X;
                    YNumUpDown.Value = NameList[index].Y;
                    PreviewPic.X = NameList[index].X;
                    PreviewPic.Y = NameList[index].Y;
                }
                else
                {
                    int id = NameList[index].Position;
                    if(id == 3)
                        LeftRadioBtn.RaiseEvent(new RoutedEventArgs(System.Windows.Controls.Primitives.ButtonBase.ClickEvent));
                    else if (id == 4)
                        RightRadioBtn.RaiseEvent(new RoutedEventArgs(System.Windows.Controls.Primitives.ButtonBase.ClickEvent));
                    else
                        MidRadioBtn.RaiseEvent(new RoutedEventArgs(System.Windows.Controls.Primitives.ButtonBase.ClickEvent));
                }

            }
            e.Handled = true;
        }

        private void NameListBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if(NameListBox.SelectedItem != null)
            {
                int index = NameListBox.SelectedIndex;
                // Opens the picture dialog at the role's current image. On OK, it stores the
                // chosen file, which may be empty, and updates the display string to match.
                var picDialog = new MELSAREL.AvgMaker.CommonUI.TextButtonDialog.PictruesDialog("Half", NameList[index].ImagePath, true, false, false);
                picDialog.ShowDialog();
                if (picDialog.ok)
                {
                    NameList[index].ImagePath = picDialog.selectFileName;
                    if (picDialog.selectFileName != "")
                        Names[index] = NameList[index].Name + "[已设置]";
                    else
                        Names[index] = NameList[index].Name;
                    // Restores the selection, which replacing the item in Names can clear, so the
                    // preview shows the new image.
                    NameListBox.SelectedIndex = index;
                }
            }
            e.Handled = true;
        }

        private void PicTextBtn_SetOver(object sender, System.EventArgs e)
        {
            int index = NameListBox.SelectedIndex;
            if (index > -1)
            {
                // The first entry in returns is the image path, and an empty string removes the
                // role's picture.
                if (PicTextBtn.returns != null && PicTextBtn.returns.Length > 0)
                {
                    NameList[index].ImagePath = PicTextBtn.returns[0];
                    if (PicTextBtn.returns[0] != "")
                        Names[index] = NameList[index].Name + "[已设置]";
                    else
                        Names[index] = NameList[index].Name;
                    NameListBox.SelectedIndex = index;
                }
            }
        }

        private void LeftRadioBtn_Click(object sender, RoutedEventArgs e)
        {
            LeftRadioBtn.IsChecked = true;
            if (PreviewPic != null && PreviewPic.ImageSourceShow != null)
            {
                // Left placement means X is 0 and the image sits on the bottom edge of the screen.
                PreviewPic.X = 0;
                PreviewPic.Y = GlobalTempVar.Pdata.Screen_hash.Height - ((System.Windows.Media.Imaging.BitmapImage)PreviewPic.ImageSourceShow).PixelHeight;
            }
            ChangePosion(3);
            e.Handled = true;
        }
        private void MidRadioBtn_Click(object sender, RoutedEventArgs e)
        {
            MidRadioBtn.IsChecked = true;
            if (PreviewPic != null && PreviewPic.ImageSourceShow != null)
            {
                // Middle placement centres the image horizontally: an 800-wide screen and a
                // 200-wide image give X=300.
                PreviewPic.X = (GlobalTempVar.Pdata.Screen_hash.Width - ((System.Windows.Media.Imaging.BitmapImage)PreviewPic.ImageSourceShow).PixelWidth) / 2;
                PreviewPic.Y = GlobalTempVar.Pdata.Screen_hash.Height - ((System.Windows.Media.Imaging.BitmapImage)PreviewPic.ImageSourceShow).PixelHeight;
            }
            ChangePosion(5);
            e.Handled = true;
        }
        private void RightRadioBtn_Click(object sender, RoutedEventArgs e)
        {
            RightRadioBtn.IsChecked = true;
            if (PreviewPic != null && PreviewPic.ImageSourceShow != null)
            {
                // Right placement lines the image's right edge up with the screen's right edge.
                PreviewPic.X = GlobalTempVar.Pdata.Screen_hash.Width - ((System.Windows.Media.Imaging.BitmapImage)PreviewPic.ImageSourceShow).PixelWidth;
                PreviewPic.Y = GlobalTempVar.Pdata.Screen_hash.Height - ((System.Windows.Media.Imaging.BitmapImage)PreviewPic.ImageSourceShow).PixelHeight;
            }
            ChangePosion(4);
            e.Handled = true;
        }

        private void PicIDNumUpDown_ValueChanged(object sender, System.EventArgs e)
        {
            // Direct numeric edits apply to the selected role and are ignored when no row is
            // selected.
            if (NameListBox.SelectedIndex < 0)
                return;
            NameList[NameListBox.SelectedIndex].Position = (int)PicIDNumUpDown.Value;
        }
        private void XNumUpDown_ValueChanged(object sender, System.EventArgs e)
        {
            if (NameListBox.SelectedIndex < 0)
                return;
            NameList[NameListBox.SelectedIndex].X = (int)XNumUpDown.Value;
            // The preview moves only when an image is loaded, but the role's value is stored
            // either way.
            if (PreviewPic != null && PreviewPic.ImageSourceShow != null)
                PreviewPic.X = XNumUpDown.Value;
        }
        private void YNumUpDown_ValueChanged(object sender, System.EventArgs e)
        {
            if (NameListBox.SelectedIndex < 0)
                return;
            NameList[NameListBox.SelectedIndex].Y = (int)YNumUpDown.Value;
            if (PreviewPic != null && PreviewPic.ImageSourceShow != null)
                PreviewPic.Y = YNumUpDown.Value;
        }

        private void MouseImageMove(object sender, MouseEventArgs e)
        {
            // In HardMode, placement is free: the dragged position is rounded and copied to the
            // role and to the numeric boxes.
            if (GlobalTempVar.Pdata.HardMode == true)
            {
                NameList[NameListBox.SelectedIndex].X = (int)System.Math.Round(PreviewPic.X);
                NameList[NameListBox.SelectedIndex].Y = (int)System.Math.Round(PreviewPic.Y);
                XNumUpDown.Value = NameList[NameListBox.SelectedIndex].X;
                YNumUpDown.Value = NameList[NameListBox.SelectedIndex].Y;
            }
            else
            {
                // Otherwise the drag is undone: X snaps back according to the role's position
                // code, using the same rules as the radio buttons, and Y returns to the bottom
                // edge.
                int id = NameList[NameListBox.SelectedIndex].Position;
                if(id == 3)
                    PreviewPic.X = 0;
                else if(id == 4)
                    PreviewPic.X = GlobalTempVar.Pdata.Screen_hash.Width - ((System.Windows.Media.Imaging.BitmapImage)PreviewPic.ImageSourceShow).PixelWidth;
                else
                    PreviewPic.X = (GlobalTempVar.Pdata.Screen_hash.Width - ((System.Windows.Media.Imaging.BitmapImage)PreviewPic.ImageSourceShow).PixelWidth) / 2;

                PreviewPic.Y = GlobalTempVar.Pdata.Screen_hash.Height - ((System.Windows.Media.Imaging.BitmapImage)PreviewPic.ImageSourceShow).PixelHeight;
            }
                
            e.Handled = true;
        }
    }
}
