/*
 * Fetches an activity's role list from the app server and downloads its spreadsheet file on a
 * background thread, reporting progress through events. GetActivityLoveRoleDetail is synchronous,
 * logs failures through SysLogs and returns null on any failure. GetRoleStream passes a
 * DownloadReq to a new thread running DownloadData, which builds the URL and calls GetHttpBytes.
 * GetHttpBytes streams the response to disk, raising Downloading periodically and Downloaded at
 * the end. DownloadData turns any exception into a Downloaded event, so subscribers always learn
 * the outcome through that event rather than through a return value.
 */
using System;
using System.Net;
using System.IO;
using System.Threading;
using System.Collections;
using System.Collections.Generic;

using Material.Data;
using Material.Common;
using Material.Proxy;
namespace Material.Logic
{
    public class DownloadEventArgs: EventArgs
    {
        /// <summary>
        /// Holds a 0–99 percentage when IsPercentage is true, otherwise a raw byte count.
        /// </summary>
        public Int64 Size { get; set; }
        public Boolean IsPercentage { get; set; }
        /// <summary>
        /// Set only when DownloadData caught an exception; the normal paths leave it null.
        /// </summary>
        public String Message { get; set; }
        public HttpStatusCode Code { get; set; }
    }
    /// <summary>
    /// Bundles both arguments into one object, because ParameterizedThreadStart passes a single
    /// Object to the thread.
    /// </summary>
    public class DownloadReq
    {
        public Int32 gid;
        public String path;
    }

    public class Activity
    {
        #region 变量定义
        public String ActivityType;
        public DateTime StartTime;
        public DateTime EndTime;
        public String Name;
        #endregion

        #region event
        public delegate void DownloadNotifyHandler(Object sender, DownloadEventArgs e);
        public delegate void DownloadCompleted(Object sender, DownloadEventArgs e);
        /// <summary>
        /// Both events are raised on the worker thread started by GetRoleStream, so UI subscribers
        /// must marshal back to their own thread.
        /// </summary>
        public event DownloadNotifyHandler Downloading;
        public event DownloadCompleted Downloaded;
        #endregion

