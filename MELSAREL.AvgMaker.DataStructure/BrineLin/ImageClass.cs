using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace BrineLin
{
    /// <summary>
    /// 图片：读取（不锁定文件）、缩放、转换、保存、缓存，文字绘制和测量
    /// </summary>
    public class ImageClass
    {
        /// <summary>
        /// 缩略图的缩放比（EventDisplayF.SetMinZoom设置）
        /// </summary>
        public static float MIN_ZOOM = 1.0f;

        /// <summary>
        /// 原图缓存，键为路径；文件修改时间变化后重新读取
        /// </summary>
        public static Dictionary<string, BitmapImage> CacheBigImageDic = new Dictionary<string, BitmapImage>();
        private static readonly Dictionary<string, DateTime> cacheBigImageTime = new Dictionary<string, DateTime>();
        private static readonly Dictionary<string, BitmapImage> cacheMinImageDic = new Dictionary<string, BitmapImage>();
        private static readonly Dictionary<string, BitmapImage> cacheOafImageDic = new Dictionary<string, BitmapImage>();
        private static readonly object locker = new object();

        #region 读取
        /// <summary>
        /// 读取图片（带缓存），文件不存在或无法解码时返回null
        /// </summary>
        public static BitmapImage LoadBitmapSource(string path)
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                return null;
            }
            DateTime time = File.GetLastWriteTime(path);
            lock (locker)
            {
                BitmapImage cache;
                if (CacheBigImageDic.TryGetValue(path, out cache) && cacheBigImageTime[path] == time)
                {
                    return cache;
                }
            }
            BitmapImage bi = Decode(path, 0, 0);
            if (bi != null)
            {
                lock (locker)
                {
                    CacheBigImageDic[path] = bi;
                    cacheBigImageTime[path] = time;
                }
            }
            return bi;
        }

        /// <summary>
        /// 按指定大小解码。keepRatio为true时等比缩小到w×h以内（不放大），否则拉伸为w×h
        /// </summary>
        public static BitmapImage LoadBitmapSource(string path, int w, int h, bool keepRatio)
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                return null;
            }
            if (!keepRatio)
            {
                return Decode(path, w, h);
            }
            Size size = GetPixelSize(path);
            if (size.Width <= 0 || size.Height <= 0)
            {
                return null;
            }
            double scale = Math.Min(1.0, Math.Min(w / size.Width, h / size.Height));
            return Decode(path, Math.Max(1, (int)(size.Width * scale)), 0);
        }

        /// <summary>
        /// 预览：等比缩小到w×h以内
        /// </summary>
        public static BitmapImage ZoomBitmapEX(string path, int w, int h)
        {
            return LoadBitmapSource(path, w, h, true);
        }

        /// <summary>
        /// 按比例缩小读取（缩略图，带缓存）
        /// </summary>
        public static BitmapImage LoadImageMin(string path, float zoom)
        {
            if (zoom >= 1.0f)
            {
                return LoadBitmapSource(path);
            }
            string key = path + "|" + zoom.ToString(CultureInfo.InvariantCulture);
            lock (locker)
            {
                BitmapImage cache;
                if (cacheMinImageDic.TryGetValue(key, out cache))
                {
                    return cache;
                }
            }
            BitmapImage bi = DecodeScaled(path, zoom);
            if (bi != null)
            {
                lock (locker)
                {
                    cacheMinImageDic[key] = bi;
                }
            }
            return bi;
        }

        /// <summary>
        /// 按比例解码（不缓存）
        /// </summary>
        public static BitmapImage GetImageSourceByPath(string path, double zoom)
        {
            if (zoom >= 1.0)
            {
                return Decode(path, 0, 0);
            }
            return DecodeScaled(path, zoom);
        }

        /// <summary>
        /// 读取为GDI图片（内存副本，不锁定文件），失败返回null
        /// </summary>
        public static System.Drawing.Image loadImage(string path)
        {
            try
            {
                using (MemoryStream ms = new MemoryStream(File.ReadAllBytes(path)))
                using (System.Drawing.Image img = System.Drawing.Image.FromStream(ms))
                {
                    return new System.Drawing.Bitmap(img);
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static System.Drawing.Image LoadImage(string path)
        {
            return loadImage(path);
        }

        /// <summary>
        /// 工具可用的图片格式
        /// </summary>
        public static bool IsBmpMELSARELSupport(string path)
        {
            switch (Path.GetExtension(path ?? "").ToLowerInvariant())
            {
                case ".png":
                case ".jpg":
                case ".jpeg":
                case ".bmp":
                case ".gif":
                    return true;
                default:
                    return false;
            }
        }
        #endregion

        #region 缓存
        public static void AddOafImageCache(string path, BitmapImage bi)
        {
            if (bi == null)
            {
                return;
            }
            lock (locker)
            {
                cacheOafImageDic[path] = bi;
            }
        }

        /// <summary>
        /// 动画合成图的缓存，没有时返回null
        /// </summary>
        public static BitmapImage LoadOafCacheBitmapSource(string path)
        {
            lock (locker)
            {
                BitmapImage bi;
                return cacheOafImageDic.TryGetValue(path, out bi) ? bi : null;
            }
        }

        /// <summary>
        /// 清除缩略图和动画缓存
        /// </summary>
        public static void ClearCache()
        {
            lock (locker)
            {
                cacheMinImageDic.Clear();
                cacheOafImageDic.Clear();
            }
        }

        /// <summary>
        /// 清除原图缓存
        /// </summary>
        public static void ClearBigImageCache()
        {
            lock (locker)
            {
                CacheBigImageDic.Clear();
                cacheBigImageTime.Clear();
            }
        }
        #endregion

        #region 转换
        public static BitmapImage ConventToBitmapImage(BitmapSource source)
        {
            if (source == null)
            {
                return null;
            }
            PngBitmapEncoder encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(source));
            using (MemoryStream ms = new MemoryStream())
            {
                encoder.Save(ms);
                return FromBytes(ms.ToArray(), 0, 0);
            }
        }

        public static BitmapImage ConventToBitmapImage(System.Drawing.Image image)
        {
            return BitmapToBitmapImage(image, "png");
        }

        /// <summary>
        /// GDI图片按格式（png、jpg、bmp）编码后转为BitmapImage
        /// </summary>
        public static BitmapImage BitmapToBitmapImage(System.Drawing.Image image, string format)
        {
            if (image == null)
            {
                return null;
            }
            using (MemoryStream ms = new MemoryStream())
            {
                image.Save(ms, GetImageFormat(format));
                return FromBytes(ms.ToArray(), 0, 0);
            }
        }

        /// <summary>
        /// 把图片画到w×h的透明画布左上角（超出部分裁掉）
        /// </summary>
        public static BitmapImage BitmapSourceToBitmapImage(BitmapSource source, int w, int h)
        {
            DrawingVisual visual = new DrawingVisual();
            using (DrawingContext dc = visual.RenderOpen())
            {
                dc.DrawImage(source, new Rect(0, 0, source.PixelWidth, source.PixelHeight));
            }
            RenderTargetBitmap rtb = new RenderTargetBitmap(w, h, 96, 96, PixelFormats.Pbgra32);
            rtb.Render(visual);
            return ConventToBitmapImage(rtb);
        }

        /// <summary>
        /// 按比例缩放
        /// </summary>
        public static BitmapImage ZoomBitmap(BitmapImage bi, float zoom)
        {
            if (bi == null)
            {
                return null;
            }
            return ConventToBitmapImage(new TransformedBitmap(bi, new ScaleTransform(zoom, zoom)));
        }

        /// <summary>
        /// 水平镜像
        /// </summary>
        public static ImageSource MirrorPIc(BitmapImage bi)
        {
            TransformedBitmap tb = new TransformedBitmap(bi, new ScaleTransform(-1, 1));
            tb.Freeze();
            return tb;
        }

        /// <summary>
        /// 纯色图
        /// </summary>
        public static BitmapImage GetFillColorImage(double w, double h, SolidColorBrush brush)
        {
            DrawingVisual visual = new DrawingVisual();
            using (DrawingContext dc = visual.RenderOpen())
            {
                dc.DrawRectangle(brush, null, new Rect(0, 0, w, h));
            }
            RenderTargetBitmap rtb = new RenderTargetBitmap(Math.Max(1, (int)w), Math.Max(1, (int)h), 96, 96, PixelFormats.Pbgra32);
            rtb.Render(visual);
            return ConventToBitmapImage(rtb);
        }
        #endregion

        #region 保存、复制
        public static bool SaveBitmapImageAsPng(BitmapSource bi, string path)
        {
            try
            {
                PngBitmapEncoder encoder = new PngBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(bi));
                using (FileStream fs = new FileStream(path, FileMode.Create))
                {
                    encoder.Save(fs);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 按扩展名的格式保存（默认png）
        /// </summary>
        public static bool SaveImage(System.Drawing.Image image, string path)
        {
            try
            {
                image.Save(path, GetImageFormat(Path.GetExtension(path).TrimStart('.')));
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 复制图片到文件夹（文件名不变），overwrite为false时不覆盖已有文件
        /// </summary>
        public static void CopyImage(string file, string dir, bool overwrite = false)
        {
            Directory.CreateDirectory(dir);
            string aim = Path.Combine(dir, Path.GetFileName(file));
            if (overwrite || !File.Exists(aim))
            {
                File.Copy(file, aim, true);
            }
        }
        #endregion

        #region 不透明区域
        /// <summary>
        /// 最左边有不透明像素的列（只查前maxX列），没有时返回0
        /// </summary>
        public static int getLeftFirstX(System.Drawing.Bitmap bitmap, int maxX)
        {
            int[,] alpha = GetAlpha(bitmap);
            for (int x = 0; x < Math.Min(maxX, bitmap.Width); x++)
            {
                for (int y = 0; y < bitmap.Height; y++)
                {
                    if (alpha[x, y] != 0) return x;
                }
            }
            return 0;
        }

        /// <summary>
        /// 最右边有不透明像素的列之后一列（只查后maxX列），没有时返回宽度
        /// </summary>
        public static int getRightFirstX(System.Drawing.Bitmap bitmap, int maxX)
        {
            int[,] alpha = GetAlpha(bitmap);
            for (int x = bitmap.Width - 1; x >= Math.Max(0, bitmap.Width - maxX); x--)
            {
                for (int y = 0; y < bitmap.Height; y++)
                {
                    if (alpha[x, y] != 0) return x + 1;
                }
            }
            return bitmap.Width;
        }

        /// <summary>
        /// 最上边有不透明像素的行，没有时返回0
        /// </summary>
        public static int getTopFirstY(System.Drawing.Bitmap bitmap)
        {
            int[,] alpha = GetAlpha(bitmap);
            for (int y = 0; y < bitmap.Height; y++)
            {
                for (int x = 0; x < bitmap.Width; x++)
                {
                    if (alpha[x, y] != 0) return y;
                }
            }
            return 0;
        }

        /// <summary>
        /// 最下边有不透明像素的行之后一行，没有时返回高度
        /// </summary>
        public static int getBottomFirstY(System.Drawing.Bitmap bitmap)
        {
            int[,] alpha = GetAlpha(bitmap);
            for (int y = bitmap.Height - 1; y >= 0; y--)
            {
                for (int x = 0; x < bitmap.Width; x++)
                {
                    if (alpha[x, y] != 0) return y + 1;
                }
            }
            return bitmap.Height;
        }
        #endregion

        #region 文字
        /// <summary>
        /// 文字的显示大小
        /// </summary>
        public static Size GetTextSize(string text, string fontName, int fontSize)
        {
            FormattedText ft = GetFormattedText(text, fontName, fontSize, Brushes.Black);
            return new Size(ft.WidthIncludingTrailingWhitespace, ft.Height);
        }

        /// <summary>
        /// 在rect大小的透明图上(x, y)处画文字。fontStyle：1-3阴影（黑、灰、白），4-6描边（黑、灰、白），其他无效果
        /// </summary>
        public static BitmapImage DrawTextToViewport(string text, string fontName, int fontSize, Color color, int x, int y, Rect rect, int? fontStyle = null)
        {
            SolidColorBrush effect = null;
            int style = fontStyle ?? 0;
            if (style >= 1 && style <= 6)
            {
                Color[] colors = new Color[] { Colors.Black, Colors.Gray, Colors.White };
                effect = new SolidColorBrush(colors[(style - 1) % 3]);
            }
            return DrawText(text, fontName, fontSize, color, x, y, rect, style, effect);
        }

        /// <summary>
        /// 带效果的文字：fontStyle 1-3为阴影，4-6为描边，效果颜色为effectBrush
        /// </summary>
        public static BitmapImage DrawTextFont(string text, string fontName, int fontSize, Color color, int x, int y, Rect rect, int fontStyle, SolidColorBrush effectBrush)
        {
            return DrawText(text, fontName, fontSize, color, x, y, rect, fontStyle, effectBrush);
        }

        private static BitmapImage DrawText(string text, string fontName, int fontSize, Color color, int x, int y, Rect rect, int style, Brush effect)
        {
            Point pf = new Point(rect.X + x, rect.Y + y);
            DrawingVisual visual = new DrawingVisual();
            using (DrawingContext dc = visual.RenderOpen())
            {
                if (effect != null && style >= 1 && style <= 3)
                {
                    dc.DrawText(GetFormattedText(text, fontName, fontSize, effect), new Point(pf.X + 1, pf.Y + 1));
                }
                else if (effect != null && style >= 4 && style <= 6)
                {
                    FormattedText ft = GetFormattedText(text, fontName, fontSize, effect);
                    for (int dx = -1; dx <= 1; dx++)
                    {
                        for (int dy = -1; dy <= 1; dy++)
                        {
                            if (dx != 0 || dy != 0)
                            {
                                dc.DrawText(ft, new Point(pf.X + dx, pf.Y + dy));
                            }
                        }
                    }
                }
                dc.DrawText(GetFormattedText(text, fontName, fontSize, new SolidColorBrush(color)), pf);
            }
            RenderTargetBitmap rtb = new RenderTargetBitmap(Math.Max(1, (int)Math.Ceiling(rect.Width)), Math.Max(1, (int)Math.Ceiling(rect.Height)), 96, 96, PixelFormats.Pbgra32);
            rtb.Render(visual);
            return ConventToBitmapImage(rtb);
        }

        private static FormattedText GetFormattedText(string text, string fontName, int fontSize, Brush brush)
        {
            FontFamily family = string.IsNullOrEmpty(fontName) ? SystemFonts.MessageFontFamily : new FontFamily(fontName);
            return new FormattedText(text ?? "", CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
                new Typeface(family, FontStyles.Normal, FontWeights.Normal, FontStretches.Normal), Math.Max(1, fontSize), brush, 1.0);
        }
        #endregion

        #region 内部
        private static BitmapImage Decode(string path, int w, int h)
        {
            try
            {
                return FromBytes(File.ReadAllBytes(path), w, h);
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static BitmapImage DecodeScaled(string path, double zoom)
        {
            Size size = GetPixelSize(path);
            if (size.Width <= 0)
            {
                return null;
            }
            return Decode(path, Math.Max(1, (int)(size.Width * zoom)), 0);
        }

        private static BitmapImage FromBytes(byte[] data, int w, int h)
        {
            BitmapImage bi = new BitmapImage();
            bi.BeginInit();
            bi.CacheOption = BitmapCacheOption.OnLoad;
            bi.CreateOptions = BitmapCreateOptions.IgnoreColorProfile;
            bi.StreamSource = new MemoryStream(data);
            if (w > 0) bi.DecodePixelWidth = w;
            if (h > 0) bi.DecodePixelHeight = h;
            bi.EndInit();
            bi.StreamSource.Dispose();
            bi.Freeze();
            return bi;
        }

        private static Size GetPixelSize(string path)
        {
            try
            {
                using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    BitmapDecoder decoder = BitmapDecoder.Create(fs, BitmapCreateOptions.DelayCreation, BitmapCacheOption.None);
                    return new Size(decoder.Frames[0].PixelWidth, decoder.Frames[0].PixelHeight);
                }
            }
            catch (Exception)
            {
                return new Size(0, 0);
            }
        }

        private static System.Drawing.Imaging.ImageFormat GetImageFormat(string format)
        {
            switch ((format ?? "").ToLowerInvariant())
            {
                case "jpg":
                case "jpeg":
                    return System.Drawing.Imaging.ImageFormat.Jpeg;
                case "bmp":
                    return System.Drawing.Imaging.ImageFormat.Bmp;
                case "gif":
                    return System.Drawing.Imaging.ImageFormat.Gif;
                default:
                    return System.Drawing.Imaging.ImageFormat.Png;
            }
        }

        private static int[,] GetAlpha(System.Drawing.Bitmap bitmap)
        {
            int[,] alpha = new int[bitmap.Width, bitmap.Height];
            System.Drawing.Imaging.BitmapData data = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height),
                System.Drawing.Imaging.ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            try
            {
                byte[] bytes = new byte[data.Stride * bitmap.Height];
                System.Runtime.InteropServices.Marshal.Copy(data.Scan0, bytes, 0, bytes.Length);
                for (int y = 0; y < bitmap.Height; y++)
                {
                    for (int x = 0; x < bitmap.Width; x++)
                    {
                        alpha[x, y] = bytes[y * data.Stride + x * 4 + 3];
                    }
                }
            }
            finally
            {
                bitmap.UnlockBits(data);
            }
            return alpha;
        }
        #endregion
    }
}
