using System;
using System.Collections.Generic;
using System.Linq;
using AvgMaker_Editor_WPF;
using MELSAREL.AvgMaker.DataStructure.CydeZa.GameSystemData;

namespace MELSAREL.AvgMaker.DataStructure.CydeZa.CollectClass
{
    /// <summary>
    /// What an entry of the collection page opens.
    /// </summary>
    public enum CollectTypeEnum
    {
        CG_Pic = 0,
        Music = 1,
        Story = 2,
        /// <summary>
        /// The last row of the list ("double-click to add"): it has no button and no page.
        /// </summary>
        快捷选项 = 3
    }

    /// <summary>
    /// The collection page: a background, a back button and the entries, whose buttons are laid
    /// out in a row or a column Spacing apart, or freely.
    /// </summary>
    [Serializable]
    public class CollectSystemModel
    {
        public FileName BackPic = new FileName("");

        public AvgButtonIndex BackButton = new AvgButtonIndex(0, 0, 0);

        public List<CollectAppreciateModel> CamList = new List<CollectAppreciateModel>();

        public bool IsFree;

        public bool IsRow;

        public int Spacing;
    }

    /// <summary>
    /// One entry of the collection page: its button and the CG, music or story page it opens.
    /// </summary>
    [Serializable]
    public class CollectAppreciateModel
    {
        /// <summary>
        /// The entry's number; unique within its page (see CollectSystemClass.GetNewCollectIndex).
        /// </summary>
        public int CollectIndex { get; set; }

        public CollectTypeEnum CollectType { get; set; }

        /// <summary>
        /// The page the entry opens: a CGAppreciate, BGMAppreciate or StoryAppreciateModel, as
        /// CollectType says.
        /// </summary>
        public object CollectBase { get; set; }

        public AvgButtonIndex CollectButton { get; set; }

        /// <summary>
        /// The name shown in the list.
        /// </summary>
        public string CollectName { get; set; }

        /// <summary>
        /// For a music page: how the music stops when the page closes (1 or 2).
        /// </summary>
        public int CloseState { get; set; }

        public CollectAppreciateModel()
        {
        }

        public CollectAppreciateModel(int collectIndex, CollectTypeEnum collectType, AvgButtonIndex collectButton, string collectName)
        {
            CollectIndex = collectIndex;
            CollectType = collectType;
            CollectButton = collectButton;
            CollectName = collectName;
        }
    }

    public static class CollectSystemClass
    {
        /// <summary>
        /// A number no entry of the page has yet: one more than the highest.
        /// </summary>
        public static int GetNewCollectIndex(CollectSystemModel model)
        {
            if (model == null || model.CamList == null || model.CamList.Count == 0)
            {
                return 1;
            }
            return model.CamList.Max(c => c.CollectIndex) + 1;
        }
    }
}
