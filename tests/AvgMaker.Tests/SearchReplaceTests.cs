using System.Collections.Generic;
using AvgMaker_Editor_WPF.Root;
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.DataStructure.EventClass;
using Xunit;

namespace AvgMaker.Tests
{
    /// <summary>
    /// Search and replace over the scenes run inside their windows (SearchWin, ReplaceWin), which
    /// need WPF. What they rest on runs without it: for text, bubble, choice and comment events each
    /// window reads the text at the parameter that EventNewClass names for the event's code, and
    /// rewrites it through the event's own field (a string event is matched on its field directly).
    /// </summary>
    public class SearchReplaceTests
    {
        [Fact]
        public void SearchReadsTheTextThatReplaceRewrites()
        {
            EventBase[] events =
            {
                new EventText { Content = "the old word", RoleName = "" },
                new EventSendAirBubble { MessageType = 1, MessageConten = "the old word", Name = "" },
                new EventTextChoice { Content = "the old word" },
                new EventComment { Content = "the old word" }
            };
            foreach (EventBase item in events)
            {
                int parameter = EventNewClass.GetEventIteMsg(item.Code).Parameter;
                Assert.Contains("old", item.GetParameterContentById(parameter));
            }
        }

        [Fact]
        public void SearchReadsTheTextOfValueOperationsAndConditions()
        {
            // The variable and condition windows keep the row text in Description; the search
            // reads it at the parameter EventNewClass names for the code.
            EventBase[] events =
            {
                new EventVar { Index = 2, Value = 5, Description = "[003:old] += 5" },
                new EventIF { Index = 2, Value = 5, IsHaveElse = true, Description = "[003:old] >= 5" },
                new EventVarsEx { Index = 2, Value = 5, Description = "[003:old] += 5" }
            };
            foreach (EventBase item in events)
            {
                int parameter = EventNewClass.GetEventIteMsg(item.Code).Parameter;
                Assert.Contains("old", item.GetParameterContentById(parameter));
                Assert.Equal(item.GetParameterContentById(parameter), item.GetDescription());
            }
        }

        [Fact]
        public void FindGoesToTheEasyRowThatKeepsAPlainEvent()
        {
            // SearchWin loads a hit at the row GetItemIndex gives; an easy step has no place for a
            // call of a game screen, so a plain row keeps it (OtherEList).
            EventCallMenu call = new EventCallMenu();
            MapNode map = new MapNode
            {
                IsHard = false,
                BaseList = new List<EventBase> { new EventComment("ORG-E-T | ", 0), new EventText { Content = "hello" }, call }
            };
            int row = ProjectClass.GetItemIndex(map, 2, call);
            Assert.Contains(call, EventNewClass.GetItemExList(map.BaseList)[row].OtherEList);
        }
    }
}
