/*
 * Edits a project's game system settings in a tabbed dialog, working on a detached copy of the
 * project's SystemData and mall model until OK or Apply writes them back. The constructor builds
 * the copies, wires the child tab controls to GetSystemData and SetApp, and remembers which tab to
 * open first. Switching tabs reloads that tab's control from the matching section of the working
 * copy, and the mall tab can first convert an older mall model to the new one. FinishSet checks
 * and saves a changed project name, stores the mall model, writes the copy back into the global
 * project, and then either stays open (Apply) or closes (OK).
 */
using AvgMaker_Editor_WPF.Dialog.SystemGameWinControl;
using AvgMaker_Editor_WPF.Root;
using MELSAREL.AvgMaker.CommonUI.Root;
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.DataStructure.GlobalObject;
using MELSAREL.AvgMaker.DataStructure.CydeZa;
using MELSAREL.AvgMaker.DataStructure.CydeZa.CollectClass;
using MELSAREL.AvgMaker.DataStructure.CydeZa.MallClass;
using MELSAREL.AvgMaker.DataStructure.CydeZa.MallNewClass;
using MELSAREL.MessageBox;
using BrineLin;
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using static RENVALOR.AsyncTask.AsyncFetchurlTask;

namespace AvgMaker_Editor_WPF.Dialog
{
    /// <summary>
    /// SystemGameWin.xaml 的交互逻辑
    /// </summary>
    public partial class SystemGameWin : BaseWindow
    {
        /// <summary>
        /// Static, so it is shared by all instances; FinishSet sets it to false only while
        /// ProjectClass.SetUnSaveText runs and sets it back to true right after.
        /// </summary>
        public static bool CanOpen = true;
        /// <summary>
        /// The working copy edited by every tab. It is static, so each new dialog replaces the one
        /// left by the previous dialog, and GetSystemData hands out this same object.
        /// </summary>
        public static SystemData systemData;
        /// <summary>
        /// 应用商城系统
        /// </summary>
        public static GameMallModel appGameMall;
        /// <summary>
        /// 应用商城系统新版
        /// </summary>
        public static GameMallNewModel gameMallNewModel;
        /// <summary>
        /// 豪华版功能-点石集
        /// </summary>
        public CollectSystemModel appCollectSystem;
        /// <summary>
        /// The project name as edited in the dialog; SetNewName compares it with the name stored in
        /// the project to decide whether a rename has to be checked and saved.
        /// </summary>
        public static string projectName;
        /// <summary>
        /// Tab index chosen by the caller, applied in Window_Loaded once the tab control exists.
        /// </summary>
        int InitSelect = 0;

        /// <summary>
        /// Runs Save in the background; the constructor starts it and never waits for it, so the
        /// rest of setup runs alongside the save.
        /// </summary>
        System.Threading.Thread thread;
        private void Save()
        {
            ProjectClass.SaveProject();
        }
        /// <summary>
        /// selectIndex is the tab to show when the window loads, with 0 being the title tab as
        /// listed in UpdateTab.
        /// </summary>
        public SystemGameWin(int selectIndex = 0)
        {
            InitializeComponent();
            thread = new System.Threading.Thread(Save);
            thread.Start();
            if (GlobalTempVar.Pdata.System == null)
            {
                // A project without system data gets a fresh SystemData, and because the project
                // has changed it is marked unsaved.
                GlobalTempVar.Pdata.System = new SystemData();
                ProjectClass.SetUnSaveText();
            }
            // Tabs edit this copy, not GlobalTempVar.Pdata.System, so Cancel can discard edits
            // simply by closing.
            systemData = (SystemData)ProjectClass.DeepCopy(GlobalTempVar.Pdata.System);
            // Lets other code reach the working copy while the dialog is open; Window_Closed
            // clears it again.
            GlobalTempVar.EditSystem = GetSystemData;
            // Only the model for the active mall version is copied: gameMallNewModel when
            // IsMallNew is set, otherwise appGameMall. JudgeMallVersion depends on this choice.
            if(GlobalTempVar.Pdata.IsMallNew)
                gameMallNewModel = (GameMallNewModel)CommonClass.DeepCopy(GlobalTempVar.GameMallNew);
            else
                appGameMall = (GameMallModel)CommonClass.DeepCopy(GlobalTempVar.GameMall);

            if (GlobalTempVar.Pdata.Story_tree.ProjectName == null)
            {
                // Changing null to an empty string changes the project, so it is marked unsaved as
                // well.
                GlobalTempVar.Pdata.Story_tree.ProjectName = "";
                ProjectClass.SetUnSaveText();
            }
            projectName = GlobalTempVar.Pdata.Story_tree.ProjectName;

            // Each tab control gets the same two callbacks, so all of them read and write the one
            // shared working copy; ucPlayBackControl gets only GetSystemData, and ucGameMall only
            // SetApp.
            ucTitle.SetApp += SetApp;
            ucTitle.GetSystemData += GetSystemData;

            ucGameMenu.SetApp += SetApp;
            ucGameMenu.GetSystemData += GetSystemData;

            ucMessageDialog.SetApp += SetApp;
            ucMessageDialog.GetSystemData += GetSystemData;

            ucPlayBackControl.GetSystemData += GetSystemData;

            ucCgBgmSet.SetApp += SetApp;
            ucCgBgmSet.GetSystemData += GetSystemData;

            ucGameSetting.SetApp += SetApp;
            ucGameSetting.GetSystemData += GetSystemData;

            ucGameMall.SetApp += SetApp;

            InitSelect = selectIndex;

            // Keeps gameMallNewModel in step when some other code publishes a new deep copy
            // through this global event.
            GlobalTempVar.UpdataDeepCopyEvent += UpGameMallNawData;
        }

        

