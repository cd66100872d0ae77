using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using ICSharpCode.SharpZipLib.Zip;
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.AvgMaker.DataStructure.CydeZa;
using MELSAREL.AvgMaker.DataStructure.GlobalObject;
using BrineLin;

namespace MELSAREL.AvgMaker.CommonUI.Root
{
    /// <summary>
    /// A UI package (*.oui): the project's game system UI (its screens, buttons, fonts and the
    /// chosen custom UIs) with the pictures of Graphics\Button, UI, System and Other, a preview
    /// picture and the screen size it was made for. MakerUI writes one from the open project,
    /// LoadDataCheck tells whether one fits it (same screen size), LoadUI puts one into it.
    /// The package is a zip: "ui.info" (name, width, height, popup picture), "preview.png",
    /// "system.data" (the system data, binary formatter) and the pictures under "Graphics/".
    /// </summary>
    public class UIClass
    {
        /// <summary>The file name of the package's popup picture (in Graphics\UI).</summary>
        public string lifePath = "";

        private static readonly string[] Folders = { "Button", "UI", "System", "Other" };

        public bool MakerUI(string path, string name, Bitmap preview)
        {
            return this.MakerUI(path, name, preview, null, null);
        }

        /// <summary>
        /// Writes the package to path. customUIIndexes chooses the custom UIs to keep (null keeps
        /// all); pictures are more files of the project to take along.
        /// </summary>
        public bool MakerUI(string path, string name, Bitmap preview, List<int> customUIIndexes, List<string> pictures)
        {
            try
            {
                MainProject pdata = GlobalTempVar.Pdata;
                SystemData system = (SystemData)pdata.System.DeepCopy();
                if (customUIIndexes != null)
                {
                    system.CUIList = customUIIndexes.Where(i => i >= 0 && i < pdata.System.CUIList.Count).Select(i => system.CUIList[i]).ToList();
                }
                string graphics = Path.Combine(GlobalTempVar.ProjectPath, "Graphics");
                using (ZipOutputStream zip = new ZipOutputStream(File.Create(path)))
                {
                    string info = "name=" + name + "\nwidth=" + pdata.Screen_hash.Width + "\nheight=" + pdata.Screen_hash.Height + "\nlife=" + (this.lifePath ?? "");
                    Write(zip, "ui.info", Encoding.UTF8.GetBytes(info));
                    using (MemoryStream data = new MemoryStream())
                    {
                        new BinaryFormatter().Serialize(data, system);
                        Write(zip, "system.data", data.ToArray());
                    }
                    if (preview != null)
                    {
                        using (MemoryStream png = new MemoryStream())
                        {
                            preview.Save(png, ImageFormat.Png);
                            Write(zip, "preview.png", png.ToArray());
                        }
                    }
                    HashSet<string> files = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                    foreach (string folder in Folders.Select(f => Path.Combine(graphics, f)).Where(Directory.Exists))
                    {
                        files.UnionWith(Directory.GetFiles(folder, "*", SearchOption.AllDirectories));
                    }
                    if (pictures != null)
                    {
                        files.UnionWith(pictures.Select(p => Path.IsPathRooted(p) ? p : Path.Combine(GlobalTempVar.ProjectPath, p)).Where(File.Exists));
                    }
                    foreach (string file in files.Where(f => f.StartsWith(graphics, StringComparison.OrdinalIgnoreCase)))
                    {
                        Write(zip, "Graphics/" + file.Substring(graphics.Length).TrimStart('\\', '/').Replace('\\', '/'), File.ReadAllBytes(file));
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                LogClass.RuningLog("UIClass-MakerUI操作异常，详细信息：" + e.Message + "\r\n堆栈信息：" + e.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// True when the file is a UI package made for the open project's screen size.
        /// </summary>
        public bool LoadDataCheck(string path)
        {
            try
            {
                Dictionary<string, string> info = ReadInfo(path);
                return info != null && info.ContainsKey("width") && info.ContainsKey("height")
                    && info["width"] == GlobalTempVar.Pdata.Screen_hash.Width.ToString()
                    && info["height"] == GlobalTempVar.Pdata.Screen_hash.Height.ToString();
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Puts the package's UI into the open project: its screens, buttons, fonts and custom
        /// UIs replace the project's, and its pictures are written into the project's Graphics
        /// folder. The story settings (start scene, characters, floating buttons, sounds) stay.
        /// </summary>
        public bool LoadUI(string path)
        {
            try
            {
                SystemData loaded;
                using (ZipFile zip = new ZipFile(path))
                {
                    ZipEntry entry = zip.GetEntry("system.data");
                    if (entry == null)
                    {
                        return false;
                    }
                    using (Stream stream = zip.GetInputStream(entry))
                    {
                        loaded = (SystemData)new BinaryFormatter().Deserialize(stream);
                    }
                    string graphics = Path.Combine(GlobalTempVar.ProjectPath, "Graphics");
                    foreach (ZipEntry file in zip)
                    {
                        if (!file.IsFile || !file.Name.StartsWith("Graphics/"))
                        {
                            continue;
                        }
                        string target = Path.GetFullPath(Path.Combine(graphics, file.Name.Substring("Graphics/".Length).Replace('/', Path.DirectorySeparatorChar)));
                        if (!target.StartsWith(Path.GetFullPath(graphics), StringComparison.OrdinalIgnoreCase))
                        {
                            continue;
                        }
                        Directory.CreateDirectory(Path.GetDirectoryName(target));
                        using (Stream input = zip.GetInputStream(file))
                        using (FileStream output = File.Create(target))
                        {
                            input.CopyTo(output);
                        }
                    }
                }
                SystemData system = GlobalTempVar.Pdata.System;
                system.Title = loaded.Title;
                system.GameMenu = loaded.GameMenu;
                system.Talk = loaded.Talk;
                system.BackPlay = loaded.BackPlay;
                system.CG = loaded.CG;
                system.BGM = loaded.BGM;
                system.Sldata = loaded.Sldata;
                system.SystemMenu = loaded.SystemMenu;
                system.Buttons = loaded.Buttons;
                system.CUIList = loaded.CUIList;
                system.FontName = loaded.FontName;
                system.FontSize = loaded.FontSize;
                system.FontStyle = loaded.FontStyle;
                system.FontColor_UI = loaded.FontColor_UI;
                system.FontColor_MSG = loaded.FontColor_MSG;
                Dictionary<string, string> info = ReadInfo(path);
                this.lifePath = info != null && info.ContainsKey("life") ? info["life"] : "";
                return true;
            }
            catch (Exception e)
            {
                LogClass.RuningLog("UIClass-LoadUI操作异常，详细信息：" + e.Message + "\r\n堆栈信息：" + e.StackTrace);
                return false;
            }
        }

        private static void Write(ZipOutputStream zip, string name, byte[] bytes)
        {
            zip.PutNextEntry(new ZipEntry(name) { DateTime = DateTime.Now, Size = bytes.Length });
            zip.Write(bytes, 0, bytes.Length);
            zip.CloseEntry();
        }

        private static Dictionary<string, string> ReadInfo(string path)
        {
            using (ZipFile zip = new ZipFile(path))
            {
                ZipEntry entry = zip.GetEntry("ui.info");
                if (entry == null)
                {
                    return null;
                }
                using (StreamReader reader = new StreamReader(zip.GetInputStream(entry), Encoding.UTF8))
                {
                    return reader.ReadToEnd().Split('\n').Select(l => l.Split(new[] { '=' }, 2)).Where(p => p.Length == 2).ToDictionary(p => p[0], p => p[1]);
                }
            }
        }
    }
}
