/*
 * Builds bitmap-font atlases for the project. Every character that the game text can show is
 * gathered from the project data and measured with the chosen font. Each one is then drawn into a
 * fixed-size cell on one or more PNG sheets of at most 1024×1024 pixels, next to a binary .xfi
 * index and a .list file that names the font. MakerBitmapFont is the entry point: it empties the
 * Font folder, fills TEXT_HASH through FONT_BITMAP_ADD_TEXT, lays out the sheets in
 * MAKER_BITMAP_FONT, then calls MakerBitmapFont_SaveLoad. That method repeats the same pipeline
 * for the save/load font, using its own static table and maximums, and only when that font differs
 * from the main one. All state lives in static fields, so one run must finish before another
 * starts.
 */
using MELSAREL.AvgMaker.CommonUI.Root;
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.DataStructure.EventClass;
using MELSAREL.AvgMaker.DataStructure.GlobalObject;
using MELSAREL.AvgMaker.DataStructure.CydeZa;
using MELSAREL.AvgMaker.DataStructure.CydeZa.CustomUI;
using MELSAREL.AvgMaker.DataStructure.CydeZa.FloatButton;
using MELSAREL.AvgMaker.DataStructure.CydeZa.GameSystemData;
using MELSAREL.AvgMaker.DataStructure.Root;
using BrineLin;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Diagnostics;
using System.IO;
using System.Text;
using CGData = MELSAREL.AvgMaker.DataStructure.CydeZa.GameSystemData.CGData;
using BGMData = MELSAREL.AvgMaker.DataStructure.CydeZa.GameSystemData.BGMData;

namespace AvgMaker_Editor_WPF.Root
{
    /// <summary>
    /// 位图字体处理
    /// </summary>
    public static class BitmapFontClass
    {
        /// <summary>
        /// Built from the project's font name and size in MakerBitmapFont and used both to measure
        /// characters and to draw them, so it must be set before FONT_BITMAP_ADD_TEXT runs.
        /// </summary>
        static Font BITMAP_FONT;

        static Stopwatch watch = new Stopwatch();

        /// <summary>
        /// 图像的最大宽度
        /// </summary>
        static int FONT_MAX_W = 1024;
        /// <summary>
        /// 图像的最大高度
        /// </summary>
        static int FONT_MAX_H = 1024;

        /// <summary>
        /// 最大字符宽度
        /// </summary>
        static int MAX_FONT_W = 0;
        /// <summary>
        /// 最大字符高度
        /// </summary>
        static int MAX_FONT_H = 0;

        /// <summary>
        /// Maps each distinct character, held as a one-character string, to its measured {width,
        /// height}. MAKER_BITMAP_FONT walks these keys to assign cells, and each index record
        /// stores its cell number next to the key.
        /// </summary>
        static Dictionary<string, int[]> TEXT_HASH = new Dictionary<string, int[]>();

        /// <summary>
        /// 缓存包含字体的文字
        /// </summary>
        static Dictionary<string, int[]> TEXT_HASH_CACHE = new Dictionary<string, int[]>();

