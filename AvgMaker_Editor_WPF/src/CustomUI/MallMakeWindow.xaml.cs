/*
 * Provides two editor windows for custom UI data. MallMakeWindow holds a mall-type CustomUIData,
 * either new or produced by ProjectClass.DeepCopy, together with font and layout fields, and
 * InitControl sets up the font button and a fresh CustomUIGood. UIPreviewWindow takes a
 * CustomUIData through ProjectClass.DeepCopy, replaces its variable and string tables with new
 * ones seeded from its controls, and lists those entries as editable PreviewItem rows in a grid.
 * On confirm it turns each control into a BindItem, reading values back from the grid rows through
 * GetVarValue, and shows the result in a modal PreviewWindow sized to the project screen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using AvgMaker_Editor_WPF.Root;
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.DataStructure.GlobalObject;
using MELSAREL.AvgMaker.DataStructure.CydeZa;
using MELSAREL.AvgMaker.DataStructure.CydeZa.CustomUI;
using MELSAREL.AvgMaker.CommonUI.PicControl;
using MELSAREL.AvgMaker.CommonUI.Root;
using BrineLin;
using Point = System.Windows.Point;

namespace AvgMaker_Editor_WPF.CustomUI
{
    public partial class MallMakeWindow : Window
    {
        /// <summary>
        /// Data this window works on; the parameterless constructor creates a new mall-type
        /// instance, the other stores the result of ProjectClass.DeepCopy on the passed item.
        /// </summary>
        public CustomUIData SourceData;

        private CustomUIGood customUIGood;

        /// <summary>
        /// 小物品单位
        /// </summary>
        CustomUIGoodItem customUIGoodItem;

        private int FontSize = 20;

        /// <summary>
        /// Read once from the localized resources when the window is created; InitControl uses it
        /// as the initial font shown on the font button.
        /// </summary>
        private string FontName = LangClass.GetResourceByKey("CUSTOMUI_HETI");

        /// <summary>
        /// 购买界面x坐标
        /// </summary>
        private int Goods_X;

        /// <summary>
        /// 购买界面y坐标
        /// </summary>
        private int Goods_Y;

        private int GoodsWidth = 500;
        private int GoodsHeight = 300;

        private BitmapImage CurrentImage;

        /// <summary>
        /// 游戏运行时的全局游戏变量
        /// </summary>
        private GameVar GameData;

        public MallMakeWindow()
        {
            InitializeComponent();

            // Without an argument the window starts from an empty data object of the Mall UI type.
            SourceData = new CustomUIData(CustomUIData.customUIType.Mall);
        }

        public MallMakeWindow(CustomUIData item)
        {
            InitializeComponent();

            // The passed item is run through ProjectClass.DeepCopy and cast back to CustomUIData
            // rather than stored as given.
            SourceData = (CustomUIData)ProjectClass.DeepCopy(item);
        }

        private void Init()
        {
        }
        /// <summary>
        /// 初始化一些必要的东西
        /// </summary>
        private void InitControl()
        {
            ChooseFontTextBtn.SetText(FontName, false);
            // The button both displays FontName and carries it in objs, so its label and its
            // attached value start out as the same font.
            ChooseFontTextBtn.objs = new object[] { FontName };
            // Each call replaces customUIGood with a new, empty instance.
            customUIGood = new CustomUIGood();
        }

        private void InitControlWithparams(CustomUIData data)
        {
        }

        private void ImportMallBtn_Click(object sender, RoutedEventArgs e)
        {
        }

        private void ExportMallBtn_Click(object sender, RoutedEventArgs e)
        {
        }

        private void SureBtn_Click(object sender, RoutedEventArgs e)
        {
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
        }

        private void ColorGrid_MouseDown(object sender, MouseButtonEventArgs e)
        {
        }
    }
    /// <summary>
    /// UIPreviewWindow.xaml 的交互逻辑
    /// </summary>
    public partial class UIPreviewWindow : BaseWindow
    {
        /// <summary>
        /// Working data for the preview; InitControl replaces its VarHash and StrHash, and
        /// GetVarValue writes values edited in the grid back into them.
        /// </summary>
        private CustomUIData SourceData;

        /// <summary>
        /// Rows bound to dataGrid and searched by GetVarValue, so InitControl must have filled it
        /// before SureBtn_Click builds the preview.
        /// </summary>
        private List<PreviewItem> dataList;

        /// <summary>
        /// Preview surface rebuilt on each confirm click and handed to the PreviewWindow as its
        /// content.
        /// </summary>
        SystemSetPic sysSetPic;

        public UIPreviewWindow(CustomUIData item)
        {
            InitializeComponent();

            this.SourceData = (CustomUIData)ProjectClass.DeepCopy(item);
            // When the copy is null, InitControl is skipped, so no grid rows are built.
            if (this.SourceData != null)
            {
                this.InitControl(this.SourceData);
            }
        }

        /// <summary>
        /// Gives every control that reads a variable or string a starting table entry, then lists
        /// all table entries as grid rows. Any exception stops the remaining steps; because it is
        /// caught here, the window still opens, possibly with no rows bound.
        /// </summary>
        private void InitControl(CustomUIData item)
        {
            try
            {
                dataList = new List<PreviewItem>();

                //数据隔离
                item.VarHash = new Hashtable();
                item.StrHash = new Hashtable();

                // Hashtable's indexer returns null for a missing key, so each "== null" test below
                // covers both an absent key and a key stored with a null value.
                for (int i = 0; i < item.ControlList.Count; i++)
                {
                    CustomUIItem controlItem = item.ControlList[i];
                    if (controlItem != null)
                    {
                        if (controlItem.Type == CustomUIItem.controlType.Button)
                        {
                            // A user-index button gets "0" when its entry is missing, null or
                            // empty. Otherwise an existing entry is overwritten with "0". Example:
                            // a user-index button on index 5, where an earlier control already
                            // stored "3", is reset to "0" by the else branch.
                            if (controlItem.IsUserIndex && (!item.VarHash.ContainsKey(controlItem.Index) || (item.VarHash[controlItem.Index] == null) || (String.IsNullOrEmpty(item.VarHash[controlItem.Index].ToString()))))
                            {
                                try
                                {
                                    // Add throws if the key already exists, for example with an
                                    // empty value; the empty catch leaves that entry unchanged.
                                    item.VarHash.Add(controlItem.Index, "0");
                                }
                                catch
                                {
                                }
                            }
                            else
                            {
                                if (item.VarHash.ContainsKey(controlItem.Index))
                                {
                                    try
                                    {
                                        item.VarHash[controlItem.Index] = "0";
                                    }
                                    catch
                                    {
                                    }
                                }
                            }
                        }
                        else if (controlItem.Type == CustomUIItem.controlType.Var)
                        {
                            // Add fails only when the key is present with a null value; the catch
                            // then assigns to that existing key instead.
                            if (item.VarHash[controlItem.Index] == null)
                            {
                                try
                                {
                                    item.VarHash.Add(controlItem.Index, "0");
                                }
                                catch
                                {
                                    item.VarHash[controlItem.Index] = "";
                                }
                            }
                        }
                        else if (controlItem.Type == CustomUIItem.controlType.String)
                        {
                            // String controls are seeded with an empty string, so a new text entry
                            // starts blank.
                            if (item.StrHash[controlItem.Index] == null)
                            {
                                try
                                {
                                    item.StrHash.Add(controlItem.Index, "");
                                }
                                catch
                                {
                                    item.StrHash[controlItem.Index] = "";
                                }
                            }
                        }
                        else if (controlItem.Type == CustomUIItem.controlType.Picture)
                        {
                            // Only pictures whose file name comes from a string variable need an
                            // entry, keyed by StringIndex rather than Index.
                            if (controlItem.IsUserString)
                            {
                                if (item.StrHash[controlItem.StringIndex] == null)
                                {
                                    try
                                    {
                                        item.StrHash.Add(controlItem.StringIndex, "");
                                    }
                                    catch
                                    {
                                        item.StrHash[controlItem.StringIndex] = "";
                                    }
                                }
                            }
                        }
                        else if (controlItem.Type == CustomUIItem.controlType.VarBar)
                        {
                            // A variable bar reads two variables, a maximum (MaxVar) and a current
                            // value (Index), and both are seeded with "0".
                            if (item.VarHash[controlItem.MaxVar] == null)
                            {
                                try
                                {
                                    item.VarHash.Add(controlItem.MaxVar, "0");
                                }
                                catch
                                {
                                    item.VarHash[controlItem.MaxVar] = "0";
                                }
                            }
                            if (item.VarHash[controlItem.Index] == null)
                            {
                                try
                                {
                                    item.VarHash.Add(controlItem.Index, "0");
                                }
                                catch
                                {
                                    item.VarHash[controlItem.Index] = "0";
                                }
                            }
                        }

                        // With IsUserVar set, X and Y hold variable indices rather than
                        // coordinates, so both indices get "0" entries for GetVarValue to read
                        // later.
                        if (controlItem.IsUserVar)
                        {
                            if (item.VarHash[controlItem.X] == null)
                            {
                                try
                                {
                                    item.VarHash.Add(controlItem.X, "0");

                                }
                                catch
                                {
                                    item.VarHash[controlItem.X] = "0";
                                }
                            }
                            if (item.VarHash[controlItem.Y] == null)
                            {
                                try
                                {
                                    item.VarHash.Add(controlItem.Y, "0");
                                }
                                catch
                                {
                                    item.VarHash[controlItem.Y] = "0";
                                }
                            }
                        }
                    }
                }

                // Each Hashtable key is cast to int by the foreach, and rows come out in the
                // table's enumeration order, not sorted by index.
                foreach (int key in item.VarHash.Keys)
                {
                    PreviewItem preItem = new PreviewItem();
                    preItem.Type = LangClass.GetResourceByKey("CUSTOMUI_BIANLANG");
                    preItem.VarIndex = key;
                    // Shown to the user 1-based: variable key 0 is displayed as 1.
                    preItem.ShowIndex = key + 1;
                    // Keys outside the project's variable list fall back to the name of entry 0.
                    // Example: key 150 with 100 variables shows the name of variable 0.
                    preItem.VarName = GlobalTempVar.Pdata.GameVar.Data[key >= 0 && key < GlobalTempVar.Pdata.GameVar.Data.Count ? key : 0].Name;
                    // The value is shown as text; a null entry is shown as "0".
                    preItem.Value = item.VarHash[key] == null ? "0" : item.VarHash[key].ToString();
                    dataList.Add(preItem);
                }

                foreach (int key in item.StrHash.Keys)
                {
                    PreviewItem preItem = new PreviewItem();
                    preItem.Type = LangClass.GetResourceByKey("COMMON_STRING");
                    preItem.VarIndex = key;
                    // String rows use the same 1-based display index and the same fallback to
                    // entry 0 for out-of-range names.
                    preItem.ShowIndex = key + 1;
                    preItem.VarName = GlobalTempVar.Pdata.GameStr.Data[key >= 0 && key < GlobalTempVar.Pdata.GameStr.Data.Count ? key : 0].Name;
                    preItem.Value = item.StrHash[key] == null ? "0" : item.StrHash[key].ToString();
                    dataList.Add(preItem);
                }

                // With automatic columns off, the grid shows only the columns declared for it, not
                // one per PreviewItem property.
                this.dataGrid.AutoGenerateColumns = false;
                this.dataGrid.ItemsSource = dataList;
            }
            catch (Exception e)
            {
            }
        }

        private void SureBtn_Click(object sender, RoutedEventArgs e)
        {
            // A fresh preview surface is built on every click from the values currently in the
            // grid rows.
            sysSetPic = new SystemSetPic();
            sysSetPic.IsDialogParent = false;
            // Sized to the project screen so that control coordinates map directly onto it.
            sysSetPic.Width = GlobalTempVar.Pdata.Screen_hash.Width;
            sysSetPic.Height = GlobalTempVar.Pdata.Screen_hash.Height;
            // GetBindItemList reads values through GetVarValue, so edits made in the grid appear
            // in this preview.
            sysSetPic.Init(GetBindItemList(SourceData.ControlList));
            sysSetPic.IsCanMoveGroup = false;
            // The host window is 30 units taller than the screen-sized content. ShowDialog blocks
            // until the preview is closed.
            new PreviewWindow((int)sysSetPic.Width, (int)sysSetPic.Height + 30) { Width = sysSetPic.Width, Height = sysSetPic.Height + 30, Content = sysSetPic }.ShowDialog();
            // Setting DialogResult closes this window after the preview dialog returns.
            this.DialogResult = true;
        }
        /// <summary>
        /// 获取列表中ControlList的数据转换成列表BindItemList
        /// </summary>
        /// <param name="items"></param>
        public List<BindItem> GetBindItemList(List<CustomUIItem> items)
        {
            // Builds one or two BindItems per control, depending on its type, resolving variable
            // values and variable-driven positions through GetVarValue. Controls of any other type
            // add nothing.
            List<BindItem> result = new List<BindItem>();
            result = new List<BindItem>();
            for (int k = 0; k < items.Count; k++)
            {
                // Each control is wrapped separately, so one that throws, for example on a bad
                // number or index, is skipped and the others are still added.
                try
                {
                    if (items[k].Type == CustomUIItem.controlType.Picture)
                    {

                        // The image file comes either from the string variable at StringIndex or
                        // from the fixed ImagePath1, in both cases under the project's
                        // Graphics\Other folder.
                        BitmapImage bI = items[k].IsUserString ? ImageClass.LoadBitmapSource(GlobalTempVar.ProjectPath + @"\Graphics\Other\" + GetVarValue(2, items[k].StringIndex)) : ImageClass.LoadBitmapSource(GlobalTempVar.ProjectPath + @"\Graphics\Other\" + items[k].ImagePath1);
                        // For Picture and String controls, variable-driven coordinates are not
                        // resolved here; they are placed at 0,0.
                        BindItem bindStringItem = new BindItem(BindType.Image, bI, new Point(items[k].IsUserVar ? 0 : items[k].X, items[k].IsUserVar ? 0 : items[k].Y));

                        result.Add(bindStringItem);
                    }
                    else if (items[k].Type == CustomUIItem.controlType.String)
                    {
                        // The text shown is the current value of the string variable at Index.
                        string textValue = GetVarValue(2, items[k].Index);
                        BindItem bindStringItem = new BindItem(BindType.Text, textValue, new Point(items[k].IsUserVar ? 0 : items[k].X, items[k].IsUserVar ? 0 : items[k].Y));
                        bindStringItem.FontColor = items[k].Color;
                        result.Add(bindStringItem);
                    }
                    else if (items[k].Type == CustomUIItem.controlType.Var)
                    {
                        int testX = 0;
                        int testY = 0;
                        // TryParse leaves 0 when the variable text is not a whole number, so such
                        // a position becomes 0.
                        int.TryParse(GetVarValue(1, items[k].X), out testX);
                        int.TryParse(GetVarValue(1, items[k].Y), out testY);
                        int x = items[k].IsUserVar ? testX : items[k].X;
                        int y = items[k].IsUserVar ? testY : items[k].Y;

                        // The number is kept as text, so the digits reach CutPicByTestValues or
                        // the text item exactly as entered in the grid.
                        string numberValue = GetVarValue(1, items[k].Index);

                        BindItem bindNumberItem = null;
                        if (items[k].IsUserIndex)
                        {
                            //空 BindItem的情况值存在 均使用 ValueBind类型
                            bindNumberItem = CutPicByTestValues(items[k].ImagePath1, numberValue, new Point(x, y));
                        }
                        // Plain text is used when digit rendering was not requested or returned
                        // null.
                        if (bindNumberItem == null)
                        {
                            bindNumberItem = new BindItem(BindType.Text, numberValue, new Point(x, y));
                            bindNumberItem.FontColor = items[k].Color;
                        }

                        result.Add(bindNumberItem);
                    }
                    else if (items[k].Type == CustomUIItem.controlType.VarBar)
                    {
                        int testX = 0;
                        int testY = 0;
                        int.TryParse(GetVarValue(1, items[k].X), out testX);
                        int.TryParse(GetVarValue(1, items[k].Y), out testY);
                        int x = items[k].IsUserVar ? Convert.ToInt32(testX) : items[k].X;
                        int y = items[k].IsUserVar ? Convert.ToInt32(testY) : items[k].Y;

                        // The bar's two images, ImagePath1 and ImagePath2, are placed at the same
                        // point and added in that order; an image whose load returns null is left
                        // out.
                        BitmapImage bI1 = ImageClass.LoadBitmapSource(GlobalTempVar.ProjectPath + @"\Graphics\Other\" + items[k].ImagePath1);
                        BitmapImage bI2 = ImageClass.LoadBitmapSource(GlobalTempVar.ProjectPath + @"\Graphics\Other\" + items[k].ImagePath2);
                        if (bI1 != null)
                        {
                            BindItem bPointerItem = new BindItem(BindType.Image, bI1, new Point(x, y));
                            result.Add(bPointerItem);
                        }
                        if (bI2 != null)
                        {
                            BindItem bPointerItem = new BindItem(BindType.Image, bI2, new Point(x, y));
                            result.Add(bPointerItem);
                        }
                    }
                    else if (items[k].Type == CustomUIItem.controlType.Button)
                    {
                        // The button variable's value is 1-based. Example: value "3" with 5
                        // buttons gives index 2, and value "7" gives index 0. A non-numeric value
                        // makes Convert.ToInt32 throw, and the control is skipped.
                        int index = (Convert.ToInt32(GetVarValue(1, items[k].Index)) - 1) < GlobalTempVar.Pdata.System.Buttons.Count ? (Convert.ToInt32(GetVarValue(1, items[k].Index)) - 1) : 0;
                        BitmapImage bI = null;
                        // A value of 0 gives -1, so the control's own Index is used directly as
                        // the button index, falling back to 0 when it is too large.
                        if (index < 0)
                        {
                            index = (items[k].Index < GlobalTempVar.Pdata.System.Buttons.Count ? items[k].Index : 0);
                            bI = items[k].IsUserIndex ? new BitmapImage(new Uri("pack://application:,,,/StaticResource/Bitmap/var_pic.jpg")) : ImageClass.LoadBitmapSource(GlobalTempVar.ProjectPath + @"\Graphics\Button\" + GlobalTempVar.Pdata.System.Buttons[index].NoneImage.name);
                        }
                        else
                        {
                            // With a non-negative index, the image depends on IsUserIndex: the
                            // project's button NoneImage, or the built-in var_pic.jpg resource.
                            bI = items[k].IsUserIndex ? ImageClass.LoadBitmapSource(GlobalTempVar.ProjectPath + @"\Graphics\Button\" + GlobalTempVar.Pdata.System.Buttons[index].NoneImage.name) : new BitmapImage(new Uri("pack://application:,,,/StaticResource/Bitmap/var_pic.jpg"));
                        }
                        if (bI != null)
                        {
                            int testX = 0;
                            int testY = 0;
                            int.TryParse(GetVarValue(1, items[k].X), out testX);
                            int.TryParse(GetVarValue(1, items[k].Y), out testY);
                            // Unlike Picture and String controls, button positions resolve
                            // IsUserVar through the X and Y variables.
                            BindItem bindButtonitem = new BindItem(BindType.Image, bI, new Point(items[k].IsUserVar ? Convert.ToInt32(testX) : items[k].X, items[k].IsUserVar ? Convert.ToInt32(testY) : items[k].Y));
                            result.Add(bindButtonitem);
                        }
                    }
                }
                catch (Exception e)
                {
                }
            }
            return result;
        }

        /// <summary>
        /// Builds a number image by cutting digit cells from a strip of ten equal-width cells,
        /// where cell n holds digit n. It returns null when the file is missing in both
        /// Graphics\Other and Graphics, when the value is empty, or on any exception; the caller
        /// then falls back to text.
        /// </summary>
        private BindItem CutPicByTestValues(string picPath, string testValues, Point setPosition)
        {
            BindItem btI = null;
            try
            {
                if (System.IO.File.Exists(GlobalTempVar.ProjectPath + @"\Graphics\Other\" + picPath) || (System.IO.File.Exists(GlobalTempVar.ProjectPath + @"\Graphics\" + picPath)))
                {
                    if ((!string.IsNullOrEmpty(testValues)) && testValues.Length > 0)
                    {
                        //图片转换为image
                        Image bitmap = null;
                        // Graphics\Other takes precedence over Graphics when the file exists in
                        // both.
                        if (System.IO.File.Exists(GlobalTempVar.ProjectPath + @"\Graphics\Other\" + picPath))
                        {
                            bitmap = Image.FromFile(GlobalTempVar.ProjectPath + @"\Graphics\Other\" + picPath);
                        }
                        else
                        {
                            bitmap = Image.FromFile(GlobalTempVar.ProjectPath + @"\Graphics\" + picPath);
                        }
                        // Width / 10 is integer division before the result is stored as a double.
                        // Example: a 205-pixel strip gives 20-pixel cells.
                        double picMinWidth = bitmap.Width / 10;
                        // One cell per character, so with 20-pixel cells "305" produces a
                        // 60-pixel-wide image as tall as the strip.
                        Bitmap newbitmap = new Bitmap((int)picMinWidth * testValues.Length, bitmap.Height);
                        newbitmap.SetResolution(bitmap.HorizontalResolution, bitmap.VerticalResolution);
                        Graphics graphics = Graphics.FromImage(newbitmap);
                        graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                        graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                        graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                        // Starts transparent, so any cell that is not drawn stays see-through.
                        graphics.FillRectangle(System.Drawing.Brushes.Transparent, new Rectangle(0, 0, newbitmap.Width, newbitmap.Height));

                        char[] charValues = testValues.ToCharArray();
                        //从素材图中按testValues的值取出每个数字，并重绘到空图片中去
                        for (int i = 0; i < charValues.Length; i++)
                        {
                            int tempInt;
                            // Non-digit characters such as '-' or '.' draw nothing and leave a
                            // transparent gap of one cell.
                            if (int.TryParse(charValues[i].ToString(), out tempInt))
                            {
                                // Copies the cell for the digit into slot i. For "305" with
                                // 20-pixel cells, source x=60 goes to 0, x=0 goes to 20, and x=100
                                // goes to 40.
                                graphics.DrawImage(bitmap, (int)(i * picMinWidth), 0, new Rectangle((int)(tempInt * picMinWidth), 0, (int)picMinWidth, bitmap.Height), System.Drawing.GraphicsUnit.Pixel);
                            }
                        }
                        // The bitmap is converted before the GDI+ objects are disposed, because
                        // the conversion still reads newbitmap.
                        BitmapImage bI = ImageClass.ConventToBitmapImage(newbitmap);
                        graphics.Dispose();
                        newbitmap.Dispose();
                        bitmap.Dispose();
                        btI = new BindItem(BindType.Image, bI, setPosition);
                    }
                }
            }
            catch (Exception e)
            {
            }

            return btI;
        }

        /// <summary>
        /// Returns the grid value for a variable (typeIndex 1) or a string (any other typeIndex),
        /// matching rows by their localized type label and raw index. Variables default to "0" and
        /// strings to "", so an unlisted index reads as zero or empty.
        /// </summary>
        public string GetVarValue(int typeIndex, int index)
        {
            string typeName = typeIndex == 1 ? LangClass.GetResourceByKey("CUSTOMUI_BIANLANG") : LangClass.GetResourceByKey("COMMON_STRING");
            foreach (PreviewItem pI in dataList)
            {
                if (typeName == pI.Type && index == pI.VarIndex)
                {
                    // Only an entry that already holds a non-null value is overwritten with the
                    // grid value, so SourceData follows the user's edits.
                    if (typeIndex == 1 && SourceData.VarHash[index] != null)
                    {
                        SourceData.VarHash[index] = pI.Value;
                    }
                    else if (typeIndex == 2 && SourceData.StrHash[index] != null)
                    {
                        SourceData.StrHash[index] = pI.Value;
                    }
                    return pI.Value;
                }
            }
            return typeIndex == 1 ? "0" : "";
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            // Closes the preview window with a false result and shows no preview.
            this.DialogResult = false;
        }

        private void BaseWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // The title is set from the localized resources when the window finishes loading.
            LblTitle = LangClass.GetResourceByKey("CUSTOMUITITLE_PREVIEW");
        }

        /// <summary>
        /// 预览界面值窗口所需的实体类
        /// </summary>
        public class PreviewItem
        {
            /// <summary>
            /// Holds the localized label for variable or string, and GetVarValue compares it to
            /// tell the two tables apart, since both use the same integer keys.
            /// </summary>
            public string Type { get; set; }

            /// <summary>
            /// Raw table key used for lookups; ShowIndex is the same key plus one for display.
            /// </summary>
            public int VarIndex { get; set; }

            public string VarName { get; set; }

            public int ShowIndex { get; set; }

            public string Value { get; set; }
        }
    }
}
