using System;
using System.Collections.Generic;

namespace MELSAREL.AvgMaker.DataStructure.EventClass
{
    /// <summary>
    /// The add row ("&gt;") of the lists: where a new event goes. Not saved.
    /// </summary>
    [Serializable]
    public class EventAddItem : EventBase
    {
        public EventAddItem()
            : base(EventID.Info, 1)
        {
        }

        public string Content
        {
            get { return GetString(0); }
            set { SetString(0, value); }
        }

        public override string GetDescription()
        {
            return Content;
        }
    }

    /// <summary>
    /// A condition. Parameter: 0 the variable's index, 1 the comparison (0 ==, 1 !=, 2 &gt;, 3 &gt;=,
    /// 4 &lt;, 5 &lt;=), 2 "1" when it compares with a variable, 3 the number or that variable's index,
    /// 4 "1" when it has an else part, 5 its text.
    /// </summary>
    [Serializable]
    public class EventIF : EventBase
    {
        public EventIF()
            : base(EventID.IF, 6)
        {
            Parameter[0] = "0";
            Parameter[1] = "0";
            Parameter[2] = "0";
            Parameter[3] = "0";
            Parameter[4] = "0";
        }

        public int Index
        {
            get { return GetInt(0); }
            set { SetInt(0, value); }
        }

        public int Compare
        {
            get { return GetInt(1); }
            set { SetInt(1, value); }
        }

        public bool IsVarValue
        {
            get { return GetBool(2); }
            set { SetBool(2, value); }
        }

        public int Value
        {
            get { return GetInt(3); }
            set { SetInt(3, value); }
        }

        public bool IsHaveElse
        {
            get { return GetBool(4); }
            set { SetBool(4, value); }
        }

        public string Description
        {
            get { return GetString(5); }
            set { SetString(5, value); }
        }

        public override string GetDescription()
        {
            return Description;
        }
    }

    /// <summary>
    /// An advanced condition. Parameter 0 the condition, 1 "1" when it has an else part, 2 its
    /// text.
    /// </summary>
    [Serializable]
    public class EventSeniorIF : EventBase
    {
        public EventSeniorIF()
            : base(EventID.SeniorIF, 3)
        {
            Parameter[1] = "0";
        }

        public bool IsElse
        {
            get { return GetBool(1); }
            set { SetBool(1, value); }
        }

        public string Description
        {
            get { return GetString(2); }
            set { SetString(2, value); }
        }

        public override string GetDescription()
        {
            return Description;
        }
    }

    /// <summary>
    /// The else row of a condition; Parameter 0 repeats the condition's text.
    /// </summary>
    [Serializable]
    public class EventIfChoice : EventBase
    {
        public EventIfChoice()
            : base(EventID.Else, 1)
        {
        }

        public override string GetDescription()
        {
            return GetString(0);
        }
    }

    /// <summary>
    /// Closes a condition; Parameter 0 repeats the condition's text.
    /// </summary>
    [Serializable]
    public class EventIFEnd : EventBase
    {
        public EventIFEnd()
            : base(EventID.EndIF, 1)
        {
        }

        public string Description
        {
            get { return GetString(0); }
            set { SetString(0, value); }
        }

        public override string GetDescription()
        {
            return Description;
        }
    }

    /// <summary>
    /// Start of a loop.
    /// </summary>
    [Serializable]
    public class EventLoop : EventBase
    {
        public EventLoop()
            : base(EventID.LoopStart, 0)
        {
        }
    }

    /// <summary>
    /// End of a loop: repeats the events above it.
    /// </summary>
    [Serializable]
    public class EventLoopAboveStart : EventBase
    {
        public EventLoopAboveStart()
            : base(EventID.LoopEnd, 0)
        {
        }
    }

    /// <summary>
    /// Leaves loops; Parameter 0 how many of the enclosing loops.
    /// </summary>
    [Serializable]
    public class EventLoopBreak : EventBase
    {
        public EventLoopBreak()
            : base(EventID.LoopBreak, 1)
        {
            Parameter[0] = "1";
        }

        public int DivNumber
        {
            get { return GetInt(0); }
            set { SetInt(0, value); }
        }

        public override string GetDescription()
        {
            return DivNumber.ToString();
        }
    }

    /// <summary>
    /// Button options: Parameter holds one choice each as "button index,x,y".
    /// </summary>
    [Serializable]
    public class EventButtonDif : EventBase
    {
        public EventButtonDif()
            : base(EventID.ButtonDif, 0)
        {
        }

        public List<string> ButtonChoice
        {
            get { return GetList(0); }
            set { SetList(0, value); }
        }

        /// <summary>
        /// The choices split into button index, x and y.
        /// </summary>
        public List<string[]> GetButtonItem()
        {
            List<string[]> items = new List<string[]>();
            foreach (string choice in ButtonChoice)
            {
                items.Add(choice.Split(','));
            }
            return items;
        }
    }

