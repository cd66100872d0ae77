using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using MELSAREL.AvgMaker.CommonUI.Root;
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.DataStructure.CydeZa.GameSystemData;
using MELSAREL.AvgMaker.DataStructure.GlobalObject;
using BrineLin;

namespace MELSAREL.AvgMaker.CommonUI.PicControl
{
    /// <summary>
    /// The preview of a game screen (one of the system screens, the mall, a custom UI) in which
    /// its items (BindItem) are drawn at their places and can be clicked, dragged and resized.
    /// The screen has the project's size and is scaled to fit this control.
    ///
    /// An item and its number boxes stay in step both ways: dragging an item writes its place
    /// into its X/Y boxes and raises OnChangeLocation (OnChangeWH, OnChangZoom for its size and
    /// zoom); the Change...ByNud methods move or size the items bound to a box after the box
    /// changed, and raise the same events. The sender of every event is the BindItem.
    /// While an item is dragged isMoveing is true. With IsCanMoveGroup, the other items of the
    /// dragged item's group (GroupId) move along: those placed from an offset (inside another
    /// window) keep their own place, the others are moved by the same amount.
    /// </summary>
    public class SystemSetPic : UserControl
    {
        public bool IsDialogParent;
        public bool IsCanMoveGroup;
        /// <summary>With it the project buttons of the screen (AvgButtonIndex items) move as one group.</summary>
        public bool IsCanMoveBtnGroup;
        /// <summary>The mall's goods: clicking any part of a good selects the good.</summary>
        public bool IsCanvases;
        /// <summary>Shows a tool tip with the picture's size on the items.</summary>
        public bool IsShowImageSource;
        public bool isMoveing;
        /// <summary>True when the selected item is a good (a key of the goods given to Init).</summary>
        public bool IsSelectCanvas;
        /// <summary>The index of the selected good, -1 for none.</summary>
        public int SelectIndex = -1;

        public event MouseEventHandler OnChangeLocation;
        public event MouseEventHandler OnChangeWH;
        public event MouseEventHandler OnChangZoom;
        public event MouseEventHandler OnDragEndMouseUp;
        public event MouseEventHandler OnMouseClickEvent;

        private readonly Canvas mainCanvas;
        private readonly System.Windows.Shapes.Rectangle selectionMark;
        private readonly System.Windows.Shapes.Rectangle sizeHandle;
        private readonly List<BindItem> items = new List<BindItem>();
        private readonly Dictionary<BindItem, List<BindItem>> regionChildren = new Dictionary<BindItem, List<BindItem>>();
        private List<BindItem> goods = new List<BindItem>();
        private Dictionary<BindItem, List<BindItem>> goodParts = new Dictionary<BindItem, List<BindItem>>();
        private BindItem selected;
        private BindItem dragged;
        private bool isResizing;
        private Point dragStart;
        private readonly Dictionary<BindItem, Point> startLocations = new Dictionary<BindItem, Point>();
        private readonly Dictionary<BindItem, Point> startOffsets = new Dictionary<BindItem, Point>();
        private Size startSize;

        public SystemSetPic()
        {
            int width = 800;
            int height = 600;
            if (GlobalTempVar.Pdata != null && GlobalTempVar.Pdata.Screen_hash != null && GlobalTempVar.Pdata.Screen_hash.Width > 0)
            {
                width = GlobalTempVar.Pdata.Screen_hash.Width;
                height = GlobalTempVar.Pdata.Screen_hash.Height;
            }
            this.mainCanvas = new Canvas { Width = width, Height = height, ClipToBounds = true, Background = Brushes.Black };
            this.selectionMark = new System.Windows.Shapes.Rectangle { Stroke = Brushes.Red, StrokeThickness = 2, IsHitTestVisible = false, Visibility = Visibility.Collapsed };
            Panel.SetZIndex(this.selectionMark, int.MaxValue - 1);
            this.sizeHandle = new System.Windows.Shapes.Rectangle { Fill = Brushes.Red, Width = 10, Height = 10, Cursor = Cursors.SizeNWSE, Visibility = Visibility.Collapsed };
            Panel.SetZIndex(this.sizeHandle, int.MaxValue);
            this.sizeHandle.MouseLeftButtonDown += this.SizeHandle_MouseLeftButtonDown;
            this.mainCanvas.MouseMove += this.MainCanvas_MouseMove;
            this.mainCanvas.MouseLeftButtonUp += this.MainCanvas_MouseLeftButtonUp;
            this.mainCanvas.MouseLeftButtonDown += (sender, e) =>
            {
                if (e.Source == this.mainCanvas)
                {
                    this.Select(null);
                }
            };
            this.Content = new Viewbox { Stretch = Stretch.Uniform, Child = this.mainCanvas };
        }

        #region filling

        public void Init(List<BindItem> bindItems)
        {
            this.Clear();
            this.AddAll(bindItems);
            this.Redraw();
        }

