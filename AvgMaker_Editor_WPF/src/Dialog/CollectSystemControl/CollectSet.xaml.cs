/*
 * Edits one collection entry (a picture, a music track or a story) in a modal dialog and hands the
 * result back in tempCollectAppreciate. The constructor deep-copies the entry. InitData then picks
 * an editor control by collect type, adds it to gridContent and builds the title, which the Loaded
 * handler shows. The hosted editor fetches system data through its GetSystemData delegate. On OK,
 * the editor's data is deep-copied into tempCollectAppreciate before DialogResult is set to true.
 */
using AvgMaker_Editor_WPF.Dialog.SystemGameWinControl;
using MELSAREL.AvgMaker.CommonUI.Root;
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.DataStructure.CydeZa;
using MELSAREL.AvgMaker.DataStructure.CydeZa.CollectClass;
using MELSAREL.AvgMaker.DataStructure.CydeZa.GameSystemData.BGMData;
using MELSAREL.AvgMaker.DataStructure.CydeZa.GameSystemData.CGData;
using MELSAREL.AvgMaker.DataStructure.CydeZa.GameSystemData.StoryData;
using BrineLin;
using System.Windows;

namespace AvgMaker_Editor_WPF.Dialog.CollectSystemControl
{
    /// <summary>
    /// CollectSet.xaml 的互動邏輯
    /// </summary>
    public partial class CollectSet : BaseWindow
    {
        public StoryAppreciateModel appStoryAppreciate;
        public CGAppreciate appCGAppreciate;
        public BGMAppreciate appBGMAppreciate;
        CollectTypeEnum appCollectType;
        /// <summary>
        /// Working copy that the caller reads after the dialog closes; only btnOk_Click writes
        /// edits into it.
        /// </summary>
        public CollectAppreciateModel tempCollectAppreciate;
        SystemData appSystemData;
        /// <summary>
        /// Filled by InitData during construction but shown through LblTitle only once the window
        /// has loaded.
        /// </summary>
        string Title = "";
        public CollectSet(CollectAppreciateModel cam, SystemData sysdata)
        {
            InitializeComponent();
            // A deep copy, so the assignments in btnOk_Click change this copy rather than the
            // passed-in cam.
            tempCollectAppreciate = (CollectAppreciateModel)BrineLin.CommonClass.DeepCopy(cam);
            appCollectType = cam.CollectType;
            appSystemData = sysdata;
            // Must run after appCollectType is set, since InitData branches on it.
            InitData(cam);
        }
        private SystemData GetSystemData()
        {
            return appSystemData;
        }
        private void BaseWindow_Loaded(object sender, RoutedEventArgs e)
        {
            LblTitle = Title;
        }
        void InitData(CollectAppreciateModel cam)
        {
            if (appCollectType == CollectTypeEnum.CG_Pic)
            {
                appCGAppreciate = (CGAppreciate)cam.CollectBase;
                CGBGMSet us = new CGBGMSet();
                // The editor works on its own deep copy, so its changes reach the entry only when
                // OK copies them back.
                us.dataCG = (CGAppreciate)BrineLin.CommonClass.DeepCopy(appCGAppreciate);
                // Lets the editor ask this dialog for the SystemData passed to the constructor.
                us.GetSystemData += GetSystemData;
                gridContent.Children.Add(us);

                // For a collect name of "Ending", the title is "Ending-" followed by the localized
                // text for this resource key.
                Title = cam.CollectName + "-" + LangClass.GetResourceByKey("FLOAT_PICTURE");
                IsShowMusic(false);
            }
            else if (appCollectType == CollectTypeEnum.Music)
            {
                appBGMAppreciate = (BGMAppreciate)cam.CollectBase;
                CGBGMSet us = new CGBGMSet();
                us.dataBGM = (BGMAppreciate)BrineLin.CommonClass.DeepCopy(appBGMAppreciate);
                us.GetSystemData += GetSystemData;
                gridContent.Children.Add(us);

                Title = cam.CollectName + "-" + LangClass.GetResourceByKey("DP_YINYUE");
                IsShowMusic(true);

                // CloseState 1 checks rb1 and 2 checks rb2; any other value leaves both buttons as
                // the XAML sets them.
                if (cam.CloseState == 1)
                {
                    rb1.IsChecked = true;
                }
                if (cam.CloseState == 2)
                {
                    rb2.IsChecked = true;
                }
            }
            else if (appCollectType == CollectTypeEnum.Story)
            {
                appStoryAppreciate = (StoryAppreciateModel)cam.CollectBase;
                StoryControl us = new StoryControl(appStoryAppreciate);
                us.GetSystemData += GetSystemData;
                gridContent.Children.Add(us);

                Title = cam.CollectName + "-" + LangClass.GetResourceByKey("TREE_JVQING");
                IsShowMusic(false);
            }
        }

        private void IsShowMusic(bool isShow)
        {
            // The label and both radio buttons show only for music entries.
            lblM.Visibility = isShow ? Visibility.Visible : Visibility.Collapsed;
            rb1.Visibility = isShow ? Visibility.Visible : Visibility.Collapsed;
            rb2.Visibility = isShow ? Visibility.Visible : Visibility.Collapsed;
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            if (appCollectType == CollectTypeEnum.CG_Pic)
            {
                // Relies on InitData having added this editor as the grid's first child, with the
                // same type chosen by collect type.
                CGBGMSet us = (CGBGMSet)gridContent.Children[0];
                tempCollectAppreciate.CollectBase = (CGAppreciate)BrineLin.CommonClass.DeepCopy(us.dataCG);
            }
            else if (appCollectType == CollectTypeEnum.Music)
            {
                CGBGMSet us = (CGBGMSet)gridContent.Children[0];
                tempCollectAppreciate.CollectBase = (BGMAppreciate)BrineLin.CommonClass.DeepCopy(us.dataBGM);

                // If neither button is checked, CloseState keeps the value copied from cam.
                if (rb1.IsChecked == true)
                {
                    tempCollectAppreciate.CloseState = 1;
                }
                if (rb2.IsChecked == true)
                {
                    tempCollectAppreciate.CloseState = 2;
                }
            }
            else if (appCollectType == CollectTypeEnum.Story)
            {
                StoryControl us = (StoryControl)gridContent.Children[0];
                tempCollectAppreciate.CollectBase = (StoryAppreciateModel)BrineLin.CommonClass.DeepCopy(us.dataStory);
            }
            // Closes the modal dialog and returns true from ShowDialog.
            this.DialogResult = true;
        }

        private void btnQuXiao_Click(object sender, RoutedEventArgs e)
        {
            // tempCollectAppreciate still holds the unedited copy from the constructor.
            this.DialogResult = false;
        }
    }
}
