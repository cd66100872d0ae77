using System;

namespace MELSAREL.AvgMaker.DataStructure
{
    /// <summary>
    /// One line of a script read by the import wizard (MessageAllInput_New): a story name, an
    /// option, a speaker with text, or plain text, and how deep in options it stands. The fields a
    /// line does not have stay empty.
    /// </summary>
    [Serializable]
    public class AnalysisData
    {
        public string StoryName { get; set; } = "";

        public string OptionContent { get; set; } = "";

        public string RoleName { get; set; } = "";

        public string Content { get; set; } = "";

        public int DeepIndex { get; set; }
    }
}
