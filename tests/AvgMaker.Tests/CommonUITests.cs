using System.Drawing;
using System.IO;
using AvgMaker_Editor_WPF;
using MELSAREL.AvgMaker.CommonUI.Root;
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.DataStructure.GlobalObject;
using Xunit;

namespace AvgMaker.Tests
{
    /// <summary>The open project (GlobalTempVar) is shared: these tests run alone.</summary>
    [CollectionDefinition("CommonUI", DisableParallelization = true)]
    public class CommonUICollection
    {
    }

    /// <summary>
    /// A UI package (UIClass: exported by ExportUIWindow, imported by SystemTotalSet) made from
    /// one project and put into another.
    /// </summary>
    [Collection("CommonUI")]
    public class CommonUITests
    {
        private static string NewProject(int width, int height)
        {
            string dir = Path.Combine(Path.GetTempPath(), "cui_" + Path.GetRandomFileName());
            Directory.CreateDirectory(Path.Combine(dir, "Graphics", "Button"));
            GlobalTempVar.ProjectPath = dir;
            GlobalTempVar.Pdata = new MainProject();
            GlobalTempVar.Pdata.Screen_hash.Width = width;
            GlobalTempVar.Pdata.Screen_hash.Height = height;
            return dir;
        }

        [Fact]
        public void UIPackageGoesOnlyIntoAProjectOfItsScreenSizeAndBringsItsButtons()
        {
            string source = NewProject(960, 540);
            File.WriteAllBytes(Path.Combine(source, "Graphics", "Button", "start.png"), new byte[] { 1, 2, 3 });
            GlobalTempVar.Pdata.System.Buttons.Add(new AvgButton(new[] { new FileName("start.png"), new FileName("") }, "开始", 0, 0));
            string package = Path.Combine(source, "ui.oui");
            Assert.True(new UIClass().MakerUI(package, "样式", new Bitmap(16, 9)));

            string target = NewProject(1280, 720);
            Assert.False(new UIClass().LoadDataCheck(package));

            target = NewProject(960, 540);
            UIClass ui = new UIClass();
            Assert.True(ui.LoadDataCheck(package));
            Assert.True(ui.LoadUI(package));
            Assert.Equal("开始", GlobalTempVar.Pdata.System.Buttons[0].Name);
            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(Path.Combine(target, "Graphics", "Button", "start.png")));
        }
    }
}
