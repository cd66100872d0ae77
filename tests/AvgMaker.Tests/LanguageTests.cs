using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using MELSAREL.AvgMaker.DataStructure;
using Xunit;

namespace AvgMaker.Tests
{
    /// <summary>
    /// The language table as the program reads it, through LangClass.
    /// </summary>
    public class LanguageTests
    {
        [Fact]
        public void EveryKeyTheCodeAsksForHasAnEntry()
        {
            // The keys written in the built projects' sources: GetResourceByKey("...") (also both sides of a ?:),
            // Application.Current.Resources["..."], TryFindResource("...") and {DynamicResource KEY} in XAML. A key
            // without an entry comes back as itself.
            Regex code = new Regex(@"(?:GetResourceByKey\(|Application\.Current\.Resources\[|TryFindResource\()([^()\[\]]*)[)\]]");
            Regex quoted = new Regex("\"([^\"]+)\"");
            Regex xaml = new Regex(@"\{DynamicResource ([A-Z0-9_]+)\}");
            string root = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "AvgMaker.sln")))
            {
                root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar));
            }
            List<string> missing = new List<string>();
            int count = 0;
            foreach (Match project in Regex.Matches(File.ReadAllText(Path.Combine(root, "AvgMaker.sln")), "\"([^\"]+)\\.csproj\""))
            {
                string folder = Path.GetDirectoryName(project.Groups[1].Value.Replace('\\', Path.DirectorySeparatorChar));
                if (folder.StartsWith("tests"))
                {
                    continue;
                }
                // Code files the project leaves out of its build are not its sources.
                string csproj = File.ReadAllText(Path.Combine(root, project.Groups[1].Value.Replace('\\', Path.DirectorySeparatorChar) + ".csproj"));
                List<string> removed = Regex.Matches(csproj, "<Compile Remove=\"([^\"*]+)\"").Cast<Match>()
                    .Select(m => Path.Combine(root, folder, m.Groups[1].Value.Replace('\\', Path.DirectorySeparatorChar))).ToList();
                foreach (string file in Directory.EnumerateFiles(Path.Combine(root, folder), "*.*", SearchOption.AllDirectories))
                {
                    if (!file.EndsWith(".cs") && !file.EndsWith(".xaml") || removed.Contains(file))
                    {
                        continue;
                    }
                    string text = File.ReadAllText(file);
                    IEnumerable<string> keys = file.EndsWith(".cs")
                        ? code.Matches(text).Cast<Match>().SelectMany(m => quoted.Matches(m.Groups[1].Value).Cast<Match>()).Select(m => m.Groups[1].Value)
                        : xaml.Matches(text).Cast<Match>().Select(m => m.Groups[1].Value);
                    foreach (string key in keys)
                    {
                        count++;
                        if (LangClass.GetResourceByKey(key) == key)
                        {
                            missing.Add(file.Substring(root.Length) + ": " + key);
                        }
                    }
                }
            }
            Assert.True(count > 500);
            Assert.Empty(missing);
        }

        /// <summary>
        /// EventEditorLoader hands each plug-in LangClass.GetResourceByKey(DescriptionKey).Split('|'); the plug-in's
        /// Init and its window's SetText read these many parts.
        /// </summary>
        [Theory]
        [InlineData("MELSAREL.AvgMaker.EventEdit.AirBubbleEffect", 15)]
        [InlineData("MELSAREL.AvgMaker.EventEdit.BackTitle", 8)]
        [InlineData("MELSAREL.AvgMaker.EventEdit.CGAdd", 6)]
        [InlineData("MELSAREL.AvgMaker.EventEdit.ForcedSaveRead", 8)]
        [InlineData("MELSAREL.AvgMaker.EventEdit.LoopBreak", 8)]
        [InlineData("MELSAREL.AvgMaker.EventEdit.PicShow", 27)]
        [InlineData("MELSAREL.AvgMaker.EventEdit.Wait", 5)]
        [InlineData("MELSAREL.AvgMaker.EventEdit.Music.StartBGM", 6)]
        [InlineData("MELSAREL.AvgMaker.EventEdit.Music.StartSE", 6)]
        [InlineData("MELSAREL.AvgMaker.EventEdit.Music.StartBGS", 6)]
        [InlineData("MELSAREL.AvgMaker.EventEdit.Music.StartVoice", 6)]
        [InlineData("MELSAREL.AvgMaker.EventEdit.Music.FadeBGM", 6)]
        [InlineData("MELSAREL.AvgMaker.EventEdit.Music.FadeBGS", 6)]
        [InlineData("MELSAREL.AvgMaker.EventEdit.Music.BGMAdd", 3)]
        public void EachPluginDescriptionSplitsIntoThePartsItReads(string descriptionKey, int parts)
        {
            string[] texts = LangClass.GetResourceByKey(descriptionKey).Split('|');

            Assert.True(texts.Length >= parts, descriptionKey + " has " + texts.Length + " parts");
            Assert.DoesNotContain("", texts);
        }

        [Fact]
        public void AnUnknownLanguageKeepsTheTableAndAnUnknownKeyGivesItself()
        {
            LangClass.SwitchLang("xx-XX");

            Assert.Equal("提示", LangClass.GetResourceByKey("COMMON_TISHI"));
            Assert.Equal(new[] { "NO_SUCH_KEY" }, LangClass.GetResourceByKey("NO_SUCH_KEY").Split('|'));
        }
    }
}
