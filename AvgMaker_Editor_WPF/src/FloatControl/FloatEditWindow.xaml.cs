/*
 * Edits the project's float-button list on a private deep copy, shows a scaled preview of every
 * button, and writes the copy back when Apply or OK is pressed. The constructor fills two lists
 * that must stay index-aligned: _SourceData holds the button data and _DataList holds the rows
 * bound to the list box, and every handler indexes both with listBox.SelectedIndex. Add, Edit and
 * Remove go through ItemEditWindow or delete a row, update both lists, then rebuild the preview
 * with RefreshUI. The X/Y spinners move only the matching preview canvas, using the zoom and
 * d_x/d_y offsets that the constructor and RefreshUI leave in the fields. Apply stores a copy and
 * keeps the dialog open, while OK hands over the working list itself and closes.
 */
using AvgMaker_Editor_WPF.Root;
using MELSAREL.AvgMaker.CommonUI.PicControl;
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.DataStructure.GlobalObject;
using MELSAREL.AvgMaker.DataStructure.CydeZa.FloatButton;
using BrineLin;
using MELSAREL.MessageBox;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.Windows.Input;
using MELSAREL.AvgMaker.CommonUI.Root;

namespace AvgMaker_Editor_WPF.FloatControl
{
    /// <summary>
    /// FloatEditWindow.xaml 的交互逻辑
    /// </summary>
    public partial class FloatEditWindow : BaseWindow
    {
        /// <summary>
        /// Add refuses a new button once the list box already holds this many rows.
        /// </summary>
        private static readonly int MaxItemCount = 15;
        /// <summary>
        /// Rows shown in the list box; row i always describes _SourceData[i], so every insert or
        /// removal must touch both lists at the same index.
        /// </summary>
        private ObservableCollection<FloatData> _DataList = new ObservableCollection<FloatData>();
        /// <summary>
        /// Working copy of the project's buttons; the constructor replaces this initial empty list
        /// with a deep copy.
        /// </summary>
        private List<FloatButtonData> _SourceData = new List<FloatButtonData>();
        /// <summary>
        /// Preview scale from screen pixels to canvas pixels, fitted to the canvas height only;
        /// e.g. a 540 high canvas and a 1080 high screen give 0.5.
        /// </summary>
        private double zoom = 1;
        /// <summary>
        /// Left and top offsets that centre the scaled screen area inside ShowCanvas, clamped to
        /// zero; RefreshUI sets them and the spinner handlers reuse them.
        /// </summary>
        double d_x;
        double d_y;
        public FloatEditWindow()
        {
            InitializeComponent();

            zoom = (float)ShowCanvas.Height / GlobalTempVar.Pdata.Screen_hash.Height;
            _DataList.Clear();
            // Edits go to this copy, so Cancel leaves the project untouched unless Apply ran
            // earlier.
            _SourceData = (List<FloatButtonData>)ProjectClass.DeepCopy(GlobalTempVar.Pdata.System.FBtnList); // 拷贝一份原本数据--确认对话框是否改变
            for (int i = 0; i < GlobalTempVar.Pdata.System.FBtnList.Count; i++)
            {
                FloatData f = new FloatData();
                f.X = _SourceData[i].X;
                f.Y = _SourceData[i].Y;
                // Labels are 1-based and zero-padded to three digits with a trailing colon, e.g. i
                // = 0 gives "001:".
                f.Order = ((i + 1).ToString("000:"));
                f.ElementContent =  GlobalTempVar.Pdata.System.FBtnList[i].Name;
                
                _DataList.Add(f);
            }
            listBox.ItemsSource = _DataList;
            // Selecting the first row raises SelectionChanged, which loads that button's X and Y
            // into the spinners.
            if (_SourceData != null && _SourceData.Count > 0)
            {
                listBox.SelectedIndex = 0;
            }
            // Apply stays disabled until a change is made.
            SetApplyBtnEnabled(false);
            RefreshUI(_SourceData); // 刷新预览界面
        }

        private void listBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            Edit();
        }


