using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using MELSAREL.AvgMaker.DataStructure.GlobalObject;

namespace MELSAREL.AvgMaker.DataStructure.CydeZa.CustomUI
{
    /// <summary>
    /// Export and import of one custom UI screen as an .ouiex file, so that it can be taken to
    /// another project: the file holds the screen, the buttons it uses and the pictures of those
    /// buttons and of its controls.
    /// </summary>
    public class UIExClass
    {
        /// <summary>
        /// What an .ouiex file holds (written with the project's BinaryFormatter). The screen's
        /// buttons refer to their position in Buttons; Files are keyed by their path within the
        /// project's Graphics folder ("Button\a.png", "Other\b.png").
        /// </summary>
        [Serializable]
        private class UIExPackage
        {
            public CustomUIData UI;

            public List<AvgButton> Buttons = new List<AvgButton>();

            public Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>();
        }

        /// <summary>
        /// Writes the screen to path with the buttons and pictures it uses, and also the project
        /// buttons otherBtnIndexs and the pictures otherPicName (those a control chooses through a
        /// variable or a string, which the screen alone does not tell).
        /// </summary>
        public bool MakerUI(string path, CustomUIData uiData, List<int> otherBtnIndexs, List<string> otherPicName)
        {
            try
            {
                UIExPackage package = new UIExPackage();
                package.UI = (CustomUIData)BrineLin.CommonClass.DeepCopy(uiData);
                List<AvgButton> projectButtons = GlobalTempVar.Pdata.System.Buttons;
                List<int> buttonIndexs = new List<int>();
                foreach (CustomUIItem item in package.UI.ControlList)
                {
                    if (item.Type == CustomUIItem.controlType.Button && !item.IsUserIndex)
                    {
                        buttonIndexs.Add(item.Index);
                    }
                }
                buttonIndexs.AddRange(otherBtnIndexs);
                buttonIndexs = buttonIndexs.Where(i => i >= 0 && i < projectButtons.Count).Distinct().ToList();
                foreach (CustomUIItem item in package.UI.ControlList)
                {
                    if (item.Type == CustomUIItem.controlType.Button && !item.IsUserIndex)
                    {
                        item.Index = buttonIndexs.IndexOf(item.Index);
                    }
                }
                foreach (int index in buttonIndexs)
                {
                    AvgButton button = projectButtons[index];
                    package.Buttons.Add(button);
                    AddFile(package, "Button", button.NoneImage == null ? null : button.NoneImage.name);
                    AddFile(package, "Button", button.MoveImage == null ? null : button.MoveImage.name);
                }
                foreach (CustomUIItem item in package.UI.ControlList)
                {
                    if (!item.IsUserString)
                    {
                        AddFile(package, "Other", item.ImagePath1);
                    }
                    AddFile(package, "Other", item.ImagePath2);
                }
                foreach (string picture in otherPicName)
                {
                    AddFile(package, "Other", picture);
                }
                using (FileStream stream = new FileStream(path, FileMode.Create))
                {
                    new BinaryFormatter().Serialize(stream, package);
                }
                return true;
            }
            catch (Exception ex)
            {
                BrineLin.LogClass.RuningLog("UIExClass.MakerUI: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Reads the screen of an .ouiex file into CUIList[index] (index is set to the last entry
        /// when it is out of range): its buttons are added to the project's buttons and its
        /// pictures to the project's Graphics folder, replacing files of the same name only when
        /// isCover.
        /// </summary>
        public bool LoadUI(string path, ref int index, bool isCover)
        {
            try
            {
                UIExPackage package;
                using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read))
                {
                    package = (UIExPackage)new BinaryFormatter().Deserialize(stream);
                }
                List<AvgButton> projectButtons = GlobalTempVar.Pdata.System.Buttons;
                List<CustomUIData> uiList = GlobalTempVar.Pdata.System.CUIList;
                int start = projectButtons.Count;
                projectButtons.AddRange(package.Buttons);
                foreach (CustomUIItem item in package.UI.ControlList)
                {
                    if (item.Type == CustomUIItem.controlType.Button && !item.IsUserIndex && item.Index >= 0)
                    {
                        item.Index += start;
                    }
                }
                foreach (KeyValuePair<string, byte[]> file in package.Files)
                {
                    string target = Path.Combine(GlobalTempVar.ProjectPath, "Graphics", file.Key);
                    if (isCover || !File.Exists(target))
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(target));
                        File.WriteAllBytes(target, file.Value);
                    }
                }
                if (index < 0 || index >= uiList.Count)
                {
                    uiList.Add(package.UI);
                    index = uiList.Count - 1;
                }
                else
                {
                    uiList[index] = package.UI;
                }
                return true;
            }
            catch (Exception ex)
            {
                BrineLin.LogClass.RuningLog("UIExClass.LoadUI: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Adds the picture name (relative to Graphics\folder, or a full path) to the package once.
        /// A missing file is left out.
        /// </summary>
        private static void AddFile(UIExPackage package, string folder, string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return;
            }
            string source = Path.IsPathRooted(name) ? name : Path.Combine(GlobalTempVar.ProjectPath, "Graphics", folder, name);
            string key = Path.Combine(folder, Path.IsPathRooted(name) ? Path.GetFileName(name) : name);
            if (!package.Files.ContainsKey(key) && File.Exists(source))
            {
                package.Files.Add(key, File.ReadAllBytes(source));
            }
        }
    }
}
