using System;
using System.Collections.Generic;
using System.IO;
using MELSAREL.AvgMaker.DataStructure.GlobalObject;
using MELSAREL.AvgMaker.DataStructure.Root;

namespace MELSAREL.User
{
    /// <summary>
    /// 发布时游戏用到的文件（工程Graphics、Audio下的素材，Map.bin按同样的名称列出它们）
    /// </summary>
    public class UserFileList
    {
        /// <summary>
        /// 已有的文件表Data\Map.bin中列出、工程里却已不存在的文件（由GameUserFiles找出）
        /// </summary>
        public static List<string> _missedProjFiles = new List<string>();

        /// <summary>
        /// 工程Graphics、Audio下的所有文件，并重新找出_missedProjFiles
        /// </summary>
        public static List<FileActive> GameUserFiles()
        {
            string projectPath = GlobalTempVar.ProjectPath;
            List<FileActive> files = new List<FileActive>();
            foreach (string folder in new string[] { "Graphics", "Audio" })
            {
                string dir = Path.Combine(projectPath, folder);
                if (!Directory.Exists(dir))
                {
                    continue;
                }
                foreach (string file in Directory.GetFiles(dir, "*", SearchOption.AllDirectories))
                {
                    files.Add(new FileActive { FilePath = file, Objectname = ObjectName(projectPath, file) });
                }
            }
            _missedProjFiles = new List<string>();
            string mapBin = Path.Combine(projectPath, "Data", "Map.bin");
            if (File.Exists(mapBin))
            {
                HashSet<string> names = new HashSet<string>();
                files.ForEach(f => names.Add(f.Objectname));
                // Map.bin也列出Data\Game.bin
                names.Add("data/game.bin");
                // Map.bin：文件数，然后每个文件的名称、大小、MD5（ProjectClass.MakeMapbin写入）
                ReadData reader = new ReadData(File.ReadAllBytes(mapBin));
                try
                {
                    int count = reader.ReadInt();
                    for (int i = 0; i < count; i++)
                    {
                        string name = reader.ReadString();
                        reader.ReadInt();
                        reader.ReadString();
                        if (!names.Contains(name))
                        {
                            _missedProjFiles.Add(name);
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
            return files;
        }

        private static string ObjectName(string projectPath, string file)
        {
            return file.Substring(projectPath.Length).TrimStart('\\', '/').Replace('\\', '/').ToLower();
        }
    }
}
