/*
 * Drives the Login scene against a local WebService seeded with account lines, covering password
 * login, the WeChat QR flow, failure hints and the remember option. Each test opens the scene
 * through server.Open, then acts either by calling WebService.LogIn directly or by sending click,
 * type, key and toggle commands followed by Engine.Run. It then checks the name text on the
 * project window, LoginAccountUI.userId, the hint panel or PlayerPrefs.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Host;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class LoginTests
    {
        /// <summary>
        /// Prefix of the login panel; child names are appended directly, so it keeps its trailing
        /// slash.
        /// </summary>
        const string Account = "Canvas/LoginAccountUI/LoginAccount/";
        const string NameText = "Canvas/EditProjectUI/EditUI/ProfilesButton/NameText";

        /// <summary>
        /// Throws if the path is not found or has no Text component, which fails the test at that
        /// point.
        /// </summary>
        static string Text(string path) => Workspace.Find(path).GetComponent<Text>().text;
        static GameObject Hint => Workspace.Find("Canvas/LoginAccountUI/HintUI");

        [Fact]
        public void AccountAndPasswordOpenTheProjectSceneWithTheNickName()
        {
            // Each seed line reads account, password, id and optionally a nickname; the guest line
            // has no nickname, so the later check expects a fixed fallback name instead.
            using (var server = new WebService("demo demo123 10001 演示用户", "guest pw 10003"))
            using (server.Open("Login"))
            {
                var loading = Workspace.Find("Canvas/Loading");
                // Hidden first so the next call proves that SetProgress shows the loading object
                // again.
                loading.SetActive(false);
                loading.GetComponent<Loading>().SetProgress(0.5f);
                Assert.True(loading.activeSelf);
                WebService.LogIn("demo", "demo123");
                Assert.Equal("演示用户", Text(NameText));
                Assert.Equal("10001", LoginAccountUI.userId);

                // Reloading the scene and stepping one frame gives a fresh login panel for the
                // second account.
                Engine.LoadScene("Login");
                Engine.Frame();
                WebService.LogIn("guest", "pw");
                Assert.Equal("游客", Text(NameText));
            }
        }

        [Fact]
        public void WeChatScanLogsInTheReturnedAccount()
        {
            using (var server = new WebService("demo demo123 10001 演示用户", "wx wxpass 10002 微信用户"))
            using (server.Open("Login"))
            {
                Commands.Execute("click " + Account + "WeChatButton");
                // Four seconds let the panel switch finish before its visibility is checked.
                Engine.Run(4);
                Assert.False(Workspace.Find(Account).activeSelf);
                Commands.Execute("click Canvas/LoginAccountUI/LoginWeChat/BackButton");
                Engine.Run(4);
                Assert.True(Workspace.Find(Account).activeSelf);
                Assert.False(Workspace.Find("Canvas/LoginAccountUI/LoginWeChat").activeSelf);

                Commands.Execute("click " + Account + "WeChatButton");
                Engine.Run(4);
                var qr = Workspace.Find("Canvas/LoginAccountUI/LoginWeChat/CodeRawImage").GetComponent<RawImage>().texture;
                Assert.Equal(200, qr.width);
                var log = new StringWriter();
                // The writer is swapped in only now, so the log holds just the requests of the
                // next second; Synchronized wraps it for writes from more than one thread.
                server.Service.Log = TextWriter.Synchronized(log);
                Engine.Run(1);
                // Every QR poll in that second must carry the same uuid: for example, three polls
                // with uuid abc give one distinct value, while a second uuid would mean the code
                // was fetched again.
                Assert.Single(Regex.Matches(log.ToString(), @"qrconnect\?uuid=(\w+)").Cast<Match>().Select(m => m.Groups[1].Value).Distinct());
                // Until the scan is confirmed, the project window must not exist.
                Assert.Null(GameObject.Find("Canvas/EditProjectUI"));

                // Confirming for user wx is what makes the pending poll return that account.
                Assert.StartsWith("scan confirmed", server.Get("/connect/confirm?user=wx"));
                Engine.Run(2);
                Assert.Equal("微信用户", Text(NameText));
                Assert.Equal("10002", LoginAccountUI.userId);
            }
        }

        [Theory]
        [InlineData("demo", "wrong", true, "对不起，您输入用户名/密码错误！")]
        [InlineData("", "demo123", true, "用户名为空/对不起，您输入用户名和密码！")]
        [InlineData("demo", "", true, "密码为空！")]
        [InlineData("", "demo123", false, null)]
        public void HintSaysWhyTheLoginFailedAndAnEmptyFieldSendsNothing(string account, string password, bool enter, string hint)
        {
            using (var server = new WebService())
            using (server.Open("Login"))
            {
                Commands.Execute("type " + Account + "AccountInputField " + account);
                Commands.Execute("type " + Account + "PasswordInputField " + password);
                // With enter true the Return key submits; otherwise the button is clicked. The
                // last case shows that an empty account sent by the button gives no hint, while
                // the same fields sent by Return do.
                Commands.Execute(enter ? "key Return" : "click " + Account + "LoginButton");
                Engine.Run(1);
                Assert.Equal(hint != null, Hint.activeSelf);
                if (hint != null) Assert.Equal(hint, Text("Canvas/LoginAccountUI/HintUI/ContentText"));
                // Every case stays on the login scene.
                Assert.NotNull(LoginAccountUI.Instance);
            }
        }

        [Fact]
        public void StoppedServerGivesTheLoginFailedHint()
        {
            using (var server = new WebService())
            using (server.Open("Login"))
            {
                // Stopping the service makes the request fail outright instead of getting a
                // wrong-password reply.
                server.Service.Stop();
                WebService.LogIn("demo", "demo123");
                Assert.True(Hint.activeSelf);
                Assert.Equal("登录失败！请重新尝试登录", Text("Canvas/LoginAccountUI/HintUI/ContentText"));
            }
        }

        [Fact]
        public void RememberOptionAndAccountAreKeptAcrossARestart()
        {
            using (var server = new WebService())
            using (var ws = server.Open("Login"))
            {
                // The true pass runs first, so the false pass also proves that turning the option
                // off clears what was saved.
                foreach (bool remember in new[] { true, false })
                {
                    Commands.Execute("toggle " + Account + "RemembToggle " + (remember ? "on" : "off"));
                    WebService.LogIn("demo", "demo123");
                    Assert.Equal("演示用户", Text(NameText));
                    // Whatever is saved under "password", it must not be the plain text.
                    Assert.NotEqual("demo123", PlayerPrefs.GetString("password"));

                    // Restarts the program on the same assets and reloads the Login scene, so the
                    // fields can only come from saved preferences.
                    Program.Start(ws.Assets);
                    Engine.LoadScene("Login");
                    Engine.Frame();
                    Assert.Equal(remember, Workspace.Find(Account + "RemembToggle").GetComponent<Toggle>().isOn);
                    Assert.Equal(remember ? "demo" : "", Workspace.Find(Account + "AccountInputField").GetComponent<InputField>().text);
                    Assert.Equal(remember ? "demo123" : "", Workspace.Find(Account + "PasswordInputField").GetComponent<InputField>().text);
                }
            }
        }
    }
}
