using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace RENVALOR
{
    /// <summary>
    /// 文件操作：目录、复制、删除、文件名、大小
    /// 路径可用\或/分隔；返回的相对路径用\连接（工程数据中的写法）。
    /// </summary>
    public static class FileClass
    {
        private static readonly char[] SEPARATORS = new char[] { '\\', '/' };

        #region 目录
        /// <summary>
        /// 目录不存在时创建
        /// </summary>
        public static void BuildDir(this string path)
        {
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
        }

        /// <summary>
        /// 复制文件夹下的全部内容到目标文件夹（覆盖同名文件）
        /// </summary>
        public static void CopyDir(this string srcPath, string aimPath)
        {
            BuildDir(aimPath);
            foreach (string file in Directory.GetFiles(srcPath))
            {
                File.Copy(file, Path.Combine(aimPath, Path.GetFileName(file)), true);
            }
            foreach (string dir in Directory.GetDirectories(srcPath))
            {
                CopyDir(dir, Path.Combine(aimPath, Path.GetFileName(dir)));
            }
        }

        /// <summary>
        /// 复制文件夹：目标文件夹已存在时复制到其下的同名文件夹，不存在时复制为目标文件夹
        /// </summary>
        public static void CopyDirectory(string srcPath, string aimPath)
        {
            if (Directory.Exists(aimPath))
            {
                aimPath = Path.Combine(aimPath, GetLastFolderName(srcPath));
            }
            CopyDir(srcPath, aimPath);
        }

        /// <summary>
        /// 删除文件夹
        /// </summary>
        public static void DelFolder(string path, bool recursive)
        {
            if (Directory.Exists(path))
            {
                Directory.Delete(path, recursive);
            }
        }

        /// <summary>
        /// 文件夹下的文件（不含子文件夹），文件夹不存在时为空
        /// </summary>
        public static string[] GetFolderFiles(string path)
        {
            if (!Directory.Exists(path))
            {
                return new string[0];
            }
            return Directory.GetFiles(path);
        }

        /// <summary>
        /// 文件夹下的文件，recursive为true时包含子文件夹
        /// </summary>
        public static List<string> GetFileList(string path, bool recursive)
        {
            return new List<string>(Directory.GetFiles(path, "*", recursive ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly));
        }
        #endregion

        #region 文件
        public static bool CopyFile(string srcFile, string aimFile)
        {
            try
            {
                BuildDir(Path.GetDirectoryName(aimFile));
                File.Copy(srcFile, aimFile, true);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 按缓冲区大小分块复制文件
        /// </summary>
        public static bool CopyFile(string srcFile, string aimFile, int bufferSize)
        {
            try
            {
                BuildDir(Path.GetDirectoryName(aimFile));
                using (FileStream src = new FileStream(srcFile, FileMode.Open, FileAccess.Read))
                using (FileStream aim = new FileStream(aimFile, FileMode.Create, FileAccess.Write))
                {
                    src.CopyTo(aim, bufferSize);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static async Task CopyFileAsync(string srcFile, string aimFile, int bufferSize)
        {
            BuildDir(Path.GetDirectoryName(aimFile));
            using (FileStream src = new FileStream(srcFile, FileMode.Open, FileAccess.Read, FileShare.Read, bufferSize, true))
            using (FileStream aim = new FileStream(aimFile, FileMode.Create, FileAccess.Write, FileShare.None, bufferSize, true))
            {
                await src.CopyToAsync(aim, bufferSize);
            }
        }

        public static void DelFile(string path)
        {
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }

        /// <summary>
        /// 文件或文件夹是否存在
        /// </summary>
        public static bool Exist(string path)
        {
            return File.Exists(path) || Directory.Exists(path);
        }

        public static bool FileExist(string path)
        {
            return File.Exists(path);
        }

        /// <summary>
        /// 重命名文件或文件夹，目标已存在或失败时返回false
        /// </summary>
        public static bool Rename(string oldPath, string newPath)
        {
            try
            {
                if (Exist(newPath))
                {
                    return false;
                }
                if (Directory.Exists(oldPath))
                {
                    Directory.Move(oldPath, newPath);
                }
                else
                {
                    File.Move(oldPath, newPath);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 字节写入文件（目录不存在时创建）
        /// </summary>
        public static bool ByteToFile(string path, byte[] data)
        {
            try
            {
                BuildDir(Path.GetDirectoryName(path));
                File.WriteAllBytes(path, data);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 文件的MD5（小写十六进制）
        /// </summary>
        public static string GetMD5HashFromFile(string fileName)
        {
            using (FileStream file = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
            using (System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create())
            {
                return Utils.BytesToHex(md5.ComputeHash(file));
            }
        }
        #endregion

        #region 大小
        /// <summary>
        /// 文件字节数，文件不存在时为0
        /// </summary>
        public static int FileSizeByte(string path)
        {
            return File.Exists(path) ? (int)new FileInfo(path).Length : 0;
        }

        /// <summary>
        /// 文件大小的显示文本
        /// </summary>
        public static string FileSize(string path)
        {
            return FileSizeEXNew(File.Exists(path) ? (ulong)new FileInfo(path).Length : 0);
        }

        /// <summary>
        /// 字节数转显示文本（B、KB、MB、GB）
        /// </summary>
        public static string FileSizeEXNew(ulong size)
        {
            if (size < 1024)
            {
                return size + "B";
            }
            if (size < 1024 * 1024)
            {
                return (size / 1024.0).ToString("0.00") + "KB";
            }
            if (size < 1024 * 1024 * 1024)
            {
                return (size / 1024.0 / 1024.0).ToString("0.00") + "MB";
            }
            return (size / 1024.0 / 1024.0 / 1024.0).ToString("0.00") + "GB";
        }
        #endregion

        #region 文件名
        /// <summary>
        /// 文件名（含扩展名）
        /// </summary>
        public static string GetFileName(string path)
        {
            string[] parts = (path ?? "").Split(SEPARATORS, StringSplitOptions.RemoveEmptyEntries);
            return parts.Length == 0 ? "" : parts[parts.Length - 1];
        }

        /// <summary>
        /// 文件名（不含扩展名）
        /// </summary>
        public static string GetFileNameEx(string path)
        {
            string name = GetFileName(path);
            int index = name.LastIndexOf('.');
            return index == -1 ? name : name.Substring(0, index);
        }

        /// <summary>
        /// 所在文件夹名加文件名，如 Half\a.png
        /// </summary>
        public static string GetFileNameAfter(string path)
        {
            string[] parts = (path ?? "").Split(SEPARATORS, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length < 2)
            {
                return GetFileName(path);
            }
            return parts[parts.Length - 2] + "\\" + parts[parts.Length - 1];
        }

        /// <summary>
        /// 扩展名（不含.），没有.时为整个串
        /// </summary>
        public static string GetEndFile(string path)
        {
            return path.Substring(path.LastIndexOf('.') + 1);
        }

        /// <summary>
        /// 文件所在的路径（去掉文件名）
        /// </summary>
        public static string GetFilePath(string path)
        {
            int index = path.LastIndexOfAny(SEPARATORS);
            return index == -1 ? "" : path.Substring(0, index);
        }

        /// <summary>
        /// 素材在其分类文件夹下的路径，同GetSubFileName
        /// </summary>
        public static string GetFilePath(string path, string projectPath)
        {
            return GetSubFileName(path, projectPath);
        }

        /// <summary>
        /// 素材在工程分类文件夹（如 Graphics\UI、Audio\BGM）下的路径：
        /// 工程路径\Graphics\UI\a\b.png 得到 a\b.png
        /// </summary>
        public static string GetSubFileName(this string path, string projectPath)
        {
            if (string.IsNullOrEmpty(path))
            {
                return "";
            }
            string sub = path;
            if (!string.IsNullOrEmpty(projectPath) && sub.StartsWith(projectPath, StringComparison.OrdinalIgnoreCase))
            {
                sub = sub.Substring(projectPath.Length);
            }
            string[] parts = sub.Split(SEPARATORS, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length <= 2)
            {
                return parts.Length == 0 ? "" : parts[parts.Length - 1];
            }
            return string.Join("\\", parts, 2, parts.Length - 2);
        }

        /// <summary>
        /// 最后一级文件夹名
        /// </summary>
        public static string GetLastFolderName(string path)
        {
            return GetFileName(path);
        }

        /// <summary>
        /// 去掉最后一级文件夹后的路径
        /// </summary>
        public static string GetPathWithoutLastFolder(string path)
        {
            return GetFilePath(path.TrimEnd(SEPARATORS));
        }
        #endregion

        #region 显示用字符串
        /// <summary>
        /// 超过长度时截断并加...
        /// </summary>
        public static string SetStringLength(string str, int length)
        {
            return GetStringByLength(str, length, true);
        }

        /// <summary>
        /// 截取到指定长度，addDots为true时截断处加...
        /// </summary>
        public static string GetStringByLength(object str, int length, bool addDots)
        {
            string s = str == null ? "" : str.ToString();
            if (s.Length <= length)
            {
                return s;
            }
            return s.Substring(0, length) + (addDots ? "..." : "");
        }
        #endregion
    }
}
