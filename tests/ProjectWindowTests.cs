/*
 * Tests the project window: blank and sample-based new projects, the open list with remove, the
 * community link and log out. Open resets the static project paths and opens the window, Click
 * sends a pointer click and runs one second, and Sample and Project lay out zipped samples and
 * project folders on disk. Each project is tracked as one line of config.txt in the form
 * folder*name.xml*isVR*date*kind, which Opened and ConfigLines read back, with Norm folding
 * separators so paths compare alike. Scene changes are checked through Engine.ActiveScene and the
 * paths in inputMessage and cyderel.xml_to_scene_op.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using ICSharpCode.SharpZipLib.Zip;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>The project window of the host's Project scene: new blank or sample projects, open, remove, community, log out.</summary>
    public class ProjectWindowTests
    {
        /// <summary>
        /// Root of the project window; this and the other prefixes end with a slash so child names
        /// can be appended.
        /// </summary>
        const string W = "Canvas/EditProjectUI/";
        const string NewUI = W + "NewProjectUI/";
        const string Samples = NewUI + "Image/Scroll View/Viewport/Content/";
        const string List = W + "OpenProjectUI/Scroll View/Viewport/Content/";
        /// <summary>
        /// Written without zero padding (a fifth month gives 5, not 05), matching the form used in
        /// config lines.
        /// </summary>
        static readonly string Today = DateTime.Now.Year + "-" + DateTime.Now.Month + "-" + DateTime.Now.Day;

        /// <summary>The Project scene as the login leaves it (global Token object), kind button clicked.</summary>
        static Workspace Open(string kindButton)
        {
            var ws = new Workspace();
            // Cleared so that a path left over from an earlier test cannot satisfy Opened.
            inputMessage.mypro_path = cyderel.xml_to_scene_op.path = string.Empty;
            Workspace.OpenProjectWindow();
            // With null, only the window opens and the test clicks a kind itself.
            if (kindButton != null) Click(W + "SelectProjectUI/" + kindButton);
            return ws;
        }

        static string Config(Workspace ws) => ws.Assets + "/Resources/select_window/config.txt";
        /// <summary>
        /// Blank lines are dropped, so a trailing newline from WriteAllLines does not count as an
        /// entry.
        /// </summary>
        static string[] ConfigLines(Workspace ws) => File.ReadAllLines(Config(ws)).Where(l => l != string.Empty).ToArray();
        /// <summary>
        /// Backslashes turn into slashes, then runs of slashes shrink to one: "a\\b//c" becomes
        /// "a/b/c".
        /// </summary>
        static string Norm(string path) => Regex.Replace(path.Replace('\\', '/'), "/+", "/");
        static string Text(string path) => Workspace.Find(path).GetComponent<Text>().text;
        static InputField Field(string name) => Workspace.Find(NewUI + name).GetComponent<InputField>();

        static void Click(string path)
        {
            ExecuteEvents.Execute(Workspace.Find(path), new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
            // One second per click lets scene loads and panel changes finish.
            Engine.Run(1);
        }

        /// <summary>Enough of a PNG for its header size.</summary>
        static byte[] Png(int w, int h) =>
            new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10, 0, 0, 0, 13, (byte)'I', (byte)'H', (byte)'D', (byte)'R', 0, 0, (byte)(w >> 8), (byte)w, 0, 0, (byte)(h >> 8), (byte)h, 8, 6, 0, 0, 0 };

        /// <summary>StreamingAssets/s/s.zip holding folder s/ (s.xml, s.txt = kind, Texture/, Data/) and s.jpg.</summary>
        static void Sample(Workspace ws, string s, string kind)
        {
            // The zip is built in a staging folder under the root, which is then deleted, so only
            // the zip and the preview stay under StreamingAssets.
            string stage = ws.Root + "/stage", dir = stage + "/" + s, target = ws.Assets + "/StreamingAssets/" + s;
            Directory.CreateDirectory(dir + "/Texture");
            Directory.CreateDirectory(dir + "/Data");
            File.WriteAllText(dir + "/" + s + ".xml", "<root><node/></root>");
            File.WriteAllText(dir + "/" + s + ".txt", kind);
            File.WriteAllBytes(dir + "/Texture/card.png", Png(4, 4));
            Directory.CreateDirectory(target);
            // Recursing from the staging folder puts folder s at the top of the archive.
            new FastZip().CreateZip(target + "/" + s + ".zip", stage, true, null);
            Directory.Delete(stage, true);
            // The preview is 32 pixels wide so the list icon can be recognised by its size.
            File.WriteAllBytes(target + "/" + s + ".jpg", Png(32, 16));
        }

        /// <summary>A project folder as a new project leaves it, and its config line.</summary>
        static string Project(Workspace ws, string name, string kind)
        {
            Directory.CreateDirectory(ws.Root + "/" + name + "/Data");
            File.WriteAllText(ws.Root + "/" + name + "/" + name + ".txt", kind);
            File.WriteAllText(ws.Root + "/" + name + "/" + name + ".xml", "<root></root>");
            File.WriteAllBytes(ws.Root + "/" + name + "/" + name + ".jpg", Png(64, 32));
            return ws.Root + "/" + name + "/*" + name + ".xml*" + (kind == "VR") + "*2024-5-6*" + kind;
        }

        /// <summary>The new project NAME in DIR is listed in config.txt and open in the UI scene.</summary>
        static void Opened(Workspace ws, string dir, string name, string kind)
        {
            // Exactly one config line is expected, dated today, compared after Norm.
            Assert.Equal(new[] { dir + "*" + name + ".xml*" + (kind == "VR") + "*" + Today + "*" + kind }, ConfigLines(ws).Select(Norm));
            Assert.Equal("UI", Engine.ActiveScene);
            // The UI scene gets the folder and the xml path through these two statics.
            Assert.Equal(dir, Norm(inputMessage.mypro_path));
            Assert.Equal(dir + name + ".xml", Norm(cyderel.xml_to_scene_op.path));
        }

        [Theory]
        [InlineData("ARButton", "AR", false)]
        [InlineData("VRButton", "VR", true)]
        public void NewBlankProject(string button, string kind, bool chooseFolder)
        {
            using (var ws = Open(button))
            {
                string dir = ws.Root + "/demo/";
                Field("NameInputField").text = "demo";
                // The VR case also picks a folder: WindowDll.Choice answers the folder dialog,
                // which must leave the name alone and fill the path with a trailing slash.
                if (chooseFolder)
                {
                    dir = ws.Root + "/mine/demo/";
                    WindowDll.Choice = ws.Root + "/mine/demo";
                    Click(NewUI + "ChangeButton");
                    Assert.Equal("demo", Field("NameInputField").text);
                    Assert.Equal(ws.Root + "/mine/demo/", Field("PathInputField").text);
                }
                Click(NewUI + "FoundButton");

                // A blank project's xml is an empty root after the declaration.
                Assert.Equal("<?xml version=\"1.0\" encoding=\"utf-8\"?><root></root>", File.ReadAllText(dir + "demo.xml").Trim());
                Assert.Equal(kind, File.ReadAllText(dir + "demo.txt").Trim());
                foreach (var sub in new[] { "Texture", "Source", "ABModel", "Model", "Particle", "Avi", "Data" })
                    Assert.True(Directory.Exists(dir + sub), sub);
                Assert.True(File.Exists(dir + "Texture/blank.png"));
                Assert.True(File.Exists(dir + "Data/addData.txt") && File.Exists(dir + "Data/ControlData.txt"));
                // data.txt is a copy of the template in Resources.
                Assert.Equal(File.ReadAllText(ws.Assets + "/Resources/select_window/data.txt"), File.ReadAllText(dir + "data.txt"));
                // Only AR projects get Data/UI.xml.
                Assert.Equal(kind == "AR", File.Exists(dir + "Data/UI.xml"));
                Opened(ws, dir, "demo", kind);
            }
        }

        [Fact]
        public void NewProjectFromADownloadedSample()
        {
            using (var ws = Open(null))
            {
                Click(W + "SelectProjectUI/ARButton"); // a dialog cancelled, then the window opened again
                Click(NewUI + "ChangeButton");
                // Reopens the window after the cancelled dialog; samples written now are picked up
                // by the next kind click.
                Workspace.OpenProjectWindow();
                Sample(ws, "card", "AR");
                // down.txt names two zips but only card exists, so exactly one list item must
                // appear.
                File.WriteAllLines(ws.Assets + "/StreamingAssets/down.txt", new[] { "card.zip True", "other.zip True" });
                Click(W + "SelectProjectUI/ARButton");
                var item = Workspace.Find(Samples + "PrefabObj(Clone)");
                Assert.Equal("card", Text(Samples + "PrefabObj(Clone)/NameText"));
                // The icon comes from card.jpg, which was written 32 wide.
                Assert.Equal(32, item.transform.Find("ContentImage").GetComponent<Image>().sprite.texture.width);
                Assert.Single(item.transform.parent.Cast<Transform>(), t => t.name == "PrefabObj(Clone)");
                Click(Samples + "PrefabObj(Clone)");
                // The last part of the chosen folder, mycard, becomes the project name.
                WindowDll.Choice = ws.Root + "/mine/mycard"; // into a picked folder
                Click(NewUI + "ChangeButton");
                Click(NewUI + "FoundButton");

                string dir = ws.Root + "/mine/mycard/";
                Assert.Contains("<node", File.ReadAllText(dir + "mycard.xml"));
                Assert.Equal("AR", File.ReadAllText(dir + "mycard.txt"));
                // Files from the sample zip are copied over, and the preview is renamed after the
                // project.
                Assert.True(File.Exists(dir + "Texture/card.png") && File.Exists(dir + "mycard.jpg") && Directory.Exists(dir + "Avi"));
                Opened(ws, dir, "mycard", "AR");
            }
        }

        [Fact]
        public void SampleIsRenamedToTheNewProjectAndKeepsItsOwnKind()
        {
            using (var ws = Open(null))
            {
                // Without down.txt the sample shows as ExampleObj1; its kind file says VR although
                // the AR button is used.
                Sample(ws, "AR名片图文", "VR");
                Click(W + "SelectProjectUI/ARButton");
                Assert.Equal("AR名片图文", Text(Samples + "ExampleObj1/NameText"));
                Click(Samples + "ExampleObj1");
                // Whatever name the window proposes is used as it stands.
                string name = Field("NameInputField").text;
                Click(NewUI + "FoundButton");

                string dir = ws.Root + "/" + name + "/";
                // The sample's own name must leave no folder or file behind.
                Assert.False(Directory.Exists(ws.Root + "/AR名片图文"));
                Assert.False(File.Exists(dir + "AR名片图文.xml") || File.Exists(dir + "AR名片图文.txt"));
                Assert.True(File.Exists(dir + name + ".xml") && File.Exists(dir + name + ".jpg"));
                // Compared raw, without Norm, so the doubled slash after the root is part of the
                // expected line; the kind stays VR from the sample.
                Assert.Equal(ws.Root + "//" + name + "/*" + name + ".xml*True*" + Today + "*VR", ConfigLines(ws).Single());
            }
        }

        [Fact]
        public void OpenRemoveCommunityLogout()
        {
            using (var ws = Open(null))
            {
                string one = Project(ws, "one", "AR"), two = Project(ws, "two", "AR");
                // Two AR projects with a fixed date seed the list.
                File.WriteAllLines(Config(ws), new[] { one, two });
                // Reloaded so the window reads the new config.
                Engine.LoadScene("Project");
                Engine.Run(0.2f);
                Click(W + "SelectProjectUI/ARButton");
                Click(W + "EditUI/OpenProjectButton");
                // Items are named after the xml file plus "anniu".
                Assert.Equal("one.xml", Text(List + "one.xmlanniu/NameText"));
                Assert.Equal(ws.Root + "/one/", Text(List + "one.xmlanniu/PathText"));
                Assert.Equal("2024-5-6", Text(List + "one.xmlanniu/TimeText"));
                Assert.Equal(64, Workspace.Find(List + "one.xmlanniu/IconImage").GetComponent<Image>().sprite.texture.width);

                // Removing two rewrites config.txt without its line and hides the item.
                Click(List + "two.xmlanniu/CloseButton");
                Assert.Equal(new[] { one }, ConfigLines(ws));
                Assert.False(Workspace.Find(List + "two.xmlanniu").activeSelf);

                Click(W + "EditUI/CommunityButton");
                Assert.Equal("http://127.0.0.1:5080/community", Application.LastOpenedURL);

                Click(W + "EditUI/OpenProjectButton");
                Click(List + "one.xmlanniu/OpenButton");
                Assert.Equal("UI", Engine.ActiveScene);
                Assert.Equal(ws.Root + "/one/", Norm(inputMessage.mypro_path));
                Assert.Equal(ws.Root + "/one/one.xml", Norm(cyderel.xml_to_scene_op.path));

                // Back to Project to reach the profile menu; logging out must return to the Login
                // scene.
                Engine.LoadScene("Project");
                Engine.Run(0.2f);
                Click(W + "EditUI/ProfilesButton");
                Click(W + "EditUI/ProfilesButton/LogoutImage/LogoutButton");
                Assert.Equal("Login", Engine.ActiveScene);
            }
        }

        [Fact]
        public void OpenListShowsOnlyExistingProjectsOfTheChosenKind()
        {
            using (var ws = Open(null))
            {
                // The third line names a folder that does not exist on disk.
                string[] lines = { Project(ws, "ar1", "AR"), Project(ws, "vr1", "VR"), ws.Root + "/gone/*gone.xml*False*2024-5-6*AR" };
                File.WriteAllLines(Config(ws), lines);
                foreach (var kind in new[] { "AR", "VR" })
                {
                    Engine.LoadScene("Project");
                    Engine.Run(0.2f);
                    Click(W + "SelectProjectUI/" + kind + "Button");
                    Click(W + "EditUI/OpenProjectButton");
                    // Only active items count, so hidden entries are ignored.
                    var items = Workspace.Find(List).transform.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.name);
                    // Each kind shows just its own existing project; the missing one is left out
                    // although it is AR.
                    Assert.Equal(new[] { kind.ToLower() + "1.xmlanniu" }, items);
                }
                // Listing does not rewrite config.txt, so the missing project's line stays.
                Assert.Equal(lines, ConfigLines(ws));
            }
        }
    }
}
