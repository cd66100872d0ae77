// STAND-IN for the WpfAnimatedGif library (animated GIFs in a WPF Image), which the package registry does not serve.
// Only what the editor calls: ImageBehavior.GetAnimationController(Image) and the controller's Play and Pause
// (OafImportStyleWindow plays its sample pictures while the mouse is over them). The controller shows, one after
// another, the frames of the GIF file that the Image's picture was loaded from, each for the time the file gives it;
// frames are shown as stored (no combining of partial frames). An Image without a GIF file does not change.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace WpfAnimatedGif
{
    public static class ImageBehavior
    {
        private static readonly DependencyProperty AnimationControllerProperty =
            DependencyProperty.RegisterAttached("AnimationController", typeof(ImageAnimationController), typeof(ImageBehavior));

        public static ImageAnimationController GetAnimationController(Image imageControl)
        {
            ImageAnimationController controller = (ImageAnimationController)imageControl.GetValue(AnimationControllerProperty);
            if (controller == null)
            {
                controller = new ImageAnimationController(imageControl);
                imageControl.SetValue(AnimationControllerProperty, controller);
            }
            return controller;
        }
    }

    public class ImageAnimationController
    {
        private readonly Image image;
        private readonly DispatcherTimer timer = new DispatcherTimer();
        private List<BitmapFrame> frames;
        private int index;

        internal ImageAnimationController(Image image)
        {
            this.image = image;
            this.timer.Tick += (sender, e) =>
            {
                this.index = (this.index + 1) % this.frames.Count;
                this.image.Source = this.frames[this.index];
                this.timer.Interval = Delay(this.frames[this.index]);
            };
        }

        public void Play()
        {
            if (this.frames == null)
            {
                this.frames = LoadFrames(this.image.Source as BitmapImage);
            }
            if (this.frames.Count > 1)
            {
                this.timer.Interval = Delay(this.frames[this.index]);
                this.timer.Start();
            }
        }

        public void Pause()
        {
            this.timer.Stop();
        }

        private static List<BitmapFrame> LoadFrames(BitmapImage source)
        {
            Uri uri = source == null ? null : source.UriSource;
            if (uri != null && !uri.IsAbsoluteUri && source.BaseUri != null)
            {
                uri = new Uri(source.BaseUri, uri);
            }
            if (uri == null || !uri.IsAbsoluteUri || !uri.AbsolutePath.EndsWith(".gif", StringComparison.OrdinalIgnoreCase))
            {
                return new List<BitmapFrame>();
            }
            return new GifBitmapDecoder(uri, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad).Frames.ToList();
        }

        /// <summary>
        /// The time a frame is shown: its GIF delay (hundredths of a second), 0.1 s when it has none.
        /// </summary>
        private static TimeSpan Delay(BitmapFrame frame)
        {
            BitmapMetadata metadata = frame.Metadata as BitmapMetadata;
            object delay = metadata != null && metadata.ContainsQuery("/grctlext/Delay") ? metadata.GetQuery("/grctlext/Delay") : null;
            return TimeSpan.FromMilliseconds(delay is ushort && (ushort)delay > 0 ? (ushort)delay * 10 : 100);
        }
    }
}