        /// <summary>
        /// back is the bottom picture, region an area (such as a text area or the list area) whose
        /// contents are placed from its top left and move with it, then the other items; extra
        /// is one more item.
        /// </summary>
        public void Init(BindItem back, BindItem region, List<BindItem> contents, List<BindItem> bindItems, BindItem extra = null)
        {
            this.Init(back, region, contents, bindItems, false);
            if (extra != null)
            {
                this.AddItem(extra);
                this.Redraw();
            }
        }

        /// <summary>
        /// As the other Init; with isTCardList the contents are cut to the region (a list that
        /// scrolls inside it).
        /// </summary>
        public void Init(BindItem back, BindItem region, List<BindItem> contents, List<BindItem> bindItems, bool isTCardList)
        {
            this.Clear();
            this.AddItem(back);
            this.AddItem(region);
            if (contents != null)
            {
                foreach (BindItem content in contents)
                {
                    if (region != null)
                    {
                        content.OffsetX += region.Absolute.X;
                        content.OffsetY += region.Absolute.Y;
                        if (isTCardList)
                        {
                            content.Region = region;
                        }
                        if (!this.regionChildren.ContainsKey(region))
                        {
                            this.regionChildren[region] = new List<BindItem>();
                        }
                        this.regionChildren[region].Add(content);
                    }
                    this.AddItem(content);
                }
            }
            this.AddAll(bindItems);
            this.Redraw();
        }

        /// <summary>
        /// The mall: the background, the goods (each good's window item and its parts, which move
        /// with it), the other items, and the description areas with their texts.
        /// </summary>
        public void Init(BindItem back, Dictionary<BindItem, List<BindItem>> goodItems, List<BindItem> bindItems,
            List<BindItem> introViews = null, List<BindItem> intros = null)
        {
            this.Clear();
            this.AddItem(back);
            this.goodParts = goodItems ?? new Dictionary<BindItem, List<BindItem>>();
            this.goods = this.goodParts.Keys.ToList();
            foreach (KeyValuePair<BindItem, List<BindItem>> good in this.goodParts)
            {
                this.AddItem(good.Key);
                this.AddAll(good.Value);
            }
            this.AddAll(bindItems);
            if (introViews != null)
            {
                for (int i = 0; i < introViews.Count; i++)
                {
                    this.AddItem(introViews[i]);
                    if (intros != null && i < intros.Count)
                    {
                        intros[i].OffsetX += introViews[i].Absolute.X;
                        intros[i].OffsetY += introViews[i].Absolute.Y;
                        this.regionChildren[introViews[i]] = new List<BindItem> { intros[i] };
                        this.AddItem(intros[i]);
                    }
                }
            }
            this.Redraw();
        }

        public void AddImageItem(BindItem item)
        {
            this.AddItem(item);
            this.Redraw();
        }

        public void RemoveImageItem(BindItem item)
        {
            if (item == null || !this.items.Remove(item))
            {
                return;
            }
            if (item.Element != null)
            {
                this.mainCanvas.Children.Remove(item.Element);
                item.Element = null;
            }
            if (this.selected == item)
            {
                this.Select(null);
            }
        }

        public void RemoveAllItems()
        {
            this.Clear();
        }

        /// <summary>
        /// Shows item in place of other (one of two items that take turns at the same place).
        /// </summary>
        public void ReAddMainCanvasMyImag(BindItem item, BindItem other)
        {
            this.RemoveImageItem(other);
            this.RemoveImageItem(item);
            this.AddImageItem(item);
        }

        private void Clear()
        {
            foreach (BindItem item in this.items)
            {
                item.Element = null;
            }
            this.items.Clear();
            this.regionChildren.Clear();
            this.goods = new List<BindItem>();
            this.goodParts = new Dictionary<BindItem, List<BindItem>>();
            this.mainCanvas.Children.Clear();
            this.mainCanvas.Children.Add(this.selectionMark);
            this.mainCanvas.Children.Add(this.sizeHandle);
            this.selected = null;
            this.selectionMark.Visibility = Visibility.Collapsed;
            this.sizeHandle.Visibility = Visibility.Collapsed;
        }

        private void AddAll(List<BindItem> bindItems)
        {
            if (bindItems != null)
            {
                foreach (BindItem item in bindItems)
                {
                    this.AddItem(item);
                }
            }
        }

        private void AddItem(BindItem item)
        {
            if (item != null && !this.items.Contains(item))
            {
                this.items.Add(item);
            }
        }

        #endregion

        #region drawing

        private void Redraw()
        {
            foreach (BindItem item in this.items)
            {
                this.Draw(item);
            }
            this.ShowSelection();
        }

