using System;
using System.IO;

namespace Material.UI.Logic
{
    public class UiFunctions
    {
        /// <summary>
        /// The folder that downloads of one kind ("half", ...) are saved in: Documents\Material\&lt;kind&gt;.
        /// </summary>
        public static string GetSaveFloder(string kind)
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "Material", kind);
        }

        /// <summary>
        /// The folder as a path that new file names are appended to: it ends with a directory separator.
        /// </summary>
        public static string GetNewNamePath(string folder)
        {
            return folder.EndsWith(Path.DirectorySeparatorChar.ToString()) ? folder : folder + Path.DirectorySeparatorChar;
        }
    }
}
