using System;
using System.Collections.Generic;
using MELSAREL.AvgMaker.DataStructure.CydeZa.GameSystemData;

namespace MELSAREL.AvgMaker.DataStructure
{
    /// <summary>
    /// A script of the text import (MessageAllInput) as it is saved in an .orgtext file: its lines
    /// and the rows and columns of the dialogue box they were split for.
    /// </summary>
    [Serializable]
    public class OrangeMiniClass
    {
        public List<OrangeMiniItem> DataList { get; set; }

        public int Rows { get; set; }

        public int Cols { get; set; }

        public OrangeMiniClass(List<OrangeMiniItem> dataList, int rows, int cols)
        {
            DataList = dataList;
            Rows = rows;
            Cols = cols;
        }
    }

    /// <summary>
    /// One line of an imported script: the story (scene) it starts, if any, who speaks, the text,
    /// and the background and music set on it.
    /// </summary>
    [Serializable]
    public class OrangeMiniItem
    {
        /// <summary>
        /// Name of the story this line starts; empty when the line continues the story above.
        /// </summary>
        public string StroyName { get; set; }

        public int Id { get; set; }

        /// <summary>
        /// Background picture, relative to Graphics\Background; empty for none.
        /// </summary>
        public string Background { get; set; }

        /// <summary>
        /// Music, relative to Audio\BGM; empty for none.
        /// </summary>
        public string BGM { get; set; }

        public string Text { get; set; }

        /// <summary>
        /// The speaker as written in the script.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The chat role the speaker is bound to (bubble import).
        /// </summary>
        public string RoleName { get; set; }

        public bool IsSetBackgroud { get; set; }

        /// <summary>
        /// File names shown for the background and the music.
        /// </summary>
        public string BgShow { get; set; }

        public string BgmShow { get; set; }

        /// <summary>
        /// The chat roles the speaker can be bound to.
        /// </summary>
        public List<PersonSetting> Personlist { get; set; }

        public OrangeMiniItem(string stroyName, int id, string background, string bgm, string text, string name, bool isSetBackgroud, string bgShow, string bgmShow)
        {
            StroyName = stroyName;
            Id = id;
            Background = background;
            BGM = bgm;
            Text = text;
            Name = name;
            RoleName = "";
            IsSetBackgroud = isSetBackgroud;
            BgShow = bgShow;
            BgmShow = bgmShow;
        }

        /// <summary>
        /// A line of the bubble import. The layer and place numbers are not kept: the layer is
        /// chosen for the whole import and the place comes from the role.
        /// </summary>
        public OrangeMiniItem(string stroyName, int id, int layer, int position, string background, string name, string roleName, string text)
            : this(stroyName, id, background, "", text, name, false, "", "")
        {
            RoleName = roleName;
        }
    }
}
