using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using AvgMaker_Editor_WPF.Dialog;
using AvgMaker_Editor_WPF.Root;
using JalsaRia;
using MELSAREL.AvgMaker.CommonUI.FontMessage;
using MELSAREL.AvgMaker.CommonUI.Root;
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.DataStructure.GlobalObject;
using MELSAREL.MessageBox;
using Newtonsoft.Json;
using static AvgMaker_Editor_WPF.Root.PublishGameClass;

namespace ReleaseGameWin
{
    /// <summary>
    /// The publish window. On opening it checks the project (PublishGameClass.ProjectFileSize; a
    /// red item blocks publishing, GameCheckPage lists them and jumps to them). Publish has the
    /// server check the texts (BadWordsWindow; what it finds is shown in ShowBadWords and blocks
    /// too), checks the user (creator, bound phone), uploads the data and files, asks for the
    /// game's address, waits for the upload queue, then sends the result, the update log, the
    /// mall goods and the stamina locks (PublishControl is the form).
    /// </summary>
    public partial class NewPublishGame : BaseWindow
    {
        /// <summary>
        /// Set while an upload session (initUpload) is open: each uploaded file is then confirmed
        /// by the server (PublishGameClass.UploadPreCheck).
        /// </summary>
        public static bool UploadFlag;

        /// <summary>
        /// Jump to a listed item in the editor (set by the opener, as for ShowBadWords).
        /// </summary>
        public ShowBadWords.SetSelectNode SetSelectMap;
        public ShowBadWords.SetListSelectionHard SetListSelectHard;
        public ShowBadWords.SetListSelectionEasy SetListSelectEasy;

        private readonly PublishGameClass publish = new PublishGameClass();
        private string mapBinMd5 = "";
        private string resultMessage = "";
        private int pmode;

        /// <summary>
        /// What GameCheckPage is given: the check list and this window, which jumps to an item.
        /// </summary>
        public class CheckPageData
        {
            public List<DataItem> checkList;
            public NewPublishGame releaseGameWin;
        }

        public NewPublishGame()
        {
            InitializeComponent();
        }

        private void BaseWindow_Loaded(object sender, RoutedEventArgs e)
        {
            publishControl.rabYes.Content = "正式发布";
            publishControl.rabNo.Content = "测试发布";
            publishControl.rabYes.IsChecked = true;
            publishControl.lblTitle.Content = LangClass.GetResourceByKey("RELEASE_YOUXIBIAOTIWEI");
            publishControl.lbl4.Content = "封面";
            publishControl.lbl5.Content = "更新说明";
            publishControl.btnDefault.Content = LangClass.GetResourceByKey("RELEASE_MOREN");
            publishControl.btnPublish.Content = "发布";
            publishControl.btnOpenGame.Content = LangClass.GetResourceByKey("RELEASE_DAKAI") + LangClass.GetResourceByKey("RELEASE_YOUXI");
            publishControl.btnCopyUrl.Content = "复制地址";
            foreach (UIElement unused in new UIElement[] { publishControl.cboSavePublish, publishControl.lbl1, publishControl.lbl2, publishControl.lbl3, publishControl.lblFowlers,
                publishControl.rabLock, publishControl.rabStory, publishControl.rabFlower, publishControl.rabFree, publishControl.nudFlowerCount, publishControl.lblFlowersInfo })
            {
                unused.Visibility = Visibility.Collapsed;
            }
            publishControl.txtGameName.Text = GlobalTempVar.Pdata.Story_tree.ProjectName;
            publishControl.tbFace.FileIn = "System";
            publishControl.tbFace.SetText(string.IsNullOrEmpty(GlobalTempVar.Pdata.coverImage) ? LangClass.GetResourceByKey("RELEASE_MOREN") : GlobalTempVar.Pdata.coverImage);
            publishControl.btnDefault.Click += (s, a) => publishControl.tbFace.SetText(LangClass.GetResourceByKey("RELEASE_MOREN"));
            publishControl.btnPublish.Click += btnPublish_Click;
            publishControl.btnOpenGame.Click += (s, a) => WebClass.OpenNetwork(publish.GetDownLoadUrl(publish.PublishGame.downLoadUrl));
            publishControl.btnCopyUrl.Click += (s, a) => Clipboard.SetText(publish.PublishGame.downLoadUrl);
            publishControl.btnOpenGame.IsEnabled = publishControl.btnCopyUrl.IsEnabled = false;
            PublishGameClass.getFilesCount += Publish_FilesCount;
            PublishGameClass.getShutReturn += Publish_ShutReturn;
            Check();
        }

        private void BaseWindow_Closed(object sender, EventArgs e)
        {
            PublishGameClass.getFilesCount -= Publish_FilesCount;
            PublishGameClass.getShutReturn -= Publish_ShutReturn;
            publish.Stop_timerUpFileCount();
            UploadFlag = false;
        }

        /// <summary>
        /// The checks before publishing; a red item leaves Publish disabled. A font that is not on
        /// the allowed list can be declared (FontPageMessgae).
        /// </summary>
        private void Check()
        {
            publish.ProjectFileSize(0);
            publish.SetIsRed();
            gameCheckPage.rgd = new CheckPageData { checkList = publish.PublishGame.checkList, releaseGameWin = this };
            gameCheckPage.Init();
            publishControl.btnPublish.IsEnabled = !publish.PublishGame.isHaveRed;
            lblCheck.Content = LangClass.GetResourceByKey("RELEASE_HONGSEWEICUOWU") + "，" + LangClass.GetResourceByKey("RELEASE_HUANGSEWEIJINGGAO");
            if (publish.PublishGame.checkList.Any(item => item.isRed && item.file == "作品字体为:" + GlobalTempVar.Pdata.System.FontName))
            {
                new FontPageMessgae(GlobalTempVar.Pdata.System.FontName) { Owner = this }.ShowDialog();
            }
        }

