using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using MELSAREL.AvgMaker.DataStructure;

namespace MELSAREL.AvgMaker.CommonUI.PicControl
{
    /// <summary>
    /// The time line of one action of an animation: a column per frame and a row per layer,
    /// a cell marked where the frame has a picture on the layer.
    /// A click on a frame selects it (SelectingFrameEvent, with the frame's number); a double
    /// click on a frame's number opens its settings (FrameSetEvent). A frame's menu copies it and
    /// pastes the copy over another frame (UpdateSourceDataEvent, UpdateMainSenceByFrame);
    /// dragging a frame's number onto another moves the frame there (DragOneFrameDataEvent with
    /// { from, to }). A layer's menu moves it up or down (ChangeLayerOrderEvent with { from, to })
    /// and renames it (UpdateLayerNameEvent with its number). The action is changed in place.
    /// </summary>
    public class GifFrameDetailsControl : UserControl
    {
        public event EventHandler<int[]> ChangeLayerOrderEvent;
        public event EventHandler<int[]> DragOneFrameDataEvent;
        public event EventHandler<int> FrameSetEvent;
        public event EventHandler<int> SelectingFrameEvent;
        public event EventHandler<int> UpdateLayerNameEvent;
        public event EventHandler UpdateMainSenceByFrame;
        public event EventHandler UpdateSourceDataEvent;

        private readonly Grid grid = new Grid();
        private MELSARELAnimationFormatNew.ActionNew action;
        private int frameCount;
        private int selectedFrame = -1;
        private List<MELSARELAnimationFormatNew.FramePicNew> clipboard;

        public GifFrameDetailsControl()
        {
            this.Content = new ScrollViewer { HorizontalScrollBarVisibility = ScrollBarVisibility.Auto, VerticalScrollBarVisibility = ScrollBarVisibility.Auto, Content = this.grid };
        }

        public void Init(MELSARELAnimationFormatNew.ActionNew action, int frameCount)
        {
            this.action = action;
            this.frameCount = frameCount;
            if (this.selectedFrame >= frameCount)
            {
                this.selectedFrame = -1;
            }
            this.Draw();
        }

        public void ClearClipboard()
        {
            this.clipboard = null;
        }

        private List<string> Layers()
        {
            if (this.action.AnimationLayer == null)
            {
                this.action.AnimationLayer = new List<string>();
            }
            int used = this.action.Oaf2Frames.SelectMany(f => f.Oaf2FramesPic).Select(p => p.MaterialZIndex + 1).DefaultIfEmpty(0).Max();
            while (this.action.AnimationLayer.Count < used)
            {
                this.action.AnimationLayer.Add("图层" + (this.action.AnimationLayer.Count + 1));
            }
            return this.action.AnimationLayer;
        }

