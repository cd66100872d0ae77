// STAND-IN for the product's own web service, which is not rebuilt here. One small local HTTP server (HttpListener,
// runs under Mono) that answers the paths the editor (001, the plug-ins, 019 FontDeclaration, 020 RealNameWindow),
// the material library (003/004/021) and the updater (022 MainViewModel) call, in the shape those callers parse.
// Every answer is computed from the request and from one folder given at start:
//   - a body PUT or POSTed to a path that is not in the table is stored at that path in the folder (publish uploads,
//     feedback, error reports); a GET (or HEAD) serves the file at its path (with Range and Last-Modified), lists a
//     directory, or finds /shareres|/sharedlib/<md5[0..2]>/<md5> by content;
//   - cloud projects are the folders web/<guid>/<version>/ (Map.bin, ...); a user's cloud files are the project backups
//     ouser/<uid>/<guid>/... and the files that the newest Map.bin of each of those projects lists (fetched by md5); a
//     user's phone is bound while the file phone/<uid> exists; store packs store/<category>/<pack>/<file>;
//     editor update packages tool/update<version>.zip; H5 engine packages h5/<version>.zip; allowed fonts fonts/* and
//     the fonts declared through add_font; activity/roles.txt ("id,nick" lines) and activity/<gid>.xls;
//   - sign-in answers one test user (TestUser / TestPassword) and refuses any other; every other session-bound path
//     wants that user's session id. Paid things answer unpaid (is_buy 0, super_flag 0); the sign code is refused;
//   - a request that its caller signs with a key named in the code (updater "settings.ini", material-library login
//     "YOUR_API_KEY", /api/tool, initUpload, get_game_path, get_result: "YOUR_API_SECRET" / "YOUR_API_SIGN_KEY", the
//     placeholders of this copy, and pre_check) is refused when its sign does not match.
// The material library's own paths are not in the code (its GlobalInfo.AppUrlInfo is missing): the stand-in answers
// them under /material/ (see the table).
// Start: mono WebStandIn.exe [port] [folder]   (defaults 8090 and ./webroot); the editor's Setting.xml points here.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace WebStandIn
{
    public class StandInServer : IDisposable
    {
        public const string TestUser = "test";
        public const string TestPassword = "test123";
        public const int TestUid = 10001;

        private readonly HttpListener listener = new HttpListener();
        private readonly Dictionary<string, Func<Request, object>> table;
        private readonly Dictionary<string, string> projectNames = new Dictionary<string, string>();
        private readonly Dictionary<string, int> gameIndexes = new Dictionary<string, int>();
        private readonly Dictionary<string, string> publishModes = new Dictionary<string, string>();
        private readonly List<string> declaredFonts = new List<string>();
        private readonly Dictionary<string, List<string>> chosenRoles = new Dictionary<string, List<string>>();

        public StandInServer(string root)
        {
            Root = Path.GetFullPath(root);
            SessionId = Guid.NewGuid().ToString("N");
            table = new Dictionary<string, Func<Request, object>>(StringComparer.OrdinalIgnoreCase)
            {
                // start: update checks (022 at "/", the editor at /api/tool), host configuration
                { "/", UpdaterVersion },
                { "/api/tool?action=get_new_version", ToolVersion },
                { "/api/tool?action=get_local_preview_ver", H5Version },
                { "/api/tool?action=game_status", r => Signed(r, "YOUR_API_SIGN_KEY") ? Json(new { status = 1, data = new { check_level = 0 } }) : Refused("status", "sign error") },
                { "/api/tool?action=check_sign_encode", r => Refused("status", "sign code refused") },
                { "/interapi/conf/v2/url/get_loadurl", r => Json(new { ret = 1, data = new { cloud_url = r.Host, oss_url = new[] { r.Host }, orange_goods_url = r.BaseUrl } }) },
                // sign-in, real name, cloud projects
                { "/interapi/sso/v2/user/real_name_system_login", SignIn },
                { "/interapi/sso/v2/user/set_user_real_name", RealName },
                { "/interapi/sso/v2/user/get_bind_phone", r => Session(r, () => Json(new { ret = 1, data = new { is_bind = FileAt("phone/" + r["uid"]) != null ? 1 : 0 } })) },
                { "/interapi/project/v1/list/get_projectlist_count", r => Session(r, () => Json(new { ret = 1, data = new { count = Projects().Count } })) },
                { "/interapi/project/v1/list/get_projectlist", ProjectList },
                { "/api/common/versions", Versions },
                { "/o_proj_modify.php", r => Session(r, () => Rename(r)) },
                { "/interapi/project/v1/file/get_user_files", r => Session(r, () => Json(new { ret = 1, data = UserFiles() })) },
                // store, fonts
                { "/tool/category_good/get_category_list", r => Json(new { ret = 1, list = Folders("store").Select(c => new { id = c.Name, name = c.Name }) }) },
                { "/tool/category_good/get_catgory_good_list", r => Json(new { ret = 1, list = new { list = Folders("store/" + r["cid"]).Select(p => new { id = p.Name, name = p.Name }) } }) },
                { "/tool/category_good/get_resource_list", Resources },
                { "/interapi/project/v1/file/get_allowed_font_list", r => Json(new { ret = 1, data = AllowedFonts().Select(f => new { font_name = f }) }) },
                { "/interapi/project/v1/file/add_font", AddFont },
                { "/interapi/project/v1/file/get_font_down", r => Files("fonts").Where(f => Path.GetFileNameWithoutExtension(f.Name) == r["font_name"]).Select(f => f.FullName).FirstOrDefault() },
                // publish
                { "/interapi/project/v3/upload/initUpload", InitUpload },
                { "/interapi/project/v3/upload/pre_check", r => !Signed(r, "YOUR_API_SIGN_KEY") ? Refused("ret", "sign error") : Session(r, () => Json(new { ret = 1, md5 = r["md5"] })) },
                { "/interapi/project/v3/upload/get_queue_info", QueueInfo },
                { "/interapi/conf/v1/get_server_time", r => Json(new { ret = 1, data = ((long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds).ToString() }) },
                { "/api/report/tracking", r => Json(new { ret = 1, location = r["location"] }) },
                { "/pkg/game/check_proj_auth", r => Session(r, () => Json(new { ret = 1, super_flag = 0 })) },
                { "/pkg/game/get_game_version", r => Session(r, () => Json(new { ret = 1, data = new[] { new { version = HeadVersion(r["guid"]) } } })) },
                { "/pkg/game/get_game_path", GamePath },
                { "/pkg/game/get_result", r => !Signed(r, "YOUR_API_SIGN_KEY") ? Refused("ret", "sign error") : Session(r, () => Json(new { ret = 1, msg = "ok" })) },
                { "/pkg/game/add_update_log", r => Session(r, () => Json(new { ret = 1, code = 0, msg = "ok" })) },
                { "/PropShop/tool/v1/game/addorupdatepropgoods", r => Session(r, () => Json(new { status = 1, msg = "ok" })) },
                { "/HpSys/tool/v1/game/add_or_update_lock_lists", r => Session(r, () => Json(new { status = 1, msg = "ok" })) },
                { "/cg-game-check-text/v1/game/check/texts", BadWords },
                // activity (001 ActivityTag, 003 Activity), material library search (021)
                { "/api/activity/get_role_list", RoleList },
                { "/api/activity/submit_role_setting", SubmitRoles },
                { "/material/activity/love_role_detail", r => Json(new { status = 1, data = Chosen(r["gid"]).Select(c => new { cdk = c, joinTime = DateTime.Now.ToString("yyyy/MM/dd") }) }) },
                { "/material/activity/download_excel", r => FileAt("activity/" + r["gid"] + ".xls") },
                { "/material/goods/count", r => Session(r, () => Json(new { status = 1, data = new { count = Goods(r).Count } })) },
                { "/material/goods/list", r => Session(r, () => GoodsList(r)) },
            };
        }

        public string Root { get; private set; }

        public int Port { get; private set; }

        /// <summary>The session id of the test user, answered by sign-in.</summary>
        public string SessionId { get; private set; }

        public string BaseUrl
        {
            get { return "http://127.0.0.1:" + Port + "/"; }
        }

        public static void Main(string[] args)
        {
            StandInServer server = new StandInServer(args.Length > 1 ? args[1] : "webroot");
            Directory.CreateDirectory(server.Root);
            server.Start(args.Length > 0 ? int.Parse(args[0]) : 8090);
            Console.WriteLine("Web stand-in on " + server.BaseUrl + " serving " + server.Root + "; test user " + TestUser + " / " + TestPassword);
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>Starts listening on 127.0.0.1:port; port 0 takes a free one.</summary>
        public StandInServer Start(int port)
        {
            if (port == 0)
            {
                TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            Port = port;
            listener.Prefixes.Add(BaseUrl);
            listener.Start();
            new Thread(Serve) { IsBackground = true, Name = "WebStandIn" }.Start();
            return this;
        }

        public void Dispose()
        {
            listener.Close();
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                try
                {
                    HttpListenerContext context = listener.GetContext();
                    ThreadPool.QueueUserWorkItem(c => Handle((HttpListenerContext)c), context);
                }
                catch (Exception)
                {
                    return;
                }
            }
        }

        /// <summary>One request at a time reads and changes the state; reading and writing the bodies run side by side.</summary>
        private void Handle(HttpListenerContext context)
        {
            try
            {
                Request request = new Request(context.Request);
                string key = request.Path == "/api/tool" ? request.Path + "?action=" + request["action"] : request.Path;
                Func<Request, object> handler;
                object answer;
                lock (table)
                {
                    if (table.TryGetValue(key, out handler))
                    {
                        Request.ParseArgs(Encoding.UTF8.GetString(request.Body), request.Args);
                        answer = handler(request);
                    }
                    else
                    {
                        answer = Store(request);
                    }
                }
                Answer(context, request, answer);
            }
            catch (Exception e)
            {
                try
                {
                    Answer(context, null, Json(new { ret = 0, status = 0, msg = e.Message }), 500);
                }
                catch (Exception)
                {
                    context.Response.Abort();
                }
            }
        }

        #region answers

        private static JObject Json(object value)
        {
            return JObject.FromObject(value);
        }

        private static JObject Refused(string field, string msg)
        {
            JObject answer = new JObject();
            answer[field] = 0;
            answer["msg"] = msg;
            return answer;
        }

        private object Session(Request r, Func<object> answer)
        {
            return r["sessionid"] == SessionId ? answer() : Json(new { ret = 0, status = 0, code = 7, msg = "session invalid" });
        }

        /// <summary>
        /// A request signed as its callers sign: md5 of its parameters but sign, sorted (022 by culture, the rest
        /// ordinal), + key. The callers sign HttpUtility.UrlEncode's lower-case escapes, which the request carries in
        /// upper case.
        /// </summary>
        private static bool Signed(Request r, string key)
        {
            List<string> parts = r.RawArgs.Where(p => !p.StartsWith("sign=")).ToList();
            List<string> lowerEscapes = parts.Select(p => System.Text.RegularExpressions.Regex.Replace(p, "%[0-9A-F]{2}", m => m.Value.ToLowerInvariant())).ToList();
            return new[] { parts, lowerEscapes }.Any(args => new[] { StringComparer.Ordinal, StringComparer.CurrentCulture }.Any(order =>
                string.Equals(Md5(Encoding.UTF8.GetBytes(string.Join("&", args.OrderBy(p => p, order)) + key)), r["sign"], StringComparison.OrdinalIgnoreCase)));
        }

        private void Answer(HttpListenerContext context, Request request, object answer, int status = 200)
        {
            HttpListenerResponse response = context.Response;
            byte[] body;
            string file = answer as string;
            if (file != null)
            {
                body = File.ReadAllBytes(file);
                response.ContentType = "application/octet-stream";
                response.AddHeader("Last-Modified", File.GetLastWriteTimeUtc(file).ToString("r"));
                int from;
                string range = request.Range;
                if (range != null && range.StartsWith("bytes=") && int.TryParse(range.Substring(6).TrimEnd('-'), out from) && from < body.Length)
                {
                    status = 206;
                    response.AddHeader("Content-Range", "bytes " + from + "-" + (body.Length - 1) + "/" + body.Length);
                    body = body.Skip(from).ToArray();
                }
            }
            else
            {
                if (answer == null)
                {
                    status = 404;
                    answer = Json(new { ret = 0, status = 0, msg = "not found" });
                }
                body = new UTF8Encoding(false).GetBytes(((JObject)answer).ToString(Newtonsoft.Json.Formatting.None));
                response.ContentType = "application/json; charset=utf-8";
            }
            response.StatusCode = status;
            response.ContentLength64 = body.Length;
            try
            {
                response.OutputStream.Write(body, 0, request != null && request.Method == "HEAD" ? 0 : body.Length);
                response.Close();
            }
            catch (Exception)
            {
                response.Abort();
            }
        }

        #endregion

        #region the store folder

        private string Local(string path)
        {
            string[] parts = path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Any(p => p == ".." || p == "."))
            {
                throw new ArgumentException("bad path " + path);
            }
            return Path.Combine(new[] { Root }.Concat(parts).ToArray());
        }

        private IEnumerable<DirectoryInfo> Folders(string path)
        {
            DirectoryInfo dir = new DirectoryInfo(Local(path));
            return dir.Exists ? dir.GetDirectories().OrderBy(d => d.Name, StringComparer.Ordinal) : Enumerable.Empty<DirectoryInfo>();
        }

        private IEnumerable<FileInfo> Files(string path)
        {
            DirectoryInfo dir = new DirectoryInfo(Local(path));
            return dir.Exists ? dir.GetFiles().OrderBy(f => f.Name, StringComparer.Ordinal) : Enumerable.Empty<FileInfo>();
        }

        private string FileAt(string path)
        {
            string local = Local(path);
            return File.Exists(local) ? local : null;
        }

        /// <summary>A path outside the table: store an upload there, or serve, list or find what is there.</summary>
        private object Store(Request r)
        {
            string local = Local(r.Path);
            if (r.Method == "PUT" || r.Method == "POST")
            {
                Directory.CreateDirectory(Path.GetDirectoryName(local));
                File.WriteAllBytes(local, r.Body);
                return Json(new { ret = 1, status = 1, msg = "stored", path = r.Path, size = r.Body.Length, md5 = Md5(r.Body) });
            }
            if (File.Exists(local))
            {
                return local;
            }
            if (Directory.Exists(local))
            {
                return Json(new
                {
                    ret = 1,
                    status = 1,
                    data = Files(r.Path).Select(f => new { name = f.Name, size = f.Length, md5 = Md5(File.ReadAllBytes(f.FullName)), time = Time(f.LastWriteTime) })
                });
            }
            string[] parts = r.Path.Split('/');
            if (parts.Length == 4 && (parts[1] == "shareres" || parts[1] == "sharedlib"))
            {
                return Directory.GetFiles(Root, "*", SearchOption.AllDirectories).FirstOrDefault(f => Md5(File.ReadAllBytes(f)) == parts[3].ToLowerInvariant());
            }
            return null;
        }

        #endregion

        #region update checks (updater, editor, H5 engine)

        private static bool Newer(string now, string offered)
        {
            int[] a = now.Split('.').Select(s => int.Parse(s)).ToArray();
            int[] b = offered.Split('.').Select(s => int.Parse(s)).ToArray();
            for (int i = 0; i < Math.Max(a.Length, b.Length); i++)
            {
                int x = i < a.Length ? a[i] : 0, y = i < b.Length ? b[i] : 0;
                if (x != y)
                {
                    return x < y;
                }
            }
            return false;
        }

        /// <summary>The newest package in a folder, its version being its name without prefix and ".zip", if newer than current.</summary>
        private FileInfo NewestPackage(string folder, string prefix, string current, out string version)
        {
            version = current;
            FileInfo newest = null;
            foreach (FileInfo file in Files(folder).Where(f => f.Name.StartsWith(prefix) && f.Name.EndsWith(".zip")))
            {
                string offered = file.Name.Substring(prefix.Length, file.Name.Length - prefix.Length - 4);
                if (Newer(version, offered))
                {
                    version = offered;
                    newest = file;
                }
            }
            return newest;
        }

        private object UpdaterVersion(Request r)
        {
            if (r["toolVersion"] == null)
            {
                return null;
            }
            if (!Signed(r, "settings.ini"))
            {
                return Json(new { code = "1", msg = "sign error" });
            }
            string version;
            FileInfo package = NewestPackage("tool", "update", r["toolVersion"], out version);
            if (package == null)
            {
                return Json(new { code = "0", data = new { Item = new { version } } });
            }
            return Json(new
            {
                code = "0",
                data = new
                {
                    Item = new { version, IsMustUpdate = false, FileName = package.Name, FileMd5 = Md5(File.ReadAllBytes(package.FullName)), FileSize = package.Length, DownUrl = r.BaseUrl + "tool/" + package.Name }
                }
            });
        }

        private object ToolVersion(Request r)
        {
            if (!Signed(r, "YOUR_API_SECRET"))
            {
                return Refused("status", "sign error");
            }
            string version;
            FileInfo package = NewestPackage("tool", "update", r["version"], out version);
            return Json(new { status = 1, data = new { info = new { tool_version = version, is_must_update = false, update_desc = package == null ? "" : package.Name } } });
        }

        private object H5Version(Request r)
        {
            if (!Signed(r, "YOUR_API_SECRET"))
            {
                return Refused("status", "sign error");
            }
            string version;
            FileInfo package = NewestPackage("h5", "", r["nver"], out version);
            return Json(new { status = 1, data = new { preview = new { version, down_url = package == null ? "" : r.BaseUrl + "h5/" + package.Name } } });
        }

        #endregion

        #region sign-in and real name

        private object SignIn(Request r)
        {
            if (!Signed(r, "YOUR_API_KEY"))
            {
                return Refused("ret", "sign error");
            }
            string user = null, password = null;
            string auth = Encoding.UTF8.GetString(Convert.FromBase64String((r["auth"] ?? "").Replace(' ', '+')));
            Dictionary<string, string> fields = auth.TrimStart().StartsWith("{")
                ? JObject.Parse(auth).Descendants().OfType<JProperty>().Where(p => p.Value is JValue)
                    .GroupBy(p => p.Name.ToLowerInvariant()).ToDictionary(g => g.Key, g => g.First().Value.ToString())
                : Request.ParseArgs(auth, null);
            fields.TryGetValue("username", out user);
            fields.TryGetValue("password", out password);
            if (FromHex(user) != TestUser || FromHex(password) != TestPassword)
            {
                return Json(new { ret = 0, msg = "wrong user name or password" });
            }
            return Json(new { ret = 1, msg = "ok", data = new { uid = TestUid, session_id = SessionId, username = TestUser, nickname = TestUser } });
        }

        /// <summary>The callers send user name and password as hex of their UTF-8 bytes; plain text passes unchanged.</summary>
        private static string FromHex(string text)
        {
            if (text == null || text.Length % 2 != 0 || !text.All(Uri.IsHexDigit))
            {
                return text;
            }
            byte[] bytes = new byte[text.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
            {
                bytes[i] = Convert.ToByte(text.Substring(i * 2, 2), 16);
            }
            return Encoding.UTF8.GetString(bytes);
        }

        private object RealName(Request r)
        {
            return Session(r, () => string.IsNullOrEmpty(r["name"]) || (r["id_card"] ?? "").Length != 18 || r["uid"] != TestUid.ToString()
                ? Json(new { ret = 0, msg = "name or id card refused" })
                : Json(new { ret = 1, msg = "real name set for " + r["name"] }));
        }

        #endregion

        #region cloud projects and publish

        private class ProjectVersion
        {
            public int Number;
            public DateTime Time;
        }

        private List<DirectoryInfo> Projects()
        {
            return Folders("web").OrderByDescending(d => d.LastWriteTime).ToList();
        }

        private IEnumerable<ProjectVersion> Versions(string guid)
        {
            int number;
            return Folders("web/" + guid).Where(d => int.TryParse(d.Name, out number)).Select(d => new ProjectVersion { Number = int.Parse(d.Name), Time = d.LastWriteTime });
        }

        private string ProjectName(string guid)
        {
            string name;
            return projectNames.TryGetValue(guid, out name) ? name : guid;
        }

        private int GameIndex(string guid)
        {
            if (!gameIndexes.ContainsKey(guid))
            {
                gameIndexes[guid] = gameIndexes.Count + 1;
            }
            return gameIndexes[guid];
        }

        private object ProjectList(Request r)
        {
            int page = int.Parse(r["page"] ?? "1");
            return Session(r, () => Json(new
            {
                ret = 1,
                data = Projects().Skip((page - 1) * 10).Take(10).Select(d => new { gguid = d.Name, proj_name = ProjectName(d.Name), time = Time(d.LastWriteTime) })
            }));
        }

        private object Versions(Request r)
        {
            string guid = r["guid"];
            return Json(new
            {
                status = 1,
                data = Versions(guid).Select(v =>
                {
                    string mode;
                    return new
                    {
                        version = v.Number.ToString(),
                        create_time = Time(v.Time),
                        gindex = GameIndex(guid).ToString(),
                        name = ProjectName(guid),
                        pmode = publishModes.TryGetValue(guid + "/" + v.Number, out mode) ? mode : "1"
                    };
                })
            });
        }

        private object Rename(Request r)
        {
            if (r["op"] == "0" && !string.IsNullOrEmpty(r["value"]))
            {
                projectNames[r["guid"]] = r["value"];
            }
            return Json(new { ret = 1, msg = "ok" });
        }

        private int HeadVersion(string guid)
        {
            return Versions(guid).Select(v => v.Number).DefaultIfEmpty(0).Max();
        }

        /// <summary>
        /// The test user's cloud files: each file under ouser/&lt;uid&gt;/ (shared "0", named by its path there), and for
        /// each project folder there the entries of its newest web/&lt;guid&gt;/&lt;version&gt;/Map.bin (shared "1",
        /// named &lt;guid&gt;/&lt;entry&gt;). Map.bin: a count, then each entry's name, size and md5 (ints of 4 bytes, lowest
        /// first; strings as their byte count and UTF-8 bytes).
        /// </summary>
        private List<object> UserFiles()
        {
            DirectoryInfo home = new DirectoryInfo(Local("ouser/" + TestUid));
            List<object> files = (home.Exists ? home.GetFiles("*", SearchOption.AllDirectories) : new FileInfo[0])
                .Select(f => (object)new { name = f.FullName.Substring(home.FullName.Length + 1).Replace('\\', '/'), md5 = Md5(File.ReadAllBytes(f.FullName)), shared = "0" }).ToList();
            foreach (DirectoryInfo project in Folders("ouser/" + TestUid))
            {
                string map = FileAt("web/" + project.Name + "/" + HeadVersion(project.Name) + "/Map.bin");
                if (map == null)
                {
                    continue;
                }
                using (BinaryReader reader = new BinaryReader(File.OpenRead(map)))
                {
                    for (int count = reader.ReadInt32(); count > 0; count--)
                    {
                        string name = Encoding.UTF8.GetString(reader.ReadBytes(reader.ReadInt32()));
                        reader.ReadInt32();
                        files.Add(new { name = project.Name + "/" + name, md5 = Encoding.UTF8.GetString(reader.ReadBytes(reader.ReadInt32())), shared = "1" });
                    }
                }
            }
            return files;
        }

        private object InitUpload(Request r)
        {
            if (!Signed(r, "YOUR_API_SIGN_KEY"))
            {
                return Refused("ret", "sign error");
            }
            return Session(r, () => Json(new { ret = 1, msg = "ok", data = new { tran_id = r["guid"] + "_" + r["proj_ver"], guid = r["guid"], proj_ver = r["proj_ver"] } }));
        }

        private object GamePath(Request r)
        {
            if (!Signed(r, "YOUR_API_SIGN_KEY"))
            {
                return Refused("ret", "sign error");
            }
            return Session(r, () =>
            {
                string guid = r["guid"];
                projectNames[guid] = r["proj_name"];
                publishModes[guid + "/" + r["ver"]] = r["pmode"];
                int index = GameIndex(guid);
                return Json(new { ret = 1, msg = "ok", gindex = index.ToString(), game_url = r.BaseUrl + "game/" + (r["pmode"] == "0" ? "" : "debug/") + index + "/ver/" + r["ver"] });
            });
        }

        /// <summary>Publish uploads are stored as they come, so the queue is always empty; a lost session is an error (code 2).</summary>
        private object QueueInfo(Request r)
        {
            return r["sessionid"] != SessionId
                ? Json(new { code = "2", data = new { msg = "session invalid" } })
                : Json(new { code = "1", data = new { queue_count = "0", msg = r["file_count"] + " files received" } });
        }

        /// <summary>Game.bin is checked once uploaded (by its md5); the stand-in has no word list, so it finds nothing.</summary>
        private object BadWords(Request r)
        {
            string md5 = (r["gameBinMd5"] ?? "").ToLowerInvariant();
            bool uploaded = md5.Length > 2 && FileAt("shareres/" + md5.Substring(0, 2) + "/" + md5) != null;
            return Json(new { isOk = uploaded, list = new object[0] });
        }

        private IEnumerable<string> AllowedFonts()
        {
            return Files("fonts").Select(f => Path.GetFileNameWithoutExtension(f.Name)).Concat(declaredFonts).Distinct();
        }

        private object AddFont(Request r)
        {
            return Session(r, () =>
            {
                if (string.IsNullOrEmpty(r["font_name"]) || string.IsNullOrEmpty(r["download_url"]))
                {
                    return Json(new { ret = 0, msg = "font name and download address are needed" });
                }
                declaredFonts.Add(r["font_name"]);
                return Json(new { ret = 1, msg = "font " + r["font_name"] + " declared" });
            });
        }

        #endregion

        #region store, material library, activity

        private object Resources(Request r)
        {
            List<FileInfo> files = Folders("store").SelectMany(c => Files("store/" + c.Name + "/" + r["gid"])).ToList();
            int page = int.Parse(r["page"] ?? "1");
            return Json(new
            {
                ret = 1,
                list = new { total_count = files.Count, list = files.Skip((page - 1) * 100).Take(100).Select(f => new { resmd5 = Md5(File.ReadAllBytes(f.FullName)), extra = f.Name, music_time = "" }) }
            });
        }

        /// <summary>The goods of the material library: the store packs whose name holds the keyword, in one category or all.</summary>
        private List<object> Goods(Request r)
        {
            string keyword = r["keyword"] ?? "";
            string cid = r["cid"];
            return Folders("store").Where(c => string.IsNullOrEmpty(cid) || cid == "0" || c.Name == cid)
                .SelectMany(c => Folders("store/" + c.Name).Where(p => p.Name.Contains(keyword)).Select(p => (object)new { id = p.Name, name = p.Name, cid = c.Name, is_buy = 0 })).ToList();
        }

        private object GoodsList(Request r)
        {
            int page = int.Parse(r["page"] ?? "1");
            int size = int.Parse(r["size"] ?? "12");
            List<object> goods = Goods(r);
            return Json(new { status = 1, count = goods.Count, data = goods.Skip((page - 1) * size).Take(size) });
        }

        private List<string> Chosen(string gindex)
        {
            List<string> chosen;
            return chosenRoles.TryGetValue(gindex ?? "", out chosen) ? chosen : new List<string>();
        }

        private object RoleList(Request r)
        {
            string roles = FileAt("activity/roles.txt");
            List<string> chosen = Chosen(r["gindex"]);
            return Json(new
            {
                retCode = 1,
                data = new
                {
                    level = "0",
                    charact = (roles == null ? new string[0] : File.ReadAllLines(roles)).Where(l => l.Contains(",")).Select(l => l.Split(new[] { ',' }, 2))
                        .Select(p => new { character_id = int.Parse(p[0]), character_img_url = "", character_nick = p[1].Trim(), is_check = chosen.Contains(p[0]) ? 1 : 0 })
                }
            });
        }

        private object SubmitRoles(Request r)
        {
            chosenRoles[r["gindex"] ?? ""] = (r["cid"] ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            return Json(new { retCode = 1, msg = "ok" });
        }

        #endregion

        private static string Time(DateTime time)
        {
            return time.ToString("yyyy-MM-dd HH:mm:ss");
        }

        private static string Md5(byte[] data)
        {
            using (MD5 md5 = MD5.Create())
            {
                return string.Concat(md5.ComputeHash(data).Select(b => b.ToString("x2")));
            }
        }

        /// <summary>One request: its path (slashes collapsed), its query arguments (and the form in its body, for the table), its body.</summary>
        private class Request
        {
            public Request(HttpListenerRequest request)
            {
                Method = request.HttpMethod;
                Host = request.Url.Authority;
                Range = request.Headers["Range"];
                string[] raw = request.RawUrl.Split(new[] { '?' }, 2);
                Path = "/" + string.Join("/", raw[0].Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries).Select(Uri.UnescapeDataString));
                RawArgs = raw.Length > 1 ? raw[1].Split('&').ToList() : new List<string>();
                using (MemoryStream body = new MemoryStream())
                {
                    request.InputStream.CopyTo(body);
                    Body = body.ToArray();
                }
                Args = ParseArgs(raw.Length > 1 ? raw[1] : "", null);
            }

            public string Method { get; private set; }

            public string Path { get; private set; }

            public string Host { get; private set; }

            public string Range { get; private set; }

            public List<string> RawArgs { get; private set; }

            public Dictionary<string, string> Args { get; private set; }

            public byte[] Body { get; private set; }

            public string BaseUrl
            {
                get { return "http://" + Host + "/"; }
            }

            public string this[string name]
            {
                get
                {
                    string value;
                    return Args.TryGetValue(name, out value) ? value : null;
                }
            }

            public static Dictionary<string, string> ParseArgs(string text, Dictionary<string, string> args)
            {
                args = args ?? new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                foreach (string part in text.Split('&').Where(p => p.Length > 0))
                {
                    string[] pair = part.Split(new[] { '=' }, 2);
                    args[Uri.UnescapeDataString(pair[0].Replace('+', ' '))] = pair.Length > 1 ? Uri.UnescapeDataString(pair[1].Replace('+', ' ')) : "";
                }
                return args;
            }
        }
    }
}
