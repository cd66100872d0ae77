using System;
using System.Collections.Generic;
using BrineLin;
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.DataStructure.EventClass;
using Xunit;

namespace AvgMaker.Tests
{
    /// <summary>
    /// The event rules the editor relies on: copies are independent, the typed fields sit in the
    /// parameters the editor reads by index, the rows show the events' descriptions, and each event
    /// carries the code its editor window is registered under.
    /// </summary>
    public class EventTests
    {
        [Fact]
        public void CloneAndDeepCopyAreIndependent()
        {
            EventPicShow pic = new EventPicShow { PicId = 3, PicPath = "Background\\a.png", X = 10 };

            EventPicShow clone = (EventPicShow)pic.Clone();
            Assert.True(clone.EqualsM(pic));
            clone.X = 20;
            clone.Parameter[1] = "b.png";
            Assert.Equal(10, pic.X);
            Assert.Equal("Background\\a.png", pic.PicPath);
            Assert.False(clone.EqualsM(pic));

            // Undo snapshots and pasted events go through the project's BinaryFormatter copy.
            List<EventBase> list = new List<EventBase> { pic, new EventText { RoleName = "A", Content = "hello" } };
            List<EventBase> copy = (List<EventBase>)CommonClass.DeepCopy(list);
            Assert.IsType<EventText>(copy[1]);
            Assert.True(copy[1].EqualsM(list[1]));
            ((EventText)copy[1]).Content = "changed";
            Assert.Equal("hello", ((EventText)list[1]).Content);

            MapNode node = new MapNode { Id = 1, Text = "story" };
            node.BaseList.Add(new EventWait { Time = 30 });
            MapNode nodeCopy = (MapNode)node.Clone();
            ((EventWait)nodeCopy.BaseList[0]).Time = 60;
            Assert.Equal(30, ((EventWait)node.BaseList[0]).Time);
        }

        [Fact]
        public void FieldsLiveInTheParametersTheEditorReads()
        {
            EventMovePic move = new EventMovePic(new[] { "2", "bg.png", "0", "0", "0", "100", "100", "255", "0", "60", "" });
            Assert.Equal(2, move.PicId);
            Assert.Equal(60, move.Time);
            move.Parameter[9] = "30";
            Assert.Equal(30, move.Time);

            EventPicShow pic = new EventPicShow { PicId = 23, PicPath = "p.png", X = 5, Y = 6, Opacity = 128, IsMirror = true };
            Assert.Equal(new[] { "23", "p.png" }, new[] { pic.Parameter[0], pic.Parameter[1] });
            Assert.Equal(new[] { "5", "6", "128", "1" }, new[] { pic.Parameter[3], pic.Parameter[4], pic.Parameter[7], pic.Parameter[8] });

            EventText text = new EventText { RoleName = "A", Content = "line", Portrait = "f.png", Index = 7 };
            Assert.Equal(new[] { "A", "line", "f.png" }, new[] { text.Parameter[0], text.Parameter[2], text.Parameter[3] });
            Assert.Equal("7", text.Parameter[18]);

            EventButtonDif buttons = new EventButtonDif { ButtonChoice = new List<string> { "0,10,20", "3,30,40" } };
            Assert.Equal("3,30,40", buttons.Parameter[1]);
            Assert.Equal(new[] { "3", "30", "40" }, buttons.GetButtonItem()[1]);

            // Events saved by older versions have fewer parameters: reading gives the default,
            // writing lengthens the array.
            EventText old = new EventText { Parameter = new[] { "B", "", "old" } };
            Assert.Equal(0, old.Index);
            old.Extra = "1,box.png|0,0,0|0,无|0,0,0";
            Assert.Equal(17, old.Parameter.Length);
            Assert.Equal("old", old.Content);
        }

        [Fact]
        public void RowsShowTheEventsDescriptions()
        {
            HardItem row = new HardItem(new EventText { Content = "first\\nsecond" });
            Assert.Equal("first\\nsecond", row.DescriptionContent);

            // A condition's else and end rows repeat its text.
            EventIF condition = new EventIF { Description = "V1 > 3", IsHaveElse = true };
            Assert.Equal("V1 > 3", condition.GetDescription());
            Assert.Equal("1", condition.Parameter[4]);

            row.EventBase = new EventComment("note", 0);
            Assert.Equal("note", row.GetDescriptionContent());
        }

        [Fact]
        public void EventsCarryTheCodeOfTheirEditorWindow()
        {
            // The plug-in windows register under these IDs.
            Assert.Equal(EventID.引動等待, new EventWait().Code);
            Assert.Equal(EventID.BackTitleSetting, new EventBackTitle().Code);
            Assert.Equal(EventID.CG_ADD, new EventCGAdd().Code);
            Assert.Equal(EventID.FORCEDSAVEREAD, new EventForcedSaveRead().Code);
            Assert.Equal(EventID.LoopBreak, new EventLoopBreak().Code);
            Assert.Equal(EventID.AirBubbleEffect, new EventBubble().Code);
            Assert.Equal(EventID.PicShow, new EventPicShow().Code);
            // The simple-mode picture windows are keyed by code 400 plus the picture index.
            Assert.Equal(EventID.轻易_图片显示_背景23, new EventPicShow().Code);
            Assert.Equal(400, (int)new EventPicShow().Code);
            // The loader sends a variable event to one of two windows by its index.
            Assert.Equal(EventID.adv_var, new EventSeniorVar().Code);

            // The simple list finds a step's sound events by the codes of its slot table.
            Assert.Equal(EventID.PlayMusic, new EventStartBGM().Code);
            Assert.Equal(EventID.FadeOutMusic, new EventFadeBGM().Code);
            Assert.Equal(EventID.PlayLoopSound, new EventStartBGS().Code);
            Assert.Equal(EventID.FadeInSound, new EventFadeBGS().Code);
            Assert.Equal(EventID.StopSound, new EventStopSE().Code);
        }
    }
}
