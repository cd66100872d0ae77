using System;

namespace MELSAREL.AvgMaker.CommonUI.Root
{
    /// <summary>
    /// A picture drawn on the scene preview (MainScreenObject keeps the screen's pictures, the
    /// speaker's name and face and the drag area as these). The preview clears them by Dispose.
    /// </summary>
    public class OSprite : IDisposable
    {
        /// <summary>
        /// The image of the picture, released by Dispose.
        /// </summary>
        public System.Drawing.Image Image { get; set; }

        public void Dispose()
        {
            if (Image != null)
            {
                Image.Dispose();
                Image = null;
            }
        }
    }
}
