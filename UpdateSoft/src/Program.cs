/*
 * Wraps one registry subkey under HKEY_CURRENT_USER, or under a root the caller supplies, and
 * opens it for writing, creating it when it is absent. Reads and writes go through that key. The
 * static string fields hold value names plus folder and file names. GetWorkDir takes a subkey path
 * and a value name from DecryptUtil.Decrypt over WorkDir fields. It then walks that path one
 * segment at a time and reads the value, falling back to a fixed value name.
 */
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Management;
using System.Security.Cryptography;
using System.Windows;

namespace UpdateSoft
{
    public class RegistryHelper
    {
        /// <summary>
        /// 注册表值名：安装路径 / 更新程序路径
        /// </summary>
        public static string ToolRegistryName = "ORGInstallPath";
        public static string UpdateToolRegName = "ORGUpdateToolPath";
        /// <summary>
        /// 下载目录（编辑器在 安装路径+"temp" 里找更新包），压缩包中更新程序的名字
        /// </summary>
        public static string TempName = "temp";
        public static string UpdateDirName = "Update";
        /// <summary>
        /// 删除旧版本时保留的文件
        /// </summary>
        public static string AutoToolName = "AutoUpdate.exe";
        public static string CGVersion = "CGVersion.ini";

        private string REGISTRY_ADDRESS = "";
        private RegistryKey rk;
        /// <summary>
        /// 这个变量切莫清除，否则将出现注册表失灵
        /// </summary>
        private RegistryKey address;

        /// <summary>
        /// 建立CurrentUser注册表类
        /// </summary>
        public RegistryHelper(string r_address)
        {
            this.REGISTRY_ADDRESS = r_address;
            this.rk = Registry.CurrentUser;
            // Passing true asks for write access. A null result means the key is missing, so
            // bulidRGE creates it.
            address = rk.OpenSubKey(REGISTRY_ADDRESS, true);
            if (address == null)
            {
                this.bulidRGE();
            }
        }

        public RegistryHelper(string r_address, RegistryKey tempRegistry)
        {
            this.REGISTRY_ADDRESS = r_address;
            this.rk = tempRegistry;
            address = rk.OpenSubKey(REGISTRY_ADDRESS, true);
            if (address == null)
            {
                this.bulidRGE();
            }
        }

        public RegistryHelper()
        {
            // The subkey path is produced by DecryptUtil.Decrypt from WorkDir fields, with
            // trailing NUL characters trimmed first.
            this.REGISTRY_ADDRESS = DecryptUtil.Decrypt(WorkDir.AppId.TrimEnd('\0'), WorkDir.KeyBase64.TrimEnd('\0'), WorkDir.IVBase64.TrimEnd('\0'), CipherMode.ECB);
            this.rk = Registry.CurrentUser;
            address = rk.OpenSubKey(REGISTRY_ADDRESS, true);
            if (address == null)
            {
                this.bulidRGE();
            }
        }

        /// <summary>
        /// 根据父类注册表对象建立该路径指定子类注册表及子目录
        /// </summary>
        public void bulidRGE()
        {
            // CreateSubKey also opens an existing key, and the key it returns is writable.
            address = rk.CreateSubKey(REGISTRY_ADDRESS);
        }

        /// <summary>
        /// 新建当前注册表下的一个注册表值。
        /// </summary>
        /// <param name="key">注册表值</param>
        /// <param name="obj">对应的数据</param>
        public bool writeREG(string key, object obj)
        {
            try
            {
                // Any failure, including access errors, comes back as false instead of an
                // exception. The value kind is inferred from the type of obj.
                address.SetValue(key, obj);
                return true;
            }
            catch
            {
                return false;
            }
        }

        public bool writeREG(string key, object obj, RegistryValueKind kind)
        {
            try
            {
                address.SetValue(key, obj, kind);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// 读取该路径下注册表指定值。
        /// </summary>
        /// <param name="key">读取的值</param>
        public object readREG(string key)
        {
            // Returns null when the value name is absent. There is no try/catch, so registry
            // errors propagate to the caller.
            return address.GetValue(key);
        }

        public static string GetWorkDir()
        {
            RegistryKey rkRoot = Microsoft.Win32.Registry.CurrentUser;
            #region 获取安装路径
            string WorKdir = DecryptUtil.Decrypt(WorkDir.AppPath.TrimStart('\0'), WorkDir.KeyBase64.TrimEnd('\0'), WorkDir.IVBase64.TrimEnd('\0'), CipherMode.ECB);
            string MagicCode = DecryptUtil.Decrypt(WorkDir.MagicCode.TrimEnd('\0'), WorkDir.KeyBase64.TrimEnd('\0'), WorkDir.IVBase64.TrimEnd('\0'), CipherMode.ECB);
            // The leading backslash is added because OpenRegistryPath drops the first character.
            RegistryKey rk = OpenRegistryPath(rkRoot, "\\" + WorKdir);
            // If the derived value name is absent, the fixed name is read instead. Neither read is
            // checked for null, so a missing key or value reaches the caller as
            // NullReferenceException.
            if (rk.GetValue(MagicCode) == null)
            {
                return rk.GetValue("30742D3B00039E5D").ToString();
            }
            return rk.GetValue(MagicCode).ToString();
            #endregion
        }

        /// <summary>
        /// 递归全路径打开
        /// </summary>
        /// <param name="root"></param>
        /// <param name="s"></param>
        private static RegistryKey OpenRegistryPath(RegistryKey root, string s)
        {
            // Drops the leading separator and appends one, so every segment ends in '\\'; for
            // example "\\A\\B" becomes "A\\B\\", which opens A and then B. Each OpenSubKey is
            // read-only, and a missing segment returns null, which throws on the next iteration.
            s = s.Remove(0, 1) + @"\";
            while (s.IndexOf(@"\") != -1)
            {
                root = root.OpenSubKey(s.Substring(0, s.IndexOf(@"\")));
                s = s.Remove(0, s.IndexOf(@"\") + 1);
            }
            return root;
        }
    }
}
