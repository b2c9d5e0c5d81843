// Stand-in for the product's web service and for the WeChat sign-in (the QR page, the QR image
// and the long poll of open.weixin.qq.com / long.open.weixin.qq.com), on 127.0.0.1.
// It works from its data folder: users.txt ("user password userId nickName" a line), samples/
// (<name>.zip + <name>.jpg), published/<userId>/<proName>/ (the AR uploads it stores).
// Tokens come from /api/token and are checked on every call that carries one.
// "Scan confirmed": the QR code holds the address /connect/confirm?uuid=UUID; opening it (the
// phone's part) confirms that QR for the first user of users.txt, or for &user=NAME. Without
// uuid it confirms the newest QR.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using LitJson;
using ZXing;
using ZXing.QrCode;

namespace Server
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: Server.exe <dataDir> [port]");
                return 2;
            }
            var service = new Service(args[0], args.Length > 1 ? int.Parse(args[1]) : 5080);
            service.Start();
            Console.WriteLine("listening on " + service.Root + ", data in " + Path.GetFullPath(args[0]));
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }

    public class Service
    {
        public readonly string Root;
        public TextWriter Log = Console.Out;
        readonly string data;
        readonly HttpListener listener = new HttpListener();
        readonly HashSet<string> tokens = new HashSet<string>();
        readonly List<WeChat> sessions = new List<WeChat>();

        class WeChat { public string State, Uuid, Code, User; }

        class Reply
        {
            public int Status = 200;
            public string Type = "application/json; charset=utf-8";
            public byte[] Body;
        }

        class Form
        {
            public readonly Dictionary<string, string> Fields = new Dictionary<string, string>();
            public readonly Dictionary<string, KeyValuePair<string, byte[]>> Files = new Dictionary<string, KeyValuePair<string, byte[]>>();
            public string this[string name] => Fields.TryGetValue(name, out var v) ? v : null;
        }

        public Service(string dataDir, int port)
        {
            data = Path.GetFullPath(dataDir);
            Root = "http://127.0.0.1:" + port;
            listener.Prefixes.Add(Root + "/");
            listener.Prefixes.Add("http://localhost:" + port + "/");
        }

        public void Start()
        {
            Directory.CreateDirectory(data + "/samples");
            Directory.CreateDirectory(data + "/published");
            listener.Start();
            new Thread(Loop) { IsBackground = true }.Start();
        }

        public void Stop() => listener.Close();

        void Loop()
        {
            while (true)
            {
                HttpListenerContext c;
                try { c = listener.GetContext(); }
                catch (Exception) { return; }
                ThreadPool.QueueUserWorkItem(_ => Handle(c));
            }
        }

        void Handle(HttpListenerContext c)
        {
            Reply reply;
            try
            {
                var form = ReadForm(c.Request);
                lock (this) reply = Answer(Uri.UnescapeDataString(c.Request.Url.AbsolutePath), c.Request.QueryString, form);
            }
            catch (Exception e)
            {
                reply = Text(e.Message, 500);
            }
            Log.WriteLine(c.Request.HttpMethod + " " + c.Request.Url.PathAndQuery + " -> " + reply.Status);
            c.Response.StatusCode = reply.Status;
            c.Response.ContentType = reply.Type;
            c.Response.ContentLength64 = reply.Body.Length;
            c.Response.OutputStream.Write(reply.Body, 0, reply.Body.Length);
            c.Response.Close();
        }

        Reply Answer(string path, NameValueCollection q, Form f)
        {
            if ((path.StartsWith("/api/") && path != "/api/token" || path.StartsWith("/arvr-web/")) && !tokens.Contains(q["token"] ?? string.Empty))
                return Failure("10002", "token invalid");
            string[] parts = path.Trim('/').Split('/');
            switch (path)
            {
                case "/api/token":
                    string token = Guid.NewGuid().ToString("N");
                    tokens.Add(token);
                    return Json(new { token });
                case "/api/authorize": return Authorize(f["username"] ?? string.Empty, f["password"] ?? string.Empty);
                case "/api/goods/sample": return Goods(int.Parse(f["showCount"] ?? "15"), int.Parse(f["currentPage"] ?? "1"));
                case "/arvr-web/ar/delete": return Delete(f["userId"], f["proName"]);
                case "/arvr-web/ar/publish": return Publish(f);
                case "/arvr-web/ar/donelist": return DoneList(q["userId"], q["proName"]);
                case "/app-web/wechat/login2": return LoginPage();
                case "/connect/l/qrconnect": return Poll(q["uuid"]);
                case "/connect/confirm": return Confirm(q["uuid"], q["user"]);
            }
            if (path.StartsWith("/files/samples/")) return File(Path.Combine(data, "samples", Path.GetFileName(path)));
            if (path.StartsWith("/connect/qrcode/")) return QrImage(parts.Last());
            if (path.StartsWith("/app-web/wechat/callback/")) return Callback(parts.Last(), q["code"]);
            if (path.StartsWith("/app-web/wechat/waitVerify/")) return WaitVerify(parts.Last());
            return Text("not found", 404);
        }

        #region web service
        /// <summary>users.txt: user password userId nickName (the nick name may hold spaces, or be left out).</summary>
        List<string[]> Users() =>
            System.IO.File.Exists(data + "/users.txt")
                ? System.IO.File.ReadAllLines(data + "/users.txt").Select(l => l.Trim()).Where(l => l != string.Empty && !l.StartsWith("#"))
                    .Select(l => l.Split(new[] { ' ', '\t' }, 4, StringSplitOptions.RemoveEmptyEntries)).Where(u => u.Length >= 3).ToList()
                : new List<string[]>();

        Reply Authorize(string username, string password)
        {
            if (username == string.Empty) return Failure("10003", "empty user");
            if (password == string.Empty) return Failure("10004", "empty password");
            var user = Users().FirstOrDefault(u => u[0] == username && u[1] == password);
            if (user == null) return Failure("10001", "wrong user or password");
            return Json(new { code = "00000", success = true, data = user.Length > 3 ? (object)new { userId = user[2], nickName = user[3] } : new { userId = user[2] } });
        }

        Reply Goods(int showCount, int currentPage)
        {
            var names = Directory.GetFiles(data + "/samples", "*.zip").Select(Path.GetFileNameWithoutExtension).OrderBy(n => n, StringComparer.Ordinal).ToList();
            showCount = Math.Max(1, showCount);
            var items = names.Skip((currentPage - 1) * showCount).Take(showCount).Select(n => new
            {
                image = Root + "/files/samples/" + n + ".jpg",
                sampleName = n,
                uriPath = Root + "/files/samples/" + n + ".zip",
                fileName = n + ".zip"
            }).ToArray();
            int totalPage = (names.Count + showCount - 1) / showCount;
            return Json(new { code = "00000", success = true, page = new { totalPage, currentPage, showCount, totalResult = names.Count }, data = items });
        }

        string Published(string userId, string proName) =>
            Safe(userId) && Safe(proName) ? Path.Combine(data, "published", userId, proName) : null;

        static bool Safe(string name) => !string.IsNullOrEmpty(name) && name == Path.GetFileName(name) && name != "." && name != "..";

        Reply Delete(string userId, string proName)
        {
            string dir = Published(userId, proName);
            if (dir == null) return Failure("10005", "userId and proName needed");
            if (Directory.Exists(dir)) Directory.Delete(dir, true);
            return Json(new { code = "00000", success = true });
        }

        /// <summary>Stores the recognition image, the content archive and the other fields (publish.txt).</summary>
        Reply Publish(Form f)
        {
            string dir = Published(f["userId"], f["proName"]);
            if (dir == null || !f.Files.ContainsKey("imageData") || !f.Files.ContainsKey("contentData"))
                return Failure("10005", "userId, proName, imageData and contentData needed");
            Directory.CreateDirectory(dir);
            foreach (var file in f.Files.Values)
                System.IO.File.WriteAllBytes(Path.Combine(dir, Path.GetFileName(file.Key)), file.Value);
            System.IO.File.WriteAllLines(Path.Combine(dir, "publish.txt"), f.Fields.Select(p => p.Key + "=" + p.Value));
            return Json(new { code = "00000", success = true });
        }

        Reply DoneList(string userId, string proName)
        {
            string dir = Published(userId, proName);
            if (dir == null || !Directory.Exists(dir) || Directory.GetFiles(dir, "*.zip").Length == 0)
                return Json(new { code = "10007", success = false, data = new object[0] });
            return Json(new { code = "00000", success = true, data = new[] { new { isdone = "1", userId, proName } } });
        }
        #endregion

        #region WeChat sign-in
        /// <summary>The service's sign-in page: the WeChat QR frame and the script that goes to the callback on 405.</summary>
        Reply LoginPage()
        {
            var s = new WeChat { State = Guid.NewGuid().ToString("N"), Uuid = Guid.NewGuid().ToString("N").Substring(0, 16) };
            sessions.Add(s);
            return Text("<html><head><meta charset=\"utf-8\"><title>微信登录</title></head><body>\n"
                + "<iframe src=\"https://open.weixin.qq.com/connect/qrcode/" + s.Uuid + "\"></iframe>\n"
                + "<script>function onCode(c,code){switch(c){case 405:var h=\"http://service.example/app-web/wechat/callback/" + s.State
                + "\";h=h+\"?code=\"+code+\"&state=" + s.State + "\";location.href=h;break;}}</script>\n</body></html>", 200, "text/html; charset=utf-8");
        }

        /// <summary>A PNG of the QR code that holds the confirm address of this uuid.</summary>
        Reply QrImage(string uuid)
        {
            if (sessions.All(s => s.Uuid != uuid)) return Text("unknown uuid", 404);
            var matrix = new QRCodeWriter().encode(Root + "/connect/confirm?uuid=" + uuid, BarcodeFormat.QR_CODE, 200, 200);
            var pixels = new MemoryStream();
            for (int y = 0; y < matrix.Height; y++)
            {
                pixels.WriteByte(0);
                for (int x = 0; x < matrix.Width; x++) pixels.WriteByte(matrix[x, y] ? (byte)0 : (byte)255);
            }
            return new Reply { Type = "image/png", Body = Png(matrix.Width, matrix.Height, pixels.ToArray()) };
        }

        /// <summary>The long poll: 408 while waiting, 405 and the code once the scan is confirmed, 402 for an unknown uuid.</summary>
        Reply Poll(string uuid)
        {
            // Answers at once, whereas WeChat's long poll holds the request open until the state
            // changes. It also never returns WeChat's 404 (scanned, awaiting confirmation) or 403
            // (refused), so a session goes straight from 408 to 405.
            var s = sessions.FirstOrDefault(x => x.Uuid == uuid);
            string errcode = s == null ? "402" : s.Code == null ? "408" : "405";
            return Text("window.wx_errcode=" + errcode + ";window.wx_code='" + s?.Code + "';", 200, "text/javascript");
        }

        Reply Confirm(string uuid, string user)
        {
            var s = uuid == null ? sessions.LastOrDefault() : sessions.FirstOrDefault(x => x.Uuid == uuid);
            var account = Users().FirstOrDefault(u => user == null || u[0] == user);
            if (s == null || account == null) return Text("unknown uuid or user", 404);
            s.User = account[0];
            s.Code = Guid.NewGuid().ToString("N");
            return Text("scan confirmed: " + s.Uuid + " as " + s.User);
        }

        /// <summary>The service's callback: the account (userId) and password of the user who confirmed the scan.</summary>
        Reply Callback(string state, string code)
        {
            var s = sessions.FirstOrDefault(x => x.State == state);
            var account = Users().FirstOrDefault(u => s != null && u[0] == s.User);
            if (s?.Code == null || s.Code != code || account == null) return Failure("10001", "not confirmed");
            return Json(new { code = "00000", success = true, data = new { userId = account[0], password = account[1], nickName = account.ElementAtOrDefault(3) } });
        }

        Reply WaitVerify(string state)
        {
            bool verified = sessions.Any(x => x.State == state && x.Code != null);
            return Json(new { code = verified ? "0" : "1", success = verified });
        }
        #endregion

        #region HTTP helpers
        static Reply Text(string text, int status = 200, string type = "text/plain; charset=utf-8") =>
            new Reply { Status = status, Type = type, Body = Encoding.UTF8.GetBytes(text) };

        static Reply Json(object value) => new Reply { Body = Encoding.UTF8.GetBytes(JsonMapper.ToJson(value)) };

        static Reply Failure(string code, string text) =>
            Json(new { code, success = false, response = new { message = new { code, text } } });

        static Reply File(string file)
        {
            if (!System.IO.File.Exists(file)) return Text("not found", 404);
            string type = file.EndsWith(".jpg") ? "image/jpeg" : file.EndsWith(".png") ? "image/png" : "application/octet-stream";
            return new Reply { Type = type, Body = System.IO.File.ReadAllBytes(file) };
        }

        /// <summary>The fields and files of a multipart/form-data body (what WWWForm sends).</summary>
        static Form ReadForm(HttpListenerRequest r)
        {
            var form = new Form();
            string type = r.ContentType ?? string.Empty;
            int at = type.IndexOf("boundary=");
            if (!r.HasEntityBody || at < 0) return form;
            byte[] body;
            using (var m = new MemoryStream())
            {
                r.InputStream.CopyTo(m);
                body = m.ToArray();
            }
            var latin1 = Encoding.GetEncoding(28591);
            string text = latin1.GetString(body), boundary = "--" + type.Substring(at + 9).Trim('"');
            for (int start = text.IndexOf(boundary), next; start >= 0; start = next)
            {
                int head = start + boundary.Length + 2;
                next = text.IndexOf(boundary, head);
                int split = text.IndexOf("\r\n\r\n", head);
                if (next < 0 || split < 0 || split > next) break;
                string headers = Encoding.UTF8.GetString(latin1.GetBytes(text.Substring(head, split - head)));
                var content = new byte[next - 2 - (split + 4)];
                Array.Copy(body, split + 4, content, 0, content.Length);
                string name = Attribute(headers, "name"), file = Attribute(headers, "filename");
                if (name == null) continue;
                if (file != null) form.Files[name] = new KeyValuePair<string, byte[]>(file, content);
                else form.Fields[name] = Encoding.UTF8.GetString(content);
            }
            return form;
        }

        static string Attribute(string headers, string key)
        {
            var m = Regex.Match(headers, "[; ]" + key + "=\"([^\"]*)\"");
            return m.Success ? m.Groups[1].Value : null;
        }

        /// <summary>An 8-bit grey PNG of these filtered rows (each starts with filter byte 0).</summary>
        static byte[] Png(int width, int height, byte[] rows)
        {
            var z = new MemoryStream();
            z.WriteByte(0x78);
            z.WriteByte(0x01);
            using (var deflate = new DeflateStream(z, CompressionMode.Compress, true)) deflate.Write(rows, 0, rows.Length);
            uint a = 1, b = 0;
            foreach (byte p in rows)
            {
                a = (a + p) % 65521;
                b = (b + a) % 65521;
            }
            z.Write(BigEndian(b << 16 | a), 0, 4);
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            Chunk(png, "IHDR", BigEndian((uint)width).Concat(BigEndian((uint)height)).Concat(new byte[] { 8, 0, 0, 0, 0 }).ToArray());
            Chunk(png, "IDAT", z.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void Chunk(Stream s, string type, byte[] content)
        {
            byte[] typed = Encoding.ASCII.GetBytes(type).Concat(content).ToArray();
            uint crc = 0xFFFFFFFF;
            foreach (byte x in typed)
            {
                crc ^= x;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            s.Write(BigEndian((uint)content.Length), 0, 4);
            s.Write(typed, 0, typed.Length);
            s.Write(BigEndian(~crc), 0, 4);
        }

        static byte[] BigEndian(uint v) => new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v };
        #endregion
    }
}
