using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AvgMaker_Editor_WPF;
using AvgMaker_Editor_WPF.Root;
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.DataStructure.CydeZa;
using MELSAREL.AvgMaker.DataStructure.CydeZa.MallClass;
using MELSAREL.AvgMaker.DataStructure.CydeZa.MallNewClass;
using MELSAREL.AvgMaker.DataStructure.GlobalObject;
using Xunit;

namespace AvgMaker.Tests
{
    /// <summary>
    /// The in-game mall: an old (1.0) mall carried into the new one as the system settings window
    /// does it, the goods count changed, and a mall exported and imported (.ouisf).
    /// </summary>
    [Collection("Project")]
    public class MallTests : IDisposable
    {
        private readonly List<string> folders = new List<string>();

        public void Dispose()
        {
            GlobalTempVar.Pdata = null;
            GlobalTempVar.ProjectPath = null;
            GlobalTempVar.GameMall = null;
            GlobalTempVar.GameMallNew = null;
            GlobalTempVar.UpdataDeepCopyEvent = null;
            GlobalTempVar.EditSystem = null;
            folders.ForEach(f => Directory.Delete(f, true));
        }

        private string NewProject()
        {
            string dir = Path.Combine(Path.GetTempPath(), "mall_" + Path.GetRandomFileName());
            Directory.CreateDirectory(Path.Combine(dir, "Graphics", "UI"));
            Directory.CreateDirectory(Path.Combine(dir, "Graphics", "Button"));
            folders.Add(dir);
            GlobalTempVar.ProjectPath = dir;
            GlobalTempVar.Pdata = new MainProject();
            GlobalTempVar.Pdata.Screen_hash.Width = 960;
            GlobalTempVar.Pdata.Screen_hash.Height = 540;
            GlobalTempVar.Pdata.System.Buttons.Add(new AvgButton(new[] { new FileName("start1.png"), new FileName("start2.png") }, "开始", 0, 0));
            GlobalTempVar.GameMall = null;
            GlobalTempVar.GameMallNew = null;
            return dir;
        }

        [Fact]
        public void OldMallBecomesTheNewOneWithItsGoodsAndButtons()
        {
            NewProject();
            GameMallClass.CreateGameMall();
            GameMallModel old = GlobalTempVar.GameMall;
            // SystemGameWin.JudgeMallVersion: the new mall is made, handed to the window, then
            // GlobalTempVar.GameMallConvert(old, new) runs.
            GameMallNewModel windowCopy = null;
            GlobalTempVar.UpdataDeepCopyEvent = data => windowCopy = data as GameMallNewModel;
            GameMallNewClass.CreateGameMall(true);
            GameMallNewModel mall = GameMallNewClass.MallToMallNew(old, windowCopy);

            Assert.Equal(old.GoodsList.Select(g => g.GoodsName), mall.GoodList.Select(g => g.GoodName));
            // Each default goods item shows the picture named after it.
            Assert.All(old.GoodsList, g => Assert.Equal("商品图片_" + g.GoodsName + ".png", g.GoodsPic.name));
            Good bundle = mall.GoodList[0];
            Assert.Equal(GoodsTypeEnum.NITLOCK, bundle.GoodType);
            Assert.Equal("2,3,4,5,6", bundle.GoodProperty);
            Assert.Equal(25, bundle.GoodPrice);
            GoodsDetailModel oldSecond = old.GoodsList[1];
            Good second = mall.GoodList[1];
            Assert.Equal(oldSecond.X + oldSecond.Gn_x, second.GoodName_X);
            Assert.Equal(oldSecond.Y + oldSecond.BuyButton.Y, second.BuyBtn.Y);
            Assert.Equal(oldSecond.BuyButton.Index, second.BuyBtn.Index);
            Assert.Equal(old.ClosePic.Index, mall.ClosePic.Index);
            Assert.Equal(old.ConfirmBuy.Index, mall.GoodDetailPage.Ok_btn.Index);
            // What the old mall has not comes from the new one.
            Assert.Equal(windowCopy.NextPic.Index, mall.NextPic.Index);
            Assert.Equal("下一页", GlobalTempVar.Pdata.System.Buttons[mall.NextPic.Index].Name);
            // The old mall is left as it was.
            second.GoodName = "改";
            Assert.NotEqual("改", oldSecond.GoodsName);
        }

