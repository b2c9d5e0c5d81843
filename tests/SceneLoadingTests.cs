/*
 * Builds small project folders and checks that the editor's UI scene and the exported player
 * rebuild them under ParentObj. Each project holds an OBJ/MTL box, a 4×2 PNG and a scene XML
 * assembled from N, Mat and Xml. WriteProject lays out the files, and NewProject or Player starts
 * the scene. Load then waits for the xml_to_scene loader to appear and run to completion. The last
 * test drives the OBJ loader directly, without any scene.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class SceneLoadingTests
    {
        /// <summary>
        /// Five vertices and one uv. Object Top is a red quad. Group Bottom is blue, with one face
        /// using v/vt pairs and one using negative indices that count back from the last vertex (-1
        /// is vertex 5).
        /// </summary>
        const string Obj = "mtllib box.mtl\nv 0 0 0\nv 1 0 0\nv 1 1 0\nv 0 1 0\nv 0 0 1\nvt 0 0\no Top\nusemtl red\nf 1 2 3 4\ng Bottom\nusemtl blue\nf 5/1 2/1 1/1\nf -1 -2 -3\n";
        /// <summary>
        /// Red is Kd 1 0 0; blue is Kd 0 0 1 with d 0.5, which the OBJ test reads as alpha 0.5.
        /// </summary>
        const string Mtl = "newmtl red\nKd 1 0 0\nnewmtl blue\nKd 0 0 1\nd 0.5\n";

        // A node in the long form: name, tag, layer, active, class0 = Transform and its values, then more classes.
        static string N(string name, string tag, string p, string rest = "", string children = "", string r = "(0,0,0)", string active = "True") =>
            $"<node name=\"{name}\" tag=\"{tag}\" layer=\"0\" active=\"{active}\" class0=\"UnityEngine.Transform\" p=\"{p}\" r=\"{r}\" s=\"(1,1,1)\" {rest}>{children}</node>";

        static string Mat(int c, string texture, string color) =>
            $"class{c}=\"UnityEngine.MeshRenderer\" me=\"True\" n=\"1\" m0=\"RGBA(0,0,0,1)\" m1=\"RGBA(0,0,0,1)\" m2=\"0.5\" m3=\"{texture}\" m4=\"{color}\" m5=\"false\"";

        /// <summary>
        /// With no nodes, Xml() gives an empty root, which the reopen test loads first.
        /// </summary>
        static string Xml(params string[] nodes) => "<?xml version=\"1.0\" encoding=\"utf-8\"?><root>" + string.Concat(nodes) + "</root>";

        // An OBJ model (its groups, then its uuid field), a light, a camera, a box collider with a
        // textured renderer, a text mesh and the start point.
        static readonly string Scene = Xml("<modellist file=\"box.obj\" />",
            "<node name=\"Box\" tag=\"Model\" layer=\"8\" active=\"True\" model=\"box.obj\" uname=\"Box\" position=\"(1,2,3)\" scale=\"(2,2,2)\" rotation=\"(0,90,0)\" class0=\"UnityEngine.Transform\" p=\"(1,2,3)\" r=\"(0,90,0)\" s=\"(2,2,2)\">"
                + N("Top", "Untagged", "(0,0,0)", Mat(1, "none", "RGBA(1,0,0,1)")) + N("Bottom", "Untagged", "(0,0,0)") + N("uuid:box-1", "Untagged", "(0,0,0)") + "</node>",
            N("Sun", "Light", "(0,10,0)", "class1=\"UnityEngine.Light\" i=\"1.5\" t=\"1\" e=\"True\" b=\"1\" sh=\"0\" ss=\"1\" c=\"RGBA(1,1,0.5,1)\" ra=\"10\" sa=\"30\"", N("uuid:sun-1", "Untagged", "(0,0,0)")),
            N("Cam", "Camera", "(0,3,-6)", "class1=\"UnityEngine.Camera\" e=\"False\" t=\"1\" a=\"1.5\" bg=\"RGBA(0,0,0,1)\" cf=\"2\" f=\"500\" n=\"0.1\" o=\"False\" os=\"5\" oc=\"True\" d=\"2\" class2=\"MCamera\""),
            N("Wall", "Texture", "(0,0,4)", "class1=\"UnityEngine.BoxCollider\" e=\"True\" c=\"(0,0.5,0)\" co=\"0.01\" tr=\"False\" sz=\"(1,2,3)\" " + Mat(2, "wall.png_textured", "RGBA(1,1,1,1)")),
            N("Label", "objText", "(0,2,0)", "class1=\"UnityEngine.TextMesh\" al=\"1\" fs=\"32\" an=\"4\" fo=\"Arial\" st=\"1\" t=\"你好\" c=\"RGBA(0,1,0,1)\""),
            N("初始点", "Start", "(0,1.5,-5)", r: "(10,20,0)"));

        /// <summary>
        /// Passes when the two vectors are less than 0.001 apart; the message shows both.
        /// </summary>
        static void Near(Vector3 expected, Vector3 actual) => Assert.True((expected - actual).magnitude < 1e-3f, expected + " != " + actual);
        /// <summary>
        /// Compares rotations by their effect on a sample vector, so q and -q, or different Euler
        /// triples for the same rotation, still pass.
        /// </summary>
        static void Turned(Vector3 euler, Quaternion q) => Near(Quaternion.Euler(euler) * new Vector3(1, 2, 3), q * new Vector3(1, 2, 3));

        static void WriteProject(string dir, string xmlName, string xml)
        {
            // Model/box, Texture and Data mirror a project layout; wall.png is 4 wide, which the
            // editor test checks.
            foreach (var d in new[] { "/Model/box", "/Texture", "/Data" }) Directory.CreateDirectory(dir + d);
            File.WriteAllText(dir + "/Model/box/box.obj", Obj);
            File.WriteAllText(dir + "/Model/box/box.mtl", Mtl);
            File.WriteAllBytes(dir + "/Texture/wall.png", new Texture2D(4, 2).EncodeToPNG());
            File.WriteAllText(dir + "/" + xmlName, xml);
        }

        // A new VR project through the Project window; its files are written before the UI scene starts.
        static void NewProject(string xml)
        {
            Workspace.OpenProjectWindow();
            // Invokes the buttons directly to pick VR and create the project, which sets btn_path
            // and btn_pathorname.
            Workspace.Find("Canvas/EditProjectUI/SelectProjectUI/VRButton").GetComponent<Button>().onClick.Invoke();
            Workspace.Find("Canvas/EditProjectUI/NewProjectUI/FoundButton").GetComponent<Button>().onClick.Invoke();
            // Backslashes are turned to slashes first so GetFileName yields the scene file name on
            // any platform.
            WriteProject(EditProjectUI.btn_path, Path.GetFileName(EditProjectUI.btn_pathorname.Replace("\\", "/")), xml);
        }

        // Runs the loader; returns its progress bar's slider (the loader is gone by then).
        static Slider Load()
        {
            // Waits up to ten frames for the loader to appear.
            for (int i = 0; i < 10 && Engine.FindPath("Canvas/xml_to_scene") == null; i++) Engine.Frame();
            // Taken before running, because the loader and its bar are destroyed when loading
            // ends.
            var slider = Workspace.Find("Canvas/xml_to_scene/ProgressBarUI_xml_loader/ProgressBarUI_xml_loader/BackSlider").GetComponent<Slider>();
            Engine.Run(8);
            Assert.Null(Engine.FindPath("Canvas/xml_to_scene"));
            return slider;
        }

        static string[] Children(string path) => Workspace.Find(path).transform.Cast<Transform>().Select(t => t.name).ToArray();

        [Fact]
        public void EditorOpensTheProjectScene()
        {
            using (new Workspace())
            {
                Hitinfo.is_Init = false;
                NewProject(Scene);
                // The progress bar ends full.
                Assert.Equal(1f, Load().value);

                // Children come in XML order, the start point included.
                Assert.Equal(new[] { "Box", "Sun", "Cam", "Wall", "Label", "初始点" }, Children("ParentObj"));
                var box = Workspace.Find("ParentObj/Box").transform;
                Near(new Vector3(1, 2, 3), box.position);
                Near(new Vector3(2, 2, 2), box.localScale);
                Turned(new Vector3(0, 90, 0), box.localRotation);
                Assert.Equal(new[] { "Top", "Bottom", "uuid:box-1" }, Children("ParentObj/Box"));
                // The quad face "f 1 2 3 4" yields four vertices.
                Assert.Equal(4, box.Find("Top").GetComponent<MeshFilter>().sharedMesh.vertexCount);
                Assert.Equal(Color.red, box.Find("Top").GetComponent<MeshRenderer>().material.color);

                var sun = Workspace.Find("ParentObj/Sun").GetComponent<Light>();
                Assert.True(sun.type == LightType.Directional && sun.color == new Color(1, 1, 0.5f, 1) && sun.intensity == 1.5f);
                var cam = Workspace.Find("ParentObj/Cam");
                Assert.True(!cam.GetComponent<Camera>().enabled && cam.GetComponent<Camera>().depth == 2);
                // The MCamera named by class2 is bound to lightCamera.fc's camera.
                Assert.Same(lightCamera.fc.GetComponent<Camera>(), cam.GetComponent<MCamera>().f_Camera);
                var wall = Workspace.Find("ParentObj/Wall");
                Near(new Vector3(1, 2, 3), wall.GetComponent<BoxCollider>().size);
                var texture = wall.GetComponent<MeshRenderer>().material.mainTexture;
                Assert.True(texture.name == "wall.png_textured" && texture.width == 4);
                Assert.Equal("你好", Workspace.Find("ParentObj/Label").GetComponent<TextMesh>().text);
                // The texture path is recorded with an escaped backslash, Texture\\wall.png, in
                // NoisyData.txt.
                Assert.Contains("Texture\\\\wall.png", File.ReadAllText(EditProjectUI.btn_path + "Data/NoisyData.txt"));

                // The start point's position and rotation are applied to lightCamera.fc.
                Near(new Vector3(0, 1.5f, -5), lightCamera.fc.transform.position);
                Turned(new Vector3(10, 20, 0), lightCamera.fc.transform.rotation);
                Assert.Equal(new[] { "LightButton", "LightPanel", "Sun" }, TopFrameUI.Instance.typeDic["Light"].Select(o => o.name));
            }
        }

        [Fact]
        public void ReopenedProjectReloadsThroughSetDownload()
        {
            using (new Workspace())
            {
                Hitinfo.is_Init = false;
                NewProject(Xml());
                Load();
                Assert.Empty(Children("ParentObj"));
                // Without a start point, fc stays at (0,1,-10).
                Near(new Vector3(0, 1, -10), lightCamera.fc.transform.position);

                // The rewritten scene file is read when the UI scene loads again.
                File.WriteAllText(EditProjectUI.btn_pathorname, Xml(N("Label", "objText", "(0,2,0)")));
                Engine.LoadScene("UI");
                Assert.Equal(1f, Load().value);
                Assert.Equal(new[] { "Label" }, Children("ParentObj"));
            }
        }

        // An export: the player's data folder with Vive.txt and the project files.
        static void Player(Workspace w, string xml, string vive, bool ar = false)
        {
            // Project files go into the export's data folder, and Vive.txt holds the xml name,
            // then six numbers.
            string data = w.Root + "/player/rplayer_export_Data";
            WriteProject(data, "demo.xml", xml);
            File.WriteAllText(data + "/Vive.txt", vive);
            Hitinfo.is_Init = false;
            // is_ar must be set before the host restarts on the data folder.
            EditProjectUI.is_ar = ar;
            Host.Program.Start(data);
            Engine.LoadScene("Player");
            Load();
        }

        [Theory]
        [InlineData("10", true)]
        [InlineData("1O", false)]
        public void PlayerLoadsTheExportedScene(string line4, bool posed)
        {
            using (var w = new Workspace())
            {
                Player(w, Scene, "demo.xml\n0\n1.5\n-5\n" + line4 + "\n20\n0\n");
                var vive = Workspace.Find("Vive_VR/viveObj").transform;
                Near(posed ? new Vector3(0, 1.5f, -5) : Vector3.zero, vive.localPosition);
                Turned(posed ? new Vector3(100, -160, 0) : Vector3.zero, vive.localRotation);
                Assert.Equal(LightType.Directional, Workspace.Find("NewLight").GetComponent<Light>().type);
                Assert.Equal(new[] { "Box", "Sun", "Cam", "Wall", "Label", "初始点" }, Children("ParentObj"));
                Assert.Equal("wall.png_textured", Workspace.Find("ParentObj/Wall").GetComponent<MeshRenderer>().material.mainTexture.name);
            }
        }

        [Fact]
        public void LoaderAppliesTheNodeAttributeCases()
        {
            using (var w = new Workspace())
            {
                // a bundle model and no .obj one; the bundle's text mesh shares its font with the bundle
                string data = w.Root + "/player/rplayer_export_Data/";
                // An empty bundle file and a NoisyData entry of type sign; RegisterAsset supplies
                // the sign object with a TextMesh.
                Directory.CreateDirectory(data + "ABModel/sign");
                Directory.CreateDirectory(data + "Data");
                File.WriteAllText(data + "ABModel/sign/sign_prefab.unity3d", "");
                File.WriteAllText(data + "Data/NoisyData.txt", "[{\"type\":\"sign\",\"path\":\"p\"}]");
                Engine.RegisterAsset("sign", () => new GameObject("sign", typeof(TextMesh)));
                Player(w, Xml("<modellist file=\"sign_prefab.unity3d\" />",
                    "<node name=\"Sign\" tag=\"Model\" layer=\"8\" active=\"True\" model=\"sign_prefab.unity3d\" u=\"\" p=\"\" s=\"\" r=\"(0,0,0)\" class0=\"UnityEngine.TextMesh\" al=\"1\" fs=\"9\" an=\"4\" fo=\"SimHei\" st=\"1\" t=\"hi\" c=\"RGBA(0,1,0,1)\" />",
                    // Untagged: the transform values are not applied; alpha < 1: transparent material; field nodes become children
                    N("Glass", "Untagged", "(5,5,5)", Mat(1, "none", "RGBA(1,1,1,0.5)"),
                        N("uuid:g-1", "Untagged", "(0,0,0)") + N("name:玻璃", "Untagged", "(0,0,0)") + N("x", "Untagged", "(0,0,0)", "", N("needsave:true", "Untagged", "(0,0,0)"))),
                    N("识别图", "Texture", "(0,0,0)", Mat(1, "wall.png_textured", "RGBA(1,1,1,1)"), N("uuid:img-1", "Untagged", "(0,0,0)")),
                    // inactive, disabled light with a malformed colour (logged, load goes on)
                    N("Off", "Light", "(0,1,0)", "class1=\"UnityEngine.Light\" i=\"1\" t=\"2\" e=\"False\" b=\"1\" sh=\"2\" ss=\"1\" c=\"RGBA(1,x)\" ra=\"10\" sa=\"30\"", active: "False")),
                    "demo.xml\n0\n0\n0\n0\n0\n0\n", true);
                var ar = ARCameraInit.Instance;
                // The recognition image's uuid gives both the image name img-1.png and the two
                // uuid fields.
                Assert.Equal(new[] { "img-1.png", "img-1", "img-1" }, new[] { ar.imageName, ar.imageNameUUID, ar.objUUID });
                Assert.True(File.Exists(EditProjectUI.btn_path + ar.imageName));
                // No start point here, so fc keeps its default position.
                Near(new Vector3(0, 1, -10), lightCamera.fc.transform.position);

                var glass = Workspace.Find("ParentObj/Glass");
                // Untagged, so the (5,5,5) in the XML is not applied.
                Near(Vector3.zero, glass.transform.position);
                var m = glass.GetComponent<MeshRenderer>().material;
                // Alpha 0.5 puts the material in the transparent render queue, 3000, with _Mode 3.
                Assert.True(m.renderQueue == 3000 && m.GetFloat("_Mode") == 3);
                // needsave:true, nested under "x", becomes a direct child, while "x" itself does
                // not appear.
                Assert.Equal(new[] { "uuid:g-1", "name:玻璃", "needsave:true" }, Children("ParentObj/Glass"));
                var off = Workspace.Find("ParentObj/Off");
                var light = off.GetComponent<Light>();
                Assert.False(off.activeSelf || light.enabled);
                // sh="2" gives Soft shadows, and "RGBA(1,x)" keeps the 1 it read before the bad
                // part.
                Assert.True(light.shadows == LightShadows.Soft && light.color == new Color(1, 0, 0, 0)); // colour parsed up to the bad part
                Assert.Equal("SimHei", Workspace.Find("ParentObj/Sign").GetComponent<TextMesh>().font.name);
                // The bundle's own instance sits under ParentObjcopy and keeps Arial while Sign
                // gets SimHei.
                Assert.Equal("Arial", Workspace.Find("ParentObjcopy/sign_prefab.unity3d").GetComponent<TextMesh>().font.name);
            }
        }

        [Fact]
        public void ObjLoaderBuildsOneChildPerGroupWithItsMtlColour()
        {
            using (var w = new Workspace())
            {
                File.WriteAllText(w.Root + "/box.obj", Obj);
                File.WriteAllText(w.Root + "/box.mtl", Mtl);
                // go_load decrements this count, so starting from 1 it must end at 0.
                xml_to_scene.download_list_count = 1;
                var obj = new GameObject("box.obj").AddComponent<OBJ>();
                obj.objPath = w.Root + "/box.obj";
                obj.usemultobj = true;
                obj.go_load();
                Assert.Equal(0, xml_to_scene.download_list_count);
                Assert.Equal(new[] { "Top", "Bottom" }, obj.transform.Cast<Transform>().Select(t => t.name));
                var top = obj.transform.Find("Top");
                // The quad is split into the fan 0,1,2 and 0,2,3.
                Assert.Equal(new[] { 0, 1, 2, 0, 2, 3 }, top.GetComponent<MeshFilter>().sharedMesh.triangles);
                Assert.Equal(Color.red, top.GetComponent<MeshRenderer>().sharedMaterial.color);
                var bottom = obj.transform.Find("Bottom");
                var mesh = bottom.GetComponent<MeshFilter>().sharedMesh; // 5/1 2/1 1/1, then -1 -2 -3 = 5 4 3
                // Two triangles, three vertices each, none shared.
                Assert.Equal(6, mesh.vertexCount);
                // Vertex 3 starts the second face; -1 resolves to vertex 5, (0,0,1).
                Near(new Vector3(0, 0, 1), mesh.vertices[3]);
                Assert.Equal(new Color(0, 0, 1, 0.5f), bottom.GetComponent<MeshRenderer>().sharedMaterial.color);
            }
        }
    }
}