        /// <summary>
        /// 生成位图字体
        /// </summary>
        public static void MakerBitmapFont()
        {
            // Starts from an empty Font folder, so sheets left by an earlier font name or size,
            // which have different file names, do not remain beside the new ones.
            deleteFontFiles();

            // The table and the widest-character value are reset, so cell width comes from this
            // run's characters.
            TEXT_HASH.Clear();

            MAX_FONT_W = 0;

            // A throwaway 10×10 bitmap only supplies a Graphics for measuring; nothing is drawn on
            // it, and g is disposed near the end of the method.
            Graphics g = Graphics.FromImage(new Bitmap(10, 10));

            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
            // These are the same smoothing and antialias settings that MAKER_BITMAP_FONT uses when
            // it draws the glyphs.
            g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;

            //计算所有字体大小（生成字符content）

            BITMAP_FONT = Font.FromLogFont(new LogFont(
                GlobalTempVar.Pdata.System.FontName, GlobalTempVar.Pdata.System.FontSize));

            //基础字符
            FONT_BITMAP_ADD_TEXT(g, "0123456789abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ!@#$%^&*()-_=+/□: ");
            //作者名称
            FONT_BITMAP_ADD_TEXT(g, GlobalTempVar.Pdata.System.AuthorWords);
            //对话框文字
            foreach (MapInfo map in GlobalTempVar.Pdata.Story_tree.List)
            {
                //地图名称
                FONT_BITMAP_ADD_TEXT(g, map.Name);
                // Every event of every map is scanned; only the event codes tested below add text,
                // and all other events are passed over.
                foreach (EventBase even in map.List)
                {
                    //对话框文字/人物名称
                    if (even.Code == EventID.对话框)
                    {
                        // The cast expects every event with the dialog code to be an EventText;
                        // both the speaker name and the spoken line are collected.
                        EventText evente = even as EventText;
                        FONT_BITMAP_ADD_TEXT(g, evente.RoleName);
                        FONT_BITMAP_ADD_TEXT(g, evente.Content);
                    }

                    //弹框类型选项
                    if (even.Code == EventID.发送气泡框事件)
                    {
                        // Bubble events always add their name; their message text is added only
                        // when MessageType is 1.
                        EventSendAirBubble eventb = even as EventSendAirBubble;
                        //角色名称
                        FONT_BITMAP_ADD_TEXT(g, eventb.Name);
                        //弹框文字
                        if (eventb.MessageType == 1)
                        {
                            FONT_BITMAP_ADD_TEXT(g, eventb.MessageConten);
                        }
                    }
                    //选项类型选项
                    else if (even.Code == EventID.文本选项 || even.Code == EventID.文字选项无变量 || even.Code == EventID.文字选项无变量2)
                    {
                        // Each of the three choice codes keeps its option list on a different
                        // event class, so the list is picked by code before its strings are added.
                        List<string> conten_list = new List<string>();
                        //选项文字
                        if (even.Code == EventID.文本选项)
                        {
                            conten_list = (even as EventTextDif).TextDifChoice;
                        }
                        else if (even.Code == EventID.文字选项无变量)
                        {
                            conten_list = (even as EventTextDifEx).ChoiceText;
                        }
                        else if (even.Code == EventID.文字选项无变量2)
                        {
                            conten_list = (even as EventTextDifEx2).ChoiceText;
                        }
                        foreach (string content in conten_list)
                        {
                            FONT_BITMAP_ADD_TEXT(g, content);
                        }
                    }
                    //字符串变量生成
                    else if (even.Code == EventID.字符串变量)
                    {
                        // String-variable events add their content; the same check is repeated
                        // below for custom UI and floating-button event lists.
                        FONT_BITMAP_ADD_TEXT(g, (even as EventString).Content);
                    }
                }
            }
            //图库
            foreach (CGData.CGItem cg in GlobalTempVar.Pdata.System.CG.CGs)
            {
                // Gallery entries add both their description and their name, as BGM entries do
                // below.
                FONT_BITMAP_ADD_TEXT(g, cg.Message);
                FONT_BITMAP_ADD_TEXT(g, cg.Name);
            }
            //背景音乐
            foreach (BGMData.BGMItem b in GlobalTempVar.Pdata.System.BGM.BGMs)
            {
                FONT_BITMAP_ADD_TEXT(g, b.Message);
                FONT_BITMAP_ADD_TEXT(g, b.Name);
            }

            //BGM无名称
            FONT_BITMAP_ADD_TEXT(g, GlobalTempVar.Pdata.System.BGM.NoName);

            //自定义UI
            foreach (CustomUIData custom in GlobalTempVar.Pdata.System.CUIList)
            {
                //加载事件
                foreach (EventBase eb in custom.LoadEvent)
                {
                    //字符串变量生成
                    if (eb.Code == EventID.字符串变量)
                    {
                        FONT_BITMAP_ADD_TEXT(g, (eb as EventString).Content);
                    }
                }

                // A missing close-event list is replaced with an empty one on the project data
                // itself, so the loop below never meets null and the replacement stays in the
                // data.
                if (custom.AfterEvent == null)
                    custom.AfterEvent = new List<EventBase>();

                //关闭事件
                foreach (EventBase eb in custom.AfterEvent)
                {
                    //字符串变量生成
                    if (eb.Code == EventID.字符串变量)
                    {
                        FONT_BITMAP_ADD_TEXT(g, (eb as EventString).Content);
                    }
                }
                //控件触发事件
                foreach (CustomUIItem item in custom.ControlList)
                {
                    // Events attached to each control of a custom UI are checked as well, but only
                    // string-variable events add text.
                    foreach (EventBase eb in item.EventList)
                    {
                        //字符串变量生成
                        if (eb.Code == EventID.字符串变量)
                        {
                            FONT_BITMAP_ADD_TEXT(g, (eb as EventString).Content);
                        }
                    }
                }
            }
            //浮动按钮事件
            foreach (FloatButtonData fbd in GlobalTempVar.Pdata.System.FBtnList)
            {
                foreach (EventBase eb in fbd.EventList)
                {
                    //字符串变量生成
                    if (eb.Code == EventID.字符串变量)
                    {
                        FONT_BITMAP_ADD_TEXT(g, (eb as EventString).Content);
                    }
                }
            }

            // Runs only after every source has been added, because the cell size comes from the
            // largest width and height gathered in TEXT_HASH.
            MAKER_BITMAP_FONT(GlobalTempVar.ProjectPath + "\\Font\\");

            // font.list holds the int 1, the font name and the font size, written through
            // DataWritter into the Font folder.
            List<Byte> list = new List<byte>();
            DataWritter.WriteInt(list, 1);
            DataWritter.WriteString(list, GlobalTempVar.Pdata.System.FontName);
            DataWritter.WriteInt(list, GlobalTempVar.Pdata.System.FontSize);
            DataWritter.WriteFile(DataWritter.ListToByte(list), GlobalTempVar.ProjectPath + "\\Font\\font.list");

            g.Dispose();
            // The save/load font is generated last, into the same Font folder that was emptied at
            // the start of this method, so its files sit beside the main font's.
            MakerBitmapFont_SaveLoad();
        }