        #region 
        public Activity()
        {
            ActivityType = "";
            Name = "";
        }
        public ActivityLoveRole GetActivityLoveRoleDetail(Int32 gid)
        {
            Hashtable ht;
            String retStr;
            // The gid fills the {0} placeholder of the configured detail path.
            String url = String.Format(GlobalInfo.AppBaseUrl + GlobalInfo.AppUrlInfo.ActivityLoveRoleDetail, gid.ToString());
            Int32 statusCode = 0;
            String version = GlobalInfo.Version;
            ActivityLoveRole retRole = new ActivityLoveRole(null);
            try
            {
                using (HttpClient http = new HttpClient())
                {
                    retStr = http.GetHttpContent(url, ref statusCode);
                }
                if (statusCode != 200)
                {
                    using (SysLogs Logs = new SysLogs()) { Logs.SendErrorLog(version, "请求返回代码错误", 1, url, statusCode.ToString(), "登陆", 1); }
                    return null;
                }
            }
            catch( WebException e)
            {
                using (SysLogs Logs = new SysLogs())
                {
                    Logs.SendErrorLog(version, String.Format("获取礼包码失败:{0}", e.Message), 1, url, ((int)e.Status).ToString(), "登陆", 1);
                }
                return null;
            }
            catch (Exception e)
            {
                using (SysLogs Logs = new SysLogs())
                {
                    Logs.SendErrorLog(version, String.Format("获取礼包码失败:{0}", e.Message), 1, url, "0", "登陆", 1);
                }
                return null;
            }
            ht = JsonHelper.GetKeyValueTable(retStr);
            // Only a JSON "status" of 1 counts as success; any other value yields null, with
            // nothing logged.
            if ((int)JsonHelper.GetJsonObject(ht["status"], typeof(System.Int32)) != 1)
                return null;
            List<Hashtable> list = JsonHelper.GetKeyValueTableOfList(ht["data"]);
            if (list == null || list.Count ==0)
                return null;
            List<Hashtable> roleDetails = new List<Hashtable>();
            // Default file name, replaced if a row carries the marker value in "cdk"; if several
            // rows do, the last one wins.
            String fileName = gid.ToString() + ".xls";
            for (Int32 i = 0; i < list.Count; i++)
            {
                // A row whose "cdk" equals the fixed marker string is not a player; its "joinTime"
                // field supplies the file name instead.
                if(list[i]["cdk"].ToString() != "阿瓦罗斯火焰战鹰")
                {
                    Hashtable item = new Hashtable();
                    item.Add("playerId", list[i]["cdk"]);
                    // Slashes are stripped from the key, so "ab/cd" becomes "abcd"; each player
                    // gets a single-element list.
                    item.Add("cdkeys", new List<String>() { list[i]["joinTime"].ToString().Replace("/","") });
                    roleDetails.Add(item);
                }
                else
                    fileName = list[i]["joinTime"].ToString();
            }
            ActivityLoveRole row = new ActivityLoveRole(roleDetails);
            row.FileName = fileName;
            return row;
        }
        public void GetHttpBytes(String url, String path)
        {
            Byte[] retBytes = new Byte[0];
            HttpWebRequest Myrq = WebRequest.Create(url) as HttpWebRequest;
            Myrq.Method = "POST";
            Myrq.ContentType = "application/x-www-form-urlencoded";
            Myrq.ContentLength = 0; // the empty body, declared (Mono does not send it by itself; servers answer 411 without it)
            Byte[] data = new Byte[512];
            // GetResponse can throw, for example on an error status, and nothing here catches it;
            // DownloadData catches it.
            HttpWebResponse myrp = (HttpWebResponse)Myrq.GetResponse();
            // Without a Downloaded subscriber, a non-OK response is still written to the file like
            // a successful one.
            if(myrp.StatusCode != HttpStatusCode.OK && Downloaded != null)
            {
                DownloadEventArgs e = new DownloadEventArgs();
                e.Code = myrp.StatusCode;
                e.Size = 0;
                Downloaded(this, e);
                return;
            }

            Stream stream = myrp.GetResponseStream();
            // Reads 512 bytes at a time. currSize counts every byte read so far, including the
            // chunk about to be written.
            Int32 recSize = stream.Read(data, 0, data.Length);
            Int64 startTicks = DateTime.Now.Ticks;
            Int32 readSize = 0;
            FileStream fs = new FileStream(path, FileMode.Create);
            BinaryWriter br = new BinaryWriter(fs);
            Int32 currSize = recSize;
            // A missing Content-Length leaves total at 0, which switches progress reports to raw
            // byte counts.
            Int32 total = myrp.Headers.Get("Content-Length") == null ? 0 : Int32.Parse(myrp.Headers.Get("Content-Length"));
            while (recSize > 0)
            {
                br.Write(data, 0, recSize);
                // readSize grows after this check, so a report fires once more than 500000 bytes
                // have accumulated, and the counter then resets.
                if (Downloading != null && readSize > 500000)
                {
                    readSize = 0;
                    DownloadEventArgs e = new DownloadEventArgs();
                    if (total == 0)
                    {
                        e.Size = currSize;
                        e.IsPercentage = false;
                    }
                    else
                    {
                        // With total 1,000,000 and currSize 600,000 this gives 60; a body longer
                        // than its declared length is capped at 99.
                        e.Size = (float)currSize / total > 1 ? 99 : (Int32)(((float)currSize / total ) * 100);
                        e.IsPercentage = true;
                    }
                    e.Code = myrp.StatusCode;
                    Downloading(this, e);
                }
                readSize += recSize;
                recSize = stream.Read(data, 0, data.Length);
                currSize += recSize;
            }
            br.Close();
            fs.Close();
            stream.Close();
            Int64 used = (DateTime.Now.Ticks - startTicks) / 10000;
            if (Downloaded != null)
            {
                DownloadEventArgs e = new DownloadEventArgs();
                e.Code = myrp.StatusCode;
                e.Size = currSize;
                // Unlike the progress reports, Size here is always the final byte count;
                // IsPercentage only states whether the length was known.
                e.IsPercentage = total > 0;
                Downloaded(this, e);
            }          
        }

        private void DownloadData(Object req)
        {
            DownloadReq polyReq = (DownloadReq)req;
            String url = String.Format(GlobalInfo.AppBaseUrl + GlobalInfo.AppUrlInfo.ActivityDownloadExcel, polyReq.gid.ToString());
            try
            {
                GetHttpBytes(url, polyReq.path);
            }
            catch (Exception ex)
            {
                // Copying the event to a local keeps a subscriber removed on another thread from
                // causing a null call between the check and the call.
                DownloadCompleted handler = Downloaded;
                if (handler != null)
                {
                    WebException we = ex as WebException;
                    HttpWebResponse resp = we == null ? null : we.Response as HttpWebResponse;
                    DownloadEventArgs e = new DownloadEventArgs();
                    // Only a WebException that carries an HTTP response supplies a real status;
                    // every other failure reports 0.
                    e.Code = resp == null ? (HttpStatusCode)0 : resp.StatusCode;
                    e.Size = 0;
                    e.Message = ex.Message;
                    handler(this, e);
                }
            }
        }
        public void GetRoleStream(Int32 gid, String path)
        {
            String version = GlobalInfo.Version;
            try
            {
                DownloadReq item = new DownloadReq();
                item.gid = gid;
                item.path = path;
                Thread thread = new Thread(new ParameterizedThreadStart(DownloadData));
                // Returns as soon as the thread starts; the result arrives only through the
                // Downloaded event.
                thread.Start(item);
            }
            catch(Exception e)
            {
                using (SysLogs Logs = new SysLogs())
                {
                    Logs.SendErrorLog(version, String.Format("下载文件失败:{0}", e.Message), 1, "登陆", "0", "登陆", 1);
                }
            }
        }
        #endregion

    }
}
