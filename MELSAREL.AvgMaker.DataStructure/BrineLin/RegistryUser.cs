using System;
using Microsoft.Win32;

namespace BrineLin
{
    /// <summary>
    /// 当前用户注册表（HKCU\Software\AvgMaker）
    /// </summary>
    public class RegistryUser
    {
        private const string REGISTRY_ADDRESS = "Software\\AvgMaker";

        /// <summary>
        /// 写入注册表值
        /// </summary>
        public void WriteREG(string key, string value)
        {
            using (RegistryKey address = Registry.CurrentUser.CreateSubKey(REGISTRY_ADDRESS))
            {
                address.SetValue(key, value);
            }
        }

        /// <summary>
        /// 默认工作目录：我的文档
        /// </summary>
        public static string GetWorkDir()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
        }
    }
}