        /// <summary>
        /// Creates the Font folder when it is absent and deletes every file directly inside it;
        /// subfolders are not touched.
        /// </summary>
        public static void deleteFontFiles()
        {
            if (Directory.Exists(GlobalTempVar.ProjectPath + "\\Font") == false)
            {
                Directory.CreateDirectory(GlobalTempVar.ProjectPath + "\\Font");
            }
            foreach (string file in Directory.GetFiles(GlobalTempVar.ProjectPath + "\\Font"))
            {
                File.Delete(file);
            }
        }

        /// <summary>
        /// Empties only TEXT_HASH_CACHE; TEXT_HASH and the save/load table keep their contents.
        /// </summary>
        public static void ClearCache()
        {
            TEXT_HASH_CACHE.Clear();
        }

        /// <summary>
        /// Adds each new character of text to TEXT_HASH with its measured size and raises
        /// MAX_FONT_W and MAX_FONT_H when needed; a repeated character is skipped after its first
        /// time. text must not be null, since it is split with ToCharArray.
        /// </summary>
        static void FONT_BITMAP_ADD_TEXT(Graphics g, String text)
        {
            foreach (char c in text.ToCharArray())
            {
                // Each UTF-16 char becomes a one-character string key; carriage returns and line
                // feeds are skipped, so they never get a cell.
                String key = Encoding.UTF8.GetString(Encoding.UTF8.GetBytes(c + ""));

                //过滤回车
                if (key == "\r" || key == "\n")
                    continue;

                //如不包含hash
                if (TEXT_HASH.ContainsKey(key) == false)
                {
                    Size s = GetTextSize(g, key, BITMAP_FONT);
                    // A zero width or height falls back to the font size: with size 24, a
                    // character measured as 0×30 is stored as 24×30.
                    if (s.Width == 0)
                    {
                        s.Width = GlobalTempVar.Pdata.System.FontSize;
                    }
                    if (s.Height == 0)
                    {
                        s.Height = GlobalTempVar.Pdata.System.FontSize;
                    }
                    TEXT_HASH[key] = new int[] { s.Width, s.Height };

                    //更新字符画大小
                    if (s.Width > MAX_FONT_W)
                    {
                        // The maximums become the uniform cell size on every sheet, so one wide or
                        // tall character enlarges every cell.
                        MAX_FONT_W = s.Width;
                    }
                    if (s.Height > MAX_FONT_H)
                    {
                        MAX_FONT_H = s.Height;
                    }
                }
            }
        }

