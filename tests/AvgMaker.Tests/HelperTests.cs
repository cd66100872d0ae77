using System;
using System.Collections;
using System.IO;
using BrineLin;
using JalsaRia;
using RENVALOR;
using Xunit;

namespace AvgMaker.Tests
{
    /// <summary>
    /// The rules of the helper classes that the editor's jobs rest on.
    /// </summary>
    public class HelperTests
    {
        [Fact]
        public void MessageCodesAreStrippedAndColorsParsed()
        {
            string text = @"\C[255,0,0]Hi\|, \V[3] left\W[20]\n\T[2]!";
            string all = text;
            GameMessageString.TextAToNull(ref all);
            string easy = GameMessageString.RemoveColors(text);
            GameMessageString.TextToNullEasy(ref easy);

            Assert.Equal(@"Hi,  left\n!", all);
            Assert.Equal(@"Hi, \V[3] left\n\T[2]!", easy);
            Assert.Equal(System.Drawing.Color.FromArgb(255, 128, 0), "255,128,0".StringToColor());
            Assert.Equal("255,128,0", System.Drawing.Color.FromArgb(255, 128, 0).ColorToString(true));
            Assert.Equal(System.Drawing.Color.FromArgb(0, 0, 0), "red".StringToColor());
        }

        [Fact]
        public void FileOperationsInAProjectFolder()
        {
            string project = Path.Combine(Path.GetTempPath(), "helpers-" + Guid.NewGuid().ToString("N"));
            try
            {
                string pic = Path.Combine(project, "Graphics", "UI", "sub", "a.png");
                Assert.True(FileClass.ByteToFile(pic, new byte[] { 1, 2, 3 }));
                string other = Path.Combine(project, "Graphics", "Other");
                FileClass.BuildDir(other);
                // Into an existing folder a folder is copied under its own name, into a new path as that path.
                FileClass.CopyDirectory(Path.Combine(project, "Graphics", "UI"), other);
                FileClass.CopyDirectory(Path.Combine(project, "Graphics", "UI"), Path.Combine(project, "Graphics", "UI2"));

                Assert.Equal("sub\\a.png", pic.GetSubFileName(project));
                Assert.True(File.Exists(Path.Combine(other, "UI", "sub", "a.png")));
                Assert.True(File.Exists(Path.Combine(project, "Graphics", "UI2", "sub", "a.png")));
                // Pasted again with "replace" (ResourcesPanel hands over the folder that holds the one of
                // the same name): the files are replaced in place, not copied into a nested folder.
                Assert.True(FileClass.ByteToFile(pic, new byte[] { 4 }));
                FileClass.CopyDirectory(Path.Combine(project, "Graphics", "UI"), other);
                Assert.Equal(new byte[] { 4 }, File.ReadAllBytes(Path.Combine(other, "UI", "sub", "a.png")));
                Assert.False(Directory.Exists(Path.Combine(other, "UI", "UI")));
                Assert.Equal("png", FileClass.GetEndFile(pic));
                Assert.Equal("a", FileClass.GetFileNameEx(pic));
                Assert.Equal("sub\\a.png", FileClass.GetFileNameAfter(pic));
            }
            finally
            {
                Directory.Delete(project, true);
            }
        }

        [Fact]
        public void JsonRepliesBecomeHashtables()
        {
            string reply = "{\"ret\":1,\"ok\":true,\"time\":\"2020-01-02 03:04:05\",\"data\":{\"list\":[{\"id\":7},{\"id\":8}]}}\n";

            Hashtable ht = Utils.JsonToHash(reply);
            Hashtable data = WebClass.jsonToHash(ht["data"].ToString());

            Assert.Equal("1", ht["ret"].ToString());
            Assert.Equal("True", ht["ok"].ToString());
            Assert.Equal("2020-01-02 03:04:05", ht["time"].ToString());
            Assert.Equal(1, (int)ht["ret"].JPropertyToObj(typeof(int)));
            Assert.Equal("8", Utils.JsonItemToHash(data["list"].ToString(), true)[1]["id"].ToString());
            Assert.Empty(Utils.JsonToHash("not json"));
            Assert.Null(WebClass.jsonToHash("not json"));
            Assert.Empty(Utils.JsonItemToHash("", true));
            Assert.Null(Utils.JsonItemToHash("", false));
        }

        [Fact]
        public void Md5HexAndSigns()
        {
            string file = Path.GetTempFileName();
            try
            {
                File.WriteAllText(file, "abc");

                Assert.Equal("900150983cd24fb0d6963f7d28e17f72", Utils.MD5(file));
                Assert.Equal("e4b8ad41", WebClass.StrToHex("中A"));
                // The sign is md5(sorted parameters + key), whatever the order of the parameters.
                Assert.Equal("af97cb1e07cd9f9f1279e0bae215015d", WebClass.GetSign("http://h/x?b=2&a=1", "k"));
                Assert.Equal("http://h/x?a=1&sign=" + WebClass.GetSign("a=1", "k"), Utils.GetFinalInterface("http://h/x?a=1&sign=", "k"));
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
