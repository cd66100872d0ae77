using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media;
using MELSAREL.AvgMaker.CommonUI.TextButtonDialog;
using MELSAREL.AvgMaker.DataStructure.CydeZa.Oaf;
using MELSAREL.AvgMaker.DataStructure.GlobalObject;

namespace MELSAREL.AvgMaker.CommonUI
{
    /// <summary>
    /// A button that shows a chosen value and lets the user choose another one; SetOver is raised
    /// after a choice. returns holds the choice: for a file { full path, file name }, for a list
    /// entry { index (for a scene its id), name }.
    /// What is chosen from is FileIn when it names it:
    ///   "VAR", "STR", "BUTTON", "STORY", "FONT" - the project's variables, strings, buttons,
    ///   scenes, or the installed fonts;
    ///   "BGM", "BGS", "SE", "Voice" - a sound of Audio\FileIn;
    ///   "GAMEBACK", "GAMECHIP" - a picture of Graphics\Background, Graphics\Half;
    ///   any other folder name - a file of Graphics\FileIn ("Oafs": an animation, *.oaf2).
    /// Without FileIn the last set-up call decides: InitTextButton - a scene; SetText with an
    /// index - a button; objs set - a font; otherwise a picture of the folder the shown text
    /// starts with ("UI\x.png" - Graphics\UI).
    /// </summary>
    public class TextButton : Button
    {
        public string[] returns;
        /// <summary>The text given to SetText, or the full path of the chosen file.</summary>
        public string TextEX;
        public string FileIn;
        /// <summary>True when the chosen file is an animation (*.oaf2).</summary>
        public bool Oaf2;
        /// <summary>The details of the chosen animation (kept for the mall's decoration).</summary>
        public OafDetailInfo Oaf2Info;
        /// <summary>The selected value of a font button (objs[0] is the font name).</summary>
        public object[] objs;

        public event EventHandler SetOver;

        private string defaultKind = "";

        public TextButton()
        {
            this.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left;
        }

        public void SetText(string text)
        {
            this.SetText(text, true, -1);
        }

        public void SetText(string text, bool isGraphicsPath)
        {
            this.SetText(text, isGraphicsPath, -1);
        }

        /// <summary>
        /// Shows text; a file path is shown as given (relative to Graphics when isGraphicsPath,
        /// else to the project). An index of 0 or more makes this a button choice of that index.
        /// </summary>
        public void SetText(string text, bool isGraphicsPath, int index)
        {
            this.Content = text;
            this.TextEX = text;
            if (index >= 0)
            {
                this.defaultKind = "BUTTON";
                this.returns = new string[] { index.ToString(), text };
            }
            else if (this.defaultKind == "" || this.defaultKind == "BUTTON")
            {
                this.defaultKind = "FILE";
            }
        }

        /// <summary>
        /// Shows the entry of the given index (by default a project button) and holds it in returns.
        /// </summary>
        public void SetText(int index)
        {
            if (this.defaultKind == "" || this.defaultKind == "FILE")
            {
                this.defaultKind = "BUTTON";
            }
            List<string> names = this.GetNames(this.Kind());
            string name = index >= 0 && index < names.Count ? names[index] : "";
            this.Content = name;
            this.returns = new string[] { index.ToString(), name };
        }

        /// <summary>
        /// Makes this a scene choice and shows the scene of the given id.
        /// </summary>
        public void InitTextButton(int storyId)
        {
            this.defaultKind = "STORY";
            string name = "";
            if (GlobalTempVar.Pdata != null && GlobalTempVar.Pdata.Story_tree != null)
            {
                var story = GlobalTempVar.Pdata.Story_tree.List.FirstOrDefault(s => s.Id == storyId);
                name = story != null ? story.Name : "";
            }
            this.Content = name;
            this.returns = new string[] { storyId.ToString(), name };
        }

        protected override void OnClick()
        {
            base.OnClick();
            string kind = this.Kind();
            switch (kind)
            {
                case "VAR":
                case "STR":
                case "BUTTON":
                case "STORY":
                case "FONT":
                    this.ChooseFromList(kind);
                    break;
                case "BGM":
                case "BGS":
                case "SE":
                case "Voice":
                    MusicDialog music = new MusicDialog(kind, this.returns != null && this.returns.Length > 0 ? this.returns[0] : "", 90);
                    music.ShowDialog();
                    if (music.isOk)
                    {
                        this.SetFile(music.selectNamePath, Path.Combine(GlobalTempVar.ProjectPath ?? "", "Audio"));
                    }
                    break;
                default:
                    string folder = kind == "FILE" ? this.FolderOfText() : kind;
                    PictruesDialog pictures = new PictruesDialog(folder, this.TextEX, true, false, false);
                    pictures.ShowDialog();
                    if (pictures.ok)
                    {
                        this.Oaf2 = pictures.selectFileName.EndsWith(".oaf2", StringComparison.OrdinalIgnoreCase);
                        this.SetFile(pictures.selectFileName, Path.Combine(GlobalTempVar.ProjectPath ?? "", "Graphics"));
                    }
                    break;
            }
        }