        /// <summary>
        /// Makes or refreshes the element of one item.
        /// </summary>
        private void Draw(BindItem item)
        {
            FrameworkElement element;
            if (item.ImageType != BindType.Text || item.ImageContent != null)
            {
                Image image = item.Element as Image ?? new Image { Stretch = Stretch.Fill };
                image.Source = item.ImageContent;
                Size size = PictureSize(item);
                image.Width = size.Width;
                image.Height = size.Height;
                if (this.IsShowImageSource && item.ImageContent is BitmapSource)
                {
                    image.ToolTip = ((BitmapSource)item.ImageContent).PixelWidth + " x " + ((BitmapSource)item.ImageContent).PixelHeight;
                }
                element = image;
            }
            else
            {
                Border border = item.Element as Border ?? new Border { Child = new TextBlock(), Background = Brushes.Transparent };
                TextBlock text = (TextBlock)border.Child;
                text.Text = item.Text;
                text.Foreground = new SolidColorBrush(string.IsNullOrEmpty(item.FontColor) ? Colors.White : GameMessageString.StringToColorNew(item.FontColor));
                if (item.FontSize > 0)
                {
                    text.FontSize = item.FontSize;
                }
                if (!string.IsNullOrEmpty(item.FontName))
                {
                    text.FontFamily = new FontFamily(item.FontName);
                }
                Size size = AreaSize(item);
                if (size.Width > 0 && size.Height > 0)
                {
                    border.Width = size.Width;
                    border.Height = size.Height;
                    border.BorderBrush = Brushes.Yellow;
                    border.BorderThickness = new Thickness(1);
                    text.TextWrapping = TextWrapping.Wrap;
                }
                element = border;
            }
            if (item.Element != element)
            {
                if (item.Element != null)
                {
                    this.mainCanvas.Children.Remove(item.Element);
                }
                item.Element = element;
                element.Tag = item;
                element.MouseLeftButtonDown += this.Element_MouseLeftButtonDown;
                this.mainCanvas.Children.Add(element);
            }
            element.IsHitTestVisible = item.CanClick || item.IsCanMove;
            element.Visibility = item.IsVisible == false ? Visibility.Hidden : Visibility.Visible;
            Panel.SetZIndex(element, item.ZIndex);
            this.Place(item);
        }

        private void Place(BindItem item)
        {
            if (item.Element == null)
            {
                return;
            }
            Point point = item.Absolute;
            Canvas.SetLeft(item.Element, point.X);
            Canvas.SetTop(item.Element, point.Y);
            if (item.Region != null)
            {
                Point region = item.Region.Absolute;
                Size size = AreaSize(item.Region);
                item.Element.Clip = new RectangleGeometry(new Rect(region.X - point.X, region.Y - point.Y, size.Width, size.Height));
            }
            if (item == this.selected)
            {
                this.ShowSelection();
            }
        }

        private static Size PictureSize(BindItem item)
        {
            double width = item.Width;
            double height = item.Height;
            BitmapSource bitmap = item.ImageContent as BitmapSource;
            if (bitmap != null)
            {
                width = bitmap.PixelWidth;
                height = bitmap.PixelHeight;
            }
            else if (item.ImageContent != null && width <= 0)
            {
                width = item.ImageContent.Width;
                height = item.ImageContent.Height;
            }
            return new Size(Math.Max(0, width * item.PicShowZoomW / 100), Math.Max(0, height * item.PicShowZoomH / 100));
        }

        /// <summary>
        /// The size of a text area: its Width/Height, or the size of the view port it stands for.
        /// </summary>
        private static Size AreaSize(BindItem item)
        {
            if (item.Width > 0 && item.Height > 0)
            {
                return new Size(item.Width, item.Height);
            }
            Viewport viewport = item.BindData as Viewport;
            if (viewport != null)
            {
                return new Size(viewport.Width, viewport.Height);
            }
            if (item.Element != null)
            {
                return new Size(item.Element.ActualWidth, item.Element.ActualHeight);
            }
            return new Size(0, 0);
        }

        private Size ItemSize(BindItem item)
        {
            return item.ImageType != BindType.Text || item.ImageContent != null ? PictureSize(item) : AreaSize(item);
        }

        private void ShowSelection()
        {
            if (this.selected == null || this.selected.Element == null || !this.items.Contains(this.selected))
            {
                this.selectionMark.Visibility = Visibility.Collapsed;
                this.sizeHandle.Visibility = Visibility.Collapsed;
                return;
            }
            Point point = this.selected.Absolute;
            Size size = this.ItemSize(this.selected);
            this.selectionMark.Width = Math.Max(size.Width, 4);
            this.selectionMark.Height = Math.Max(size.Height, 4);
            Canvas.SetLeft(this.selectionMark, point.X);
            Canvas.SetTop(this.selectionMark, point.Y);
            this.selectionMark.Visibility = Visibility.Visible;
            if (this.IsResizable(this.selected))
            {
                Canvas.SetLeft(this.sizeHandle, point.X + size.Width - 5);
                Canvas.SetTop(this.sizeHandle, point.Y + size.Height - 5);
                this.sizeHandle.Visibility = Visibility.Visible;
            }
            else
            {
                this.sizeHandle.Visibility = Visibility.Collapsed;
            }
        }

        private bool IsResizable(BindItem item)
        {
            return (item.IsCanChange && item.BindControlsWH != null) || (item.BindControlsZoom != null && item.ImageType != BindType.Text);
        }

        #endregion

        #region mouse

