using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace MELSAREL.AvgMaker.DataStructure
{
    /// <summary>
    /// An animation of the animation maker, kept as Graphics\Oafs\&lt;Oaf2Name&gt;.oaf2: its size
    /// and offset, its background music, a description (the author), and its actions (sub
    /// animations). An action is a list of frames; a frame is a list of pictures, each with its
    /// layer (MaterialZIndex), place, size, zoom, opacity, rotation and mirroring.
    /// 
    /// The .oaf2 file (little-endian, strings as length-prefixed UTF-8) is: "OAF2", name, width,
    /// height, offset x, offset y, bgm, the description pairs, then each action (name,
    /// IsSupport, Obligate1, Obligate2, layer names, frames), each frame's pictures (path,
    /// layer, x, y, w, h, zoom w, zoom h, opacity, rotation, mirror, uniform scale, Obligate1,
    /// Obligate2). Every list is preceded by its count.
    /// An older .oaf file (opened with isOld) is read as the same layout without name, size,
    /// offset, music, description, layer names, uniform-scale mark and reserved fields: "OAF",
    /// then each action (name, frames), each frame's pictures (path, layer, x, y, w, h, zoom w,
    /// zoom h, opacity, rotation, mirror).
    /// </summary>
    [Serializable]
    public class MELSARELAnimationFormatNew
    {
        private const string Oaf2Head = "OAF2";

        private const string OafHead = "OAF";

        public string Oaf2Name;

        public int Oaf2Width;

        public int Oaf2Height;

        /// <summary>
        /// Where the animation's origin lies within its Oaf2Width x Oaf2Height picture.
        /// </summary>
        public int OffSetX;

        public int OffSetY;

        /// <summary>
        /// The music played with the animation.
        /// </summary>
        public string BgmPath;

        /// <summary>
        /// Named texts about the animation ("Author").
        /// </summary>
        public Dictionary<string, string> Description = new Dictionary<string, string>();

        public List<ActionNew> Actions = new List<ActionNew>();

        /// <summary>
        /// A new, empty animation; the author is written into the description unless empty.
        /// </summary>
        public MELSARELAnimationFormatNew(string name, string author, int width, int height, int offSetX, int offSetY)
        {
            Oaf2Name = name;
            Oaf2Width = width;
            Oaf2Height = height;
            OffSetX = offSetX;
            OffSetY = offSetY;
            if (!string.IsNullOrEmpty(author))
            {
                Description.Add("Author", author);
            }
        }

        /// <summary>
        /// Reads an .oaf2 file.
        /// </summary>
        public MELSARELAnimationFormatNew(string path)
            : this(path, false)
        {
        }

        /// <summary>
        /// Reads an .oaf2 file, or with isOld an older .oaf file, whose animation takes the file's
        /// name and one layer for each picture layer it uses.
        /// </summary>
        public MELSARELAnimationFormatNew(string path, bool isOld)
        {
            using (BinaryReader reader = new BinaryReader(new MemoryStream(File.ReadAllBytes(path)), Encoding.UTF8))
            {
                string head = reader.ReadString();
                if (head != (isOld ? OafHead : Oaf2Head))
                {
                    throw new InvalidDataException(path + " is not an " + (isOld ? ".oaf" : ".oaf2") + " file");
                }
                if (isOld)
                {
                    ReadOld(reader, Path.GetFileNameWithoutExtension(path));
                }
                else
                {
                    Read(reader);
                }
            }
        }

        private void Read(BinaryReader reader)
        {
            Oaf2Name = reader.ReadString();
            Oaf2Width = reader.ReadInt32();
            Oaf2Height = reader.ReadInt32();
            OffSetX = reader.ReadInt32();
            OffSetY = reader.ReadInt32();
            BgmPath = reader.ReadString();
            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                string key = reader.ReadString();
                Description[key] = reader.ReadString();
            }
            count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                string actionName = reader.ReadString();
                int isSupport = reader.ReadInt32();
                string obligate1 = reader.ReadString();
                string obligate2 = reader.ReadString();
                List<string> layers = new List<string>();
                int layerCount = reader.ReadInt32();
                for (int j = 0; j < layerCount; j++)
                {
                    layers.Add(reader.ReadString());
                }
                Actions.Add(new ActionNew(actionName, ReadFrames(reader, false), isSupport, layers, obligate1, obligate2));
            }
        }

        private void ReadOld(BinaryReader reader, string name)
        {
            Oaf2Name = name;
            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                string actionName = reader.ReadString();
                List<FrameNew> frames = ReadFrames(reader, true);
                int layerCount = frames.SelectMany(f => f.Oaf2FramesPic).Select(p => p.MaterialZIndex + 1).DefaultIfEmpty(1).Max();
                List<string> layers = new List<string>();
                for (int j = 1; j <= layerCount; j++)
                {
                    layers.Add("动画层" + j);
                }
                Actions.Add(new ActionNew(actionName, frames, 0, layers, "", ""));
            }
        }

        private static List<FrameNew> ReadFrames(BinaryReader reader, bool isOld)
        {
            List<FrameNew> frames = new List<FrameNew>();
            int frameCount = reader.ReadInt32();
            for (int i = 0; i < frameCount; i++)
            {
                List<FramePicNew> pics = new List<FramePicNew>();
                int picCount = reader.ReadInt32();
                for (int j = 0; j < picCount; j++)
                {
                    string path = reader.ReadString();
                    int[] values = new int[10];
                    for (int k = 0; k < values.Length; k++)
                    {
                        values[k] = reader.ReadInt32();
                    }
                    string isUniformScale = isOld ? "0" : reader.ReadString();
                    string obligate1 = isOld ? "" : reader.ReadString();
                    string obligate2 = isOld ? "" : reader.ReadString();
                    pics.Add(new FramePicNew(path, values[0], values[1], values[2], values[3], values[4], values[5], values[6],
                        values[7], values[8], values[9], isUniformScale, obligate1, obligate2));
                }
                frames.Add(new FrameNew(pics));
            }
            return frames;
        }

        /// <summary>
        /// Writes the animation as an .oaf2 file, creating its folder if needed. The file is
        /// written at once, so a failure leaves no half-written file behind.
        /// </summary>
        public void ToFile(string path)
        {
            MemoryStream stream = new MemoryStream();
            using (BinaryWriter writer = new BinaryWriter(stream, Encoding.UTF8))
            {
                writer.Write(Oaf2Head);
                writer.Write(Oaf2Name ?? "");
                writer.Write(Oaf2Width);
                writer.Write(Oaf2Height);
                writer.Write(OffSetX);
                writer.Write(OffSetY);
                writer.Write(BgmPath ?? "");
                writer.Write(Description.Count);
                foreach (KeyValuePair<string, string> item in Description)
                {
                    writer.Write(item.Key);
                    writer.Write(item.Value ?? "");
                }
                writer.Write(Actions.Count);
                foreach (ActionNew action in Actions)
                {
                    writer.Write(action.ActionName ?? "");
                    writer.Write(action.IsSupport);
                    writer.Write(action.Obligate1 ?? "");
                    writer.Write(action.Obligate2 ?? "");
                    writer.Write(action.AnimationLayer.Count);
                    foreach (string layer in action.AnimationLayer)
                    {
                        writer.Write(layer ?? "");
                    }
                    writer.Write(action.Oaf2Frames.Count);
                    foreach (FrameNew frame in action.Oaf2Frames)
                    {
                        // A frame whose picture could not be loaded is kept as an empty frame.
                        List<FramePicNew> pics = frame == null ? new List<FramePicNew>() : frame.Oaf2FramesPic;
                        writer.Write(pics.Count);
                        foreach (FramePicNew pic in pics)
                        {
                            writer.Write(pic.MaterialPath ?? "");
                            writer.Write(pic.MaterialZIndex);
                            writer.Write(pic.MaterialX);
                            writer.Write(pic.MaterialY);
                            writer.Write(pic.MaterialW);
                            writer.Write(pic.MaterialH);
                            writer.Write(pic.MaterialZoomW);
                            writer.Write(pic.MaterialZoomH);
                            writer.Write(pic.MaterialOpacity);
                            writer.Write(pic.MaterialRotate);
                            writer.Write(pic.MaterialMirrorType);
                            writer.Write(pic.IsUniformScale ?? "0");
                            writer.Write(pic.Obligate1 ?? "");
                            writer.Write(pic.Obligate2 ?? "");
                        }
                    }
                }
            }
            string folder = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(folder))
            {
                Directory.CreateDirectory(folder);
            }
            File.WriteAllBytes(path, stream.ToArray());
        }

        /// <summary>
        /// An action (sub animation): its frames, and the names of the layers its pictures lie in.
        /// </summary>
        [Serializable]
        public class ActionNew
        {
            public string ActionName;

            public List<FrameNew> Oaf2Frames;

            /// <summary>
            /// 1 when the action is marked as supported (the maker's check box).
            /// </summary>
            public int IsSupport;

            public List<string> AnimationLayer;

            /// <summary>
            /// Reserved texts; Obligate2 is "1" for an action just made by the one-step import,
            /// until the maker has selected it once.
            /// </summary>
            public string Obligate1;

            public string Obligate2;

            public ActionNew(string actionName, List<FrameNew> oaf2Frames, int isSupport, List<string> animationLayer, string obligate1, string obligate2)
            {
                ActionName = actionName;
                Oaf2Frames = oaf2Frames;
                IsSupport = isSupport;
                AnimationLayer = animationLayer;
                Obligate1 = obligate1;
                Obligate2 = obligate2;
            }
        }

        /// <summary>
        /// A frame: the pictures shown together.
        /// </summary>
        [Serializable]
        public class FrameNew
        {
            public List<FramePicNew> Oaf2FramesPic;

            public FrameNew(List<FramePicNew> oaf2FramesPic)
            {
                Oaf2FramesPic = oaf2FramesPic;
            }
        }

        /// <summary>
        /// A picture of a frame. The path is relative to the project's Graphics\Oafs folder;
        /// zooms and opacity are in percent and 0-255, the rotation in degrees; IsUniformScale is
        /// "1" when width and height zoom together.
        /// </summary>
        [Serializable]
        public class FramePicNew
        {
            public string MaterialPath;

            /// <summary>
            /// The layer (zero-based) the picture lies in.
            /// </summary>
            public int MaterialZIndex;

            public int MaterialX;

            public int MaterialY;

            public int MaterialW;

            public int MaterialH;

            public int MaterialZoomW;

            public int MaterialZoomH;

            public int MaterialOpacity;

            public int MaterialRotate;

            public int MaterialMirrorType;

            public string IsUniformScale;

            public string Obligate1;

            public string Obligate2;

            public FramePicNew(string materialPath, int materialZIndex, int materialX, int materialY, int materialW, int materialH,
                int materialZoomW, int materialZoomH, int materialOpacity, int materialRotate, int materialMirrorType,
                string isUniformScale, string obligate1, string obligate2)
            {
                MaterialPath = materialPath;
                MaterialZIndex = materialZIndex;
                MaterialX = materialX;
                MaterialY = materialY;
                MaterialW = materialW;
                MaterialH = materialH;
                MaterialZoomW = materialZoomW;
                MaterialZoomH = materialZoomH;
                MaterialOpacity = materialOpacity;
                MaterialRotate = materialRotate;
                MaterialMirrorType = materialMirrorType;
                IsUniformScale = isUniformScale;
                Obligate1 = obligate1;
                Obligate2 = obligate2;
            }
        }
    }
}
