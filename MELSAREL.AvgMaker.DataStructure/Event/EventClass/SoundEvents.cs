using System;

namespace MELSAREL.AvgMaker.DataStructure.EventClass
{
    /// <summary>
    /// The fields that starting a sound shares. Parameter: 0 path under Audio, 1 volume, 2 text.
    /// </summary>
    [Serializable]
    public abstract class EventStartSoundBase : EventBase
    {
        protected EventStartSoundBase(EventID code, int volume)
            : base(code, 3)
        {
            Vol = volume;
        }

        public string Path
        {
            get { return GetString(0); }
            set { SetString(0, value); }
        }

        public int Vol
        {
            get { return GetInt(1); }
            set { SetInt(1, value); }
        }

        public string Description
        {
            get { return GetString(2); }
            set { SetString(2, value); }
        }

        public override string GetDescription()
        {
            return string.IsNullOrEmpty(Description) ? Path : Description;
        }
    }

    /// <summary>
    /// Plays a BGM.
    /// </summary>
    [Serializable]
    public class EventStartBGM : EventStartSoundBase
    {
        public EventStartBGM()
            : base(EventID.startBGM, 100)
        {
        }
    }

    /// <summary>
    /// Plays a looping sound (BGS).
    /// </summary>
    [Serializable]
    public class EventStartBGS : EventStartSoundBase
    {
        public EventStartBGS()
            : base(EventID.startBGS, 100)
        {
        }
    }

    /// <summary>
    /// Plays a sound effect.
    /// </summary>
    [Serializable]
    public class EventStartSE : EventStartSoundBase
    {
        public EventStartSE()
            : base(EventID.startSE, 100)
        {
        }
    }

    /// <summary>
    /// Plays a voice.
    /// </summary>
    [Serializable]
    public class EventStartVoice : EventStartSoundBase
    {
        public EventStartVoice()
            : base(EventID.startVoice, 100)
        {
        }
    }

    /// <summary>
    /// Fades the BGM out. Parameter: 0 time in frames, 1 text.
    /// </summary>
    [Serializable]
    public class EventFadeBGM : EventBase
    {
        public EventFadeBGM()
            : base(EventID.FadeOutVBGM, 2)
        {
            Parameter[0] = "0";
        }

        public int Time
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
    /// Fades the looping sound out. Parameter: 0 time in frames, 1 text.
    /// </summary>
    [Serializable]
    public class EventFadeBGS : EventBase
    {
        public EventFadeBGS()
            : base(EventID.FadeOutVBGS, 2)
        {
            Parameter[0] = "0";
        }

        public int Time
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
    /// Stops the sound effects.
    /// </summary>
    [Serializable]
    public class EventStopSE : EventBase
    {
        public EventStopSE()
            : base(EventID.StopSE, 0)
        {
        }
    }

    /// <summary>
    /// Stops the voice.
    /// </summary>
    [Serializable]
    public class EventStopVoice : EventBase
    {
        public EventStopVoice()
            : base(EventID.StopVoice, 0)
        {
        }
    }
}
