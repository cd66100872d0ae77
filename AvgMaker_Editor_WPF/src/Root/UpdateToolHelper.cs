using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using JalsaRia;
using MELSAREL.AvgMaker.DataStructure;
using MELSAREL.OSS;
using RENVALOR;
using UpdateSoft;

namespace AvgMaker_Editor_WPF.Root
{
    /// <summary>
    /// The editor's side of the update (InitLoadingWindow): asks the web service for a newer version, and finds the
    /// updater and the install folder from the values the updater keeps in the registry (UpdateSoft.RegistryHelper).
    /// </summary>
    public static class UpdateToolHelper
    {
        /// <summary>
        /// The newer version than toolVersion that the web service offers (api/tool get_new_version), with the files
        /// the updater downloads for it (the updater's own version query); null when there is none or the check fails.
        /// </summary>
        public static UpdateInfo CheckLastVeresion(string toolVersion)
        {
            try
            {
                string url = WebClass.BASE_WEBSITE + "/api/tool?action=get_new_version&version=" + toolVersion;
                Hashtable info = WebClass.jsonToHash(WebClass.RequestURL(url + "&sign=" + WebClass.GetSign(url, "YOUR_API_SECRET"), out _));
                if (info == null || info["status"] == null || info["status"].ToString() != "1")
                {
                    return null;
                }
                Hashtable toolInfo = Utils.JsonToHash(Utils.JsonToHash(info["data"].ToString())["info"].ToString());
                string newToolVersion = toolInfo["tool_version"].ToString();
                if (!WebClass.VersionCompare(toolVersion, newToolVersion))
                {
                    return null;
                }
                string mustUpdate = toolInfo["is_must_update"] == null ? "" : toolInfo["is_must_update"].ToString();
                UpdateInfo updateInfo = new UpdateInfo();
                updateInfo.CurrentToolVersion = toolVersion;
                updateInfo.NewToolVersion = newToolVersion;
                updateInfo.IsMustUpdate = mustUpdate == "1" || mustUpdate.Equals("true", StringComparison.OrdinalIgnoreCase);
                updateInfo.UpdateDesc = toolInfo["update_desc"] == null ? "" : toolInfo["update_desc"].ToString();
                updateInfo.DownFileList = GetDownFileList(toolVersion);
                return updateInfo;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// The files of the update as the updater asks for them (BASE_WEBSITE?toolVersion=...), name and size.
        /// </summary>
        private static List<FileData> GetDownFileList(string toolVersion)
        {
            List<FileData> result = new List<FileData>();
            string url = WebClass.BASE_WEBSITE + "?toolVersion=" + toolVersion;
            Hashtable answer = WebClass.jsonToHash(WebClass.RequestURL(url + "&sign=" + WebClass.GetSign(url, "settings.ini"), out _));
            if (answer != null && answer["code"] != null && answer["code"].ToString() == "0")
            {
                Hashtable item = Utils.JsonToHash(Utils.JsonToHash(answer["data"].ToString())["Item"].ToString());
                if (item["FileName"] != null)
                {
                    result.Add(new FileData { FileName = item["FileName"].ToString(), FileSize = long.Parse(item["FileSize"].ToString()) });
                }
            }
            return result;
        }

        /// <summary>
        /// The updater: the path it recorded (ORGUpdateToolPath) if that file is there, else UpdateSoft.exe beside
        /// the editor.
        /// </summary>
        public static string GetUpdateExeName()
        {
            object val = new RegistryHelper().readREG(RegistryHelper.UpdateToolRegName);
            if (val != null && File.Exists(val.ToString()))
            {
                return val.ToString();
            }
            return AppDomain.CurrentDomain.BaseDirectory + "UpdateSoft.exe";
        }

        /// <summary>
        /// The install folder (ending in "\"), where the updater downloads into "temp": the recorded one
        /// (ORGInstallPath), else, as the updater takes it, the folder above the updater's folder.
        /// </summary>
        public static string GetInstallPathAndUpdateFile(out string updateExeName)
        {
            updateExeName = GetUpdateExeName();
            object val = new RegistryHelper().readREG(RegistryHelper.ToolRegistryName);
            if (val != null && !string.IsNullOrEmpty(val.ToString()))
            {
                return val.ToString() + "\\";
            }
            string installPath = Path.GetDirectoryName(updateExeName).TrimEnd('\\');
            return installPath.Substring(0, installPath.LastIndexOf("\\") + 1);
        }
    }
}