        private void ShowMessage(string message)
        {
            MELSARELMessageBox.Show(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), LangClass.GetResourceByKey("COMMON_YOUQINGTISHI"), message, MELSARELMessageBoxIcon.Information, MELSARELMessageBoxButtons.OK);
        }

        private void ShowProgress(int value, string text)
        {
            publishControl.pbUpload.Value = value;
            publishControl.lblUpload.Content = text;
        }

        private async void btnPublish_Click(object sender, RoutedEventArgs e)
        {
            string name = publishControl.txtGameName.Text.Trim();
            if (!publish.CheckGameName(name))
            {
                return;
            }
            BadWordsWindow badWords = new BadWordsWindow { Owner = this };
            badWords.ShowDialog();
            if (badWords.PublishGame.checkList.Count > 0)
            {
                new ShowBadWords { PublishGame = badWords.PublishGame, SetSelectMap = SetSelectMap, SetListSelectHard = SetListSelectHard, SetListSelectEasy = SetListSelectEasy, Owner = this }.Show();
                return;
            }
            if (publish.GetUserStatus() != 1 || !publish.BindPhone())
            {
                return;
            }
            publish.HeadVersion = publish.GetHeadVersion();
            Hashtable init = publish.HeadVersion < 0 ? null : publish.InitUploadAsync();
            if (init == null || init["ret"] == null || init["ret"].ToString() != "1")
            {
                ShowMessage(LangClass.GetResourceByKey("RELEASE_CHUANGJIANYICHANG"));
                return;
            }
            publishControl.btnPublish.IsEnabled = false;
            if (name != GlobalTempVar.Pdata.Story_tree.ProjectName)
            {
                GlobalTempVar.Pdata.Story_tree.ProjectName = name;
                publishControl.SetProName?.Invoke(name);
                ProjectClass.SaveProject();
            }
            UploadFlag = true;
            pmode = publishControl.rabYes.IsChecked == true ? 0 : 1;
            ShowProgress(10, "data/map.bin");
            ProjectClass.MakeMapbin();
            bool ok = await publish.UploadMapBin();
            ShowProgress(30, "bin");
            // The game's text is drawn from the bitmap font (Font folder), uploaded with the data.
            BitmapFontClass.MakerBitmapFont();
            ok = ok && await publish.UploadSysFile();
            ShowProgress(50, "web.jpg");
            ok = ok && await publish.AddImageFileUP(publishControl.tbFace.TextEX, GlobalTempVar.ProjectPath + @"\Graphics\System\web.jpg", publish.HeadVersion + 1);
            // The game's pictures and sounds: IsToPackGame starts their upload and is true once
            // none is pending (failed ones are started again).
            while (ok && !publish.IsToPackGame())
            {
                ShowProgress(70, "Graphics, Audio");
                await Task.Delay(1000);
            }
            int flowers = publish.GetCurrentFlower();
            publish.SetFlowersResult(flowers, publish.currentVit);
            string tranId = WebClass.jsonToHash(init["data"].ToString())["tran_id"].ToString();
            if (!ok || !publish.GetGamePath(ref mapBinMd5, ref resultMessage, flowers, pmode, publish.payType, publish.currentVit, tranId, pmode == 0))
            {
                UploadFlag = false;
                publishControl.btnPublish.IsEnabled = true;
                ShowMessage(string.IsNullOrEmpty(resultMessage) ? LangClass.GetResourceByKey("DIALOG_WENJIANFABUSHIBAI") : resultMessage);
                return;
            }
            ShowProgress(90, resultMessage);
        }

        /// <summary>
        /// The server's upload queue (polled by PublishGameClass.CheckFiles); once it is empty the
        /// game is finished.
        /// </summary>
        private void Publish_FilesCount(string count, string message)
        {
            publishControl.lblUpload.Content = message;
            if (count == "0" && UploadFlag)
            {
                Finish();
            }
        }

        private void Publish_ShutReturn()
        {
            UploadFlag = false;
            publishControl.btnPublish.IsEnabled = true;
        }

        private void Finish()
        {
            UploadFlag = false;
            if (!publish.GetResult(mapBinMd5))
            {
                publishControl.btnPublish.IsEnabled = true;
                ShowMessage(LangClass.GetResourceByKey("DIALOG_WENJIANFABUSHIBAI"));
                return;
            }
            if (publishControl.tbUpdateLog.Text.Trim() != "")
            {
                publish.SendUpdateLog(publishControl.tbUpdateLog.Text.Trim());
            }
            publish.SendGameMall(pmode);
            publish.SendVitLock(JsonConvert.SerializeObject(publish.PublishGame.vliList), pmode);
            publish.PublishGame.downLoadUrl = publish.PublishGame.gameUrl;
            publish.PublishGame.isEnd = true;
            ShowProgress(100, resultMessage);
            publishControl.tbMessage.Text = resultMessage + publish.ShowFinishURL();
            publishControl.btnOpenGame.IsEnabled = publishControl.btnCopyUrl.IsEnabled = true;
        }
    }
}
