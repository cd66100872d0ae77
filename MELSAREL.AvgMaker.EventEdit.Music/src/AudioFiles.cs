using System.Collections.Generic;
using System.IO;
using MELSAREL.AvgMaker.DataStructure.GlobalObject;

namespace MELSAREL.AvgMaker.EventEdit.Music
{
    /// <summary>
    /// The sound files a start event can name: the files of the project's Audio\folder, written
    /// as the events keep them, relative to Audio (for example "BGM\a.ogg").
    /// </summary>
    internal static class AudioFiles
    {
        public static List<string> Get(string folder)
        {
            List<string> files = new List<string>();
            string dir = GlobalTempVar.ProjectPath + "\\Audio\\" + folder;
            if (Directory.Exists(dir))
            {
                foreach (string file in Directory.GetFiles(dir))
                {
                    files.Add(folder + "\\" + Path.GetFileName(file));
                }
            }
            files.Sort();
            return files;
        }
    }
}