    /// <summary>
    /// One choice row of a button option block. Parameter: 0 position, 1 button name, 2 text.
    /// </summary>
    [Serializable]
    public class EventButtonDifChoose : EventBase
    {
        public EventButtonDifChoose()
            : base(EventID.ButtonDifChoose, 3)
        {
            Parameter[0] = "0";
        }

        public int Index
        {
            get { return GetInt(0); }
            set { SetInt(0, value); }
        }

        public string Name
        {
            get { return GetString(1); }
            set { SetString(1, value); }
        }

        public string Description
        {
            get { return GetString(2); }
            set { SetString(2, value); }
        }

        public override string GetDescription()
        {
            return Description;
        }
    }

    /// <summary>
    /// Closes a block of button options.
    /// </summary>
    [Serializable]
    public class EventButtonDifEnd : EventBase
    {
        public EventButtonDifEnd()
            : base(EventID.ButtonDifEnd, 0)
        {
        }
    }

    /// <summary>
    /// Jumps to another story. Parameter: 0 story id, 1 fade out, 2 story name.
    /// </summary>
    [Serializable]
    public class EventJumpStory : EventBase
    {
        public EventJumpStory()
            : base(EventID.JumpStory, 3)
        {
            Parameter[0] = "0";
            Parameter[1] = "0";
        }

        public int MapId
        {
            get { return GetInt(0); }
            set { SetInt(0, value); }
        }

        public bool IsFadeOut
        {
            get { return GetBool(1); }
            set { SetBool(1, value); }
        }

        public string Description
        {
            get { return GetString(2); }
            set { SetString(2, value); }
        }

        public override string GetDescription()
        {
            return Description;
        }
    }

    /// <summary>
    /// Runs another story and comes back. Parameter: 0 story id, 1 story name.
    /// </summary>
    [Serializable]
    public class EventCallSubStory : EventBase
    {
        public EventCallSubStory()
            : base(EventID.CallSubStory, 2)
        {
            Parameter[0] = "0";
        }

        public int MapId
        {
            get { return GetInt(0); }
            set { SetInt(0, value); }
        }

        public string Description
        {
            get { return GetString(1); }
            set { SetString(1, value); }
        }

        public override string GetDescription()
        {
            return Description;
        }
    }

    /// <summary>
    /// Back to the title screen. Parameter: 0 keep the BGM playing, 1 counts as an ending,
    /// 2 the ending's id.
    /// </summary>
    [Serializable]
    public class EventBackTitle : EventBase
    {
        public EventBackTitle()
            : base(EventID.BackTitleSetting, 3)
        {
            Parameter[0] = "0";
            Parameter[1] = "0";
            Parameter[2] = "0";
        }

        public bool IsOutBGM
        {
            get { return GetBool(0); }
            set { SetBool(0, value); }
        }

        public bool IsEnding
        {
            get { return GetBool(1); }
            set { SetBool(1, value); }
        }

        public int EndID
        {
            get { return GetInt(2); }
            set { SetInt(2, value); }
        }
    }

    /// <summary>
    /// Waits; Parameter 0 the time in frames.
    /// </summary>
    [Serializable]
    public class EventWait : EventBase
    {
        public EventWait()
            : base(EventID.Wait, 1)
        {
            Parameter[0] = "0";
        }

        public int Time
        {
            get { return GetInt(0); }
            set { SetInt(0, value); }
        }

        public override string GetDescription()
        {
            return Time.ToString();
        }
    }

    /// <summary>
    /// Opens a game screen; Parameter 0 its number (a custom screen's index, or 10001 and up for
    /// the system screens).
    /// </summary>
    [Serializable]
    public class EventCallMenu : EventBase
    {
        public EventCallMenu()
            : base(EventID.CallMenu, 1)
        {
            Parameter[0] = "0";
        }

        public int Number
        {
            get { return GetInt(0); }
            set { SetInt(0, value); }
        }

        public override string GetDescription()
        {
            return string.Format("{0:D4}", Number + 1);
        }
    }

    /// <summary>
    /// Goes back from a called screen to the game.
    /// </summary>
    [Serializable]
    public class EventReturnGameUI : EventBase
    {
        public EventReturnGameUI()
            : base(EventID.ReturnGameMain, 0)
        {
        }
    }

    /// <summary>
    /// Redraws the current game screen.
    /// </summary>
    [Serializable]
    public class EventFreshUI : EventBase
    {
        public EventFreshUI()
            : base(EventID.RefreshUI, 0)
        {
        }
    }

    /// <summary>
    /// Opens a web page; Parameter 0 the address.
    /// </summary>
    [Serializable]
    public class EventOpenUrl : EventBase
    {
        public EventOpenUrl()
            : base(EventID.OpenURL, 1)
        {
        }
    }

    /// <summary>
    /// Saves or loads by force; Parameter 0 the save slot, from 1; 1 save (0) or load (1); 2 "1"
    /// when the save is deleted after it is loaded.
    /// </summary>
    [Serializable]
    public class EventForcedSaveRead : EventBase
    {
        public EventForcedSaveRead()
            : base(EventID.FORCEDSAVEREAD, 1)
        {
            Parameter[0] = "1";
        }

