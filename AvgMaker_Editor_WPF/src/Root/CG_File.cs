using MELSAREL.AvgMaker.DataStructure;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Media;

namespace AvgMaker_Editor_WPF.Root
{
    /// <summary>
    /// 图片显示配置项
    /// </summary>
    [Serializable]
    public class P_Item
    {
        /// <summary>
        /// 当前滤镜的脚本
        /// </summary>
        public string easyCombinPar = "";
        /// <summary>
        /// 文件名
        /// </summary>
        public String file_name;
        /// <summary>
        /// X坐标
        /// </summary>
        public int x;
        /// <summary>
        /// Y坐标
        /// </summary>
        public int y;
        /// <summary>
        /// 透明度
        /// </summary>
        public int opacity;
        /// <summary>
        /// 是否镜像
        /// </summary>
        public bool mirror;
        /// <summary>
        /// 是否让图片出现
        /// </summary>
        public bool fade;
        /// <summary>
        /// 横向缩放
        /// </summary>
        public int zoomx;
        /// <summary>
        /// 纵向缩放
        /// </summary>
        public int zoomy;

        /// <summary>
        /// 震动渐隐渐现是 透明度的计算
        /// </summary>
        public static double ShockOpaScale = 0.8;
        /// <summary>
        /// 震动渐隐渐现是 规模的计算
        /// </summary>
        public static double ShockScale = 1.15;


        /// <summary>
        /// 写着true canvas就用这个对象配置数据
        /// </summary>
        public bool isUse;


        /// <summary>
        /// 构建一个P_Item
        /// </summary>
        public P_Item()
        {
            file_name = "";

            x = 0;
            y = 0;
            // Zoom is in percent, so 100 means unscaled, and 255 opacity means fully opaque;
            // easyCombinPar stays empty until a script is assigned.
            zoomx = 100;
            zoomy = 100;
            opacity = 255;
            mirror = false;
            fade = true;
        }

        /// <summary>
        /// 构建一个P_Item
        /// </summary>
        /// <param name="n">文件名</param>
        /// <param name="x">坐标X</param>
        /// <param name="y">坐标Y</param>
        /// <param name="zx">缩放X</param>
        /// <param name="zy">缩放Y</param>
        /// <param name="op">透明度</param>
        /// <param name="m">是否翻转</param>
        /// <param name="f">是否淡入淡出</param>
        /// <param name="par">滤镜脚本</param>
        public P_Item(string n, int x, int y, int zx, int zy, int op, bool m, bool f, string par)
        {
            // Values are stored as given, with no range check on zoom or opacity, and par may be
            // null, which the script setters treat like an empty script.
            file_name = n;

            this.x = x;
            this.y = y;
            zoomx = zx;
            zoomy = zy;
            opacity = op;
            mirror = m;
            fade = f;
            easyCombinPar = par;
        }

        /// <summary>
        /// 比较素材是否有变动
        /// </summary>
        /// <param name="p1">节点1</param>
        /// <param name="p2">节点2</param>
        /// <returns>0=参数为空或均无素材，1=非名称改变，2=素材改变，3=相等</returns>
        public static int isP_item(P_Item p1, P_Item p2)
        {
            // A null on either side gives 0, the same code as two items with no asset.
            if (p1 == null || p2 == null)
                return 0;
            // Any difference in file name returns 2 before the empty check below, so one empty
            // name against a set one counts as a changed asset.
            if (p1.file_name != p2.file_name)
                return 2;
            // Reached only when both names are equal, so this means both items carry no asset.
            if (p1.file_name == "" && p2.file_name == "")
                return 0;
            // fade and easyCombinPar play no part in the comparison; items differing only in those
            // still return 3.
            if (p1.x != p2.x || p1.y != p2.y || p1.zoomx != p2.zoomx || p1.zoomy != p2.zoomy || p1.mirror != p2.mirror || p1.opacity != p2.opacity)
                return 1;

            return 3;
        }

        /// <summary>
        /// 3 - 更新透明度 (需检查当前是否翻转中)
        /// </summary>
        public void SetOpacity()
        {
            if (!string.IsNullOrEmpty(easyCombinPar))
            {
                string[] a = easyCombinPar.Split(',');

                if (a != null && a.Length >= 14)
                {

                    // Writes opacity into field 11 and mirroring into field 13 of the comma list;
                    // mirrored stores "0", unmirrored "1". Scripts with fewer than 14 fields are
                    // left untouched.
                    a[11] = opacity.ToString();
                    a[13] = mirror ? "0" : "1";

                    easyCombinPar = string.Join(",", a);
                }
            }
        }

