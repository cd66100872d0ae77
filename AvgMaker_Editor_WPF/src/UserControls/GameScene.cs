using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media;
using MELSAREL.AvgMaker.CommonUI.Message;
using MELSAREL.AvgMaker.CommonUI.Root;
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.DataStructure.GlobalObject;

namespace AvgMaker_Editor_WPF.UserControls
{
    /// <summary>
    /// The main window's scene preview: what MainScreenObject builds for the events up to the
    /// selected one (the dialogue boxes, the button and text choices, the floating buttons and the
    /// flash) drawn at their places on a screen of the project's size, scaled to fit.
    /// A plain preview: the pictures, backgrounds and effects the game would show are not drawn.
    /// </summary>
    public class GameScene : Viewbox
    {
        private readonly MainScreenObject screen = new MainScreenObject();

        private readonly Canvas canvas = new Canvas { Background = Brushes.Black, ClipToBounds = true };

        private List<EventBase> events = new List<EventBase>();

        public GameScene()
        {
            Child = canvas;
        }

        /// <summary>
        /// Shows the scene as these events leave it.
        /// </summary>
        public void UpdatSceneImage(List<EventBase> eventList)
        {
            events = eventList ?? new List<EventBase>();
            canvas.Children.Clear();
            if (GlobalTempVar.Pdata == null)
            {
                return;
            }
            canvas.Width = GlobalTempVar.Pdata.Screen_hash.Width;
            canvas.Height = GlobalTempVar.Pdata.Screen_hash.Height;
            screen.Generate(events);
            foreach (GameMessage message in new[] { screen.message, screen.messageUp, screen.messageDown })
            {
                if (message != null && message.IsShowWin)
                {
                    Add(message.GetTalkImgae(), message.TalkWin.X, message.TalkWin.Y);
                }
            }
            foreach (BindItem item in screen.ButtonBiList.Concat(screen.TextDiffBiList).Concat(screen.FloatBiList ?? new List<BindItem>()))
            {
                Add(item.ImageContent, item.ImageLocation.X, item.ImageLocation.Y);
            }
            if (screen.Flash != null)
            {
                Add(screen.Flash.ImageContent, 0, 0);
            }
        }

        /// <summary>
        /// Draws the scene again after the floating buttons changed.
        /// </summary>
        public void RefreshFloatButton()
        {
            UpdatSceneImage(events);
        }

        private void Add(ImageSource source, double x, double y)
        {
            if (source == null)
            {
                return;
            }
            Image image = new Image { Source = source, Stretch = Stretch.None };
            Canvas.SetLeft(image, x);
            Canvas.SetTop(image, y);
            canvas.Children.Add(image);
        }
    }
}
