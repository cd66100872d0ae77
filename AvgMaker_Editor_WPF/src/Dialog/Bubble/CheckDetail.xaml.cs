/*
 * Builds a read-only report of which story maps already show a picture in a given slot number. The
 * constructor stores the number, and the Loaded handler sets the title and calls BindData.
 * BindData calls GetLevelPic, which scans every map's event list for static and GIF picture-show
 * events with that PicId. It then binds one row per matching map to the grid and writes a summary
 * line.
 */
using MELSAREL.AvgMaker.CommonUI.Root;
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.DataStructure.GlobalObject;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace AvgMaker_Editor_WPF.Dialog.Bubble
{
    /// <summary>
    /// CheckDetail.xaml 的交互逻辑
    /// </summary>
    public partial class CheckDetail : BaseWindow
    {
        /// <summary>
        /// Picture slot number being checked; set once in the constructor and read only when the
        /// window loads.
        /// </summary>
        int appLevel = 0;
        public CheckDetail(int level)
        {
            InitializeComponent();
            appLevel = level;
        }

        /// <summary>
        /// Runs after the constructor, so appLevel is already set when BindData scans the story
        /// data.
        /// </summary>
        private void BaseWindow_Loaded(object sender, RoutedEventArgs e)
        {
            LblTitle = LangClass.GetResourceByKey("BUBBLE_QIPAOJIANCHA");
            BindData();
        }

        private void BindData()
        {
            List<StoryDetailView> datas = GetLevelPic(appLevel);
            dataGrid.ItemsSource = datas;

            // With no matching maps, the label says the number is free and the early return skips
            // the replacement summary.
            if (datas.Count == 0)
            {
                lblTitle.Content = "选择的编号没有被立绘占用，可以放心使用~";
                return;
            }
            else
            {
                // Total is the sum of per-map counts, e.g. maps with 2 and 3 matches report 5
                // pictures that may be replaced.
                lblTitle.Content = string.Format("将编号设置为{0}后，可能有{1}处立绘被替换", appLevel, datas.Sum(t => { return t.Count; }));
            }
        }

        /// <summary>
        /// 获取编号出现的次数
        /// </summary>
        /// <param name="level"></param>
        /// <returns></returns>
        List<StoryDetailView> GetLevelPic(int level)
        {
            // A map becomes a row only if it has at least one matching event; maps with a null or
            // empty event list add nothing.
            List<StoryDetailView> datas = new List<StoryDetailView>();
            List<MELSAREL.AvgMaker.DataStructure.CydeZa.MapInfo> list = GlobalTempVar.Pdata.Story_tree.List;
            for (int i = 0; i < list.Count; i++)
            {
                MELSAREL.AvgMaker.DataStructure.CydeZa.MapInfo mapInfo = list[i];
                StoryDetailView story = new StoryDetailView();
                story.Story = mapInfo.Name;
                if (mapInfo != null && mapInfo.List != null && mapInfo.List.Count > 0)
                {
                    int count = 0;
                    List<string> stativ_list = new List<string>();
                    // Each event is tested against both codes, and static and GIF picture events
                    // are handled the same way.
                    for (int c = 0; c < mapInfo.List.Count; c++)
                    {
                        if (mapInfo.List[c].Code == MELSAREL.AvgMaker.DataStructure.EventClass.EventKeys.EventPicShow)
                        {
                            MELSAREL.AvgMaker.DataStructure.EventClass.EventPicShow es = (MELSAREL.AvgMaker.DataStructure.EventClass.EventPicShow)mapInfo.List[c];
                            if (es.PicId == level)
                            {
                                string name= RENVALOR.FileClass.GetFileName(es.PicPath);
                                // stativ_list keeps distinct file names in first-seen order, while
                                // count counts every match, so two events showing one file give
                                // count 2 and one name.
                                if (!stativ_list.Contains(name))
                                {
                                    stativ_list.Add(name);
                                }
                                count++;
                            }
                        }

                        if (mapInfo.List[c].Code == MELSAREL.AvgMaker.DataStructure.EventClass.EventKeys.EventGifPicShow)
                        {
                            MELSAREL.AvgMaker.DataStructure.EventClass.EventGifPicShow es = (MELSAREL.AvgMaker.DataStructure.EventClass.EventGifPicShow)mapInfo.List[c];
                            if (es.PicId == level)
                            {
                                string name = RENVALOR.FileClass.GetFileName(es.PicPath);
                                if (!stativ_list.Contains(name))
                                {
                                    stativ_list.Add(name);
                                }
                                count++;
                            }
                        }
                    }
                    story.Content = string.Join(",", stativ_list.ToArray());
                    // ContentStr keeps the first 25 characters plus "..." for display, while
                    // Content keeps the full comma-joined list.
                    story.ContentStr = (story.Content.Length>25)? story.Content.Substring(0, 25) + "...": story.Content;
                    story.Count = count;
                    if (count > 0)
                    {
                        datas.Add(story);
                    }
                }

                
            }
            return datas;
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the window when it is shown with ShowDialog.
            this.DialogResult = true;
        }
    }
    /// <summary>
    /// Grid row for one map: Story is the map name, and Count is its number of matching events.
    /// </summary>
    public class StoryDetailView
    {
        public string Content { get; set; }
        public string ContentStr { get; set; }
        public string Story { get; set; }
        public int Count { get; set; }
    }
}
