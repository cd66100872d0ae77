using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using JalsaRia;
using MELSAREL.User.Cloud;
using RENVALOR;
using RENVALOR.AsyncTask;

namespace MELSAREL.User
{
    /// <summary>
    /// 发布时的文件上传和云端文件。
    /// 共享文件（素材、bin）按MD5存放：BASE_OSS + shareres/md5前两位/md5（DownPro按此下载）；
    /// 工程版本文件存放在 BASE_OSS + web/guid/版本/文件名；
    /// 工程备份（用户文件）存放在 BASE_OSS + ouser/uid/guid/（DownPro按此下载）。
    /// </summary>
    public class NetFiles
    {
        /// <summary>
        /// 用户云盘中的文件（LoadNetDiskFileList读取）：名称为 guid/路径，
        /// Shared为"0"的是工程备份，为"1"的是该工程最新发布版本的Map.bin所列文件（按MD5下载）
        /// </summary>
        public List<FileItem> NetDiskFileList = new List<FileItem>();

        /// <summary>
        /// 上传失败的任务
        /// </summary>
        public List<AsyncUploadTask> UpErrorList = new List<AsyncUploadTask>();

        /// <summary>
        /// 由UploadShareFile上传成功的文件数
        /// </summary>
        public int UploadFileCountBin = 0;

        private readonly List<AsyncUploadTask> tasks = new List<AsyncUploadTask>();
        private readonly HashSet<string> uploadedMd5 = new HashSet<string>();

        /// <summary>
        /// 是否还有未完成或失败的上传
        /// </summary>
        public bool IsHaveUploadTask
        {
            get
            {
                lock (tasks)
                {
                    return tasks.Any(t => t.IsRunning) || UpErrorList.Count > 0;
                }
            }
        }

        /// <summary>
        /// 扫描工程的素材文件夹（Graphics、Audio），isUpload为true时上传尚未上传过的文件
        /// （isShare为true时按MD5存为共享文件，否则存到工程目录下）
        /// </summary>
        public void ScanGameUsedFiles(bool isUpload, bool isShare)
        {
            string projectPath = MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.ProjectPath;
            foreach (string folder in new string[] { "Graphics", "Audio" })
            {
                string dir = Path.Combine(projectPath, folder);
                if (!Directory.Exists(dir))
                {
                    continue;
                }
                foreach (string file in Directory.GetFiles(dir, "*", SearchOption.AllDirectories))
                {
                    string md5 = FileClass.GetMD5HashFromFile(file);
                    lock (tasks)
                    {
                        if (!isUpload || !uploadedMd5.Add(md5))
                        {
                            continue;
                        }
                    }
                    string url = isShare ? ShareUrl(md5) : BaseUrl() + "res/" + file.Substring(projectPath.Length).TrimStart('\\', '/').Replace('\\', '/');
                    StartTask(new AsyncUploadTask(file, url), md5);
                }
            }
        }

        /// <summary>
        /// 重新开始所有失败的上传
        /// </summary>
        public void ReStartAllErrorTask()
        {
            List<AsyncUploadTask> errors;
            lock (tasks)
            {
                errors = new List<AsyncUploadTask>(UpErrorList);
                UpErrorList.Clear();
            }
            foreach (AsyncUploadTask task in errors)
            {
                StartTask(task, null);
            }
        }

        /// <summary>
        /// 上传文件：isShare为true时按MD5存为共享文件，否则存到 web/guid/version/文件名
        /// </summary>
        public async Task<bool> UploadShareFile(string file, string objectName, bool isShare, string sessionId, string guid = "", int version = 0)
        {
            if (!File.Exists(file))
            {
                return false;
            }
            string url = (isShare ? ShareUrl(FileClass.GetMD5HashFromFile(file)) : ProjectFileUrl(guid, version, file))
                + "?object=" + Utils.URLEncode(objectName) + "&sessionid=" + sessionId;
            bool ok = await new AsyncUploadTask(file, url).Start();
            if (ok)
            {
                System.Threading.Interlocked.Increment(ref UploadFileCountBin);
            }
            return ok;
        }

        /// <summary>
        /// 上传前检查：服务器确认该文件（MD5）可用，ret为1时通过
        /// </summary>
        public Task<bool> UploadPreCheck(string objectName, string file, int type, int isShare, int version)
        {
            return Task.Run(() =>
            {
                if (!File.Exists(file))
                {
                    return false;
                }
                string url = WebClass.BASE_CG + "interapi/project/v3/upload/pre_check?object=" + Utils.URLEncode(objectName)
                    + "&md5=" + FileClass.GetMD5HashFromFile(file) + "&type=" + type + "&share=" + isShare + "&ver=" + version
                    + "&sessionid=" + SessionId();
                Hashtable ht = WebClass.jsonToHash(WebClass.RequestURL(Utils.GetFinalInterface(url), out _));
                return ht != null && ht["ret"] != null && ht["ret"].ToString() == "1";
            });
        }

