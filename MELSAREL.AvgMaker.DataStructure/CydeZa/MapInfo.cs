using System;
using System.Collections.Generic;

namespace MELSAREL.AvgMaker.DataStructure.CydeZa
{
    /// <summary>
    /// A scene of the story: its events and its place in the story tree.
    /// </summary>
    [Serializable]
    public class MapInfo
    {
        public int Id;

        public string Name;

        /// <summary>
        /// The id of the scene above it in the tree.
        /// </summary>
        public int ParentId;

        /// <summary>
        /// Its place among the scenes under the same parent.
        /// </summary>
        public int Order;

        /// <summary>
        /// Whether the scene is edited in advanced mode.
        /// </summary>
        public bool IsHard;

        /// <summary>
        /// The events of the scene, in order.
        /// </summary>
        public List<EventBase> List = new List<EventBase>();
    }

    /// <summary>
    /// The story: the project's name and its scenes.
    /// </summary>
    [Serializable]
    public class StoryTree
    {
        public string ProjectName;

        public List<MapInfo> List = new List<MapInfo>();
    }

    /// <summary>
    /// A screen size of the game.
    /// </summary>
    [Serializable]
    public class ScreenHash
    {
        public int Width;

        public int Height;

        /// <summary>
        /// The aspect ratio, such as "16:9".
        /// </summary>
        public string Scale;

        public override string ToString()
        {
            return Width + "×" + Height + (string.IsNullOrEmpty(Scale) ? "" : " (" + Scale + ")");
        }
    }

    /// <summary>
    /// How the resource panel shows the materials.
    /// </summary>
    public enum MaterialShowMode
    {
        ShowMode_LargeIcon = 0,
        ShowMode_List = 1
    }
}
