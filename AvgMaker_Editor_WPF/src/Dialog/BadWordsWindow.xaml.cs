/*
 * Checks the project's compiled game data for sensitive words before publishing, showing a looping
 * loading GIF while it works. When the window loads, it uploads Data\Game.bin and then sends a GET
 * request keyed by the file's MD5. The JSON reply is turned into DataItem entries in
 * PublishGame.checkList. If no entries result, the stored LastGamebinMD5 is updated. The window
 * closes itself on every path, whether the upload, the request or the parse succeeds or fails.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using System.Net;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Media.Animation;
using MELSAREL.AvgMaker.CommonUI;
using System.Threading.Tasks;
using AvgMaker_Editor_WPF.Root;
using JalsaRia;
using MELSAREL.AvgMaker.DataStructure;
using RENVALOR;
using System.Linq;
using System.Threading;
using System.Runtime.Serialization.Json;
using AvgMaker_Editor_WPF.UserControls;
using MELSAREL.User;
using MELSAREL.AvgMaker.DataStructure.GlobalObject;
using MELSAREL.AvgMaker.DataStructure.CydeZa;
using static AvgMaker_Editor_WPF.Root.PublishGameClass;

namespace AvgMaker_Editor_WPF.Dialog
{
    /// <summary>
    /// BadWordsWindow.xaml 的交互逻辑
    /// </summary>
    public partial class BadWordsWindow : Window
    {
        #region 定义字段集信息
        /// <summary>
        /// Starts with an empty DataItem list and empty strings, so the window can be shown before
        /// any check has run.
        /// </summary>
        public PublishGameClass.ReleaseGameData PublishGame = new ReleaseGameData(false, new List<PublishGameClass.DataItem>(), "", false, "", false, "", false, ""); //存储发行证书版信息
        /// <summary>
        /// Written into LastGamebinMD5 when a check finds nothing; nothing in this class assigns it
        /// after initialisation.
        /// </summary>
        private string NowMd5 = "";
        #endregion

        #region 加载进度动图
        private Storyboard board;               //声明GIF动画是用的故事板
        private List<BitmapFrame> frameList;    //声明GIF图片每一帧的存储List

        public BadWordsWindow()
        {
            InitializeComponent();
            //开始显示加载动图loading
            ShowGif("pack://application:,,,/StaticResource/Bitmap/Loading - badwords.gif");

        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            RunlocalTask();
        }


        #region 本地文件检测
        /// <summary>
        /// Called once from Window_Loaded and declared async void, so exceptions are not returned
        /// to a caller. The project must already be open, because the path is built from
        /// GlobalTempVar.ProjectPath.
        /// </summary>
        public async void RunlocalTask()
        {
            string file = GlobalTempVar.ProjectPath + "\\Data\\Game.bin";
            if (await UpLoadGameBin(file))
            {
                // If the uploaded file's MD5 equals the one saved after the last check with no
                // findings, the content has not changed since then, and the window closes.
                if (Utils.MD5(file) == GlobalTempVar.Pdata.UserRm.LastGamebinMD5)
                {
                    this.Close();
                }
                //请求敏感词
                if (await RequestBadWords(file))
                {
                    this.Close();
                }
            }
            this.Close();
        }
        #endregion

        #endregion


        /// <summary>
        /// Plays a GIF by hand: it decodes every frame, makes one discrete key frame per frame, and
        /// has a storyboard swap Image.Source. Key frames built without a KeyTime default to
        /// Uniform timing, so N frames share the one-second duration; with 10 frames, each shows
        /// for 0.1 s.
        /// </summary>
        private void ShowGif(string filePath)
        {
            frameList = new List<BitmapFrame>();    //为存储图片帧的数组分配内存
            //获取该路径下的GIF并拆分成单张存储在frameList
            GifBitmapDecoder gifSource = new GifBitmapDecoder(new Uri(filePath, UriKind.RelativeOrAbsolute), BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
            if (gifSource != null)
            {
                if (gifSource.Frames != null)
                {
                    frameList.AddRange(gifSource.Frames);

                    ObjectAnimationUsingKeyFrames animation = new ObjectAnimationUsingKeyFrames();
                    animation.Duration = new Duration(TimeSpan.FromSeconds(1));

                    //循环为所有图片分配空间，以对象的形式进行存储
                    foreach (BitmapFrame item in frameList)
                    {
                        DiscreteObjectKeyFrame frame = new DiscreteObjectKeyFrame(item);
                        animation.KeyFrames.Add(frame);

                    }

                    // Shows the first frame at once, so the image is not blank before the
                    // storyboard's first tick.
                    imgGifShow.Source = frameList[0];
                    //声明故事板，实现对图片流动画的执行
                    board = new Storyboard();
                    board.RepeatBehavior = RepeatBehavior.Forever;
                    board.FillBehavior = FillBehavior.HoldEnd;
                    board.Children.Add(animation);

                    //将图片流与Image进行关联，最后开始执行动画
                    Storyboard.SetTarget(animation, imgGifShow);
                    // Targets Source by property path, so each DiscreteObjectKeyFrame value (a
                    // BitmapFrame) is assigned directly as the image source.
                    Storyboard.SetTargetProperty(animation, new PropertyPath("(Image.Source)"));
                    board.Begin();
                }
            }

        }


        #region 发送敏感词检测请求
        /// <summary>
        /// 上传文件
        /// </summary>
        /// <returns></returns>
        public async Task<bool> UpLoadGameBin(string path)
        {
            // Uploads the file under the shared name bin/Game.bin with the current session id. The
            // boolean result decides whether RunlocalTask goes on to the check.
            bool isOk = await GlobalStaticVar.Files.UploadShareFile(path, "bin/Game.bin", true, GlobalStaticVar.userInfo.SessionId, "", 0);
            return isOk;
        }

        /// <summary>
        /// 请求敏感词检测
        /// </summary>
        /// <returns></returns>
        public async Task<bool> RequestBadWords(string path)
        {

            try
            {
                // Any exception, including ones thrown before the task starts, becomes false, so
                // RunlocalTask only sees success or failure.
                return await HttpRequest(path);
            }
            catch (Exception)
            {

                return false;
            }
            
        }
        #endregion


        /// <summary> 
        /// 从URL获取JSON 
        /// </summary> 
        /// <returns></returns> 
        public Task<bool> HttpRequest(string path)
        {
            // Runs the blocking HttpWebRequest on a thread-pool thread, so the UI thread and the
            // loading animation keep running during the wait of up to two minutes.
            return Task.Run(() =>
            {
                try
                {
                    // The server finds the check by the file's MD5, which is computed again here,
                    // so the file must be the same one that was just uploaded.
                    HttpWebRequest request = WebRequest.Create(WebClass.BASE_SENWORD + "cg-game-check-text/v1/game/check/texts?gameBinMd5=" + Utils.MD5(path)) as HttpWebRequest;
                    request.Method = "GET";
                    request.KeepAlive = true;
                    // 2 * 60 * 1000 = 120000 ms, a two-minute limit for GetResponse.
                    request.Timeout = 2 * 60 * 1000;
                    HttpWebResponse response = request.GetResponse() as HttpWebResponse;
                    Hashtable table = WebClass.jsonToHash(GetJsonByStream(response.GetResponseStream()));
                    // A missing isOk or list key gives a null ToString call, which the catch turns
                    // into false. A reply with isOk other than True still returns true, but adds
                    // no entries.
                    if (table.Count > 0 && table["isOk"].ToString() == "True" && table["list"].ToString().Length > 0)
                    {
                        Setlist(table["list"].ToString());
                        //没有违规内容则更新gameBin
                        if (PublishGame.checkList == null || PublishGame.checkList.Count == 0)
                            GlobalTempVar.Pdata.UserRm.LastGamebinMD5 = NowMd5;
                    }
                    return true;
                }
                catch
                {
                    return false;
                }

            });
        }

        /// <summary>
        /// Turns the reply's JSON array into Localitem objects and adds one labelled DataItem per
        /// finding to PublishGame.checkList. It branches on typeCodeOne: 1 custom UI, 2 float
        /// button, 3 tree, 4 event, 5 project name. Codes arrive as strings and are parsed with
        /// int.Parse. Each item has its own try, so one bad item is dropped without stopping the
        /// rest.
        /// </summary>
        private void Setlist(string str)
        {
            List<Localitem> list = new List<Localitem>();
            // Localitem has no contract attributes, so its public fields map to JSON keys by their
            // exact names, such as typeCodeOne.
            DataContractJsonSerializer serializer = new DataContractJsonSerializer(list.GetType());
            MemoryStream ms = new MemoryStream(Encoding.UTF8.GetBytes(str));
            ms.Position = 0;
            list = (List<Localitem>)serializer.ReadObject(ms);
            foreach (var item in list)
            {
                try
                {
                    // Items with no type code, or with code 107, add no entry.
                    if (item.typeCodeOne == null || item.typeCodeOne.Length <= 0) continue;
                    if (int.Parse(item.typeCodeOne) == 107) continue;
                    if ((int.Parse(item.typeCodeOne) == 1))
                    {

                        //CUI组件
                        //typeCodeTwo==1 自动触发事件
                        //typeCodeTwo==2 初始化事件
                        //typeCodeTwo==3 鼠标交互事件
                        string typeNameOne = "";

                        try
                        {
                            typeNameOne = LangClass.GetResourceByKey("TOOL_GAOJIUI");
                            List<MELSAREL.AvgMaker.DataStructure.CydeZa.CustomUI.CustomUIData> CUIList = GlobalTempVar.Pdata.System.CUIList;
                            // A project without custom UI data skips the item rather than failing.
                            if (CUIList == null) continue;
                            //初始化事件
                            if (int.Parse(item.typeCodeTwo) == 2)
                            {
                                string CUIname = "";
                                // typeIndexOne is 1-based. For "3", the name comes from
                                // CUIList[2], and the label starts "Name(003)". An index out of
                                // range still adds the entry, with an empty name.
                                if ((int.Parse(item.typeIndexOne) - 1 >= 0 && int.Parse(item.typeIndexOne) <= CUIList.Count))
                                    CUIname = CUIList[int.Parse(item.typeIndexOne) - 1].Name;
                                PublishGame.checkList.Add(new DataItem(CUIname + "(" + int.Parse(item.typeIndexOne).ToString("000") + ")" + "_" + LangClass.GetResourceByKey("CUSTOMUI_INITIALEVENTS") + "_" + item.eventName, LangClass.GetResourceByKey("RELEASE_NEIRONGBAOHANMINGANCI"), true, typeNameOne + ((int.Parse(item.typeCodeOne) == 4)?(item.typeIndexTwo):""), int.Parse(item.typeIndexTwo) - 1, 0, 0));
                            }
                            //自动触发
                            if (int.Parse(item.typeCodeTwo) == 1)
                            {
                                string CUIname = "";
                                if ((int.Parse(item.typeIndexOne) - 1 >= 0 && int.Parse(item.typeIndexOne) <= CUIList.Count))
                                    CUIname = CUIList[int.Parse(item.typeIndexOne) - 1].Name;
                                PublishGame.checkList.Add(new DataItem(CUIname + "(" + int.Parse(item.typeIndexOne).ToString("000") + ")" + "_" + LangClass.GetResourceByKey("CUSTOMUI_GENERATINGEVENTS") + "_" + item.eventName, LangClass.GetResourceByKey("RELEASE_NEIRONGBAOHANMINGANCI"), true, typeNameOne + ((int.Parse(item.typeCodeOne) == 4) ? (item.typeIndexTwo) : ""), int.Parse(item.typeIndexTwo) - 1, 0, 0));
                            }
                            //组件事件
                            if (int.Parse(item.typeCodeTwo) == 3)
                            {
                                string CUIname = "";
                                if ((int.Parse(item.typeIndexOne) - 1 >= 0 && int.Parse(item.typeIndexOne) <= CUIList.Count))
                                    CUIname = CUIList[int.Parse(item.typeIndexOne) - 1].Name;
                                // Component click findings also show the component index,
                                // typeIndexTwo, formatted as three digits. They pass
                                // typeIndexThree minus one, plus the raw typeIndexOne and
                                // typeIndexThree, where the other cases pass typeIndexTwo minus
                                // one and zeros.
                                PublishGame.checkList.Add(new DataItem(CUIname + "(" + int.Parse(item.typeIndexOne).ToString("000") + ")" + "_" + LangClass.GetResourceByKey("CUSTOMUI_ZUJIAN") + "(" + int.Parse(item.typeIndexTwo).ToString("000") + ")_" + LangClass.GetResourceByKey("CUSTOMUI_CLICKEVENT") + "_" + item.eventName, LangClass.GetResourceByKey("RELEASE_NEIRONGBAOHANMINGANCI"), true, typeNameOne + ((int.Parse(item.typeCodeOne) == 4) ? (item.typeIndexOne) : ""), int.Parse(item.typeIndexThree) - 1, int.Parse(item.typeIndexOne), int.Parse(item.typeIndexThree)));
                            }
                            // Skips the checks for codes 2 to 5. If an exception occurs in this
                            // block, execution falls through to those checks instead; none of them
                            // match code 1, so the item adds nothing.
                            continue;
                        }
                        catch (Exception)
                        {

                        }
                    }
                    if ((int.Parse(item.typeCodeOne) == 2))
                    {
                        //浮动按钮
                        string fbtnName = "";
                        List<MELSAREL.AvgMaker.DataStructure.CydeZa.FloatButton.FloatButtonData> fbtnList = GlobalTempVar.Pdata.System.FBtnList;
                        if (fbtnList == null) continue;
                        // Uses the same 1-based lookup as the custom UI case. Here the type name
                        // is taken from the item itself rather than from a resource key.
                        if ((int.Parse(item.typeIndexOne) - 1 >= 0 && int.Parse(item.typeIndexOne) <= fbtnList.Count))
                            fbtnName = fbtnList[int.Parse(item.typeIndexOne) - 1].Name;
                        string typeNameOne=item.typeNameOne;
                       
                        PublishGame.checkList.Add(new DataItem(fbtnName + "(" + int.Parse(item.typeIndexOne).ToString("000") + ")" + LangClass.GetResourceByKey("FLOAT_CLICKEVENT") + "_" + item.eventName, LangClass.GetResourceByKey("RELEASE_NEIRONGBAOHANMINGANCI"), true, typeNameOne + ((int.Parse(item.typeCodeOne) == 4) ? (item.typeIndexOne) : ""),int.Parse(item.typeIndexTwo) - 1,0,0));
                        continue;
                    }

                    if ((int.Parse(item.typeCodeOne) == 3))
                    {
                        //title 回退
                        var tnode = StoryTreeControl.GetAllMapNodeList().Where(t => t.Id == (int.Parse(item.typeIndexOne))).FirstOrDefault();
                        string typeNameOne = LangClass.GetResourceByKey("TREE_JVQINGMINGCHENG");
                        // For code 3 the ternary holds, so typeIndexOne is appended to the tree
                        // resource name.
                        PublishGame.checkList.Add(new DataItem(typeNameOne, LangClass.GetResourceByKey("RELEASE_NEIRONGBAOHANMINGANCI"), true, LangClass.GetResourceByKey("RELEASE_JUQINGSHU")+((int.Parse(item.typeCodeOne) == 3) ? (item.typeIndexOne) : ""), 0, 0, 0));
                    }
                    if ((int.Parse(item.typeCodeOne) == 4))
                    {
                        //title 事件命名 
                        string eventName = "";
                        // Each event code selects the label's resource key. For 221 and 100, a
                        // non-null typeNameThree selects a different key. Other codes keep an
                        // empty label but still add an entry; 107 adds none.
                        if (item.eventCode == "221")
                        {
                            if (item.typeNameThree != null)
                            {
                                eventName = LangClass.GetResourceByKey("DIALOG_QIPAORENWUMINGC");
                            }
                            else
                            {
                                eventName = LangClass.GetResourceByKey("BUBBLE_QPAO");
                            }
                        }
                        if (item.eventCode == "101")
                        {
                            eventName = LangClass.GetResourceByKey("BUBBLE_WENZIXUANXIANG");
                        }
                        if (item.eventCode == "1010" || item.eventCode == "1011")
                        {
                            eventName = LangClass.GetResourceByKey("BUBBLE_WENZIXUANXIANG");
                        }
                        if (item.eventCode == "215")
                        {
                            eventName = LangClass.GetResourceByKey("COMMON_STRING"); 
                        }
                        if (item.eventCode == "100")
                        {
                            if (item.typeNameThree != null)
                            {
                                eventName = LangClass.GetResourceByKey("DIALOG_XIANSHIWENBENXINMG");
                            }
                            else
                            {
                                eventName = LangClass.GetResourceByKey("BUBBLE_XIANSHIWENBEN");
                            }
                        }
                        if (item.eventCode == "107")
                        {
                            continue;
                        }
                       
                        string typeNameOne =  LangClass.GetResourceByKey("RELEASE_JUQINGSHU");
                        // The entry's position is typeIndexTwo converted to zero-based by
                        // subtracting one; "1" becomes 0.
                        PublishGame.checkList.Add(new DataItem(eventName, LangClass.GetResourceByKey("RELEASE_NEIRONGBAOHANMINGANCI"), true, typeNameOne+((int.Parse(item.typeCodeOne) == 4) ? (item.typeIndexOne) : ""), int.Parse(item.typeIndexTwo) - 1, 0, 0));
                    }
                    if ((int.Parse(item.typeCodeOne) == 5))
                    {
                        //title 工程命名 
                        
                        PublishGame.checkList.Add(new DataItem(LangClass.GetResourceByKey("DIALOG_GONGCHENGMINGCHENG") , LangClass.GetResourceByKey("RELEASE_NEIRONGBAOHANMINGANCI"), true, LangClass.GetResourceByKey("DIALOG_GONGCHENGMINGCHENG") +((int.Parse(item.typeCodeOne) == 3) ? (item.typeIndexOne) : ""), 0, 0, 0));
                    }


                }

                catch (Exception)
                {

                }
            }
            list.OrderBy(o => o.typeIndexOne);

        }




        #region 辅助方法


        /// <summary>
        /// 从Stream 获取json
        /// </summary>
        /// <param name="conntectStream">The conntect stream.</param>
        /// <returns></returns>
        private static string GetJsonByStream(Stream conntectStream)
        {
            // Reads the stream to its end in 128-byte chunks and builds a new array each time to
            // append them. A 300-byte body arrives as 128, 128 and 44 bytes, and the array grows
            // 128, 256, 300. Both branches append exactly length bytes, so short reads before the
            // end are kept too.
            string Json;
            byte[] buffer = new byte[128];
            byte[] r_buffer = new byte[0];
            byte[] temp = new byte[0];
            byte[] all_buffer = new byte[0];
            while (true)
            {
                int length = conntectStream.Read(buffer, 0, buffer.Length);
                if (length == 0)
                {
                    break;
                }
                if (length == buffer.Length)
                {
                    temp = all_buffer;
                    all_buffer = new byte[all_buffer.Length + length];
                    Array.Copy(temp, 0, all_buffer, 0, temp.Length);
                    Array.Copy(buffer, 0, all_buffer, temp.Length, length);
                }
                else
                {
                    r_buffer = new byte[length];
                    Array.Copy(buffer, 0, r_buffer, 0, length);
                    temp = all_buffer;
                    all_buffer = new byte[all_buffer.Length + length];
                    Array.Copy(temp, 0, all_buffer, 0, temp.Length);
                    Array.Copy(r_buffer, 0, all_buffer, temp.Length, length);
                }
            }
            // An empty body gives string.Empty and not a decode of zero bytes.
            if (all_buffer.Length != 0)
            {
                Json = System.Text.Encoding.UTF8.GetString(all_buffer);

            }
            else
            {
                Json = string.Empty;
            }
            return Json;

        }
        #endregion

    }

    /// <summary>
    /// One finding from the check reply. Every field is a string with a default, so keys missing
    /// from the JSON keep "0" or "". A typeCodeTwo left as "" makes int.Parse throw when an item
    /// with code 1 is processed.
    /// </summary>
    public class Localitem
    {
            
        public string typeCodeOne = "0";
        public string typeNameOne = "";
        public string typeIndexOne = "0";

        public string typeCodeTwo = "";
        public string typeNameTwo = "";
        public string typeIndexTwo = "0";
        public string typeCodeThree = "0";
        public string typeNameThree = "";
        public string typeIndexThree = "0";
        public string eventCode = "0";
        public string eventName = "";
        //文本框内容
        public string textContent = "";

    }

}
