using System;

namespace AvgMaker_Editor_WPF
{
    /// <summary>
    /// A picture or sound file of the project, stored as its name under the project's resource
    /// folder (for example "Button\a.png" is kept as "a.png" with the folder known by its use).
    /// It lives in the data library because the project data (buttons, system pages, mall) holds it.
    /// </summary>
    [Serializable]
    public class FileName
    {
        /// <summary>
        /// Where the file comes from.
        /// </summary>
        public enum typeF
        {
            空 = 0,
            Graphics = 1,
            GAMEGRAPHICS = 2,
            Background = 3
        }

        /// <summary>
        /// The source given to files named without one.
        /// </summary>
        public static typeF DEF_TYPE = typeF.GAMEGRAPHICS;

        public typeF type;

        public string name;

        public FileName(string name) : this(DEF_TYPE, name)
        {
        }

        public FileName(typeF type, string name)
        {
            this.type = type;
            this.name = name;
        }

        public override string ToString()
        {
            return name;
        }
    }
}