        private void Draw()
        {
            this.grid.Children.Clear();
            this.grid.RowDefinitions.Clear();
            this.grid.ColumnDefinitions.Clear();
            if (this.action == null)
            {
                return;
            }
            List<string> layers = this.Layers();
            this.grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(80) });
            for (int f = 0; f < this.frameCount; f++)
            {
                this.grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(24) });
            }
            for (int r = 0; r <= layers.Count; r++)
            {
                this.grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(22) });
            }
            for (int f = 0; f < this.frameCount; f++)
            {
                this.Add(this.FrameHeader(f), 0, f + 1);
            }
            for (int l = 0; l < layers.Count; l++)
            {
                this.Add(this.LayerHeader(l, layers[l]), l + 1, 0);
                for (int f = 0; f < this.frameCount; f++)
                {
                    bool isUsed = f < this.action.Oaf2Frames.Count && this.action.Oaf2Frames[f].Oaf2FramesPic.Any(p => p.MaterialZIndex == l);
                    Border cell = new Border
                    {
                        BorderBrush = Brushes.LightGray,
                        BorderThickness = new Thickness(0.5),
                        Background = f == this.selectedFrame ? Brushes.LightBlue : isUsed ? Brushes.Gray : Brushes.White
                    };
                    int frame = f;
                    cell.MouseLeftButtonDown += (sender, e) => this.SelectFrame(frame);
                    this.Add(cell, l + 1, f + 1);
                }
            }
        }

        private void Add(UIElement element, int row, int column)
        {
            Grid.SetRow(element, row);
            Grid.SetColumn(element, column);
            this.grid.Children.Add(element);
        }

        private UIElement FrameHeader(int frame)
        {
            TextBlock header = new TextBlock
            {
                Text = (frame + 1).ToString(),
                TextAlignment = TextAlignment.Center,
                Background = frame == this.selectedFrame ? Brushes.LightBlue : Brushes.Transparent,
                AllowDrop = true
            };
            header.MouseLeftButtonDown += (sender, e) =>
            {
                if (e.ClickCount == 2)
                {
                    this.FrameSetEvent?.Invoke(this, frame);
                    return;
                }
                this.SelectFrame(frame);
                DragDrop.DoDragDrop(header, new DataObject(typeof(GifFrameDetailsControl), frame), DragDropEffects.Move);
            };
            header.Drop += (sender, e) =>
            {
                if (e.Data.GetDataPresent(typeof(GifFrameDetailsControl)))
                {
                    this.MoveFrame((int)e.Data.GetData(typeof(GifFrameDetailsControl)), frame);
                }
            };
            MenuItem copy = new MenuItem { Header = "复制帧" };
            copy.Click += (sender, e) => this.CopyFrame(frame);
            MenuItem paste = new MenuItem { Header = "粘贴帧" };
            paste.Click += (sender, e) => this.PasteFrame(frame);
            header.ContextMenu = new ContextMenu();
            header.ContextMenu.Items.Add(copy);
            header.ContextMenu.Items.Add(paste);
            header.ContextMenuOpening += (sender, e) => paste.IsEnabled = this.clipboard != null;
            return header;
        }

        private UIElement LayerHeader(int layer, string name)
        {
            TextBlock header = new TextBlock { Text = name, Padding = new Thickness(2, 0, 2, 0) };
            MenuItem up = new MenuItem { Header = "上移" };
            up.Click += (sender, e) => this.SwapLayers(layer, layer - 1);
            MenuItem down = new MenuItem { Header = "下移" };
            down.Click += (sender, e) => this.SwapLayers(layer, layer + 1);
            MenuItem rename = new MenuItem { Header = "重命名" };
            rename.Click += (sender, e) => this.RenameLayer(layer);
            header.ContextMenu = new ContextMenu();
            header.ContextMenu.Items.Add(up);
            header.ContextMenu.Items.Add(down);
            header.ContextMenu.Items.Add(rename);
            return header;
        }

        private void SelectFrame(int frame)
        {
            this.selectedFrame = frame;
            this.Draw();
            this.SelectingFrameEvent?.Invoke(this, frame);
        }

        private void CopyFrame(int frame)
        {
            if (frame < this.action.Oaf2Frames.Count)
            {
                this.clipboard = this.action.Oaf2Frames[frame].Oaf2FramesPic.Select(Copy).ToList();
            }
        }

        private void PasteFrame(int frame)
        {
            if (this.clipboard == null || frame >= this.action.Oaf2Frames.Count)
            {
                return;
            }
            this.action.Oaf2Frames[frame].Oaf2FramesPic = this.clipboard.Select(Copy).ToList();
            this.Draw();
            this.UpdateSourceDataEvent?.Invoke(this, EventArgs.Empty);
            this.UpdateMainSenceByFrame?.Invoke(this, EventArgs.Empty);
        }

        private void MoveFrame(int from, int to)
        {
            List<MELSARELAnimationFormatNew.FrameNew> frames = this.action.Oaf2Frames;
            if (from == to || from < 0 || to < 0 || from >= frames.Count || to >= frames.Count)
            {
                return;
            }
            MELSARELAnimationFormatNew.FrameNew moved = frames[from];
            frames.RemoveAt(from);
            frames.Insert(to, moved);
            this.selectedFrame = to;
            this.Draw();
            this.DragOneFrameDataEvent?.Invoke(this, new[] { from, to });
            this.UpdateSourceDataEvent?.Invoke(this, EventArgs.Empty);
        }

        private void SwapLayers(int from, int to)
        {
            List<string> layers = this.Layers();
            if (to < 0 || to >= layers.Count)
            {
                return;
            }
            string name = layers[from];
            layers[from] = layers[to];
            layers[to] = name;
            foreach (MELSARELAnimationFormatNew.FramePicNew picture in this.action.Oaf2Frames.SelectMany(f => f.Oaf2FramesPic))
            {
                if (picture.MaterialZIndex == from)
                {
                    picture.MaterialZIndex = to;
                }
                else if (picture.MaterialZIndex == to)
                {
                    picture.MaterialZIndex = from;
                }
            }
            this.Draw();
            this.ChangeLayerOrderEvent?.Invoke(this, new[] { from, to });
            this.UpdateMainSenceByFrame?.Invoke(this, EventArgs.Empty);
        }

        private void RenameLayer(int layer)
        {
            List<string> layers = this.Layers();
            TextBox box = new TextBox { Text = layers[layer], Margin = new Thickness(8) };
            Window window = new Window
            {
                Title = "重命名图层",
                Width = 260,
                SizeToContent = SizeToContent.Height,
                ResizeMode = ResizeMode.NoResize,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                Owner = Window.GetWindow(this),
                Content = box
            };
            box.KeyDown += (sender, e) =>
            {
                if (e.Key == Key.Enter)
                {
                    window.DialogResult = true;
                }
            };
            if (window.ShowDialog() == true && box.Text.Trim().Length > 0)
            {
                layers[layer] = box.Text.Trim();
                this.Draw();
                this.UpdateLayerNameEvent?.Invoke(this, layer);
            }
        }

        private static MELSARELAnimationFormatNew.FramePicNew Copy(MELSARELAnimationFormatNew.FramePicNew p)
        {
            return new MELSARELAnimationFormatNew.FramePicNew(p.MaterialPath, p.MaterialZIndex, p.MaterialX, p.MaterialY, p.MaterialW, p.MaterialH,
                p.MaterialZoomW, p.MaterialZoomH, p.MaterialOpacity, p.MaterialRotate, p.MaterialMirrorType, p.IsUniformScale, p.Obligate1, p.Obligate2);
        }
    }
}
