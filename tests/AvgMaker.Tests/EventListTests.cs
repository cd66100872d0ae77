using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using AvgMaker_Editor_WPF.Root;
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.DataStructure.EventClass;
using Xunit;

namespace AvgMaker.Tests
{
    /// <summary>
    /// A scene's events as the advanced and the easy event lists show and keep them
    /// (EventNewClass, EasyItem), and the scene preview at a row of a branch.
    /// </summary>
    [Collection("Project")]
    public class EventListTests
    {
        [Fact]
        public void AdvancedListEndsEachPartOfABlockWithAnAddRowAtItsIndent()
        {
            EventText twoLines = new EventText { Content = "a\\nb" };
            EventIF condition = new EventIF { IsHaveElse = true };
            EventTextDif options = new EventTextDif { TextDifChoice = new List<string> { "A", "B" } };
            List<EventBase> events = new List<EventBase>
            {
                twoLines,
                condition,
                new EventText { Content = "yes", Indent = 1 },
                new EventIfChoice(),
                new EventText { Content = "no", Indent = 1 },
                new EventIFEnd(),
                options,
                new EventTextChoice { ChoicePos = 0, Indent = 1 },
                new EventText { Content = "A", Indent = 2 },
                new EventTextChoice { ChoicePos = 1, Indent = 1 },
                new EventTextEnd()
            };

            List<HardItem> rows = EventNewClass.GetHardList(events).ToList();

            string[] expected =
            {
                "Text 0", "Black 0",
                "IF 0", "Text 1", "NULL 1", "Else 0", "Text 1", "NULL 1", "EndIF 0",
                "TextDif 0", "ChoiceText 1", "Text 2", "NULL 2", "ChoiceText 1", "NULL 2", "TextEnd 0",
                "NULL 0"
            };
            Assert.Equal(expected, rows.Select(r => Name(r.EventBase.Code) + " " + r.EventBase.Indent).ToArray());
            Assert.Equal("b", rows[1].DescriptionContent);
        }

        [Fact]
        public void EasyListRowsKeepTheScenesEventsAndTheirOrder()
        {
            EventComment step1 = new EventComment("ORG-E-T | ", 0);
            EventStartBGM music = new EventStartBGM();
            EventText hello = new EventText { Content = "hello", RoleName = "A" };
            EventComment step2 = new EventComment("ORG-E-T | ", 0);
            EventPicShow show = new EventPicShow { PicId = 3, PicPath = "Half\\a.png" };
            EventMovePic move = new EventMovePic { PicId = 3, PicPath = "Half\\a.png" };
            EventWait wait = new EventWait { Time = 30 };
            EventTextDif options = new EventTextDif { TextDifChoice = new List<string> { "A", "B" } };
            EventTextChoice choiceA = new EventTextChoice { ChoicePos = 0, Indent = 1, Content = "：[A] 的剧情" };
            EventComment inner = new EventComment("ORG-E-T | ", 2);
            EventText innerText = new EventText { Content = "in A", Indent = 2 };
            EventTextChoice choiceB = new EventTextChoice { ChoicePos = 1, Indent = 1, Content = "：[B] 的剧情" };
            EventTextEnd end = new EventTextEnd();
            EventComment raw = new EventComment("ORG-N-T | ", 0);
            EventComment note = new EventComment("note", 0);
            // A wait after the text goes before it in a step: it starts a new step.
            EventText late = new EventText { Content = "late" };
            EventWait lateWait = new EventWait { Time = 10 };
            EventComment step3 = new EventComment("ORG-E-T | ", 0);
            List<EventBase> events = new List<EventBase>
            {
                step1, music, hello, step2, show, move, wait, hello.Clone(), options, choiceA, inner, innerText, choiceB, end, raw, note,
                step3, late, lateWait
            };

            ObservableCollection<EasyItem> rows = EventNewClass.GetItemExList(events);

            Assert.Equal(new[] { 0, 0, 0, 1, 2, 2, 1, 2, 0, 0, 0, 0 }, rows.Select(r => r.GetEasyIndent()).ToArray());
            Assert.Equal("hello", rows[0].Text);
            Assert.Same(music, rows[0].EventList[10]);
            Assert.Same(show, rows[1].EventList[30]);
            Assert.Same(move, rows[1].EventList[34]);
            Assert.Same(wait, rows[1].EventList[37]);
            Assert.Equal(new[] { ">", ">" }, new[] { rows[5].Text, rows[7].Text });
            Assert.False(rows[9].CanUse);
            List<EventBase> saved = new List<EventBase>();
            foreach (EasyItem row in rows)
            {
                saved.AddRange(row.CanUse ? row.ToTag(true) : row.OtherEList);
            }
            List<EventBase> expected = events.Take(events.Count - 1).ToList();
            Assert.Equal(expected.Select(e => e.Code), saved.Take(expected.Count).Select(e => e.Code));
            Assert.Equal(EventID.Comment, saved[expected.Count].Code);
            Assert.Same(lateWait, saved[expected.Count + 1]);
        }

