using System;
using System.Collections.Generic;
using System.IO;
using BrineLin;
using MELSAREL.AvgMaker.DataStructure;
using Xunit;
using static MELSAREL.AvgMaker.DataStructure.MELSARELAnimationFormatNew;

namespace AvgMaker.Tests
{
    /// <summary>
    /// The animation maker's .oaf2 files: what it saves is what it opens again, and a file that
    /// is not an animation is refused (the maker skips it).
    /// </summary>
    public class AnimationFormatTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "oaf-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void SavedAnimationReadsBackUnchanged()
        {
            // Built as the maker builds one: a new animation, its first action with one layer,
            // frames of pictures, one frame whose picture failed to load.
            MELSARELAnimationFormatNew oaf = new MELSARELAnimationFormatNew("动态立绘1", "author", 0, 0, 0, 0);
            oaf.Actions.Add(new ActionNew("子动画1", new List<FrameNew>(), 0, new List<string> { "动画层1", "动画层2" }, "", "1"));
            oaf.Actions[0].IsSupport = 1;
            oaf.Actions[0].Oaf2Frames.Add(new FrameNew(new List<FramePicNew>
            {
                new FramePicNew("动态立绘1\\a.png", 0, -100, -50, 200, 100, 100, 100, 255, 0, 0, "0", "", ""),
                new FramePicNew("动态立绘1\\b.png", 1, 3, 4, 20, 10, 150, 120, 128, 90, 1, "1", "", "")
            }));
            oaf.Actions[0].Oaf2Frames.Add(null);
            oaf.Oaf2Width = 300;
            oaf.Oaf2Height = 200;
            oaf.OffSetX = -100;
            oaf.OffSetY = -50;
            oaf.BgmPath = "Audio\\BGM\\a.mp3";

            string path = Path.Combine(folder, "Oafs", oaf.Oaf2Name + ".oaf2");
            oaf.ToFile(path);
            MELSARELAnimationFormatNew read = new MELSARELAnimationFormatNew(path);

            Assert.Equal("动态立绘1", read.Oaf2Name);
            Assert.Equal(new[] { 300, 200, -100, -50 }, new[] { read.Oaf2Width, read.Oaf2Height, read.OffSetX, read.OffSetY });
            Assert.Equal("Audio\\BGM\\a.mp3", read.BgmPath);
            Assert.Equal("author", read.Description["Author"]);
            ActionNew action = Assert.Single(read.Actions);
            Assert.Equal("子动画1", action.ActionName);
            Assert.Equal(1, action.IsSupport);
            Assert.Equal("1", action.Obligate2);
            Assert.Equal(new[] { "动画层1", "动画层2" }, action.AnimationLayer);
            Assert.Equal(2, action.Oaf2Frames.Count);
            Assert.Empty(action.Oaf2Frames[1].Oaf2FramesPic);
            FramePicNew pic = action.Oaf2Frames[0].Oaf2FramesPic[1];
            Assert.Equal("动态立绘1\\b.png", pic.MaterialPath);
            Assert.Equal(new[] { 1, 3, 4, 20, 10, 150, 120, 128, 90, 1 }, new[] { pic.MaterialZIndex, pic.MaterialX, pic.MaterialY,
                pic.MaterialW, pic.MaterialH, pic.MaterialZoomW, pic.MaterialZoomH, pic.MaterialOpacity, pic.MaterialRotate, pic.MaterialMirrorType });
            Assert.Equal("1", pic.IsUniformScale);

            // Pasting an action goes through the project's BinaryFormatter copy.
            ActionNew copy = (ActionNew)CommonClass.DeepCopy(action);
            copy.Oaf2Frames[0].Oaf2FramesPic[0].MaterialX = 7;
            Assert.Equal(-100, action.Oaf2Frames[0].Oaf2FramesPic[0].MaterialX);
        }

        [Fact]
        public void OtherFileIsRefused()
        {
            Directory.CreateDirectory(folder);
            string path = Path.Combine(folder, "note.oaf2");
            File.WriteAllText(path, "not an animation");
            Assert.ThrowsAny<Exception>(() => new MELSARELAnimationFormatNew(path));
        }
    }
}
