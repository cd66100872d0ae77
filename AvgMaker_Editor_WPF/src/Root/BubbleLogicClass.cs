using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using BrineLin;
using MELSAREL.AvgMaker.CommonUI.Root;
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.DataStructure.EventClass;
using MELSAREL.AvgMaker.DataStructure.GlobalObject;

namespace MELSAREL.AvgMaker.CommonUI.Special
{
    /// <summary>
    /// The chat bubbles of a scene as its events leave them, for the scene previews.
    /// </summary>
    public static class BubbleLogicClass
    {
        /// <summary>
        /// For each bubble area the events leave shown (EventBubbleMode switched on): the area
        /// ("NewAirBubbleBackgroud" + its id, drawn at the area's corner) and the bubbles sent to
        /// it ("NewAirBubble" + its id), each a line of its sender's name and message, the last
        /// sent at the bottom, as many as the area holds.
        /// </summary>
        public static List<BindItem> GetAllBubbleByEventList(List<EventBase> eventList)
        {
            List<BindItem> items = new List<BindItem>();
            if (eventList == null)
            {
                return items;
            }
            Dictionary<int, EventBubbleMode> areas = new Dictionary<int, EventBubbleMode>();
            Dictionary<int, List<EventSendAirBubble>> sent = new Dictionary<int, List<EventSendAirBubble>>();
            foreach (EventBase e in eventList)
            {
                EventBubbleMode area = e as EventBubbleMode;
                if (area != null)
                {
                    if (area.Switch == 1)
                    {
                        areas[area.ID] = area;
                        sent[area.ID] = new List<EventSendAirBubble>();
                    }
                    else
                    {
                        areas.Remove(area.ID);
                        sent.Remove(area.ID);
                    }
                    continue;
                }
                EventSendAirBubble bubble = e as EventSendAirBubble;
                if (bubble != null && sent.ContainsKey(bubble.ID))
                {
                    sent[bubble.ID].Add(bubble);
                }
            }
            string fontName = GlobalTempVar.Pdata != null && !string.IsNullOrEmpty(GlobalTempVar.Pdata.System.FontName) ? GlobalTempVar.Pdata.System.FontName : "Microsoft YaHei";
            const int fontSize = 20;
            foreach (EventBubbleMode area in areas.Values)
            {
                double width = area.AreaWidth - area.AreaLeft - area.AreaRight;
                double height = area.AreaHeight - area.AreaTop - area.AreaBottom;
                if (area.AreaWidth <= 0 || area.AreaHeight <= 0)
                {
                    continue;
                }
                items.Add(new BindItem(BindType.Image, ImageClass.GetFillColorImage(area.AreaWidth, area.AreaHeight, new SolidColorBrush(Color.FromArgb(96, 0, 0, 0))),
                    new Point(0, 0), bindData: "NewAirBubbleBackgroud" + area.ID));
                double y = height;
                foreach (EventSendAirBubble bubble in Enumerable.Reverse(sent[area.ID]))
                {
                    string message = bubble.MessageType == 2 ? "[图片]" : bubble.MessageType == 3 ? "[语音]" : bubble.MessageConten;
                    string text = string.IsNullOrEmpty(bubble.Name) ? message : bubble.Name + ": " + message;
                    Size size = ImageClass.GetTextSize(text, fontName, fontSize);
                    y -= size.Height + 4;
                    if (y < 0)
                    {
                        break;
                    }
                    double x = bubble.Position == 1 ? width - size.Width : 0;
                    items.Add(new BindItem(BindType.Image, ImageClass.DrawTextToViewport(text, fontName, fontSize, Colors.White, 0, 0, new Rect(0, 0, size.Width, size.Height)),
                        new Point(x < 0 ? 0 : x, y), bindData: "NewAirBubble" + area.ID));
                }
            }
            return items;
        }
    }
}
