using System;
using System.IO;
using System.Linq;
using Host;
using ICSharpCode.SharpZipLib.Zip;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>The asset store of the Project scene, with the web-service stand-in's samples.</summary>
    public class AssetStoreTests
    {
        /// <summary>
        /// Store and Grid are built on W, so a renamed parent object changes every lookup below.
        /// </summary>
        const string W = "Canvas/EditProjectUI/";
        const string Store = W + "AssetStoreUI/";
        const string Grid = Store + "AddressUI/PageGrid/Grid";

        /// <summary>n samples in the server's samples/: sampleNNN.zip (folder sampleNNN/ with .xml, .txt = AR) and a JPEG header 40×(NNN).</summary>
        static void Samples(WebService server, int n)
        {
            // The folder must exist before any store page is opened, because every listing in
            // these tests comes from it.
            Directory.CreateDirectory(server.Data + "/samples");
            for (int i = 1; i <= n; i++)
            {
                // The "000" format pads i to three digits, e.g. i = 7 gives "sample007" and the
                // paths .../samples/sample007.zip and .jpg.
                string s = "sample" + i.ToString("000"), file = server.Data + "/samples/" + s;
                using (var zip = new ZipOutputStream(File.Create(file + ".zip")))
                    foreach (var entry in new[] { new[] { s + ".xml", "<root><node/></root>" }, new[] { s + ".txt", "AR" } })
                    {
                        // Entries sit under the folder s/, so an unpacked sample gives
                        // sampleNNN/sampleNNN.xml; the project-creation check depends on that
                        // file.
                        zip.PutNextEntry(new ZipEntry(s + "/" + entry[0]));
                        var bytes = System.Text.Encoding.UTF8.GetBytes(entry[1]);
                        zip.Write(bytes, 0, bytes.Length);
                    }
                // Per the summary, the header carries i as the image height, so sample003's icon
                // is 3 pixels high; the icon-height assertions rely on this.
                File.WriteAllBytes(file + ".jpg", new byte[] { 0xFF, 0xD8, 0xFF, 0xFE, 0, 12, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10,
                    0xFF, 0xC0, 0, 11, 8, (byte)(i >> 8), (byte)i, 0, 40, 1, 1, 0x11, 0, 0xFF, 0xD9 });
            }
        }

        /// <summary>Logged in through the Login scene, AR (or VR) kind chosen in the Project scene.</summary>
        static Workspace LogIn(WebService server, string kind = "AR")
        {
            var ws = server.Open("Login");
            WebService.LogIn("demo", "demo123");
            // The kind button decides what the store lists: "VR" lists nothing even when samples
            // exist.
            Click(W + "SelectProjectUI/" + kind + "Button");
            return ws;
        }

        static void Click(string path)
        {
            // Click always runs the engine afterwards, so handlers and short transfers finish;
            // steps that check a state mid-action call Commands.Execute without running.
            Commands.Execute("click " + path);
            Engine.Run(1);
        }

        /// <summary>
        /// Only active rows count, so page 2 shows 5 names even though page 1 left 15 rows under
        /// Content.
        /// </summary>
        static Transform[] Items() =>
            Workspace.Find(Store + "Scroll View/Viewport/Content").transform.Cast<Transform>().Where(t => t.gameObject.activeSelf).ToArray();

        static string Label(Transform t, string child) => t.Find(child).GetComponent<Text>().text;
        static string Names() => string.Join(" ", Items().Select(t => Label(t, "NameText")));

        /// <summary>The page grid as shown: labels, "…" for a shown ellipsis, [n] for the current (disabled) page.</summary>
        static string Pages() => string.Join(" ", Workspace.Find(Grid).transform.Cast<Transform>().Where(t => t.gameObject.activeSelf)
            .Select(t => t.GetComponent<Button>() == null ? "…" : t.GetComponent<Button>().interactable ? Label(t, "Text") : "[" + Label(t, "Text") + "]"));

        /// <summary>
        /// There are 20 samples at 15 rows a page, so the grid has 2 pages and page 2 holds samples
        /// 16 to 20.
        /// </summary>
        [Fact]
        public void BrowsePagesDownloadAndCreateAProject()
        {
            using (var server = new WebService())
            {
                Samples(server, 20);
                using (var ws = LogIn(server))
                {
                    // A zip already in StreamingAssets/sampleNNN/ makes that row read 已下载
                    // (downloaded) and not 下载 (download).
                    Directory.CreateDirectory(ws.Assets + "/StreamingAssets/sample002");
                    File.Copy(server.Data + "/samples/sample002.zip", ws.Assets + "/StreamingAssets/sample002/sample002.zip");
                    Click(W + "NewProjectUI/Image/Scroll View/Viewport/Content/MoreButton");
                    // Only the first page is listed, so only the first 15 icons are copied to
                    // Assets/Video.
                    Assert.Equal(string.Join(" ", Enumerable.Range(1, 15).Select(i => "sample" + i.ToString("000"))), Names());
                    Assert.Equal(3, Items()[2].Find("IconImage").GetComponent<RawImage>().texture.height);
                    Assert.Equal(15, Directory.GetFiles(ws.Assets + "/Video", "sample0*.jpg").Length);
                    Assert.Equal(new[] { "下载", "已下载", "下载" }, Items().Take(3).Select(t => Label(t, "DownlondButton/DownlondText")));
                    // The current page shows in brackets, so "[1] 2" means page 1 of 2; the count
                    // text reads 共2页.
                    Assert.Equal("[1] 2", Pages());
                    Assert.Equal("共2页", Workspace.Find(Store + "AddressUI/PageGrid/Text").GetComponent<Text>().text);

                    Click(Store + "AddressUI/PageGrid/PageDownButton");
                    Assert.Equal("sample016 sample017 sample018 sample019 sample020", Names());
                    Assert.Equal("1 [2]", Pages());
                    Click(Store + "AddressUI/PageGrid/PageUpButton");
                    Assert.Equal("sample001", Label(Items()[0], "NameText"));
                    // PageButton2 is the second button slot, which is page 2 here.
                    Click(Grid + "/PageButton2");
                    Assert.Equal("sample016", Label(Items()[0], "NameText"));
                    Click(W + "EditUI/NewProjectButton");
                    // sample003's image is removed from the server before the store is reopened;
                    // the icon stays 3 pixels high, so it comes from the earlier copy.
                    File.Delete(server.Data + "/samples/sample003.jpg");
                    Click(W + "EditUI/AssetStoreButton");
                    Assert.Equal("[1] 2", Pages());
                    Assert.Equal(3, Items()[2].Find("IconImage").GetComponent<RawImage>().texture.height);

                    var download = Items()[0].Find("DownlondButton").gameObject;
                    // The path names the row by its clone name, and the test reads the label of
                    // the first row it captured. No run follows, so the label can be checked while
                    // it reads 下载中 (downloading).
                    Commands.Execute("click " + Store + "Scroll View/Viewport/Content/Button(Clone)/DownlondButton");
                    Assert.Equal("下载中", Label(download.transform, "DownlondText"));
                    // One frame shows the progress image; Run(3) then lets the transfer finish and
                    // the completion panel open.
                    Engine.Frame();
                    Assert.True(Workspace.Find(Store + "DownloadProgressImage").activeSelf);
                    Engine.Run(3);
                    string dir = ws.Assets + "/StreamingAssets/sample001/";
                    Assert.Equal(File.ReadAllBytes(server.Data + "/samples/sample001.zip"), File.ReadAllBytes(dir + "sample001.zip"));
                    Assert.Equal(File.ReadAllBytes(server.Data + "/samples/sample001.jpg"), File.ReadAllBytes(dir + "sample001.jpg"));
                    // down.txt gets one "name True" line per finished download.
                    Assert.Equal(new[] { "sample001.zip True" }, File.ReadAllLines(ws.Assets + "/StreamingAssets/down.txt"));
                    Assert.Equal("已下载", Label(download.transform, "DownlondText"));
                    Assert.True(Workspace.Find(Store + "DownloadCompleteImage").activeSelf);

                    Commands.Execute("toggle " + Store + "DownloadCompleteImage/IfToggle on");
                    Click(Store + "DownloadCompleteImage/ConfirmButton");
                    // Confirming with the toggle on loads the UI scene on the unpacked sample, and
                    // the scene's xml path points into it.
                    Assert.Equal("UI", Engine.ActiveScene);
                    string xml = cyderel.xml_to_scene_op.path.Replace('\\', '/'), name = Path.GetFileNameWithoutExtension(xml);
                    Assert.Contains("<node", File.ReadAllText(xml));
                    Assert.Equal("AR", File.ReadAllText(Path.ChangeExtension(xml, ".txt")));
                    // The config line ends with the folder, the xml name, False, the date with
                    // month and day not zero-padded, and the kind.
                    Assert.EndsWith("/" + name + "/*" + name + ".xml*False*" + DateTime.Now.Year + "-" + DateTime.Now.Month + "-" + DateTime.Now.Day + "*AR",
                        File.ReadAllLines(ws.Assets + "/Resources/select_window/config.txt").Single());
                    Assert.Equal("true", PlayerPrefs.GetString("IfToggle"));
                }
            }
        }

        /// <summary>
        /// There are 150 samples at 15 a page, so there are 10 pages. The grid shows at most six
        /// numbered slots, plus ellipses and the last page.
        /// </summary>
        [Fact]
        public void PageButtonsAreRenumberedAroundTheCurrentPage()
        {
            using (var server = new WebService())
            {
                Samples(server, 150);
                using (LogIn(server))
                {
                    Click(W + "EditUI/AssetStoreButton");
                    Assert.Equal("[1] 2 3 4 5 6 … 10", Pages());
                    string log = string.Empty;
                    // Two page clicks come in quick succession, the first without a run. The
                    // listener records log types, so an exception logged between them fails the
                    // test.
                    Application.logMessageReceived += (text, stack, type) => log += type;
                    Commands.Execute("click " + Grid + "/PageButton4");
                    Click(Grid + "/PageButton5");
                    Assert.DoesNotContain("Exception", log);
                    // Page 5's first row is sample (5−1)×15+1 = 061.
                    Assert.Equal("1 … 4 [5] 6 7 8 … 10", Pages());
                    Assert.Equal("sample061", Label(Items()[0], "NameText"));
                    // Slots are numbered by position and skip the ellipses, so PageButton2 now
                    // reads 4. Page 4 starts at 3×15+1 = 046.
                    Click(Grid + "/PageButton2");
                    Assert.Equal("1 2 3 [4] 5 6 … 10", Pages());
                    Assert.Equal("sample046", Label(Items()[0], "NameText"));
                    // In "1 2 3 [4] 5 6 … 10", slot 7 is the button for the last page, 10.
                    Click(Grid + "/PageButton7");
                    Assert.Equal("1 … 5 6 7 8 9 [10]", Pages());
                    Click(Store + "AddressUI/PageGrid/PageUpButton");
                    Assert.Equal("1 … 5 6 7 8 [9] 10", Pages());
                    // The go-to field follows the current page.
                    Assert.Equal("9", Workspace.Find(Store + "AddressUI/PageGrid/GoToInputField").GetComponent<InputField>().text);
                    Click(Store + "AddressUI/PageGrid/PageDownButton");
                    // The second PageDown at the last page stays on page 10, which lists samples
                    // 136 to 150.
                    Click(Store + "AddressUI/PageGrid/PageDownButton");
                    Assert.Equal("sample136 sample137 sample138 sample139 sample140 sample141 sample142 sample143 sample144 sample145 sample146 sample147 sample148 sample149 sample150", Names());
                }
            }
        }

        /// <summary>
        /// Both separators are tested, so a name that climbs out of the folder is refused in either
        /// form.
        /// </summary>
        [Theory]
        [InlineData("../evil.zip")]
        [InlineData("..\\evil.zip")]
        public void DownloadStateAndRefusedFileName(string badName)
        {
            using (var server = new WebService())
            {
                Samples(server, 3);
                using (var ws = LogIn(server))
                {
                    string sa = ws.Assets + "/StreamingAssets/";
                    Directory.CreateDirectory(sa + "sample002");
                    Directory.CreateDirectory(sa + "sample003");
                    // A sample counts as downloaded only when its zip file exists. sample002 has
                    // just an empty folder and still offers 下载, while sample003 shows 已下载 and its
                    // button is disabled.
                    File.WriteAllText(sa + "sample003/sample003.zip", "zip");
                    Click(W + "EditUI/AssetStoreButton");
                    var buttons = Items().Select(t => t.Find("DownlondButton").GetComponent<Button>()).ToArray();
                    Assert.Equal(new[] { "下载", "下载", "已下载" }, buttons.Select(b => Label(b.transform, "DownlondText")));
                    Assert.Equal(new[] { true, true, false }, buttons.Select(b => b.interactable));

                    buttons[0].onClick.Invoke();
                    Assert.Equal("下载中", Label(buttons[0].transform, "DownlondText"));
                    // The button is disabled during a transfer, so a second click cannot start
                    // another one.
                    Assert.False(buttons[0].interactable);
                    Engine.Run(3);
                    Assert.Equal("已下载", Label(buttons[0].transform, "DownlondText"));
                    Assert.True(File.Exists(sa + "sample001/sample001.zip"));

                    string log = string.Empty;
                    Application.logMessageReceived += (text, stack, type) => log += text + "\n";
                    buttons[0].onClick.RemoveAllListeners();
                    // The listeners are cleared, then the row is rebound with a bad file name. The
                    // download is refused with a logged message, nothing is written outside
                    // StreamingAssets and down.txt is unchanged.
                    Workspace.Find(Store).GetComponent<AssetStoreUI>().OnClickDownlond(buttons[0].gameObject, server.Url + "/files/samples/evil.zip", badName, new byte[] { 1 });
                    buttons[0].onClick.Invoke();
                    Engine.Run(3);
                    Assert.Contains("Invalid file name: " + badName, log);
                    Assert.False(Directory.Exists(ws.Assets + "/evil") || File.Exists(ws.Assets + "/evil.zip"));
                    Assert.Equal(new[] { "sample001.zip True" }, File.ReadAllLines(sa + "down.txt"));

                    string zip2 = server.Data + "/samples/sample002.zip";
                    // With the server's zip moved away the transfer fails. The row goes back to 下载
                    // and is clickable again, and the progress image is scaled to zero.
                    File.Move(zip2, zip2 + ".x");
                    buttons[1].onClick.Invoke();
                    Engine.Run(3);
                    Assert.Equal("下载", Label(buttons[1].transform, "DownlondText"));
                    Assert.True(buttons[1].interactable);
                    Assert.Equal(Vector3.zero, Workspace.Find(Store + "DownloadProgressImage").transform.localScale);
                    File.Move(zip2 + ".x", zip2);
                    Click(W + "EditUI/NewProjectButton");
                    // Reopening the store keeps the same button objects, so buttons[1] still
                    // refers to sample002's row, and a retry after the file is restored succeeds.
                    Click(W + "EditUI/AssetStoreButton");
                    Assert.Equal("下载", Label(buttons[1].transform, "DownlondText"));
                    buttons[1].onClick.Invoke();
                    Engine.Run(3);
                    Assert.True(File.Exists(sa + "sample002/sample002.zip"));
                }
            }
        }

        /// <summary>
        /// Even with three samples on the server, the VR kind gives no rows and no page buttons.
        /// </summary>
        [Fact]
        public void VrKindListsNothing()
        {
            using (var server = new WebService())
            {
                Samples(server, 3);
                using (LogIn(server, "VR"))
                {
                    Click(W + "EditUI/AssetStoreButton");
                    Assert.Empty(Items());
                    Assert.Equal(string.Empty, Pages());
                }
            }
        }
    }
}
