/*
 * Shows a small WinForms login form and, on button click, signs and sends the typed credentials to
 * a server login endpoint with an HTTP PUT. The click handler builds a query string, sorts its
 * pairs, appends Key and MD5-hashes the result as the sign parameter, then turns the user name and
 * password into an "auth=" body through GetSignContent. GetTimeStamp must run before
 * GetSignContent, because it stores the seconds value in the shared TimeStamp field that
 * GetFinalContent reads. A parsed reply fills the static uid, session, user and password fields; a
 * parsed or failed reply closes the form, a null reply leaves it open.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Linq;
using System.Text;
using System.Web;
using System.Windows.Forms;
using System.Net;
using System.IO;
using System.Security.Cryptography;
using Newtonsoft.Json;
using RENVALOR;

namespace Material
{
    public partial class LoginWindow : Form
    {
        public static string BASE_CG = JalsaRia.WebClass.BASE_CG; // the editor's setting (Setting.xml WebConfig/BaseCg)
        /// <summary>
        /// Filled by Button1_Click after a successful login; being static, they stay readable after
        /// the form closes.
        /// </summary>
        public static int uid;
        public static string session;
        public static string user;
        public static string password;
        /// <summary>
        /// Appended to the sorted query only for hashing, so the sign depends on it while the URL
        /// never carries it.
        /// </summary>
        private static readonly string Key = "YOUR_API_KEY";
        /// <summary>
        /// Empty until the first GetTimeStamp call, which every login attempt makes before building
        /// the body.
        /// </summary>
        private static string TimeStamp = string.Empty;
        /// <summary>
        /// Sent twice: as tool_cur_ver in the query and as cv in the body.
        /// </summary>
        public static string ToolVersion = "2.4.11.1204";
        private Label label1;
        private Label label2;
        private TextBox txtBoxUser;
        private ContextMenuStrip contextMenuStrip1;
        private TextBox txtBoxPassWord;
        private Button button1;

        public LoginWindow()
        {
            InitializeComponent() ;
            StartPosition = FormStartPosition.CenterScreen;
        }

        private void Button1_Click(object sender, EventArgs e) //获取用户名和密码
        {
            // Only exactly empty text is rejected; whitespace-only input still goes to the server.
            if (txtBoxUser.Text == "" || txtBoxPassWord.Text == "")
            {
                MessageBox.Show("用户名或密码不能为空");
            }
            else
            {
                string interfaceName = BASE_CG + "interapi/sso/v2/user/real_name_system_login?sign=";
                string deviceCode = System.Web.HttpUtility.UrlEncode(Environment.OSVersion.ToString());
                string timeStamp = GetTimeStamp();
                // Example of the sorting step: channel_id=0 sorts ahead of device_code=..., so it
                // comes first in the hashed copy.
                string sortString = ("device_code=" + deviceCode + "&nt=get&skey=0&source=0&sv=&token=&ts=" + timeStamp) + "&channel_id=" + 0 + "&tool_cur_ver=" + ToolVersion;
                string contentWithKey = this.GetSortString(sortString) + Key;
                string md5 = this.MD5FromString(contentWithKey);
                // The URL keeps the pairs in their original order; only the hashed copy is sorted.
                string url = interfaceName + md5 + "&" + sortString;
                string content = GetSignContent(txtBoxUser.Text, txtBoxPassWord.Text, ToolVersion, false, "", "");
                byte[] returnString1 = PutUrl(url, Encoding.UTF8.GetBytes(content));

                // PutUrl returns null on any failure; the handler then returns without a message
                // and the form stays open.
                string returnString = returnString1 == null ? null : Encoding.UTF8.GetString(returnString1);
                if (returnString == null)
                {
                    return;
                }

                try
                {
                    // Any exception here, including a reply whose data is missing (loginData.data
                    // is null), lands in the catch and is shown as a wrong-credentials message.
                    LoginData loginData = JsonConvert.DeserializeObject<LoginData>(returnString);
                    uid = loginData.data.uid;
                    // password briefly holds the session id; code() replaces it right after with
                    // the Base64 text of the typed password.
                    password = session = loginData.data.session_id;

                    code();
                }
                catch
                {
                    MessageBox.Show("登陆用户名或密码错误！");
                    this.Close();

                    return;
                }

                this.Close();
            }
        }

        private void code()
        {
            // Encoding.Default uses the system code page, so the Base64 text of non-ASCII names
            // differs between machines.
            user = Convert.ToBase64String(Encoding.Default.GetBytes(txtBoxUser.Text));
            password = Convert.ToBase64String(Encoding.Default.GetBytes(txtBoxPassWord.Text));
        }

        /// <summary>
        /// 获取http访问content
        /// </summary>
        /// <param name="userName">用户名</param>
        /// <param name="passWord">密码</param>
        /// <param name="toolVersion">登陆器版本</param>
        /// <param name="needVerifyCode">是否需要验证码</param>
        /// <param name="verifyCode">验证码</param>
        /// <param name="sessionID">sessionid</param>
        /// <returns></returns>
        public static string GetSignContent(string userName, string passWord, string toolVersion, bool needVerifyCode = false, string verifyCode = "", string sessionID = "")
        {
            string blank = string.Empty;
            // The click handler passes false, so the verify and sid pairs are only added by other
            // callers.
            if (needVerifyCode)
            {
                blank = "&verify=" + verifyCode + "&sid=" + sessionID;
            }
            // Each credential goes through Utils.StrToHex before joining, so raw & or = in a
            // password cannot split the pairs.
            string tempContent = "username=" + Utils.StrToHex(userName) + "&password=" + Utils.StrToHex(passWord) + "&cv=" + toolVersion + "&source=0" + blank;
            string finalContent = GetFinalContent(tempContent, TimeStamp);
            return finalContent;
        }

        /// <summary>
        /// 获取访问content
        /// </summary>
        /// <param name="content"></param>
        /// <param name="timeStamp"></param>
        /// <returns></returns>
        private static string GetFinalContent(string content, string timeStamp)
        {
            // Reads the shared TimeStamp field set by GetTimeStamp, so the body and the URL's ts
            // carry the same value.
            string straightJsonString = Utils.InterfaceStringToJson(content, TimeStamp);
            string finalContent = "auth=" + Utils.StringToBase64(straightJsonString);
            return finalContent;
        }

        /// <summary>
        /// put访问http或http
        /// </summary>
        /// <param name="url"></param>
        /// <param name="data"></param>
        /// <returns>http上传后的返回值</returns>
        public static byte[] PutUrl(string url, byte[] data)
        {
            Stream requestStream = null;
            StreamReader sr = null;
            WebResponse res = null;

            try
            {
                // Example: for a 40-byte body, ContentLength is 40 and must be set before
                // GetRequestStream is opened.
                HttpWebRequest request = (HttpWebRequest)System.Net.WebRequest.Create(url);
                request.Method = "PUT";
                request.Credentials = CredentialCache.DefaultCredentials;
                request.ContentLength = data.Length;
                request.ContentType = "application/octet-stream";
                requestStream = request.GetRequestStream();
                requestStream.Write(data, 0, data.Length);
                requestStream.Close();
                // Nulled after closing so the finally block does not close it a second time.
                requestStream = null;
                // GetResponse throws a WebException for error HTTP statuses, which the catch turns
                // into null like any network failure.
                res = request.GetResponse();
                sr = new StreamReader(res.GetResponseStream());

                // The body is read as text and re-encoded to UTF-8 bytes; the caller decodes it
                // back into a string.
                return Encoding.UTF8.GetBytes(sr.ReadToEnd());
            }
            catch (Exception)
            {
                return null;
            }
            finally
            {
                // Response, reader and request stream are each released here whether the call
                // returned bytes or null.
                if (res != null)
                {
                    res.Close();
                    res.Dispose();
                }
                if (sr != null)
                {
                    sr.Close();
                    sr.Dispose();
                }
                if (requestStream != null)
                {
                    requestStream.Close();
                    requestStream.Dispose();
                }
            }
        }

        /// <summary>
        /// 加密cg_key
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public string MD5FromString(string str)
        {
            // Returns the 16-byte digest as 32 lowercase hex characters, or null if hashing
            // throws.
            try
            {
                // Create a new instance of the MD5CryptoServiceProvider object.
                MD5 md5Hasher = new MD5CryptoServiceProvider();

                // Convert the input string to a byte array and compute the hash.
                byte[] data = md5Hasher.ComputeHash(this.ConvertStringToByte(str));

                // Create a new Stringbuilder to collect the bytes
                // and create a string.
                StringBuilder sBuilder = new StringBuilder();

                // Loop through each byte of the hashed data 
                // and format each one as a hexadecimal string.
                for (int i = 0; i < data.Length; i++)
                    sBuilder.Append(data[i].ToString("x2"));

                // Return the hexadecimal string.
                return sBuilder.ToString();
            }
            catch (Exception)
            {
                return null;
            }
        }

        private byte[] ConvertStringToByte(string str)
        {
            byte[] testByte;
            // The hashed bytes depend on the system code page for any non-ASCII text in the signed
            // string.
            testByte = System.Text.Encoding.Default.GetBytes(str);
            return testByte;
        }

        /// <summary>
        /// 将URL以&符号为分隔符排序
        /// </summary>
        /// <param name="getContent"></param>
        /// <returns></returns>
        public string GetSortString(string getContent)
        {
            string sortString = string.Empty;
            // Example: "ts=9&nt=get&channel_id=0" splits into three pairs and sorts to
            // "channel_id=0&nt=get&ts=9".
            string[] path = getContent.Split('&');
            List<string> pathList = new List<string>();
            pathList.AddRange(path);
            pathList.Sort();
            // Joins all but the last pair with a trailing &, then appends the last one, so the
            // result has no trailing separator.
            for (int i = 0; i < path.Length - 1; i++)
            {
                sortString += pathList[i];
                sortString += "&";
            }

            // Empty input splits into one empty element, the loop runs zero times, and the result
            // is an empty string.
            sortString += pathList[pathList.Count - 1];

            return sortString;
        }

        private static string GetTimeStamp()
        {
            // Seconds since the Unix epoch in UTC; Convert.ToInt64 rounds the fractional seconds
            // to the nearest whole number.
            System.DateTime startTime = new System.DateTime(1970, 1, 1, 0, 0, 0, 0);
            TimeSpan toNow = DateTime.UtcNow.Subtract(startTime);

            // Storing the value in the static field is what lets GetFinalContent use the same
            // timestamp as the URL.
            TimeStamp = Convert.ToInt64(toNow.TotalSeconds).ToString();
            return TimeStamp;
        }

        #region 界面设计
        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// Owns contextMenuStrip1, which Dispose releases through components.
        /// </summary>
        private IContainer components = null;
        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.txtBoxUser = new System.Windows.Forms.TextBox();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.txtBoxPassWord = new System.Windows.Forms.TextBox();
            this.button1 = new System.Windows.Forms.Button();
            this.SuspendLayout();

            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(64, 47);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(53, 12);
            this.label1.TabIndex = 0;
            this.label1.Text = "用户名：";

            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(64, 87);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(41, 12);
            this.label2.TabIndex = 1;
            this.label2.Text = "密码：";

            this.txtBoxUser.Location = new System.Drawing.Point(111, 44);
            this.txtBoxUser.Name = "txtBoxUser";
            this.txtBoxUser.Size = new System.Drawing.Size(100, 21);
            this.txtBoxUser.TabIndex = 2;

            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(61, 4);

            this.txtBoxPassWord.Location = new System.Drawing.Point(111, 84);
            this.txtBoxPassWord.Name = "txtBoxPassWord";
            this.txtBoxPassWord.Size = new System.Drawing.Size(100, 21);
            this.txtBoxPassWord.UseSystemPasswordChar = true;
            this.txtBoxPassWord.TabIndex = 5;

            this.button1.Location = new System.Drawing.Point(95, 144);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(75, 23);
            this.button1.TabIndex = 6;
            this.button1.Text = "登陆";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.Button1_Click);

            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(285, 216);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.txtBoxPassWord);
            this.Controls.Add(this.txtBoxUser);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Name = "LoginWindow";
            this.Text = "单机版登陆";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
        #endregion
    }
    /// <summary>
    /// Holds the same four values as the static login fields.
    /// </summary>
    public class LoginMsg
    {
        public int uid;
        public string session;
        public string user;
        public string password;
    }

    /// <summary>
    /// Json.NET fills these by property name; the click handler reads only data and ignores ret,
    /// code and msg.
    /// </summary>
    public class LoginData
    {
        public int ret { get; set; }
        public int code { get; set; }
        public string msg { get; set; }
        public Data2 data { get; set; }
    }

    /// <summary>
    /// Only uid and session_id are read by the login handler.
    /// </summary>
    public class Data2
    {
        public int uid { get; set; }
        public int vip { get; set; }
        public string exp { get; set; }
        public string netdisk { get; set; }
        public string extra { get; set; }
        public string session_id { get; set; }
        public int admin { get; set; }
        public int sauthor { get; set; }
        public string nick_name { get; set; }
    }

}