        public int Number
        {
            get { return GetInt(0); }
            set { SetInt(0, value); }
        }

        public int SaveRead
        {
            get { return GetInt(1); }
            set { SetInt(1, value); }
        }

        public bool ReadDelete
        {
            get { return GetBool(2); }
            set { SetBool(2, value); }
        }
    }

    /// <summary>
    /// A story lock: the story goes on only after the goods are bought. Parameter: 0 goods id,
    /// 1 text.
    /// </summary>
    [Serializable]
    public class EventStoryLock : EventBase
    {
        public EventStoryLock()
            : base(EventID.LockPlot, 2)
        {
            Parameter[0] = "0";
        }

        public int CommodityId
        {
            get { return GetInt(0); }
            set { SetInt(0, value); }
        }

        public string Description
        {
            get { return GetString(1); }
            set { SetString(1, value); }
        }

        public override string GetDescription()
        {
            return Description;
        }
    }

    /// <summary>
    /// A stamina lock: the story goes on only after the player spends stamina. Parameter: 0 the
    /// lock's unique id, 1 the stamina needed.
    /// </summary>
    [Serializable]
    public class EventVitLock : EventBase
    {
        public EventVitLock()
            : base(EventID.LockYu, 2)
        {
            Parameter[1] = "0";
        }

        public string UniqueId
        {
            get { return GetString(0); }
            set { SetString(0, value); }
        }

        public int VitValue
        {
            get { return GetInt(1); }
            set { SetInt(1, value); }
        }

        public override string GetDescription()
        {
            return string.Format("{1}{0}", VitValue, LangClass.GetResourceByKey("HARD_DANGQINATILIZHI"));
        }
    }

    /// <summary>
    /// Unlocks a collection item. Parameter: 0 the item, 1 its name.
    /// </summary>
    [Serializable]
    public class EventUnlockCollect : EventBase
    {
        public EventUnlockCollect()
            : base(EventID.DoCLZ, 2)
        {
            Parameter[0] = "0";
        }

        public string Description
        {
            get { return GetString(1); }
            set { SetString(1, value); }
        }

        public override string GetDescription()
        {
            return string.Format("{0}: {1}", LangClass.GetResourceByKey("HARD_JIESUOSHOUJIXIANG"), Description);
        }
    }

    /// <summary>
    /// Sets a string variable. Parameter: 0 the variable's index, 1 the value.
    /// </summary>
    [Serializable]
    public class EventString : EventBase
    {
        public EventString()
            : base(EventID.DefString, 2)
        {
            Parameter[0] = "0";
        }

        public int Index
        {
            get { return GetInt(0); }
            set { SetInt(0, value); }
        }

        public string Content
        {
            get { return GetString(1); }
            set { SetString(1, value); }
        }

        public override string GetDescription()
        {
            return (Index + 1) + "=“" + Content + "”";
        }
    }

    /// <summary>
    /// Changes a value variable. Parameter: 0 the variable's index, 1 the operator (0 =, 1 +=,
    /// 2 -=, 3 *=, 4 /=), 2 "1" when the operand is a variable, 3 the number or that variable's
    /// index, 4 its text.
    /// </summary>
    [Serializable]
    public class EventVar : EventBase
    {
        public EventVar()
            : this(EventID.Calc)
        {
        }

        protected EventVar(EventID code)
            : base(code, 5)
        {
            Parameter[0] = "0";
            Parameter[1] = "0";
            Parameter[2] = "0";
            Parameter[3] = "0";
        }

        public int Index
        {
            get { return GetInt(0); }
            set { SetInt(0, value); }
        }

        public int Operator
        {
            get { return GetInt(1); }
            set { SetInt(1, value); }
        }

        public bool IsVarValue
        {
            get { return GetBool(2); }
            set { SetBool(2, value); }
        }

        public int Value
        {
            get { return GetInt(3); }
            set { SetInt(3, value); }
        }

        public string Description
        {
            get { return GetString(4); }
            set { SetString(4, value); }
        }

        public override string GetDescription()
        {
            return Description;
        }
    }

    /// <summary>
    /// Changes an extended value variable (the project's GameVarEx); the parameters as EventVar's,
    /// the indexes into the extended variables.
    /// </summary>
    [Serializable]
    public class EventVarsEx : EventVar
    {
        public EventVarsEx()
            : base(EventID.adv_varEX)
        {
        }
    }

    /// <summary>
    /// Advanced value operation; Parameter 0 the variables it works on ("EX|..." for several).
    /// </summary>
    [Serializable]
    public class EventSeniorVar : EventBase
    {
        public EventSeniorVar()
            : base(EventID.adv_var, 1)
        {
        }

        public string Index
        {
            get { return GetString(0); }
            set { SetString(0, value); }
        }
    }
}