        private void Element_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            BindItem item = ((FrameworkElement)sender).Tag as BindItem;
            if (item == null)
            {
                return;
            }
            e.Handled = true;
            if (item.CanClick)
            {
                this.Select(item);
                this.OnMouseClickEvent?.Invoke(item, e);
            }
            if (!item.IsCanMove)
            {
                return;
            }
            this.dragged = item;
            this.isResizing = false;
            this.dragStart = e.GetPosition(this.mainCanvas);
            this.startLocations.Clear();
            this.startOffsets.Clear();
            foreach (BindItem moving in this.MovingWith(item))
            {
                this.startLocations[moving] = moving.ImageLocation;
                this.startOffsets[moving] = new Point(moving.OffsetX, moving.OffsetY);
            }
            this.isMoveing = true;
            this.mainCanvas.CaptureMouse();
        }

        private void SizeHandle_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (this.selected == null)
            {
                return;
            }
            e.Handled = true;
            this.dragged = this.selected;
            this.isResizing = true;
            this.dragStart = e.GetPosition(this.mainCanvas);
            this.startSize = this.ItemSize(this.selected);
            this.isMoveing = true;
            this.mainCanvas.CaptureMouse();
        }

        private void MainCanvas_MouseMove(object sender, MouseEventArgs e)
        {
            if (this.dragged == null || e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }
            Vector delta = e.GetPosition(this.mainCanvas) - this.dragStart;
            if (this.isResizing)
            {
                this.Resize(this.dragged, this.startSize.Width + delta.X, this.startSize.Height + delta.Y, e);
                return;
            }
            if (this.dragged.IsLimitXY)
            {
                Point start = this.startLocations[this.dragged];
                Size size = this.ItemSize(this.dragged);
                double x = Math.Min(Math.Max(start.X + this.dragged.OffsetX + delta.X, 0), Math.Max(0, this.mainCanvas.Width - size.Width));
                double y = Math.Min(Math.Max(start.Y + this.dragged.OffsetY + delta.Y, 0), Math.Max(0, this.mainCanvas.Height - size.Height));
                delta = new Vector(x - start.X - this.dragged.OffsetX, y - start.Y - this.dragged.OffsetY);
            }
            delta = new Vector(Math.Round(delta.X), Math.Round(delta.Y));
            foreach (BindItem moving in this.startLocations.Keys)
            {
                Point location = this.startLocations[moving];
                Point offset = this.startOffsets[moving];
                if (moving == this.dragged || (offset.X == 0 && offset.Y == 0))
                {
                    moving.ImageLocation = new Point(location.X + delta.X, location.Y + delta.Y);
                }
                else
                {
                    moving.OffsetX = offset.X + delta.X;
                    moving.OffsetY = offset.Y + delta.Y;
                }
                this.Place(moving);
            }
            this.MoveContents(this.dragged);
            this.WriteXY(this.dragged);
            this.OnChangeLocation?.Invoke(this.dragged, e);
        }

        private void MainCanvas_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (this.dragged == null)
            {
                return;
            }
            this.mainCanvas.ReleaseMouseCapture();
            BindItem item = this.dragged;
            this.dragged = null;
            this.isMoveing = false;
            this.OnDragEndMouseUp?.Invoke(item, e);
        }

        /// <summary>
        /// The items that move with a dragged item: itself, the parts of a good, and with
        /// IsCanMoveGroup the items of its group.
        /// </summary>
        private List<BindItem> MovingWith(BindItem item)
        {
            List<BindItem> moving = new List<BindItem> { item };
            if (this.goodParts.ContainsKey(item))
            {
                moving.AddRange(this.goodParts[item]);
            }
            if (this.IsCanMoveGroup && item.GroupId != 0)
            {
                moving.AddRange(this.items.Where(i => i.GroupId == item.GroupId && !moving.Contains(i)));
            }
            if (this.IsCanMoveBtnGroup && item.BindData is AvgButtonIndex)
            {
                moving.AddRange(this.items.Where(i => i.BindData is AvgButtonIndex && !moving.Contains(i)));
            }
            return moving;
        }

        /// <summary>
        /// Keeps the contents of a region (placed from its top left) with it after it moved.
        /// </summary>
        private void MoveContents(BindItem region)
        {
            List<BindItem> contents;
            if (!this.regionChildren.TryGetValue(region, out contents))
            {
                return;
            }
            Point point = region.Absolute;
            foreach (BindItem content in contents)
            {
                Point relative = new Point(content.Absolute.X - content.OffsetX, content.Absolute.Y - content.OffsetY);
                content.OffsetX = point.X;
                content.OffsetY = point.Y;
                content.ImageLocation = relative;
                this.Place(content);
            }
        }

        private void Resize(BindItem item, double width, double height, MouseEventArgs e)
        {
            width = Math.Max(1, Math.Round(width));
            height = Math.Max(1, Math.Round(height));
            if (item.IsCanChange && item.BindControlsWH != null)
            {
                item.Width = (int)width;
                item.Height = (int)height;
                SetBox(item.BindControlsWH, 0, item.Width);
                SetBox(item.BindControlsWH, 1, item.Height);
                this.Draw(item);
                this.OnChangeWH?.Invoke(item, e);
                return;
            }
            Size natural = PictureSize(item);
            double baseWidth = natural.Width * 100 / Math.Max(item.PicShowZoomW, 1);
            double baseHeight = natural.Height * 100 / Math.Max(item.PicShowZoomH, 1);
            if (baseWidth <= 0 || baseHeight <= 0)
            {
                return;
            }
            item.PicShowZoomW = (float)Math.Round(width * 100 / baseWidth);
            item.PicShowZoomH = item.IsEqualZoom ? item.PicShowZoomW : (float)Math.Round(height * 100 / baseHeight);
            if (item.BindControlsZoom is NumericUpDown)
            {
                ((NumericUpDown)item.BindControlsZoom).Value = item.PicShowZoomW;
            }
            else
            {
                SetBox(item.BindControlsZoom, 0, item.PicShowZoomW);
                SetBox(item.BindControlsZoom, 1, item.PicShowZoomH);
            }
            this.Draw(item);
            this.ShowSelection();
            this.OnChangZoom?.Invoke(item, e);
        }

        private static void SetBox(object boxes, int index, double value)
        {
            object[] array = boxes as object[];
            if (array != null && index < array.Length && array[index] is NumericUpDown)
            {
                ((NumericUpDown)array[index]).Value = value;
            }
        }

        private static bool HasBox(object boxes, NumericUpDown box)
        {
            object[] array = boxes as object[];
            return (array != null && array.Contains(box)) || boxes == box;
        }

        private void WriteXY(BindItem item)
        {
            Point location = item.ImageLocation;
            if (this.IsDialogParent && "DialogTalk".Equals(item.BindData))
            {
                // The talk window's Y is counted upwards from the bottom of the screen.
                location.Y = -location.Y;
            }
            SetBox(item.BindControlsXY, 0, location.X);
            SetBox(item.BindControlsXY, 1, location.Y);
        }

        #endregion

        #region selection

        private void Select(BindItem item)
        {
            this.selected = item;
            BindItem good = item == null ? null : this.goods.Contains(item) ? item : this.goodParts.Where(p => p.Value.Contains(item)).Select(p => p.Key).FirstOrDefault();
            this.IsSelectCanvas = item != null && this.goods.Contains(item);
            if (this.goods.Count > 0)
            {
                this.SelectIndex = good == null ? -1 : this.goods.IndexOf(good);
            }
            this.ShowSelection();
        }

        public void SetSelectItem(BindItem item)
        {
            this.Select(this.items.Contains(item) ? item : null);
        }

        /// <summary>
        /// Clears the selection, leaving item selected when it is given.
        /// </summary>
        public void SetOtherUnSelect(BindItem item)
        {
            this.Select(item != null && this.items.Contains(item) ? item : null);
        }

        /// <summary>
        /// Selects the good of the given index.
        /// </summary>
        public void SetFocus(int index)
        {
            this.Select(index >= 0 && index < this.goods.Count ? this.goods[index] : null);
        }

        #endregion

        #region changes from the window

        /// <summary>
        /// Moves the items bound to the X (isX) or Y box to its value: all of them (isAll), or only
        /// the selected one when it is among them; with isGroup its group moves along. Raises
        /// OnChangeLocation for each moved item when isRaise.
        /// </summary>
        public void ChangeXYByNud(NumericUpDown box, bool isX, bool isAll = true, object isGroup = null, bool isRaise = true)
        {
            foreach (BindItem item in this.ItemsOfBox(box, i => i.BindControlsXY, isAll))
            {
                double value = box.Value;
                if (!isX && this.IsDialogParent && "DialogTalk".Equals(item.BindData))
                {
                    value = -value;
                }
                Point location = item.ImageLocation;
                Vector delta = isX ? new Vector(value - location.X, 0) : new Vector(0, value - location.Y);
                item.ImageLocation = location + delta;
                this.Place(item);
                if (isGroup is bool && (bool)isGroup)
                {
                    this.MoveBy(this.MovingWith(item).Where(i => i != item), delta);
                }
                this.MoveContents(item);
                if (isRaise)
                {
                    this.OnChangeLocation?.Invoke(item, null);
                }
            }
        }

        /// <summary>
        /// The mall's X/Y boxes, shared by its items: moves the selected item (with its parts when
        /// it is a good).
        /// </summary>
        public void ChangeXYByNudMall(NumericUpDown box, bool isX, bool isAll, object isSelectCanvas)
        {
            this.ChangeXYByNud(box, isX, isAll, isSelectCanvas);
        }

        /// <summary>
        /// The talk window's boxes: a move of the talk window (relative to which the other items
        /// are placed) carries those items with it; talkWindow, the talk window's place, is read
        /// from its item. isTextArea (the text area's boxes) needs
        /// nothing more: the text area's contents follow it anyway.
        /// </summary>
        public void ChangeXYByNudDialog(NumericUpDown box, Point talkWindow, bool isX, bool isRaise, bool isTextArea)
        {
            foreach (BindItem item in this.ItemsOfBox(box, i => i.BindControlsXY, true))
            {
                Point before = item.Absolute;
                this.ChangeXYByNudOne(item, box, isX);
                if ("DialogTalk".Equals(item.BindData))
                {
                    Vector delta = item.Absolute - before;
                    this.MoveBy(this.items.Where(i => i != item && (i.OffsetX != 0 || i.OffsetY != 0)), delta, true);
                }
                if (isRaise)
                {
                    this.OnChangeLocation?.Invoke(item, null);
                }
            }
        }

        private void ChangeXYByNudOne(BindItem item, NumericUpDown box, bool isX)
        {
            double value = box.Value;
            if (!isX && this.IsDialogParent && "DialogTalk".Equals(item.BindData))
            {
                value = -value;
            }
            item.ImageLocation = isX ? new Point(value, item.ImageLocation.Y) : new Point(item.ImageLocation.X, value);
            this.Place(item);
            this.MoveContents(item);
        }

        private void MoveBy(IEnumerable<BindItem> moving, Vector delta, bool byOffset = false)
        {
            foreach (BindItem other in moving.ToList())
            {
                if (byOffset || other.OffsetX != 0 || other.OffsetY != 0)
                {
                    other.OffsetX += delta.X;
                    other.OffsetY += delta.Y;
                }
                else
                {
                    other.ImageLocation += delta;
                }
                this.Place(other);
            }
        }

        /// <summary>
        /// Sizes the items bound to the width (isW) or height box; raises OnChangeWH when isRaise.
        /// </summary>
        public void ChangeWHByNud(NumericUpDown box, bool isW, bool isAll = true, bool isRaise = true)
        {
            foreach (BindItem item in this.ItemsOfBox(box, i => i.BindControlsWH, isAll))
            {
                if (isW)
                {
                    item.Width = (int)box.Value;
                }
                else
                {
                    item.Height = (int)box.Value;
                }
                this.Draw(item);
                foreach (BindItem content in this.regionChildren.ContainsKey(item) ? this.regionChildren[item] : new List<BindItem>())
                {
                    this.Place(content);
                }
                this.ShowSelection();
                if (isRaise)
                {
                    this.OnChangeWH?.Invoke(item, null);
                }
            }
        }

        /// <summary>
        /// Zooms the items bound to the width (isW) or height zoom box (percent).
        /// </summary>
        public void ChangeZoomWHByNud(NumericUpDown box, bool isW, bool isAll = true, bool isRaise = true)
        {
            foreach (BindItem item in this.ItemsOfBox(box, i => i.BindControlsZoom, isAll))
            {
                if (isW || (item.IsEqualZoom && item.BindControlsZoom is NumericUpDown))
                {
                    item.PicShowZoomW = (float)box.Value;
                }
                if (!isW || (item.IsEqualZoom && item.BindControlsZoom is NumericUpDown))
                {
                    item.PicShowZoomH = (float)box.Value;
                }
                this.Draw(item);
                this.ShowSelection();
                if (isRaise)
                {
                    this.OnChangZoom?.Invoke(item, null);
                }
            }
        }

        /// <summary>
        /// Zooms the items bound to a single zoom box, across and down alike.
        /// </summary>
        public void ChangeZoomByNud(NumericUpDown box, bool isAll = true, bool isRaise = true)
        {
            foreach (BindItem item in this.ItemsOfBox(box, i => i.BindControlsZoom, isAll))
            {
                item.PicShowZoom = (float)box.Value;
                this.Draw(item);
                this.ShowSelection();
                if (isRaise)
                {
                    this.OnChangZoom?.Invoke(item, null);
                }
            }
        }

        private List<BindItem> ItemsOfBox(NumericUpDown box, Func<BindItem, object> boxes, bool isAll)
        {
            List<BindItem> bound = this.items.Where(i => HasBox(boxes(i), box)).ToList();
            if (!isAll && bound.Count > 1)
            {
                bound = bound.Contains(this.selected) ? new List<BindItem> { this.selected } : new List<BindItem>();
            }
            return bound;
        }

        /// <summary>
        /// Moves the item that stands for a project button to the button's place. baseY and
        /// talkY (the talk window's buttons) place it from the talk window: its offset down is
        /// baseY - talkY.
        /// </summary>
        public void ChangeXYByAvgBtn(AvgButtonIndex button)
        {
            foreach (BindItem item in this.items.Where(i => i.BindData == button))
            {
                item.ImageLocation = new Point(button.X, button.Y);
                this.Place(item);
            }
        }

        public void ChangeXYByAvgBtn(AvgButtonIndex button, int baseY, double talkY)
        {
            foreach (BindItem item in this.items.Where(i => i.BindData == button))
            {
                item.OffsetY = baseY - talkY;
            }
            this.ChangeXYByAvgBtn(button);
        }

        /// <summary>Puts the item at point (its place from its offset).</summary>
        public void ChangeXYByBindItem(BindItem item, Point point, bool isRaise = false)
        {
            if (item == null)
            {
                return;
            }
            item.ImageLocation = point;
            this.Place(item);
            this.MoveContents(item);
            if (isRaise)
            {
                this.OnChangeLocation?.Invoke(item, null);
            }
        }

        /// <summary>The same as ChangeXYByBindItem, from a handler of a drag in progress.</summary>
        public void ChangeXYByBindItemInMove(BindItem item, Point point)
        {
            this.ChangeXYByBindItem(item, point);
        }

        /// <summary>Changes the offset point the item is placed from.</summary>
        public void ChangeDxyByBindItem(BindItem item, Point offset, bool isRaise = false)
        {
            if (item == null)
            {
                return;
            }
            item.OffsetX = offset.X;
            item.OffsetY = offset.Y;
            this.Place(item);
            if (isRaise)
            {
                this.OnChangeLocation?.Invoke(item, null);
            }
        }

        /// <summary>
        /// Moves a good to point with its parts, and raises OnChangeLocation for it.
        /// </summary>
        public void ChangeCanvasXYBindItem(BindItem item, Point point)
        {
            if (item == null)
            {
                return;
            }
            Vector delta = point - item.ImageLocation;
            item.ImageLocation = point;
            this.Place(item);
            if (this.goodParts.ContainsKey(item))
            {
                this.MoveBy(this.goodParts[item], delta);
            }
            this.WriteXY(item);
            this.OnChangeLocation?.Invoke(item, null);
        }

        public void ChangeNudSourceOfXY(BindItem item, object[] boxes)
        {
            if (item != null)
            {
                item.BindControlsXY = boxes;
            }
        }

        /// <summary>
        /// Puts the name text ("NameStr") in the middle of the name window ("NameBorder").
        /// </summary>
        public void ChangeNameStrCenter()
        {
            BindItem border = this.items.FirstOrDefault(i => "NameBorder".Equals(i.BindData));
            BindItem name = this.items.FirstOrDefault(i => "NameStr".Equals(i.BindData));
            if (border == null || name == null || name.Element == null)
            {
                return;
            }
            name.Element.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            Size borderSize = this.ItemSize(border);
            Size nameSize = name.Element.DesiredSize;
            name.OffsetX = border.Absolute.X;
            name.OffsetY = border.Absolute.Y;
            name.ImageLocation = new Point(Math.Round((borderSize.Width - nameSize.Width) / 2), Math.Round((borderSize.Height - nameSize.Height) / 2));
            this.Place(name);
            this.WriteXY(name);
        }

        /// <summary>
        /// Changes the picture of the items whose picture was chosen with the button: with
        /// buttons, the returned index names a project button (its normal picture), otherwise
        /// the returned path is the picture. Only items whose BindData equals bindData when it is
        /// given; with checkControl only the selected item when it is one of several; isAll
        /// changes every item of the button.
        /// </summary>
        public void ChangeImgSource(TextButton textButton, List<AvgButton> buttons = null, string projectPath = "", object bindData = null, bool checkControl = true, bool isAll = false)
        {
            ImageSource picture = PictureOf(textButton, buttons, projectPath);
            List<BindItem> bound = this.items.Where(i => i.BindControlsSoure == textButton && (bindData == null || bindData.Equals(i.BindData))).ToList();
            if (!isAll && checkControl && bound.Count > 1 && bound.Contains(this.selected))
            {
                bound = new List<BindItem> { this.selected };
            }
            foreach (BindItem item in bound)
            {
                item.ImageContent = picture;
                if (buttons != null && textButton.returns != null && textButton.returns.Length > 0)
                {
                    item.TextBtnShow = textButton.returns[0];
                }
                this.Draw(item);
            }
            this.ShowSelection();
        }

        /// <summary>
        /// Shows picture in the items whose picture was chosen with the button; without a
        /// picture, the button's choice (as the other ChangeImgSource).
        /// </summary>
        public void ChangeImgSource(TextButton textButton, BitmapSource picture, string projectPath)
        {
            if (picture == null)
            {
                this.ChangeImgSource(textButton, (List<AvgButton>)null, projectPath);
                return;
            }
            foreach (BindItem item in this.items.Where(i => i.BindControlsSoure == textButton))
            {
                item.ImageContent = picture;
                this.Draw(item);
            }
            this.ShowSelection();
        }

        public void ChangeAllImgSource(TextButton textButton, List<AvgButton> buttons = null)
        {
            this.ChangeImgSource(textButton, buttons, "", null, false, true);
        }

        private static ImageSource PictureOf(TextButton textButton, List<AvgButton> buttons, string projectPath)
        {
            if (string.IsNullOrEmpty(projectPath))
            {
                projectPath = GlobalTempVar.ProjectPath ?? "";
            }
            string value = textButton.returns != null && textButton.returns.Length > 0 ? textButton.returns[0] : textButton.TextEX;
            if (buttons != null)
            {
                int index;
                if (!int.TryParse(value, out index) || index < 0 || index >= buttons.Count || buttons[index].NoneImage == null)
                {
                    return null;
                }
                return BindItem.LoadPicture(Path.Combine(projectPath, "Graphics", "Button", buttons[index].NoneImage.name), "");
            }
            if (string.IsNullOrEmpty(value))
            {
                return null;
            }
            return BindItem.LoadPicture(Path.IsPathRooted(value) ? value : Path.Combine(projectPath, value.StartsWith("Graphics\\") ? "" : "Graphics", value), "");
        }

        /// <summary>Shows or hides the items bound to the check box.</summary>
        public void ChangeImgVisible(object checkBox)
        {
            CheckBox box = checkBox as CheckBox;
            if (box == null)
            {
                return;
            }
            foreach (BindItem item in this.items.Where(i => i.BindCheckBox == box))
            {
                item.IsVisible = box.IsChecked == true;
                this.Draw(item);
            }
        }

        public void ChangeAllImgVisible(CheckBox checkBox)
        {
            this.ChangeImgVisible(checkBox);
        }

        /// <summary>The items whose text is typed in the box show its text.</summary>
        public void ChangeBitmapText(TextBox textBox)
        {
            foreach (BindItem item in this.items.Where(i => i.BindControlsSoure == textBox))
            {
                item.Text = textBox.Text;
                this.Draw(item);
            }
        }

        /// <summary>The text item whose BindData is key shows text.</summary>
        public void ChangeText(string key, string text)
        {
            foreach (BindItem item in this.items.Where(i => key.Equals(i.BindData)))
            {
                item.Text = text ?? "";
                this.Draw(item);
            }
        }

        /// <summary>The text items whose BindData starts with key show text.</summary>
        public void ChangeMessageText(string key, string text)
        {
            foreach (BindItem item in this.items.Where(i => i.BindData is string && ((string)i.BindData).StartsWith(key)))
            {
                item.Text = text ?? "";
                this.Draw(item);
            }
        }

        /// <summary>
        /// Free layout: every project button of the screen can be clicked and dragged on its own.
        /// </summary>
        public void ChangeBtnEnable()
        {
            foreach (BindItem item in this.items.Where(i => i.BindData is AvgButtonIndex))
            {
                item.CanClick = true;
                item.IsCanMove = true;
                this.Draw(item);
            }
        }

        #endregion

        #region preview

        public void PreviewThis()
        {
            this.PreviewThis(null, false, 0);
        }

        public void PreviewThis(Hashtable data)
        {
            this.PreviewThis(null, false, 0);
        }

        /// <summary>
        /// Shows the screen as the game will: the visible items at full size, without the
        /// selection marks and without the areas that only mark places (empty text items).
        /// The arguments are part of the call shapes; the preview does not use them.
        /// </summary>
        public void PreviewThis(object data, bool isDialog, int faceStyle)
        {
            this.selectionMark.Visibility = Visibility.Collapsed;
            this.sizeHandle.Visibility = Visibility.Collapsed;
            List<FrameworkElement> hidden = new List<FrameworkElement>();
            foreach (BindItem item in this.items.Where(i => i.ImageType == BindType.Text && i.ImageContent == null && string.IsNullOrEmpty(i.Text) && i.Element != null))
            {
                item.Element.Visibility = Visibility.Hidden;
                hidden.Add(item.Element);
            }
            this.mainCanvas.Measure(new Size(this.mainCanvas.Width, this.mainCanvas.Height));
            this.mainCanvas.Arrange(new Rect(0, 0, this.mainCanvas.Width, this.mainCanvas.Height));
            RenderTargetBitmap bitmap = new RenderTargetBitmap((int)this.mainCanvas.Width, (int)this.mainCanvas.Height, 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(this.mainCanvas);
            foreach (FrameworkElement element in hidden)
            {
                element.Visibility = Visibility.Visible;
            }
            this.ShowSelection();
            this.InvalidateMeasure();
            PreviewWindow window = new PreviewWindow((int)this.mainCanvas.Width, (int)this.mainCanvas.Height) { SizeToContent = SizeToContent.WidthAndHeight };
            window.Content = new Image { Source = bitmap, Stretch = Stretch.None };
            window.ShowDialog();
        }

        #endregion

        /// <summary>
        /// A picture of the folder taken at random (a sample for a screen that shows pictures),
        /// or null when it has none.
        /// </summary>
        public static BitmapImage GetRandomPic(string folder)
        {
            if (!Directory.Exists(folder))
            {
                return null;
            }
            string[] files = Directory.GetFiles(folder).Where(f => new[] { ".png", ".jpg", ".jpeg", ".bmp" }.Contains(Path.GetExtension(f).ToLowerInvariant())).ToArray();
            return files.Length == 0 ? null : ImageClass.LoadBitmapSource(files[new Random().Next(files.Length)]);
        }

        /// <summary>The colour of a colour text of the project (as its texts are drawn).</summary>
        public static Color StringToColor(object color)
        {
            return GameMessageString.StringToColorNew(color as string ?? "");
        }
    }
}