        /// <summary>
        /// 上传工程备份到 ouser/uid/guid/：Data\StoryNew.data存为 other/StoryNew版本.data，
        /// 有的Game.bin、Mall.bin、MallNew.bin、End.bin存为 bin/文件名；然后重新读取NetDiskFileList
        /// </summary>
        public async Task<bool> UploadUserFiles(string sessionId, int version)
        {
            string dataPath = Path.Combine(MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.ProjectPath, "Data");
            string url = WebClass.BASE_OSS + "ouser/" + GlobalStaticVar.userInfo.UID + "/" + MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.Pdata.ProjectHeader.ID + "/";
            bool ok = await new AsyncUploadTask(Path.Combine(dataPath, "StoryNew.data"), url + "other/StoryNew" + version + ".data?sessionid=" + sessionId).Start();
            foreach (string name in new string[] { "Game.bin", "Mall.bin", "MallNew.bin", "End.bin" })
            {
                if (File.Exists(Path.Combine(dataPath, name)))
                {
                    ok = await new AsyncUploadTask(Path.Combine(dataPath, name), url + "bin/" + name + "?sessionid=" + sessionId).Start() && ok;
                }
            }
            LoadNetDiskFileList();
            return ok;
        }

        /// <summary>
        /// 读取用户云盘中的文件（登录后、上传备份后）；取不到时保留原来的
        /// </summary>
        public void LoadNetDiskFileList()
        {
            Hashtable ht = WebClass.jsonToHash(WebClass.RequestURL(WebClass.BASE_CG + "interapi/project/v1/file/get_user_files?sessionid=" + SessionId(), out _));
            if (ht != null && ht["ret"] != null && ht["ret"].ToString() == "1")
            {
                NetDiskFileList = WebClass.JsonItemToHash(ht["data"].ToString()).Select(f => new FileItem(f["name"].ToString(), 0, f["md5"].ToString(), f["shared"].ToString(), false)).ToList();
            }
        }

        /// <summary>
        /// 上传作品封面图到 web/guid/version/文件名
        /// </summary>
        public Task<bool> UploadTitleImage(string sessionId, string filePath, string guid, int version)
        {
            if (!File.Exists(filePath))
            {
                return Task.FromResult(false);
            }
            return new AsyncUploadTask(filePath, ProjectFileUrl(guid, version, filePath) + "?object=title&sessionid=" + sessionId).Start();
        }

        /// <summary>
        /// 上报操作位置（不等待结果）
        /// </summary>
        public void RecordTrackingLocation(string location)
        {
            new AsyncFetchurlTask().Load(WebClass.BASE_REPORT + "api/report/tracking?location=" + Utils.URLEncode(location)
                + "&version=" + Utils.URLEncode(Utils.VERSION) + "&sessionid=" + SessionId(), false);
        }

        /// <summary>
        /// 服务器时间（取不到时用本机时间），Unix秒
        /// </summary>
        public string GetServerTime()
        {
            Hashtable ht = WebClass.jsonToHash(WebClass.RequestURL(WebClass.BASE_CG + "interapi/conf/v1/get_server_time", out _));
            if (ht != null && ht["data"] != null && ht["data"].ToString() != "")
            {
                return ht["data"].ToString();
            }
            return ((long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds).ToString();
        }

        /// <summary>
        /// 发布队列状态：code为1时data中有queue_count和msg，为2时出错
        /// </summary>
        public Hashtable UploadGetQueueInfo(string tranId, int fileCount, string serverTime)
        {
            string url = WebClass.BASE_CG + "interapi/project/v3/upload/get_queue_info?tran_id=" + tranId + "&file_count=" + fileCount
                + "&time=" + serverTime + "&sessionid=" + SessionId();
            return WebClass.jsonToHash(WebClass.RequestURL(url, out _));
        }

        private void StartTask(AsyncUploadTask task, string md5)
        {
            lock (tasks)
            {
                if (!tasks.Contains(task))
                {
                    tasks.Add(task);
                }
            }
            task.Start().ContinueWith(t =>
            {
                if (!t.Result)
                {
                    lock (tasks)
                    {
                        UpErrorList.Add(task);
                    }
                }
            });
        }

        private static string ShareUrl(string md5)
        {
            return WebClass.BASE_OSS + "shareres/" + md5.Substring(0, 2) + "/" + md5;
        }

        private static string ProjectFileUrl(string guid, int version, string file)
        {
            return WebClass.BASE_OSS + "web/" + guid + "/" + version + "/" + FileClass.GetFileName(file);
        }

        private static string BaseUrl()
        {
            return WebClass.BASE_OSS + "web/" + MELSAREL.AvgMaker.DataStructure.GlobalObject.GlobalTempVar.Pdata.ProjectHeader.ID + "/";
        }

        private static string SessionId()
        {
            return GlobalStaticVar.userInfo == null ? "" : GlobalStaticVar.userInfo.SessionId;
        }
    }
}