        /// <summary>
        /// Lays out TEXT_HASH in a grid of MAX_FONT_W×MAX_FONT_H cells, saves the filled sheets as
        /// PNG files and writes the .xfi index: a header of five ints, then one record per
        /// character.
        /// </summary>
        static void MAKER_BITMAP_FONT(string path)
        {
            // Columns and rows per sheet: with MAX_FONT_W 30 and MAX_FONT_H 32, 1024/30 = 34
            // columns and 1024/32 = 32 rows, so one sheet holds up to 1088 characters.
            int FONT_NW = FONT_MAX_W / MAX_FONT_W;
            int FONT_NH = FONT_MAX_H / MAX_FONT_H;

            //计数器
            Bitmap font = null;
            // count is the running cell number across all sheets, x and y are the column and row
            // on the current sheet, and font_num is the 1-based number of the current sheet, used
            // in its file name.
            int count = 0;
            int x = 0;
            int y = 0;
            int font_num = 0;

            List<byte> list = new List<byte>();

            //写入全局参数
            DataWritter.WriteInt(list, FONT_NH);
            // The header order is rows, columns, cell width, cell height and character count; a
            // reader must take them in this order.
            DataWritter.WriteInt(list, FONT_NW);
            DataWritter.WriteInt(list, MAX_FONT_W);
            DataWritter.WriteInt(list, MAX_FONT_H);
            DataWritter.WriteInt(list, TEXT_HASH.Count);

            int size = 0; ;

            //写入索引
            foreach (string key in TEXT_HASH.Keys)
            {
                try
                {
                    //对第一张图像初始化
                    if (font == null)
                    {
                        // A new sheet is only as tall as the remaining characters need, capped at
                        // FONT_NH rows: with 100 left and 34 columns, (100+33)/34 = 3 rows, giving
                        // a 1020×96 sheet.
                        int ss = (TEXT_HASH.Count - count + FONT_NW - 1) / FONT_NW;
                        int nh = ss > FONT_NH ? FONT_NH : ss;
                        font = new Bitmap(FONT_NW * MAX_FONT_W, nh * MAX_FONT_H);
                        x = y = 0;
                        font_num++;
                    }

                    //定位矩阵
                    Graphics g = Graphics.FromImage(font);
                    g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                    g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
                    // The cell's top-left pixel on the current sheet is the column and row times
                    // the cell size.
                    int MatrixX = (x) * MAX_FONT_W;
                    int MatrixY = (y) * MAX_FONT_H;

                    //计算文字坐标
                    String k = key;
                    // Each glyph is first drawn on its own cell-sized bitmap, so anything that
                    // spills past the cell is clipped before the bitmap is copied into the sheet.
                    Bitmap bitmap = new Bitmap(MAX_FONT_W, MAX_FONT_H);
                    Graphics tg = Graphics.FromImage(bitmap);
                    tg.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                    tg.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
                    // The glyph is shifted left by GetPading, for example -5 for a 30-pixel cell;
                    // an offset that would push it wholly out of the cell is set to 0.
                    int pading = -GetPading();

                    if (pading >= MAX_FONT_W || pading + MAX_FONT_W <= 0)
                        pading = 0;

                    //绘制文字
                    if (string.IsNullOrEmpty(k))
                        k = "NULL";

                    // The same text is drawn twice, first in solid black and then in black at
                    // alpha 180, which stacks the antialiased edges so the glyph outlines come out
                    // darker and more opaque.
                    tg.DrawString(k, BITMAP_FONT, new SolidBrush(Color.Black), pading, 0);
                    tg.DrawString(k, BITMAP_FONT, new SolidBrush(Color.FromArgb(180, Color.Black)), pading, 0f);

                    tg.Dispose();

                    //绘制矩阵
                    g.DrawImage(bitmap, MatrixX, MatrixY, MAX_FONT_W, MAX_FONT_H);
                    bitmap.Dispose();

                    //清空getsize
                    size = 0;

                    //写入索引坐标y轴的x轴（索引序列）
                    size += DataWritter.WriteInt(list, count);
                    // After the cell number, a record holds the character's own measured width and
                    // height and then the character itself. size sums what these four writes
                    // return, and the catch passes that sum to DeleteData.
                    size += DataWritter.WriteInt(list, TEXT_HASH[key][0]);
                    size += DataWritter.WriteInt(list, TEXT_HASH[key][1]);
                    size += DataWritter.WriteUString(list, key);

                    //位图矩阵向右下角定位
                    count++;
                    // Cells fill left to right, then top to bottom. When the last row is full, the
                    // sheet is saved as FontName$FontSize$font_num.png and released, and the next
                    // character opens a new sheet. Cell number count therefore lies on sheet
                    // count/(FONT_NW*FONT_NH)+1.
                    x++;
                    if (x >= FONT_NW)
                    {
                        x = 0;
                        y++;
                        if (y >= FONT_NH)
                        {
                            //保存位图
                            SaveImagePng(font, GlobalTempVar.ProjectPath + "\\Font\\" + GlobalTempVar.Pdata.System.FontName + "$" + GlobalTempVar.Pdata.System.FontSize + "$" + font_num + ".png");
                            font.Dispose();
                            font = null;
                            continue;
                        }
                    }
                }
                catch (Exception ex)
                {
                    //触发异常则撤销本次写入
                    DataWritter.DeleteData(list, size);
                    // A failing character is logged and skipped; x, y and count were not advanced,
                    // so the next character takes its cell.
                    LogClass.RuningLog(@"BitmapFontClass-MAKER_BITMAP_FONT-foreach出现异常，详细信息：" + ex.Message + "\r\n堆栈信息：" + ex.StackTrace);
                    continue;
                }
            }

            //保存最后位图
            if (font != null)
            {
                // The partly filled last sheet is saved here. A sheet whose last row filled
                // exactly was already saved in the loop, which left font null.
                SaveImagePng(font, GlobalTempVar.ProjectPath + "\\Font\\" + GlobalTempVar.Pdata.System.FontName + "$" + GlobalTempVar.Pdata.System.FontSize + "$" + font_num + ".png");
                font.Dispose();
            }

            //保存字库
            DataWritter.WriteFile(DataWritter.ListToByte(list),
                GlobalTempVar.ProjectPath + "\\Font\\" + GlobalTempVar.Pdata.System.FontName + "$" + GlobalTempVar.Pdata.System.FontSize + ".xfi");
        }