        private void UpGameMallNawData(object data)
        {
            // Only an object whose runtime type is exactly GameMallNewModel is taken; a subclass
            // or any other type is ignored.
            if(data.GetType() == typeof(GameMallNewModel))
            {
                gameMallNewModel = data as GameMallNewModel;
            }
        }
        public delegate void SetProjectName(string projectName);

        public SetProjectName SetProName;
        
        public SystemData GetSystemData()
        {
            return systemData;
        }

        /// <summary>
        /// Setting SelectedIndex raises SelectionChanged, and UpdateTab then fills the chosen tab
        /// from the working copy.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            tcSystemGame.SelectedIndex = InitSelect;
            LblTitle = LangClass.GetResourceByKey("SYSGAME_YOUXISHEZHI");
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // After closing, no caller can reach the working copy through
            // GlobalTempVar.EditSystem.
            GlobalTempVar.EditSystem = null;
        }

        private void tcSystemGame_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdateTab(tcSystemGame.SelectedIndex);
        }

        private bool isJudege;

        /// <summary>
        /// Every selection reloads the tab's control from systemData, so edits stored in the
        /// working copy are shown again whenever the user comes back to a tab. Each case hands one
        /// section of systemData to one control, and ucTotalSet gets the whole object.
        /// </summary>
        private void UpdateTab(int selectedIndex)
        {
            switch (selectedIndex)
            {
                case 0:
                    ucTitle.Update(systemData.Title);
                    break;
                case 1:
                    ucGameMenu.Update(systemData.GameMenu);
                    break;
                case 2:
                    ucMessageDialog.Update(systemData.Talk);
                    break;
                case 3:
                    ucPicItem.Update(systemData.Buttons);
                    break;
                case 4:
                    ucPlayBackControl.Update(systemData.BackPlay);
                    break;
                case 5:
                    // Re-entry guard: while the flag is set, a nested UpdateTab call for this tab
                    // returns at once, skipping both the reload and btnOK.Focus. The flag is
                    // cleared again once Update returns.
                    if(ucCgBgmSet.isInit)
                    {
                        return;
                    }
                    ucCgBgmSet.isInit = true;
                    ucCgBgmSet.Update(systemData.CG, systemData.BGM);
                    ucCgBgmSet.isInit = false;
                    break;
                case 6:
                    ucSaveLoad.Update(systemData.Sldata);
                    break;
                case 7:
                    ucGameSetting.Update(systemData.SystemMenu);
                    break;
                //商城1.0资料转换
                case 8:
                    JudgeMallVersion();
                    break;
                case 9:
                    ucTotalSet.Update(systemData);
                    break;

            }
            // Runs after every case except the guarded early return in case 5.
            btnOK.Focus();
        }

        /// <summary>
        /// For a project already on the new mall, applies the UI font colour and shows the model.
        /// Otherwise the user is asked whether to convert. Yes builds gameMallNewModel from
        /// appGameMall and switches the project over, while No moves the selection back to tab 0.
        /// </summary>
        private void JudgeMallVersion()
        {
            if (GlobalTempVar.Pdata.IsMallNew)
            {
                AvgMaker_Editor_WPF.Root.GameMallNewClass.GetFontColor(
                    gameMallNewModel, systemData.FontColor_UI);
                ucGameMall.Update(gameMallNewModel);
                return;
            }
            if (MELSARELMessageBox.Show(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), LangClass.GetResourceByKey("COMMON_TISHI"), LangClass.GetResourceByKey("MALLNEW_SHIFOUZHUANHUAN3.0") + "?", MELSARELMessageBoxButtons.OK, MELSARELMessageBoxIcon.Question, false, "", "", "").Value)
            {
                isJudege = true;

                // The conversion is given the global new-mall model, so one is created first when
                // none exists.
                if (GlobalTempVar.GameMallNew == null)
                {
                    AvgMaker_Editor_WPF.Root.GameMallNewClass.CreateGameMall(true);
                }
                gameMallNewModel = GlobalTempVar.GameMallConvert(appGameMall, gameMallNewModel);

                AvgMaker_Editor_WPF.Root.GameMallNewClass.GetFontColor(gameMallNewModel, systemData.FontColor_UI);
                // These project-wide writes happen at once instead of waiting for OK or Apply, so
                // closing with Cancel afterwards does not return the project to the old mall.
                GlobalTempVar.Pdata.IsMallNew = true;
                GlobalTempVar.GameMallNew = (GameMallNewModel)CommonClass.DeepCopy(gameMallNewModel);
                ucGameMall.Update(gameMallNewModel);
                return;
            }
            // Declining the conversion leaves the mall tab. The index change raises
            // SelectionChanged again and loads the title tab.
            tcSystemGame.SelectedIndex = 0;
        }

        /// <summary>
        /// 处理1.0版过程中的算法事件码
        /// </summary>
        private void ChangeMallVersionEvent()
        {
            //事件流派中所有事件
            for (int i = 0; i < GlobalTempVar.Pdata.Story_tree.List.Count; i++)
            {
                for (int j = 0; j < GlobalTempVar.Pdata.Story_tree.List[i].List.Count; j++)
                {
                    ChangMallParam(GlobalTempVar.Pdata.Story_tree.List[i].List[j]);
                }
            }
            //如果当前为困难模式，查找困难事件中的算法
            if (GlobalTempVar.Pdata.HardMode)
            {
                if (TempVar.MainForm.eventList.listHard.allListHard != null)
                    for (int i = 0; i < TempVar.MainForm.eventList.listHard.allListHard.Count; i++)
                    {
                        ChangMallParam(TempVar.MainForm.eventList.listHard.allListHard[i].EventBase);
                    }
            }
            else
            {
                if (TempVar.MainForm.eventList.listEasy.EasyList != null)
                    for (int i = 0; i < TempVar.MainForm.eventList.listEasy.EasyList.Count; i++)
                    {
                        for (int j = 0; j < TempVar.MainForm.eventList.listEasy.EasyList[i].OtherEList.Count; j++)
                        {
                            ChangMallParam(TempVar.MainForm.eventList.listEasy.EasyList[i].OtherEList[j]);
                        }
                    }
            }

            //1.0 U界面
            for (int i = 0; i < systemData.CUIList.Count; i++)
            {
                for (int j = 0; j < systemData.CUIList[i].LoadEvent.Count; j++)
                {
                    ChangMallParam(systemData.CUIList[i].LoadEvent[j]);
                }
                for (int j = 0; j < systemData.CUIList[i].AfterEvent.Count; j++)
                {
                    ChangMallParam(systemData.CUIList[i].AfterEvent[j]);
                }
                for (int j = 0; j < systemData.CUIList[i].ControlList.Count; j++)
                {
                    for (int k = 0; k < systemData.CUIList[i].ControlList[j].EventList.Count; k++)
                    {
                        ChangMallParam(systemData.CUIList[i].ControlList[j].EventList[k]);
                    }
                }
            }
            //1.0 菜单按钮
            for (int i = 0; i < systemData.FBtnList.Count; i++)
            {
                for (int j = 0; j < systemData.FBtnList[i].EventList.Count; j++)
                {
                    ChangMallParam(systemData.FBtnList[i].EventList[j]);
                }
            }
        }

        /// <summary>
        /// 将指定EventBase的code和参数按转换方式进行转换。用于处理升级至普通商城1.0时的算法事件码检测转换
        /// </summary>
        /// <param name="eventBase">事件</param>
        private void ChangMallParam(EventBase eventBase)
        {
            if (eventBase == null)
                return;

            if (eventBase.Code == MELSAREL.AvgMaker.DataStructure.COMMANDPARAM.CommandCode.FUNC_OPENMALL
                && eventBase.Parameter.Length != 0)
            { 
                if (eventBase.Parameter[0] == "10010")
                {
                    eventBase.Parameter[0] = "10012";
                }
            }
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            FinishSet();
        }

        private void btnApply_Click(object sender, RoutedEventArgs e)
        {
            FinishSet(true);
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Closes without writing back the working copy; the only changes that remain are those
            // made directly on globals, such as a mall conversion.
            Close();
        }

        /// <summary>
        /// Order matters: a rename that fails the checks stops everything before any data is
        /// written, so the window stays open with its edits. Only after that are the mall model,
        /// the system data and the unsaved marker written. isApply decides between staying open and
        /// closing.
        /// </summary>
        private void FinishSet(bool isApply = false)
        {
            if (!SetNewName())
            {
                return;
            }

            // The mall tab's model, when present, replaces the global new-mall model as a separate
            // copy before its layout is adjusted.
            if (ucGameMall.appGameMall != null)
            {
                GlobalTempVar.GameMallNew = (GameMallNewModel)CommonClass.DeepCopy(ucGameMall.appGameMall);
                if(GlobalTempVar.GameMallNew.GoodList.Count > 6)
                {
                    // Goods past the sixth take every position and size of the good with the same
                    // index modulo 6. For example, goods 6, 7 and 13 take the layout of goods 0, 1
                    // and 1. With six goods or fewer nothing is changed.
                    for(int i = 6; i < GlobalTempVar.GameMallNew.GoodList.Count; i++)
                    {
                        var j = i % 6;
                        GlobalTempVar.GameMallNew.GoodList[i].GoodName_X = GlobalTempVar.GameMallNew.GoodList[j].GoodName_X;
                        GlobalTempVar.GameMallNew.GoodList[i].GoodName_Y = GlobalTempVar.GameMallNew.GoodList[j].GoodName_Y;
                        GlobalTempVar.GameMallNew.GoodList[i].GoodPrice_X = GlobalTempVar.GameMallNew.GoodList[j].GoodPrice_X;
                        GlobalTempVar.GameMallNew.GoodList[i].GoodPrice_Y = GlobalTempVar.GameMallNew.GoodList[j].GoodPrice_Y;
                        GlobalTempVar.GameMallNew.GoodList[i].GoodBack = GlobalTempVar.GameMallNew.GoodList[j].GoodBack;
                        GlobalTempVar.GameMallNew.GoodList[i].GoodBack_X = GlobalTempVar.GameMallNew.GoodList[j].GoodBack_X;
                        GlobalTempVar.GameMallNew.GoodList[i].GoodBack_Y = GlobalTempVar.GameMallNew.GoodList[j].GoodBack_Y;
                        GlobalTempVar.GameMallNew.GoodList[i].GoodBack_W = GlobalTempVar.GameMallNew.GoodList[j].GoodBack_W;
                        GlobalTempVar.GameMallNew.GoodList[i].GoodBack_H = GlobalTempVar.GameMallNew.GoodList[j].GoodBack_H;
                        GlobalTempVar.GameMallNew.GoodList[i].Preview_X = GlobalTempVar.GameMallNew.GoodList[j].Preview_X;
                        GlobalTempVar.GameMallNew.GoodList[i].Preview_Y = GlobalTempVar.GameMallNew.GoodList[j].Preview_Y;
                        GlobalTempVar.GameMallNew.GoodList[i].Preview_W = GlobalTempVar.GameMallNew.GoodList[j].Preview_W;
                        GlobalTempVar.GameMallNew.GoodList[i].Preview_H = GlobalTempVar.GameMallNew.GoodList[j].Preview_H;
                        GlobalTempVar.GameMallNew.GoodList[i].PreviewBack_X = GlobalTempVar.GameMallNew.GoodList[j].PreviewBack_X;
                        GlobalTempVar.GameMallNew.GoodList[i].PreviewBack_Y = GlobalTempVar.GameMallNew.GoodList[j].PreviewBack_Y;
                        GlobalTempVar.GameMallNew.GoodList[i].PreviewBack_W = GlobalTempVar.GameMallNew.GoodList[j].PreviewBack_W;
                        GlobalTempVar.GameMallNew.GoodList[i].PreviewBack_H = GlobalTempVar.GameMallNew.GoodList[j].PreviewBack_H;
                        GlobalTempVar.GameMallNew.GoodList[i].Flower_X = GlobalTempVar.GameMallNew.GoodList[j].Flower_X;
                        GlobalTempVar.GameMallNew.GoodList[i].Flower_Y = GlobalTempVar.GameMallNew.GoodList[j].Flower_Y;
                        GlobalTempVar.GameMallNew.GoodList[i].BuyBtn.X = GlobalTempVar.GameMallNew.GoodList[j].BuyBtn.X;
                        GlobalTempVar.GameMallNew.GoodList[i].BuyBtn.Y = GlobalTempVar.GameMallNew.GoodList[j].BuyBtn.Y;
                    }
                }
                AvgMaker_Editor_WPF.Root.GameMallNewClass.GetFontColor(GlobalTempVar.GameMallNew, systemData.FontColor_UI);
            }

            // The bitmap font cache is cleared only when the font name or font size differs from
            // what the project held before this write.
            if (!GlobalTempVar.Pdata.System.FontName.Equals(systemData.FontName) ||
                GlobalTempVar.Pdata.System.FontSize != systemData.FontSize)
            {
                BitmapFontClass.ClearCache();
            }

            // After this the global holds its own copy of the dialog's systemData. Edits made after
            // Apply reach the project only at the next Apply or OK.
            GlobalTempVar.Pdata.System = (SystemData)ProjectClass.DeepCopy(systemData);

            CanOpen = false;
            ProjectClass.SetUnSaveText();
            CanOpen = true;
            if (isApply)
            {
                SetApp(false);
            }
            else
            {
                Close();
            }
        }


        /// <summary>
        /// Passed to the tab controls as their SetApp callback; FinishSet calls it with false after
        /// an Apply.
        /// </summary>
        public void SetApp(bool f = true)
        {
            if (btnApply == null)
            {
                return;
            }
        }

        /// <summary>
        /// Returns true at once when the name is unchanged. Otherwise it rejects an empty name, a
        /// name of 30 or more bytes and a name that fails ProjectClass.CheckName, each with its own
        /// warning. A name that passes is pushed through SetProName, stored in the project, sent to
        /// the server and logged.
        /// </summary>
        private bool SetNewName()
        {
            string oldName = GlobalTempVar.Pdata.Story_tree.ProjectName;
            if (oldName == projectName)
            {
                return true;
            }

            // The limit is counted in bytes under Encoding.Default, not in characters, so a
            // character that takes several bytes uses up more of the limit. For example, 29
            // one-byte characters pass, but 30 are rejected.
            int length = Encoding.Default.GetByteCount(projectName);
            if (length == 0)
            {
                MELSARELMessageBox.Show(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), LangClass.GetResourceByKey("COMMON_TISHI"), LangClass.GetResourceByKey("DIALOG_YOUXIBIAOTIKONGCHONGSHE"), MELSARELMessageBoxButtons.OK, MELSARELMessageBoxIcon.Warning, false, "", "", "");
                return false;
            }
            if (length >= 30)
            {
                MessageBoxEx ms = new MessageBoxEx(LangClass.GetResourceByKey("SYSGAME_ANNIUSHEZHI"), LangClass.GetResourceByKey("COMMON_LIUDINGTISHI"), "作品标题" + LangClass.GetResourceByKey("SYSGAME_TOTALSET_TITLETIPS"), MELSARELMessageBoxButtons.OK, MELSARELMessageBoxIcon.Warning, false, "", "", "", false, false);

                ms.ShowDialog();
                return false;
            }
            if (!AvgMaker_Editor_WPF.Root.ProjectClass.CheckName(projectName))
            {
                MELSARELMessageBox.Show(LangClass.GetResourceByKey("DIALOG_CHENGGUANGGONGJU"), LangClass.GetResourceByKey("COMMON_TISHI"), LangClass.GetResourceByKey("DIALOG_SHURUYOUXIAOBIAOTI") + "\n\n" + LangClass.GetResourceByKey("DIALOG_BUNENGBAOHANZIFU") + " @ $ \\ / : * ? \" < > |", MELSARELMessageBoxButtons.OK, MELSARELMessageBoxIcon.Warning, false, "", "", "");
                return false;
            }
            // SetProName is called with no null check, so whoever opens the dialog must assign it
            // before a changed name can be saved.
            SetProName(projectName);
            GlobalTempVar.Pdata.Story_tree.ProjectName = projectName;
            ProjectClass.SetUnSaveText();
            // The server is told about the rename only when a user is logged in, using that user's
            // session id, the project ID from ProjectHeader, op=0 and the URL-encoded new name.
            if (MELSAREL.User.GlobalStaticVar.userInfo != null)
            {
                new RENVALOR.AsyncTask.AsyncFetchurlTask().Load(JalsaRia.WebClass.GetBaseUrl() + "o_proj_modify.php?sessionid=" + MELSAREL.User.GlobalStaticVar.userInfo.SessionId
                    + "&guid=" + GlobalTempVar.Pdata.ProjectHeader.ID + "&op=0&value=" + RENVALOR.Utils.URLEncode(projectName), false);
            }
            // The log entry records the old name; by this point the project already holds the new
            // one.
            LogClass.AddLog(LogClass.OperationType.MOD, "设置", "游戏名称:" + oldName);
            return true;
        }

    }
}
