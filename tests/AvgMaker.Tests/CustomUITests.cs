using System;
using System.Collections.Generic;
using System.IO;
using AvgMaker_Editor_WPF;
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.DataStructure.CydeZa.CustomUI;
using MELSAREL.AvgMaker.DataStructure.EventClass;
using MELSAREL.AvgMaker.DataStructure.GlobalObject;
using Xunit;

namespace AvgMaker.Tests
{
    /// <summary>
    /// A custom UI screen exported (.ouiex) from one project and imported into another, as the
    /// custom UI editor (SeniorUIMainWindow) does it through UIExClass.
    /// </summary>
    [Collection("Project")]
    public class CustomUITests : IDisposable
    {
        private readonly List<string> folders = new List<string>();

        public void Dispose()
        {
            GlobalTempVar.Pdata = null;
            GlobalTempVar.ProjectPath = null;
            folders.ForEach(f => Directory.Delete(f, true));
        }

        private string NewProject(params string[] buttonNames)
        {
            string dir = Path.Combine(Path.GetTempPath(), "cuiex_" + Path.GetRandomFileName());
            Directory.CreateDirectory(Path.Combine(dir, "Graphics", "Button"));
            Directory.CreateDirectory(Path.Combine(dir, "Graphics", "Other"));
            folders.Add(dir);
            GlobalTempVar.ProjectPath = dir;
            GlobalTempVar.Pdata = new MainProject();
            foreach (string name in buttonNames)
            {
                GlobalTempVar.Pdata.System.Buttons.Add(new AvgButton(new[] { new FileName(name + "1.png"), new FileName(name + "2.png") }, name, 0, 0));
            }
            return dir;
        }

        /// <summary>
        /// SeniorUIMainWindow.ImportBtn_Click: a new entry is added and the file is read into it.
        /// </summary>
        private static int Import(string file)
        {
            GlobalTempVar.Pdata.System.CUIList.Add(new CustomUIData(CustomUIData.customUIType.Normal));
            int index = GlobalTempVar.Pdata.System.CUIList.Count - 1;
            Assert.True(new UIExClass().LoadUI(file, ref index, false));
            return index;
        }

        [Fact]
        public void ExportedScreenComesBackWithItsButtonPicturesAndEvents()
        {
            string source = NewProject("开始", "确定");
            File.WriteAllBytes(Path.Combine(source, "Graphics", "Button", "确定1.png"), new byte[] { 1 });
            File.WriteAllBytes(Path.Combine(source, "Graphics", "Other", "back.png"), new byte[] { 2 });
            CustomUIData ui = new CustomUIData(CustomUIData.customUIType.Normal) { Name = "菜单" };
            CustomUIItem button = new CustomUIItem(CustomUIItem.controlType.Button) { Index = 1, X = 40, Y = 50 };
            button.EventList.Add(new EventText { RoleName = "A", Content = "点了" });
            ui.ControlList.Add(button);
            ui.ControlList.Add(new CustomUIItem(CustomUIItem.controlType.Picture) { ImagePath1 = "back.png" });
            string file = Path.Combine(source, "菜单.ouiex");
            Assert.True(new UIExClass().MakerUI(file, ui, new List<int>(), new List<string>()));

            string target = NewProject("返回", "存档", "读档");
            int index = Import(file);

            CustomUIData imported = GlobalTempVar.Pdata.System.CUIList[index];
            Assert.Equal("菜单", imported.Name);
            CustomUIItem importedButton = imported.ControlList[0];
            Assert.Equal("确定", GlobalTempVar.Pdata.System.Buttons[importedButton.Index].Name);
            Assert.Equal(40, importedButton.X);
            Assert.Equal("点了", Assert.IsType<EventText>(Assert.Single(importedButton.EventList)).Content);
            Assert.Equal(new byte[] { 1 }, File.ReadAllBytes(Path.Combine(target, "Graphics", "Button", "确定1.png")));
            Assert.Equal(new byte[] { 2 }, File.ReadAllBytes(Path.Combine(target, "Graphics", "Other", "back.png")));
        }

        [Fact]
        public void ImportKeepsAPictureOfTheSameNameAndTakesTheChosenExtraPicture()
        {
            string source = NewProject("开始");
            File.WriteAllBytes(Path.Combine(source, "Graphics", "Other", "back.png"), new byte[] { 2 });
            File.WriteAllBytes(Path.Combine(source, "Graphics", "Other", "face.png"), new byte[] { 3 });
            CustomUIData ui = new CustomUIData(CustomUIData.customUIType.Normal) { Name = "头像" };
            ui.ControlList.Add(new CustomUIItem(CustomUIItem.controlType.Picture) { ImagePath1 = "back.png" });
            ui.ControlList.Add(new CustomUIItem(CustomUIItem.controlType.Picture) { IsUserString = true, StringIndex = 0 });
            string file = Path.Combine(source, "头像.ouiex");
            // The picture a string names is the one chosen in ExportWindow (its full path).
            Assert.True(new UIExClass().MakerUI(file, ui, new List<int>(), new List<string> { Path.Combine(source, "Graphics", "Other", "face.png") }));

            string target = NewProject();
            File.WriteAllBytes(Path.Combine(target, "Graphics", "Other", "back.png"), new byte[] { 9 });
            Import(file);

            Assert.Equal(new byte[] { 9 }, File.ReadAllBytes(Path.Combine(target, "Graphics", "Other", "back.png")));
            Assert.Equal(new byte[] { 3 }, File.ReadAllBytes(Path.Combine(target, "Graphics", "Other", "face.png")));
        }
    }
}