        /// <summary>
        /// TextRenderer measures with GDI, and NoPadding leaves out the side padding it otherwise
        /// adds, so the stored sizes fit the glyph more closely.
        /// </summary>
        public static Size GetTextSize(Graphics g, string msg, Font font)
        {
            return System.Windows.Forms.TextRenderer.MeasureText(g, msg, font, new Size(0, 0), System.Windows.Forms.TextFormatFlags.NoPadding);
        }

        static int GetPading()
        {
            // With MAX_FONT_W 30: 30/10 = 3, plus ceil(30/20) = 2, rounded, gives 5, so the offset
            // grows with the widest character.
            return (int)Math.Round((double)(MAX_FONT_W / 10d) + Math.Ceiling((double)MAX_FONT_W / 20d));
        }

        public static bool SaveImagePng(Image image, string path)
        {
            // Any exception from Image.Save is caught and reported as a false return instead of
            // being thrown.
            try
            {
                image.Save(path, ImageFormat.Png);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 存读内容专用字体
        /// </summary>
        static readonly Dictionary<string, int[]> CunDang_HASH = new Dictionary<string, int[]>();
        /// <summary>
        /// Save/load counterparts of BITMAP_FONT, MAX_FONT_W and MAX_FONT_H, kept apart so this run
        /// does not change the main font's values.
        /// </summary>
        static Font BITMAP_FONT_SaveLoad;
        static int MAX_FONT_W_SaveLoad = 0;
        static int MAX_FONT_H_SaveLoad = 0;


        /// <summary>
        /// Builds a second atlas for save/load text with its own font. It follows the same collect,
        /// measure and lay-out steps as MakerBitmapFont, but only for the base characters and map
        /// names.
        /// </summary>
        public static void MakerBitmapFont_SaveLoad()
        {
            // A null name or a zero size falls back to the main font, and the result is written
            // back into the project data.
            GlobalTempVar.Pdata.System.Sldata.CundangFontName = GlobalTempVar.Pdata.System.Sldata.CundangFontName == null ? GlobalTempVar.Pdata.System.FontName : GlobalTempVar.Pdata.System.Sldata.CundangFontName;
            GlobalTempVar.Pdata.System.Sldata.CundangFontSize = GlobalTempVar.Pdata.System.Sldata.CundangFontSize == 0 ? GlobalTempVar.Pdata.System.FontSize : GlobalTempVar.Pdata.System.Sldata.CundangFontSize;

            // When the save/load font equals the main font, nothing is generated, so no
            // saveload.list and no separate sheets are written.
            if (GlobalTempVar.Pdata.System.Sldata.CundangFontName.Equals(GlobalTempVar.Pdata.System.FontName) && GlobalTempVar.Pdata.System.Sldata.CundangFontSize == GlobalTempVar.Pdata.System.FontSize)
            {
                return;
            }
            CunDang_HASH.Clear();

            MAX_FONT_W_SaveLoad = 0;

            // A separate measuring Graphics is made here, set up like the main one, and disposed
            // at the end of this method.
            Graphics g = Graphics.FromImage(new Bitmap(10, 10));
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
            g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
            BITMAP_FONT_SaveLoad = Font.FromLogFont(new LogFont(GlobalTempVar.Pdata.System.Sldata.CundangFontName, GlobalTempVar.Pdata.System.Sldata.CundangFontSize));
            // Only the base character set and map names are collected, so the save/load sheets
            // cover just these characters.
            FONT_BITMAP_ADD_TEXT_SaveLoad(g, "0123456789abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ!@#$%^&*()-_=+/□: ");
            foreach (MapInfo map in GlobalTempVar.Pdata.Story_tree.List)
            {
                //地图名称
                FONT_BITMAP_ADD_TEXT_SaveLoad(g, map.Name);
            }
            MAKER_BITMAP_FONT_SaveLoad();

            List<Byte> list = new List<byte>();
            // saveload.list has the same layout as font.list: the int 1, the font name, then the
            // size.
            DataWritter.WriteInt(list, 1);
            DataWritter.WriteString(list, GlobalTempVar.Pdata.System.Sldata.CundangFontName);
            DataWritter.WriteInt(list, GlobalTempVar.Pdata.System.Sldata.CundangFontSize);
            DataWritter.WriteFile(DataWritter.ListToByte(list), GlobalTempVar.ProjectPath + "\\Font\\saveload.list");

            g.Dispose();

        }

        /// <summary>
        /// 存读字体添加文字
        /// </summary>
        static void FONT_BITMAP_ADD_TEXT_SaveLoad(Graphics g, string text)
        {
            // The same filtering, zero-size fallback and maximum tracking as FONT_BITMAP_ADD_TEXT,
            // applied to CunDang_HASH with the save/load font size.
            foreach (char c in text.ToCharArray())
            {
                string key = Encoding.UTF8.GetString(Encoding.UTF8.GetBytes(c + ""));

                //过滤回车
                if (key == "\r" || key == "\n")
                    continue;

                //如不包含hash
                if (CunDang_HASH.ContainsKey(key) == false)
                {
                    Size s = GetTextSize(g, key, BITMAP_FONT_SaveLoad);
                    if (s.Width == 0)
                    {
                        s.Width = GlobalTempVar.Pdata.System.Sldata.CundangFontSize;
                    }
                    if (s.Height == 0)
                    {
                        s.Height = GlobalTempVar.Pdata.System.Sldata.CundangFontSize;
                    }
                    CunDang_HASH[key] = new int[] { s.Width, s.Height };

                    //更新字符画大小
                    if (s.Width > MAX_FONT_W_SaveLoad)
                    {
                        MAX_FONT_W_SaveLoad = s.Width;
                    }
                    if (s.Height > MAX_FONT_H_SaveLoad)
                    {
                        MAX_FONT_H_SaveLoad = s.Height;
                    }
                }
            }
        }

        /// <summary>
        /// The same sheet layout and .xfi format as MAKER_BITMAP_FONT, with the save/load table,
        /// cell size and font and the same 1024-pixel limits. Files are named from the save/load
        /// font name and size.
        /// </summary>
        static void MAKER_BITMAP_FONT_SaveLoad()
        {
            int FONT_NW = FONT_MAX_W / MAX_FONT_W_SaveLoad;
            int FONT_NH = FONT_MAX_H / MAX_FONT_H_SaveLoad;

            //计数器
            Bitmap font = null;
            int count = 0;
            int x = 0;
            int y = 0;
            int font_num = 0;

            List<byte> list = new List<byte>();

            //写入全局参数
            DataWritter.WriteInt(list, FONT_NH);
            DataWritter.WriteInt(list, FONT_NW);
            DataWritter.WriteInt(list, MAX_FONT_W_SaveLoad);
            DataWritter.WriteInt(list, MAX_FONT_H_SaveLoad);
            DataWritter.WriteInt(list, CunDang_HASH.Count);

            int size = 0; ;

            //写入索引
            foreach (string key in CunDang_HASH.Keys)
            {
                try
                {
                    //对第一张图像初始化
                    if (font == null)
                    {
                        // The sheet height is sized by the same rule as the main font: for example
                        // 40 characters left and 20 columns give (40+19)/20 = 2 rows.
                        int ss = (CunDang_HASH.Count - count + FONT_NW - 1) / FONT_NW;
                        int nh = ss > FONT_NH ? FONT_NH : ss;
                        font = new Bitmap(FONT_NW * MAX_FONT_W_SaveLoad, nh * MAX_FONT_H_SaveLoad);
                        x = y = 0;
                        font_num++;
                    }

                    //定位矩阵
                    Graphics g = Graphics.FromImage(font);
                    g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                    g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
                    int MatrixX = (x) * MAX_FONT_W_SaveLoad;
                    int MatrixY = (y) * MAX_FONT_H_SaveLoad;

                    //计算文字坐标
                    String k = key;
                    Bitmap bitmap = new Bitmap(MAX_FONT_W_SaveLoad, MAX_FONT_H_SaveLoad);
                    Graphics tg = Graphics.FromImage(bitmap);
                    tg.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                    tg.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
                    // The offset comes from GetPading_SaveLoad and is set to 0 when it falls
                    // outside the cell's width, as in the main font.
                    int pading = -GetPading_SaveLoad();
                    if (pading >= MAX_FONT_W_SaveLoad || pading + MAX_FONT_W_SaveLoad <= 0)
                        pading = 0;

                    //绘制文字
                    if (string.IsNullOrEmpty(k))
                        k = "NULL";
                    // Drawn twice for darker antialiased edges, as in the main font.
                    tg.DrawString(k, BITMAP_FONT_SaveLoad, new SolidBrush(Color.Black), pading, 0);

                    tg.DrawString(k, BITMAP_FONT_SaveLoad, new SolidBrush(Color.FromArgb(180, Color.Black)), pading, 0f);


                    tg.Dispose();

                    //绘制矩阵
                    g.DrawImage(bitmap, MatrixX, MatrixY, MAX_FONT_W_SaveLoad, MAX_FONT_H_SaveLoad);
                    bitmap.Dispose();

                    //清空getsize
                    size = 0;

                    //写入索引坐标y轴的x轴（索引序列）
                    size += DataWritter.WriteInt(list, count);
                    size += DataWritter.WriteInt(list, CunDang_HASH[key][0]);
                    size += DataWritter.WriteInt(list, CunDang_HASH[key][1]);
                    size += DataWritter.WriteUString(list, key);

                    //位图矩阵向右下角定位
                    count++;
                    x++;
                    if (x >= FONT_NW)
                    {
                        x = 0;
                        y++;
                        if (y >= FONT_NH)
                        {
                            //保存位图
                            SaveImagePng(font, GlobalTempVar.ProjectPath + "\\Font\\" + GlobalTempVar.Pdata.System.Sldata.CundangFontName + "$" + GlobalTempVar.Pdata.System.Sldata.CundangFontSize + "$" + font_num + ".png");
                            font.Dispose();
                            font = null;
                            continue;
                        }
                    }
                }
                catch (Exception ex)
                {
                    //触发异常则撤销本次写入
                    DataWritter.DeleteData(list, size);
                    // A failing character is logged and skipped, and the next one takes its cell.
                    LogClass.RuningLog(@"BitmapFontClass-MAKER_BITMAP_FONT-foreach出现异常，详细信息：" + ex.Message + "\r\n堆栈信息：" + ex.StackTrace);
                    continue;
                }
            }

            //保存最后位图
            if (font != null)
            {
                // The partly filled last sheet is saved under the save/load font's name and size.
                SaveImagePng(font, GlobalTempVar.ProjectPath + "\\Font\\" + GlobalTempVar.Pdata.System.Sldata.CundangFontName + "$" + GlobalTempVar.Pdata.System.Sldata.CundangFontSize + "$" + font_num + ".png");
                font.Dispose();
            }

            //保存字库
            DataWritter.WriteFile(DataWritter.ListToByte(list),
                GlobalTempVar.ProjectPath + "\\Font\\" + GlobalTempVar.Pdata.System.Sldata.CundangFontName + "$" + GlobalTempVar.Pdata.System.Sldata.CundangFontSize + ".xfi");
        }

        static int GetPading_SaveLoad()
        {
            // The same formula as GetPading applied to the save/load cell width: 20 gives 2 + 1 =
            // 3.
            return (int)Math.Round((double)(MAX_FONT_W_SaveLoad / 10d) + Math.Ceiling((double)MAX_FONT_W_SaveLoad / 20d));
        }
    }
}
