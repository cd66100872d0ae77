using System;
using System.IO;

namespace AvgMaker_Editor_WPF.ThreadMode
{
    /// <summary>
    /// Where the resource panel keeps what it downloads from the online store (pictures and sounds,
    /// each under its MD5): the ResCache folder beside the editor.
    /// </summary>
    public static class ResCache
    {
        /// <returns>the folder, ending with a separator</returns>
        public static string GetSavePath()
        {
            string path = AppDomain.CurrentDomain.BaseDirectory + "ResCache\\";
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            return path;
        }
    }
}