        /// <summary>
        /// 3 - 更新XY座标
        /// </summary>
        public void SetXYLocation(int tempX, int tempY)
        {
            if (!string.IsNullOrEmpty(easyCombinPar))
            {
                string[] a = easyCombinPar.Split(',');

                if (a != null && a.Length >= 14)
                {

                    // Fields 7 and 8 of the filter script hold X and Y. The script and the x, y
                    // fields change together, so when the script is empty or shorter than 14
                    // fields x and y keep their old values too.
                    a[7] = tempX.ToString();
                    a[8] = tempY.ToString();

                    x = tempX;
                    y = tempY;

                    easyCombinPar = string.Join(",", a);
                }
            }
        }
    }

    /// <summary>
    /// 事件MAP标签
    /// </summary>
    [Serializable]
    public class EventTab
    {
        /// <summary>
        /// 指示灯标识
        /// </summary>
        public bool IsColor;
        /// <summary>
        /// 绘制灯时候的色调
        /// </summary>
        private System.Drawing.Color BorderColor = System.Drawing.Color.Orange;
        /// <summary>
        /// 显示的文字
        /// </summary>
        public string Text;
        /// <summary>
        /// 鼠标标识
        /// </summary>
        public bool IsSelect;
        public int X;
        public int Y;
        /// <summary>
        /// 与事件节点绑定
        /// </summary>
        public EventBase eventC;
        /// <summary>
        /// 标签
        /// </summary>
        /// <param name="text">显示的文字</param>
        public EventTab(string text, EventBase em)
        {
            //闪烁
            IsColor = text.StartsWith("闪烁:", StringComparison.Ordinal) || text.StartsWith("色调:", StringComparison.Ordinal);
            // IsColor is true only for text that begins exactly with one of the two prefixes,
            // compared ordinally. A null text throws here before anything is stored.
            Text = text;
            IsSelect = false;
            eventC = em;
        }
        /// <summary>
        /// 标签
        /// </summary>
        public EventTab()
        {
            // This constructor leaves Text null and IsColor false.
            eventC = null;
        }
        /// <summary>
        /// 设置XY并不是移动位置
        /// </summary>
        /// <param name="x">X</param>
        /// <param name="y">Y</param>
        public void setXY(int x, int y)
        {
            // Only the stored coordinates change; nothing is redrawn.
            X = x;
            Y = y;
        }
        /// <summary>
        /// 获得长宽
        /// </summary>
        /// <param name="g">调用组件的画布</param>
        /// <returns>返回长宽</returns>
        public System.Windows.Size GetSize(DrawingContext g)
        {
            // Always returns an empty size, whatever the canvas.
            return new System.Windows.Size();
        }

        /// <summary>
        /// 绘制到画布上
        /// </summary>
        /// <param name="g"></param>
        public void Draw(DrawingContext g)
        {

        }
        /// <summary>
        /// 重载以后这里是鼠标可用表示
        /// </summary>
        public void isMouse()
        {
        }
        /// <summary>
        /// 当拖放图标的时候，高亮这个窗体
        /// </summary>
        public void dragEnter()
        {
        }
        public void dragDrop()
        {
            //拖动内容到自己的窗体
        }
    }


    /// <summary>
    /// 事件编辑器中需要使用的静态方法集中于此
    /// </summary>
    public class EventOldClass
    {
        /// <summary>
        /// 脚本文件开始注释
        /// </summary>
        public const String NOTE_START = "ORG-E-T | ";
        /// <summary>
        /// 脚本新版常规开始
        /// </summary>
        public const String TE_START = "ORG-N-T";
        /// <summary>
        /// 深度序列
        /// </summary>
        static List<int> eiffDeep = new List<int>();
        /// <summary>
        /// 内部图层，没加谨慎操作
        /// </summary>
        static int ZIndex = -1;
        /// <summary>
        /// 指示当前判定可用指令
        /// </summary>
        static Boolean canNext;
        /// <summary>
        /// 判断是否可用
        /// </summary>
        static Boolean canNextEiff;
        /// <summary>
        /// 是否使用选项选择
        /// </summary>
        static Boolean inSelect;
        /// <summary>
        /// 标识选项预设
        /// </summary>
        static Hashtable onInSelect = new Hashtable();

        /// <summary>
        /// 为脚本生成加入缓存
        /// </summary>
        /// <returns>返回缓存对象</returns>
        public static Hashtable setListHash() { return new Hashtable(); }
    }


}