        [Fact]
        public void WhileTheSystemWindowIsOpenTheMallsButtonsGoToTheCopyItEdits()
        {
            NewProject();
            GameMallClass.CreateGameMall();
            int projectButtons = GlobalTempVar.Pdata.System.Buttons.Count;
            // SystemGameWin: the tabs edit a copy of the system data, which replaces Pdata.System
            // on OK; converting the old mall there makes the new one first.
            SystemData copy = (SystemData)GlobalTempVar.Pdata.System.DeepCopy();
            GlobalTempVar.EditSystem = () => copy;
            GameMallNewModel windowCopy = null;
            GlobalTempVar.UpdataDeepCopyEvent = data => windowCopy = data as GameMallNewModel;
            GameMallNewClass.CreateGameMall(true);
            GameMallNewModel mall = GameMallNewClass.MallToMallNew(GlobalTempVar.GameMall, windowCopy);

            Assert.Equal("上一页", copy.Buttons[mall.PrePic.Index].Name);
            Assert.Equal("下一页", GameMallNewClass.GetAvgButton(mall.NextPic.Index).Name);
            Assert.Equal(projectButtons, GlobalTempVar.Pdata.System.Buttons.Count);
        }

        [Fact]
        public void MallImportedWhileTheSystemWindowIsOpenAddsItsButtonsToTheCopyItEdits()
        {
            string source = NewProject();
            GameMallNewClass.CreateGameMall(false);
            string file = Path.Combine(source, "mall.ouisf");
            Assert.True(new GameMallNewClass().OutMallNew(file, GlobalTempVar.GameMallNew));

            NewProject();
            SystemData copy = (SystemData)GlobalTempVar.Pdata.System.DeepCopy();
            copy.Buttons.Add(new AvgButton(new[] { new FileName(""), new FileName("") }, "存档", 0, 0));
            GlobalTempVar.EditSystem = () => copy;
            GameMallNewModel imported = new GameMallNewClass().LoadMallNew(null, file, true, true);

            Assert.Equal(2 + 8, copy.Buttons.Count);
            Assert.Equal("关闭按钮", copy.Buttons[imported.ClosePic.Index].Name);
            Assert.Single(GlobalTempVar.Pdata.System.Buttons);
        }

        [Fact]
        public void MoreGoodsTakeThePlacesOfTheFirstPageAndABundleKeepsOnlyGoodsThatRemain()
        {
            NewProject();
            GameMallNewClass.CreateGameMall(false);
            GameMallNewModel mall = GlobalTempVar.GameMallNew;

            GameMallNewClass.UpdateGoodsDetail(mall, 8, 6);
            Assert.Equal(new[] { 7, 8 }, mall.GoodList.Skip(6).Select(g => g.GoodId));
            Assert.Equal(mall.GoodList[1].GoodBack_X, mall.GoodList[7].GoodBack_X);

            GameMallNewClass.UpdateGoodsDetail(mall, 3, 8);
            Assert.Equal(3, mall.GoodList.Count);
            Assert.Equal("2,3", mall.GoodList[0].GoodProperty);
        }

        [Fact]
        public void ExportedMallIsImportedWithItsButtonsAndPictures()
        {
            string source = NewProject();
            GameMallNewClass.CreateGameMall(false);
            GameMallNewModel mall = GlobalTempVar.GameMallNew;
            File.WriteAllBytes(Path.Combine(source, "Graphics", "UI", mall.MallBack.name), new byte[] { 4 });
            string file = Path.Combine(source, "mall.ouisf");
            Assert.True(new GameMallNewClass().OutMallNew(file, mall));

            NewProject();
            GlobalTempVar.Pdata.System.Buttons.Add(new AvgButton(new[] { new FileName(""), new FileName("") }, "存档", 0, 0));
            GameMallNewModel imported = new GameMallNewClass().LoadMallNew(null, file, true, true);

            Assert.Equal(mall.GoodList.Count, imported.GoodList.Count);
            Assert.Equal("关闭按钮", GlobalTempVar.Pdata.System.Buttons[imported.ClosePic.Index].Name);
            Assert.Equal("购买按钮", GlobalTempVar.Pdata.System.Buttons[imported.GoodList[5].BuyBtn.Index].Name);
            Assert.Equal(new byte[] { 4 }, File.ReadAllBytes(Path.Combine(GlobalTempVar.ProjectPath, "Graphics", "UI", mall.MallBack.name)));
        }
    }
}
