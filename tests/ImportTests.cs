/*
 * Tests inputMessage's import dialog, folder creation and project listing. NewProject makes an AR
 * project through the Project window's buttons and returns its path. Told sets WindowDll.Choice to
 * the path the dialog will return, calls OpenDialog and collects the kind strings that SubEvent
 * reports. Tests then check which of Texture, Source and Model received the copied files.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class ImportTests
    {
        /// <summary>A new AR project made through the Project window; returns inputMessage.mypro_path.</summary>
        internal static string NewProject(Workspace ws)
        {
            Workspace.OpenProjectWindow();
            Workspace.Find("Canvas/EditProjectUI/SelectProjectUI/ARButton").GetComponent<Button>().onClick.Invoke();
            Workspace.Find("Canvas/EditProjectUI/NewProjectUI/FoundButton").GetComponent<Button>().onClick.Invoke();
            // Both sides use backslashes so that mixed separators still compare; the new project
            // must lie inside the workspace root.
            Assert.StartsWith(ws.Root.Replace('/', '\\'), inputMessage.mypro_path.Replace('/', '\\'));
            return inputMessage.mypro_path;
        }

        static List<string> Told(string choice)
        {
            var told = new List<string>();
            // The method-group conversion makes each SubEvent call append its string to the list.
            inputMessage.SubEventHandler handler = told.Add;
            inputMessage.Instance.SubEvent += handler;
            // The choice is set before OpenDialog, and null is used for the cancel case.
            WindowDll.Choice = choice;
            inputMessage.Instance.OpenDialog();
            // Unsubscribing matters because Instance is shared, so a handler left behind would
            // collect events in later tests.
            inputMessage.Instance.SubEvent -= handler;
            return told;
        }

        [Fact]
        public void OpenDialogImportsAnObjWithItsMtlTexturesAndMapFolder()
        {
            using (var ws = new Workspace())
            {
                string project = NewProject(ws);
                string src = ws.Root + "/from/";
                Directory.CreateDirectory(src + "map/Materials");
                File.WriteAllText(src + "car.obj", "v 0 0 0\nv 1 0 0\nv 0 1 0\nf 1 2 3\n");
                // The mtl mixes tabs, CRLF, absolute Windows paths and a bare name. The files
                // these names point to are expected in the model's map folder, found by file name
                // in the obj's folder. stone.png is never referenced, so it is not copied.
                File.WriteAllText(src + "car.mtl", "newmtl body\r\n\tKd 1 0 0\r\n\tmap_Kd C:\\tex\\wood.jpg\r\nmap_Ka C:\\tex\\metal.png\r\n\tmap_Kd rock.png\r\n");
                File.WriteAllBytes(src + "wood.jpg", new byte[] { 1, 2, 3 });
                File.WriteAllText(src + "metal.png", "m");
                File.WriteAllText(src + "rock.png", "r");
                File.WriteAllBytes(src + "stone.png", new byte[] { 4 });
                File.WriteAllText(src + "Name.txt", "车");
                // The source map folder's files are copied into the model's map folder, but its
                // Materials sub-folder is not.
                File.WriteAllText(src + "map/bump.png", "b");
                File.WriteAllText(src + "map/Materials/x.mat", "m");

                Assert.Equal(new[] { "obj" }, Told(src + "car.obj"));

                // The model goes into Model/ under the obj's name without its extension.
                string model = project + "Model/car/";
                Assert.Equal(File.ReadAllText(src + "car.obj"), File.ReadAllText(model + "car.obj"));
                Assert.Equal(File.ReadAllText(src + "car.mtl"), File.ReadAllText(model + "car.mtl"));
                Assert.Equal("车", File.ReadAllText(model + "Name.txt"));
                Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(model + "map/wood.jpg"));
                Assert.True(File.Exists(model + "map/bump.png") && File.Exists(model + "map/metal.png") && File.Exists(model + "map/rock.png"));
                Assert.False(File.Exists(model + "map/stone.png"));
                Assert.False(Directory.Exists(model + "map/Materials"));
                // Textures referenced by the mtl go only into the model's map folder, never into
                // the project's Texture folder.
                Assert.False(File.Exists(project + "Texture/wood.jpg") || File.Exists(project + "Texture/stone.png"));
            }
        }

        /// <summary>
        /// png and jpg both go to Texture with kind "jpg"; mp3 and wma go to Source with kind
        /// "mp3"; txt copies nothing and reports "".
        /// </summary>
        [Theory]
        [InlineData("sky.png", "Texture", "jpg")]
        [InlineData("sky.jpg", "Texture", "jpg")]
        [InlineData("song.mp3", "Source", "mp3")]
        [InlineData("song.wma", "Source", "mp3")]
        [InlineData("notes.txt", null, "")]
        public void OpenDialogPicksTheFolderAndKindByTitle(string title, string folder, string kind)
        {
            using (var ws = new Workspace())
            {
                inputMessage.mypro_path = ws.Root + "/p/";
                Directory.CreateDirectory(ws.Root + "/in");
                File.WriteAllText(ws.Root + "/in/" + title, title);

                Assert.Equal(new[] { kind }, Told(ws.Root + "/in/" + title));
                // The chosen folder holds exactly one entry and the other two are empty; all three
                // folders must exist after the dialog.
                foreach (var sub in new[] { "Texture", "Source", "Model" })
                    Assert.Equal(sub == folder ? 1 : 0, Directory.GetFileSystemEntries(ws.Root + "/p/" + sub).Length);
            }
        }

        [Fact]
        public void CancelMakesTheFoldersAndCopiesNothing()
        {
            using (var ws = new Workspace())
            {
                inputMessage.mypro_path = ws.Root + "/p/";
                // A null choice raises no event, but the three folders are still made.
                Assert.Empty(Told(null));
                foreach (var sub in new[] { "Texture", "Source", "Model" })
                    Assert.Empty(Directory.GetFileSystemEntries(ws.Root + "/p/" + sub));
            }
        }

        [Fact]
        public void ProjectFilesAreListedWithoutMetaAndTheXmlIsWritten()
        {
            using (var ws = new Workspace())
            {
                inputMessage.mypro_path = ws.Root + "/p/";
                inputMessage.mypro_XML_file = "demo";
                Directory.CreateDirectory(ws.Root + "/p/Texture");
                // A .meta file is added so the test can show it is left out of the listing.
                File.WriteAllText(ws.Root + "/p/a.jpg.meta", "");
                inputMessage.Instance.CreateXmlFile();
                inputMessage.re_filename();

                // The xml holds the file name with "_user" appended.
                Assert.Contains("<name>demo_user</name>", File.ReadAllText(ws.Root + "/p/demo.xml"));
                var names = inputMessage.filenamelist.ConvertAll(f => f.re_filename);
                // Ordinal sorting gives a fixed order: "Texture" comes before "demo.xml" because
                // 'T' (84) is less than 'd' (100).
                names.Sort(string.CompareOrdinal);
                Assert.Equal(new[] { "Texture", "demo.xml" }, names);
            }
        }

        [Fact]
        public void CreatDialogMakesAMissingFolderOnly()
        {
            using (var ws = new Workspace())
            {
                inputMessage.mypro_path = ws.Root + "/new/";
                // A whitespace-only name is refused and no folder is made.
                Assert.False(inputMessage.Instance.CreatDialog("  "));
                Assert.False(Directory.Exists(ws.Root + "/new/"));
                Assert.True(inputMessage.Instance.CreatDialog("demo"));
                Assert.True(Directory.Exists(ws.Root + "/new/"));
                Assert.Equal("demo", inputMessage.mypro_XML_file);
                // The same name is refused once the folder exists.
                Assert.False(inputMessage.Instance.CreatDialog("demo"));
            }
        }
    }
}
