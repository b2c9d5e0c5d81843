using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using UnityEngine;

namespace Tests
{
    /// <summary>
    /// The web-service stand-in (stubs/Server) in this process on a free port, with a temp data
    /// folder (users.txt, samples/, published/); UNITY_HOSTS sends the WeChat hosts to it.
    /// </summary>
    public sealed class WebService : IDisposable
    {
        public readonly string Data = Path.Combine(Path.GetTempPath(), "server-" + Guid.NewGuid().ToString("N"));
        public readonly Server.Service Service;
        public string Url => Service.Root;

        /// <param name="users">lines of users.txt ("user password userId nickName"); one demo user when none</param>
        public WebService(params string[] users)
        {
            Directory.CreateDirectory(Data);
            File.WriteAllLines(Data + "/users.txt", users.Length > 0 ? users : new[] { "demo demo123 10001 演示用户" });
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Service = new Server.Service(Data, port) { Log = TextWriter.Null };
            Service.Start();
            Environment.SetEnvironmentVariable("UNITY_HOSTS",
                string.Join(",", new[] { "service.example", "open.weixin.qq.com", "long.open.weixin.qq.com" }.Select(h => h + "=" + Url)));
        }

        /// <summary>A fresh workspace whose table.txt points at this server, with that scene loaded.</summary>
        public Workspace Open(string scene)
        {
            var ws = new Workspace();
            string table = ws.Assets + "/StreamingAssets/table.txt";
            File.WriteAllText(table, File.ReadAllText(table).Replace("http://127.0.0.1:5080", Url));
            Engine.LoadScene(scene);
            Engine.Frame();
            return ws;
        }

        /// <summary>Types both fields of the Login scene and clicks LoginButton (through the host's commands).</summary>
        public static void LogIn(string account, string password)
        {
            Host.Commands.Execute("type Canvas/LoginAccountUI/LoginAccount/AccountInputField " + account);
            Host.Commands.Execute("type Canvas/LoginAccountUI/LoginAccount/PasswordInputField " + password);
            Host.Commands.Execute("click Canvas/LoginAccountUI/LoginAccount/LoginButton");
            Engine.Run(1);
        }

        public string Get(string pathAndQuery)
        {
            using (var client = new WebClient()) return client.DownloadString(Url + pathAndQuery);
        }

        public void Dispose()
        {
            Service.Stop();
            Environment.SetEnvironmentVariable("UNITY_HOSTS", null);
            try { Directory.Delete(Data, true); } catch (IOException) { }
        }
    }
}