        private void Edit()
        {
            if (listBox.SelectedIndex < 0)
            {
                return;
            }
            int index = listBox.SelectedIndex;
            // The dialog receives the working-copy item for the selected row; on OK its SourceData
            // replaces that slot and the row text is updated from it.
            ItemEditWindow itemEditDialog = new ItemEditWindow(_SourceData[index]);
            itemEditDialog.Owner = this;
            itemEditDialog.ShowInTaskbar = false;
            if (itemEditDialog.ShowDialog().Value)//编辑完成后，如果点击的OK
            {
                _DataList[index].X = itemEditDialog.SourceData.X;
                _DataList[index].Y = itemEditDialog.SourceData.Y;
                _DataList[index].ElementContent = itemEditDialog.SourceData.Name;
                
                _SourceData[index] = itemEditDialog.SourceData;
                
                SetApplyBtnEnabled(true);
                RefreshUI(_SourceData); // 刷新预览界面
                // Called directly with null arguments only to reload the spinners from the edited
                // row.
                listBox_SelectionChanged(null,null);// 刷新界面上关于坐标调整的控件值
            }
        }
        private void RemoveBtn_Click(object sender, RoutedEventArgs e)
        {
            Remove();
        }
        private void Remove()
        {
            // With no selection there is nothing to delete, so the spinners are just reset to
            // zero.
            if (listBox.SelectedIndex < 0)
            {
                XUpDown.Value = 0;
                YUpDown.Value = 0;
                return;
            }
            // The index is saved first because removing the bound row from _DataList can change
            // listBox.SelectedIndex.
            int index = listBox.SelectedIndex;
            _SourceData.RemoveAt(listBox.SelectedIndex);
            _DataList.RemoveAt(listBox.SelectedIndex);
            // Renumbers every remaining row so the labels stay consecutive after the gap.
            for (int i = 0; i < _DataList.Count; i++)
            {
                _DataList[i].Order = ((i + 1).ToString("000:"));
            }
            SetApplyBtnEnabled(true);
            RefreshUI(_SourceData); // 刷新预览界面
            // Keeps the same position selected so the next item takes focus; e.g. removing row 2
            // of 5 selects the new row 2.
            if (index < _DataList.Count) // 重新刷新选择的图片
            {
                listBox.SelectedIndex = index;
                listBox.ScrollIntoView(listBox.SelectedItem);
            }
            // When the last row was removed, the previous one is selected; removing the only row
            // gives index 0 == Count 0 and selects -1, clearing the selection.
            if (index == _DataList.Count) // 重新刷新选择的图片
            {
                listBox.SelectedIndex = index - 1;
                listBox.ScrollIntoView(listBox.SelectedItem);
            }
        }
        /// <summary>
        /// 添加新条目
        /// </summary>
        private void AddBtn_Click(object sender, RoutedEventArgs e)
        {
            Add();
        }
        /// <summary>
        /// 添加新条目
        /// </summary>
        private void Add()
        {
            // The limit is checked against the list box rows, which mirror _DataList.
            if (listBox.Items.Count >= MaxItemCount)
            {
                MELSARELMessageBox.Show(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), LangClass.GetResourceByKey("RELEASE_TISHI"), LangClass.GetResourceByKey("FLOAT_ENOUTHITEMS"), MELSARELMessageBoxButtons.OK, MELSARELMessageBoxIcon.Information, false);
                return;
            }
            ItemEditWindow itemEditDialog = new ItemEditWindow();
            itemEditDialog.Owner = this;
            itemEditDialog.ShowInTaskbar = false;
            if (itemEditDialog.ShowDialog().Value)//编辑完成后，如果点击的OK
            {
                _SourceData.Add(itemEditDialog.SourceData);
                FloatData f = new FloatData();
                f.X = itemEditDialog.SourceData.X;
                f.Y = itemEditDialog.SourceData.Y;
                f.Order = ((_DataList.Count + 1).ToString("000:"));
                f.ElementContent = itemEditDialog.SourceData.Name;
                _DataList.Add(f);
                SetApplyBtnEnabled(true);
                RefreshUI(_SourceData); // 刷新预览界面
            }
            // Runs whether or not the dialog was confirmed, so the last row ends up selected
            // either way; with an empty list this sets -1.
            listBox.SelectedIndex = _SourceData.Count - 1;
            listBox.ScrollIntoView(listBox.SelectedItem);
        }
        /// <summary>
        /// 获得元素的内容
        /// </summary>
        /// <param name="elementData"></param>
        /// <returns></returns>
        private string GetElementContent(FloatButtonElementData elementData)
        {
            string temp = string.Empty;
            switch (elementData.Type)
            {
                case FloatButtonElementData.controlType.picture_type:
                    {
                        // Picture elements show their image file name, or, when the image comes
                        // from a string, a description with the 1-based string number.
                        temp = elementData.IsStrImage ? "字符串[" + (Convert.ToInt32(elementData.IndexOfStr) + 1).ToString() + "]指定的图片" : elementData.Image;
                    }
                    break;
                case FloatButtonElementData.controlType.string_type:
                    {
                        System.Text.StringBuilder str_index = new System.Text.StringBuilder();
                        // Pads the 1-based number to three digits: StrIndex 4 gives "T005",
                        // StrIndex 11 gives "T012".
                        if (Convert.ToInt32(elementData.StrIndex) + 1 >= 10)
                        {
                            str_index.Append("T0" + (Convert.ToInt32(elementData.StrIndex) + 1).ToString());
                        }
                        else
                        {
                            str_index.Append("T00" + (Convert.ToInt32(elementData.StrIndex) + 1).ToString());
                        }
                        int index = Convert.ToInt32(elementData.StrIndex);
                        if (index < GlobalTempVar.Pdata.GameStr.Data.Count)
                        {
                            temp = "[" + str_index.ToString() + ":" + GlobalTempVar.Pdata.GameStr.Data[index].ToString() + "]";
                        }
                    }
                    break;
                case FloatButtonElementData.controlType.variable_type:
                    {
                        System.Text.StringBuilder var_index = new System.Text.StringBuilder();
                        // Same padding as the string case: VarIndex 0 gives "V001", VarIndex 9
                        // gives "V010".
                        if (Convert.ToInt32(elementData.VarIndex) + 1 >= 10)
                        {
                            var_index.Append("V0" + (Convert.ToInt32(elementData.VarIndex) + 1).ToString());
                        }
                        else
                        {
                            var_index.Append("V00" + (Convert.ToInt32(elementData.VarIndex) + 1).ToString());
                        }
                        int index = Convert.ToInt32(elementData.VarIndex);
                        if (index < GlobalTempVar.Pdata.GameVar.Data.Count)
                        {
                            temp = "[" + var_index.ToString() + ":" + GlobalTempVar.Pdata.GameVar.Data[index].ToString() + "]";
                        }
                    }
                    break;
                case FloatButtonElementData.controlType.varBar_type:
                    // Formats both indices 1-based with three digits, e.g. VarIndex 0 and StrIndex
                    // 2 give "[001]/003" after the localized prefix.
                    temp = LangClass.GetResourceByKey("CUSTOMUI_VAR") + "[" + string.Format("{0:D3}", elementData.VarIndex + 1) + "]/" + string.Format("{0:D3}", elementData.StrIndex + 1); ;
                    break;
                default:
                    temp = "未设置";
                    break;
            }
            return temp;
        }
        /// <summary>
        /// 刷新预览界面
        /// </summary>
        /// <param name="floatButton"></param>
        private void RefreshUI(List<FloatButtonData> floatButton)
        {
            ShowCanvas.Children.Clear();
            // Example: a canvas 800 wide, a 1280 wide screen and zoom 0.5 give (800 - 640) / 2 =
            // 80; a negative result is clamped to 0.
            d_x = (ShowCanvas.Width - GlobalTempVar.Pdata.Screen_hash.Width * zoom) / 2;
            d_x = d_x < 0 ? 0 : d_x;
            d_y = (ShowCanvas.Height - GlobalTempVar.Pdata.Screen_hash.Height * zoom) / 2;
            d_y = d_y < 0 ? 0 : d_y;

            for (int i = 0; i < floatButton.Count; i++)
            {
                Canvas canvas = new Canvas();
                // The button canvas takes the unscaled screen size, while its children are placed
                // at element X and Y times zoom relative to the button's origin.
                canvas.Width = GlobalTempVar.Pdata.Screen_hash.Width;
                canvas.Height = GlobalTempVar.Pdata.Screen_hash.Height;
                for (int j = 0; j < floatButton[i].ElementList.Count; j++)
                {
                    if (floatButton[i].ElementList[j].Type == FloatButtonElementData.controlType.variable_type || floatButton[i].ElementList[j].Type == FloatButtonElementData.controlType.string_type)
                    {
                        MyImage strImage = new MyImage(zoom);
                        // The text is measured first so it can be drawn into a viewport of exactly
                        // that size.
                        Size tSize = ImageClass.GetTextSize(GetElementContent(floatButton[i].ElementList[j]), FloatUtils.GetFontName(), FloatUtils.GetFontSize());
                        strImage.MySource = ImageClass.DrawTextToViewport(GetElementContent(floatButton[i].ElementList[j]), FloatUtils.GetFontName(), FloatUtils.GetFontSize(), SystemSetPic.StringToColor(floatButton[i].ElementList[j].FontColor), 0, 0, new System.Windows.Rect(0, 0, tSize.Width, tSize.Height));
                        strImage.HorizontalAlignment = HorizontalAlignment.Left;
                        strImage.VerticalAlignment = VerticalAlignment.Top;
                        strImage.PicZoom = 100;
                        strImage.SetHeightAndWidth(true, true);
                        strImage.SetValue(Canvas.LeftProperty, floatButton[i].ElementList[j].X * zoom);
                        strImage.SetValue(Canvas.TopProperty, floatButton[i].ElementList[j].Y * zoom);
                        // Every element and its button canvas carry the button index i in Tag.
                        strImage.Tag = i;
                        canvas.Children.Add(strImage);
                    }
                    if (floatButton[i].ElementList[j].Type == FloatButtonElementData.controlType.picture_type)// 载入图片按钮
                    {
                        MyImage pic = new MyImage(zoom);
                        if (floatButton[i].ElementList[j].IsStrImage)
                        {
                            // Images chosen by a string at run time have no file yet, so a bundled
                            // placeholder bitmap is shown.
                            pic.MySource = new BitmapImage(new Uri("pack://application:,,,/StaticResource/Bitmap/string_pic.jpg"));
                        }
                        else
                        {
                            pic.MySource = ImageClass.LoadBitmapSource(FloatUtils.GetImageAllPath("Other", floatButton[i].ElementList[j].Image));
                        }
                        pic.HorizontalAlignment = HorizontalAlignment.Left;
                        pic.VerticalAlignment = VerticalAlignment.Top;
                        pic.PicZoom = 100;
                        pic.SetHeightAndWidth(true, true);
                        pic.SetValue(Canvas.LeftProperty, floatButton[i].ElementList[j].X * zoom);
                        pic.SetValue(Canvas.TopProperty, floatButton[i].ElementList[j].Y * zoom);
                        pic.Tag = i;
                        canvas.Children.Add(pic);
                    }
                    if (floatButton[i].ElementList[j].Type == FloatButtonElementData.controlType.varBar_type)// 载入自订义按钮
                    {
                        MyImage pic = new MyImage(zoom);
                        pic.MySource = ImageClass.LoadBitmapSource(FloatUtils.GetImageAllPath("Other", floatButton[i].ElementList[j].Image));
                        pic.HorizontalAlignment = HorizontalAlignment.Left;
                        pic.VerticalAlignment = VerticalAlignment.Top;
                        pic.PicZoom = 100;
                        pic.SetHeightAndWidth(true, true);
                        pic.SetValue(Canvas.LeftProperty, floatButton[i].ElementList[j].X * zoom);
                        pic.SetValue(Canvas.TopProperty, floatButton[i].ElementList[j].Y * zoom);
                        pic.Tag = i;
                        canvas.Children.Add(pic);
                    }
                }
                canvas.HorizontalAlignment = HorizontalAlignment.Left;
                canvas.VerticalAlignment = VerticalAlignment.Top;
                // Button origin in the preview is the centring offset plus the scaled button
                // position; e.g. d_x 80, X 100 and zoom 0.5 give Left 130.
                canvas.SetValue(Canvas.LeftProperty, d_x + (floatButton[i].X) * zoom);
                canvas.SetValue(Canvas.TopProperty, d_y + (floatButton[i].Y) * zoom);
                canvas.Tag = i;
                ShowCanvas.Children.Add(canvas);
                // Buttons sit at Z 0 beneath the masks at Z 1, so any part drawn outside the
                // screen area is tinted.
                Panel.SetZIndex(canvas, 0);
            }
            //左遮罩
            RectangleGeometry geometry = new RectangleGeometry();

            // Left mask covers the strip from the canvas edge to where the scaled screen begins.
            geometry.Rect = new Rect(0, 0, d_x, ShowCanvas.Height);
            Path masking = new Path();
            masking.Fill = new SolidColorBrush(Color.FromArgb(150, 255, 150, 60));
            masking.Data = geometry;
            masking.SnapsToDevicePixels = true;
            ShowCanvas.Children.Add(masking);
            Panel.SetZIndex(masking, 1);
            //右遮罩
            RectangleGeometry geometry1 = new RectangleGeometry();
            // Right mask starts at the right edge of the scaled screen, with that width truncated
            // to an integer, and reuses d_x as its width because the screen is centred.
            geometry1.Rect = new Rect((d_x + (int)(GlobalTempVar.Pdata.Screen_hash.Width * zoom)), 0, d_x, ShowCanvas.Height);
            Path masking1 = new Path();
            masking1.Fill = new SolidColorBrush(Color.FromArgb(150, 255, 150, 60));
            masking1.Data = geometry1;
            masking1.SnapsToDevicePixels = true;
            ShowCanvas.Children.Add(masking1);
            Panel.SetZIndex(masking1, 1);
        }

        /// <summary>
        /// Updates X in both lists and moves only the matching button canvas, avoiding a full
        /// RefreshUI.
        /// </summary>
        private void XUpDown_ValueChanged(object sender, EventArgs e)
        {
            int index = listBox.SelectedIndex;
            if (index < 0)
            {
                return;
            }
            _DataList[index].X = (int)XUpDown.Value;
            _SourceData[index].X = (int)XUpDown.Value;
            // The per-button canvases are added to Children before the two mask paths, so a valid
            // index is matched and the loop breaks before the masks are reached.
            foreach (Canvas canvas in ShowCanvas.Children)
            {
                if (int.Parse(canvas.Tag.ToString()) == index)
                {
                    // Same placement rule as RefreshUI: offset plus value times zoom.
                    canvas.SetValue(Canvas.LeftProperty, d_x + XUpDown.Value * zoom);
                    break;
                }
            }

            SetApplyBtnEnabled(true);
        }

        private void YUpDown_ValueChanged(object sender, EventArgs e)
        {
            // Same steps as the X handler, applied to Y and Canvas.TopProperty.
            int index = listBox.SelectedIndex;
            if (index < 0)
            {
                return;
            }
            _DataList[index].Y = (int)YUpDown.Value;
            _SourceData[index].Y = (int)YUpDown.Value;
            foreach (Canvas canvas in ShowCanvas.Children)
            {
                if (int.Parse(canvas.Tag.ToString()) == index)
                {
                    canvas.SetValue(Canvas.TopProperty, d_y + YUpDown.Value * zoom);
                    break;
                }
            }

            SetApplyBtnEnabled(true);
        }

        private void listBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int index = listBox.SelectedIndex;
            // A selection of -1, e.g. after the last row is removed, leaves the spinners
            // unchanged.
            if (index != -1)
            {
                XUpDown.Value = _DataList[index].X;
                YUpDown.Value = _DataList[index].Y;
            }
        }
        /// <summary>
        /// 应用按钮是否Enable状态
        /// </summary>
        /// <param name="isEnabled"></param>
        private void SetApplyBtnEnabled(bool isEnabled)
        {
            ApplyBtn.IsEnabled = isEnabled;
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the modal dialog; the working copy is discarded.
            this.DialogResult = false;
        }
        /// <summary>
        /// 应用按钮
        /// </summary>
        private void ApplyBtn_Click(object sender, RoutedEventArgs e)
        {
            // This assigns a copy of the dialog's list, so edits made after Apply stay local
            // until the next Apply or OK.
            GlobalTempVar.Pdata.System.FBtnList = (List<FloatButtonData>)ProjectClass.DeepCopy(_SourceData);
            ProjectClass.SetUnSaveText(); // 设置为未保存
            SetApplyBtnEnabled(false);
            // Redraws the float buttons in the main scene so it shows the applied data.
            TempVar.MainForm.gameScene.RefreshFloatButton();
        }
        /// <summary>
        /// 确定按钮
        /// </summary>
        private void SureBtn_Click(object sender, RoutedEventArgs e)
        {
            // Unlike Apply, the working list itself is stored rather than a copy; the dialog
            // closes right after, so no further edits reach it from here.
            GlobalTempVar.Pdata.System.FBtnList = _SourceData;
            ProjectClass.SetUnSaveText(); // 设置为未保存
            this.DialogResult = true;
            TempVar.MainForm.gameScene.RefreshFloatButton();
        }

        private void BaseWindow_Loaded(object sender, RoutedEventArgs e)
        {
            LblTitle = LangClass.GetResourceByKey("FLOAT_FLOATBUTTONSET");
        }

        private void Command_Edit_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Edit and Delete commands are available only while a row is selected.
            e.CanExecute = (listBox.SelectedIndex >= 0);
        }

        private void Command_Edit_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Edit();
        }

        private void Command_Delete_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = (listBox.SelectedIndex >= 0);
        }

        private void Command_Delete_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Remove();
        }

        private void NewItem_Click(object sender, RoutedEventArgs e)
        {
            Add();
        }

    }
}
