/*
 * Tests the AR publish flow end to end against an in-process WebService. Each test calls Open
 * first: it logs in, creates an AR project through the Project window, gives it a scene with one
 * recognition image, and resets cyderel.ar_post_op.cancall. The test then activates ar_post_op and
 * runs engine frames. Assertions check three things: what the service stored under
 * published/<userId>/<project>/, how many requests appear in the shared requests log, and the
 * panel, the QR image and the files left in the project folder.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Host;
using ICSharpCode.SharpZipLib.Zip;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using ZXing;

namespace Tests
{
    /// <summary>Publish an AR project through the web-service stand-in.</summary>
    public class PublishTests
    {
        /// <summary>
        /// Path of the publish panel; it must exist while the done list is still being polled and
        /// be gone after success, a stopped service or Close.
        /// </summary>
        const string Panel = "Canvas/ar_post";
        // The recognition image 识别图: the AR template image Texture/blank.png and its uuid.
        const string Scene = "<root><node name=\"识别图\" tag=\"Texture\" layer=\"0\" active=\"True\" class0=\"UnityEngine.Transform\" p=\"(0,0,0)\" r=\"(0,0,0)\" s=\"(1,1,1)\""
            + " class1=\"UnityEngine.MeshRenderer\" me=\"True\" n=\"1\" m0=\"RGBA(0,0,0,1)\" m1=\"RGBA(0,0,0,1)\" m2=\"0.5\" m3=\"blank.png_textured\" m4=\"RGBA(1,1,1,1)\" m5=\"false\">"
            + "<node name=\"uuid:img-1\" tag=\"Untagged\" layer=\"0\" active=\"True\" class0=\"UnityEngine.Transform\" p=\"(0,0,0)\" r=\"(0,0,0)\" s=\"(1,1,1)\" /></node></root>";

        /// <summary>
        /// Holds the service's request log for this test; xUnit makes a new instance per test, so
        /// counts start at zero each time.
        /// </summary>
        readonly StringWriter requests = new StringWriter();

        /// <summary>Logs in, makes the AR project (default "demo") with the Project window, gives it the scene above and opens it.</summary>
        Workspace Open(WebService web, string account, string name = "demo")
        {
            // Sends every request the service logs into requests, which Requests() counts.
            web.Service.Log = requests;
            // Cleared before the Login and Project scenes start, as the scene-loading tests also
            // do before each load.
            Hitinfo.is_Init = false;
            // Opens a workspace whose table.txt points at this server, with the Login scene
            // loaded.
            var ws = web.Open("Login");
            // The password is the account plus "123", matching users.txt lines such as "demo
            // demo123 10001 …".
            WebService.LogIn(account, account + "123");
            // Selects AR, types the project name, then clicks create; a frame after each command
            // lets the UI handle it before the next one.
            foreach (var command in new[] { "click Canvas/EditProjectUI/SelectProjectUI/ARButton", "type Canvas/EditProjectUI/NewProjectUI/NameInputField " + name, "click Canvas/EditProjectUI/NewProjectUI/FoundButton" })
            {
                Commands.Execute(command);
                Engine.Frame();
            }
            // Overwrites the new project's scene file before the loader reads it in the following
            // frames.
            File.WriteAllText(EditProjectUI.btn_pathorname, Scene);
            Engine.Run(8);
            // The uuid:img-1 node under the recognition image becomes the AR image name
            // "img-1.png".
            Assert.Equal("img-1.png", ARCameraInit.Instance.imageName);
            // Each test starts with cancall at 0; the retry test expects it back at 0 after Close.
            cyderel.ar_post_op.cancall = 0;
            return ws;
        }

        /// <summary>
        /// Counts log occurrences of " path?", so only requests carrying a query string count; for
        /// example, "/arvr-web/ar/delete" never matches a donelist line.
        /// </summary>
        int Requests(string path) => Regex.Matches(requests.ToString(), " " + path + "\\?").Count;

        /// <summary>
        /// Gives a project file's path with backslashes turned to slashes, e.g. btn_path "C:\p\"
        /// and "img-1.zip" give "C:/p/img-1.zip".
        /// </summary>
        static string Project(string file) => EditProjectUI.btn_path.Replace('\\', '/') + file;

        /// <summary>Runs frames until the upload has reached the service.</summary>
        static void UntilUploaded(WebService web)
        {
            // Gives up after 600 frames without failing; the caller's next step then fails if the
            // archive never arrived.
            for (int i = 0; i < 600 && !File.Exists(web.Data + "/published/10001/demo/img-1.zip"); i++) Engine.Frame();
        }

        static string Decode(Texture2D t)
        {
            var px = t.GetPixels32();
            // GetPixels32 returns rows bottom-up, so the rows are reversed to top-down and
            // flattened to r,g,b bytes with alpha dropped; a 2×2 texture yields row 1 then row 0,
            // 12 bytes.
            var rgb = Enumerable.Range(0, t.height).Reverse().SelectMany(y => px.Skip(y * t.width).Take(t.width)).SelectMany(c => new[] { c.r, c.g, c.b }).ToArray();
            return new BarcodeReaderGeneric().Decode(new RGBLuminanceSource(rgb, t.width, t.height, RGBLuminanceSource.BitmapFormat.RGB24)).Text;
        }

        [Fact]
        public void PublishDeletesUploadsPollsShowsTheQrAndCleansUp()
        {
            using (var web = new WebService())
            using (Open(web, "demo", "展会2026"))
            {
                string published = web.Data + "/published/10001/展会2026/";
                Directory.CreateDirectory(published);
                File.WriteAllText(published + "old.zip", "an earlier publish");
                byte[] image = File.ReadAllBytes(Project("Texture/blank.png"));

                // Activated twice on purpose; after one frame Canvas must still hold exactly one
                // ar_post.
                cyderel.ar_post_op.active();
                cyderel.ar_post_op.active();
                Engine.Frame();
                Assert.Single(Workspace.Find("Canvas").transform.Cast<Transform>(), t => t.name == "ar_post");
                Engine.Run(8);

                // The earlier publish is gone, so the delete request runs before the upload.
                Assert.False(File.Exists(published + "old.zip"));
                Assert.Equal(image, File.ReadAllBytes(published + "img-1.png"));
                using (var zip = new ZipFile(published + "img-1.zip"))
                {
                    var names = zip.Cast<ZipEntry>().Select(e => e.Name).ToList();
                    Assert.Contains("展会2026.xml", names);
                    Assert.Contains("Texture/blank.png", names);
                    // The archive is built inside the project folder, so it must not contain
                    // itself or any other zip.
                    Assert.DoesNotContain(names, n => n.EndsWith(".zip"));
                }
                var fields = File.ReadAllLines(published + "publish.txt");
                Assert.Contains("userId=10001", fields);
                Assert.Contains("proName=展会2026", fields);
                Assert.Contains("imageName=img-1", fields);

                var qr = Workspace.Find("Canvas/ar2UI");
                Assert.Equal(Vector3.one, qr.transform.localScale);
                // The QR must encode the done-list URL with a word-character token, user 10001 and
                // the project name.
                Assert.Matches("^" + web.Url + "/arvr-web/ar/donelist\\?token=\\w+&userId=10001&proName=展会2026$", Decode((Texture2D)qr.GetComponent<RawImage>().texture));
                Assert.Equal(1, Requests("/arvr-web/ar/donelist"));
                Assert.Null(Engine.FindPath(Panel));
                // The temporary zip and image copy are removed from the project, while the source
                // texture stays.
                Assert.False(File.Exists(Project("img-1.zip")));
                Assert.False(File.Exists(Project("img-1.png")));
                Assert.True(File.Exists(Project("Texture/blank.png")));
            }
        }

        // The done list says "not done" while the archive is away: polled every 7 s; once it is
        // back the QR shows, or a stopped service gets its failure line into error.txt.
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void DoneListIsPolledEvery7SecondsUntilDoneOrTheServiceStops(bool stop)
        {
            using (var web = new WebService())
            using (var ws = Open(web, "demo"))
            {
                string zip = web.Data + "/published/10001/demo/img-1.zip";
                cyderel.ar_post_op.active();
                UntilUploaded(web);
                // With the archive moved away, the done list answers "not done".
                File.Move(zip, ws.Root + "/away.zip");
                Engine.Run(20);
                // Twenty seconds at one poll per seven seconds give three done-list requests.
                Assert.Equal(3, Requests("/arvr-web/ar/donelist"));
                Assert.Null(Engine.FindPath("Canvas/ar2UI"));
                Assert.NotNull(Engine.FindPath(Panel));

                // Either the service stops or the archive returns; the next poll within seven
                // seconds decides between the QR and error.txt.
                if (stop) web.Service.Stop();
                else File.Move(ws.Root + "/away.zip", zip);
                Engine.Run(7);
                Assert.Equal(!stop, Engine.FindPath("Canvas/ar2UI") != null);
                Assert.Equal(stop, File.Exists(Project("error.txt")));
                if (stop) Assert.Contains("/arvr-web/ar/donelist?token=", File.ReadAllText(Project("error.txt")));
                Assert.Null(Engine.FindPath(Panel));
                Assert.False(File.Exists(Project("img-1.zip")));
            }
        }

        // The service refuses a user id that is no plain folder name (code 10005, success false).
        [Fact]
        public void RefusedUploadShowsTheRetryPanel_RetryStartsFromTheDelete_CloseCleansUp()
        {
            // User id ".." is refused by the service, so the upload fails.
            using (var web = new WebService("bad bad123 .. 坏用户"))
            using (Open(web, "bad"))
            {
                cyderel.ar_post_op.active();
                Engine.Run(8);
                Assert.True(Workspace.Find(Panel + "/RetryUI").activeSelf);
                // One delete and one publish request, and the done list is never polled after a
                // refused upload.
                Assert.Equal(new[] { 1, 1, 0 }, new[] { Requests("/arvr-web/ar/delete"), Requests("/arvr-web/ar/publish"), Requests("/arvr-web/ar/donelist") });
                // The zip is kept so a retry can send it again.
                Assert.True(File.Exists(Project("img-1.zip")));

                // Retry hides the panel at once and starts over from the delete, raising both
                // counts to 2.
                Commands.Execute("click " + Panel + "/RetryUI/RetryButton");
                Assert.False(Workspace.Find(Panel + "/RetryUI").activeSelf);
                Engine.Run(8);
                Assert.Equal(new[] { 2, 2 }, new[] { Requests("/arvr-web/ar/delete"), Requests("/arvr-web/ar/publish") });
                Assert.True(Workspace.Find(Panel + "/RetryUI").activeSelf);

                // Close, under the button name ColseButton, removes the panel and the zip after
                // one frame.
                Commands.Execute("click " + Panel + "/RetryUI/ColseButton");
                Engine.Frame();
                Assert.Null(Engine.FindPath(Panel));
                Assert.False(File.Exists(Project("img-1.zip")));
                Assert.Equal(0, cyderel.ar_post_op.cancall);
            }
        }
    }
}