        private string Kind()
        {
            if (!string.IsNullOrEmpty(this.FileIn))
            {
                switch (this.FileIn)
                {
                    case "GAMEBACK":
                        return "Background";
                    case "GAMECHIP":
                        return "Half";
                    default:
                        return this.FileIn;
                }
            }
            if (this.defaultKind == "STORY" || this.defaultKind == "BUTTON")
            {
                return this.defaultKind;
            }
            return this.objs != null ? "FONT" : "FILE";
        }

        /// <summary>
        /// The Graphics folder that the shown path starts with ("UI\a.png", "Graphics\UI\a.png").
        /// </summary>
        private string FolderOfText()
        {
            string text = (this.TextEX ?? "").Replace('/', '\\');
            string graphics = Path.Combine(GlobalTempVar.ProjectPath ?? "", "Graphics") + "\\";
            if (text.StartsWith(graphics, StringComparison.OrdinalIgnoreCase))
            {
                text = text.Substring(graphics.Length);
            }
            if (text.StartsWith("Graphics\\", StringComparison.OrdinalIgnoreCase))
            {
                text = text.Substring("Graphics\\".Length);
            }
            int slash = text.IndexOf('\\');
            return slash > 0 ? text.Substring(0, slash) : "";
        }

        private void SetFile(string fullPath, string shownFrom)
        {
            this.TextEX = fullPath;
            this.returns = new string[] { fullPath, Path.GetFileName(fullPath) };
            this.Content = fullPath.StartsWith(shownFrom, StringComparison.OrdinalIgnoreCase) ? fullPath.Substring(shownFrom.Length).TrimStart('\\') : fullPath;
            this.SetOver?.Invoke(this, EventArgs.Empty);
        }

        private void ChooseFromList(string kind)
        {
            List<string> names = this.GetNames(kind);
            List<int> ids = null;
            if (kind == "STORY" && GlobalTempVar.Pdata != null && GlobalTempVar.Pdata.Story_tree != null)
            {
                ids = GlobalTempVar.Pdata.Story_tree.List.Select(s => s.Id).ToList();
            }
            int current = -1;
            int value;
            if (this.returns != null && this.returns.Length > 0 && int.TryParse(this.returns[0], out value))
            {
                current = ids != null ? ids.IndexOf(value) : value;
            }
            else if (kind == "FONT" && this.objs != null && this.objs.Length > 0)
            {
                current = names.IndexOf(this.objs[0] as string);
            }
            SelectListWindow window = new SelectListWindow(ListTitle(kind), names, current);
            if (window.ShowDialog() != true)
            {
                return;
            }
            int index = window.SelectedIndex;
            string name = names[index];
            this.Content = name;
            if (kind == "FONT")
            {
                this.objs = new object[] { name };
                this.TextEX = name;
                this.returns = new string[] { name, "" };
            }
            else
            {
                this.returns = new string[] { (ids != null ? ids[index] : index).ToString(), name };
            }
            this.SetOver?.Invoke(this, EventArgs.Empty);
        }

        private static string ListTitle(string kind)
        {
            switch (kind)
            {
                case "VAR":
                    return "选择变量";
                case "STR":
                    return "选择字符串";
                case "STORY":
                    return "选择剧情";
                case "FONT":
                    return "选择字体";
                default:
                    return "选择按钮";
            }
        }

        /// <summary>
        /// The names of a list: variables and strings as "001:name", buttons and scenes by name.
        /// </summary>
        private List<string> GetNames(string kind)
        {
            var pdata = GlobalTempVar.Pdata;
            switch (kind)
            {
                case "VAR":
                    return pdata == null ? new List<string>() : pdata.GameVar.Data.Select((v, i) => (i + 1).ToString("D3") + ":" + v.Name).ToList();
                case "STR":
                    return pdata == null ? new List<string>() : pdata.GameStr.Data.Select((v, i) => (i + 1).ToString("D3") + ":" + v.Name).ToList();
                case "BUTTON":
                    return pdata == null ? new List<string>() : (GlobalTempVar.EditSystem?.Invoke() ?? pdata.System).Buttons.Select(b => b.Name).ToList();
                case "STORY":
                    return pdata == null || pdata.Story_tree == null ? new List<string>() : pdata.Story_tree.List.Select(s => s.Name).ToList();
                case "FONT":
                    return Fonts.SystemFontFamilies.Select(f => f.Source).OrderBy(f => f).ToList();
                default:
                    return new List<string>();
            }
        }
    }
}