        [Fact]
        public void ModeChangeTakesTheScenesEventsNotTheShownRows()
        {
            // MainWindow.ChangeMode hands on what the lists keep for the scene: the advanced
            // rows' events without the rows only shown (GetAllEventList), the easy rows' ToTag
            // (ToTagList).
            List<EventBase> events = new List<EventBase>
            {
                new EventText { Content = "a\\nb" },
                new EventIF { IsHaveElse = true },
                new EventText { Content = "yes", Indent = 1 },
                new EventIfChoice(),
                new EventText { Content = "no", Indent = 1 },
                new EventIFEnd(),
                new EventTextDif { TextDifChoice = new List<string> { "A", "B" } },
                new EventTextChoice { ChoicePos = 0, Indent = 1 },
                new EventText { Content = "A", Indent = 2 },
                new EventTextChoice { ChoicePos = 1, Indent = 1 },
                new EventTextEnd(),
                new EventWait { Time = 30 }
            };

            List<EventBase> kept = EventNewClass.GetHardList(events).Select(r => r.EventBase)
                .Where(e => e != null && !EventNewClass.IsNotSave(e.Code)).ToList();
            Assert.Equal(events.Count, kept.Count);
            Assert.True(events.Zip(kept, (a, b) => ReferenceEquals(a, b)).All(same => same));

            // Back from the easy rows come the same events, with step markers between them.
            List<EventBase> back = EventNewClass.GetItemExList(kept).SelectMany(r => r.CanUse ? r.ToTag(true) : r.OtherEList)
                .Where(e => !(e is EventComment marker && marker.Content.StartsWith("ORG-"))).ToList();
            Assert.Equal(events.Count, back.Count);
            Assert.True(events.Zip(back, (a, b) => ReferenceEquals(a, b)).All(same => same));
        }

        [Fact]
        public void WaitAndCGOfTheEasyMenuHaveTheirPlaceInAStep()
        {
            // AddOrEditEasyEvent adds them through the normal-event branch, which puts an event
            // into the step's place for its code (EventListEasy.GetArrayIndex: a wait only at 2).
            Hashtable places = EventNewClass.SetHash();
            Assert.Equal(new EventWait().Code, (EventID)places[2]);
            Assert.Equal(new EventCGAdd().Code, (EventID)places[51]);
        }

        [Fact]
        public void PreviewAtARowTakesThePictureOfItsBranch()
        {
            List<EventBase> events = new List<EventBase>
            {
                new EventPicShow { PicId = 2, PicPath = "room.png" },
                new EventIF { IsHaveElse = true },
                new EventPicShow { PicId = 2, PicPath = "rain.png", Indent = 1 },
                new EventIfChoice(),
                new EventPicShow { PicId = 2, PicPath = "sun.png", Indent = 1 },
                new EventText { Content = "else", Indent = 1 },
                new EventIFEnd(),
                new EventText { Content = "after" }
            };

            Assert.Equal("sun.png", ((EventPicShow)EventNewClass.GetSelectPicList(events, 5)[0][2]).PicPath);
            Assert.Equal("rain.png", ((EventPicShow)EventNewClass.GetSelectPicList(events, 7)[0][2]).PicPath);
            Assert.Equal("room.png", ((EventPicShow)EventNewClass.GetSelectPicList(events, 1)[0][2]).PicPath);
        }

        [Fact]
        public void FirstStepOfAChoiceRightAfterABranchContinuesNoStep()
        {
            // Rows: 0 step, 1 If, 2 step, 3 add, 4 end, 5 options, 6 choice A, 7 step, 8 add,
            // 9 choice B, 10 add, 11 end, 12 If, 13 step, 14 step, 15 add, 16 end.
            List<EventBase> events = new List<EventBase>
            {
                new EventComment("ORG-E-T | ", 0), new EventText { Content = "a" },
                new EventIF(), new EventComment("ORG-E-T | ", 1), new EventText { Content = "yes", Indent = 1 }, new EventIFEnd(),
                new EventTextDif { TextDifChoice = new List<string> { "A", "B" } },
                new EventTextChoice { ChoicePos = 0, Indent = 1 }, new EventComment("ORG-E-T | ", 2), new EventText { Content = "A", Indent = 2 },
                new EventTextChoice { ChoicePos = 1, Indent = 1 }, new EventTextEnd(),
                new EventIF(), new EventComment("ORG-E-T | ", 1), new EventText { Content = "one", Indent = 1 },
                new EventComment("ORG-E-T | ", 1), new EventText { Content = "two", Indent = 1 }, new EventIFEnd()
            };

            ObservableCollection<EasyItem> rows = EventNewClass.GetItemExList(events);

            Assert.Equal("A", rows[7].Text);
            Assert.Equal(-1, EventNewClass.GetBeforeIndex(7, rows));
            // The second step of a condition right after a branch continues its first step.
            Assert.Equal("two", rows[14].Text);
            Assert.Equal(13, EventNewClass.GetBeforeIndex(14, rows));
        }

        private static string Name(EventID code)
        {
            switch (code)
            {
                case EventID.NULL: return "NULL";
                case EventID.Black: return "Black";
                case EventID.Text: return "Text";
                case EventID.IF: return "IF";
                case EventID.Else: return "Else";
                case EventID.EndIF: return "EndIF";
                case EventID.TextDif: return "TextDif";
                case EventID.ChoiceText: return "ChoiceText";
                case EventID.TextEnd: return "TextEnd";
                default: return ((int)code).ToString();
            }
        }
    }
}
