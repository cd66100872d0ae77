using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace MELSAREL.AvgMaker.DataStructure.Root
{
    /// <summary>
    /// Reads the project data of the older editor, Data\Story.data.
    /// </summary>
    public static class DataCompatibility
    {
        /// <summary>
        /// The project data kept in Data\Story.data of a project folder (the folder's path ends
        /// with a backslash), or null when the file is missing or holds no data this editor
        /// can read.
        /// </summary>
        /// <param name="isDown">whether the project was just downloaded</param>
        public static MainProject DataCom(string projectPath, bool isDown)
        {
            try
            {
                using (Stream stream = new FileStream(projectPath + "Data\\Story.data", FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    return new BinaryFormatter().Deserialize(stream) as MainProject;
                }
            }
            catch
            {
                return null;
            }
        }
    }
}
