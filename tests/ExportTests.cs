/*
 * Tests the VR export, the panorama capture, the icosphere mesh and the screen fade. OpenProject
 * rebuilds a small project folder under the temp path and points EditProjectUI's static paths at
 * it. It then opens the "UI" workspace and places a start-point object and a scene camera under
 * ParentObj. The tests call export_vr or export_vr2 and check what lands on disk and what changes
 * in the scene. Each call rewrites the static paths, so every test starts from the same project.
 */
using System.IO;
using System.Linq;
using CapturePanorama;
using CapturePanorama.Internals;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Tests
{
    public class ExportTests
    {
        /// <summary>A VR project "demo" open in the editor, its start point and a scene camera under ParentObj.</summary>
        static Workspace OpenProject(out GameObject start)
        {
            // Deleting the folder first means files left by an earlier run cannot satisfy the
            // File.Exists checks; only the files written below are present.
            string project = Path.GetTempPath() + "export-tests/demo";
            if (Directory.Exists(project)) Directory.Delete(project, true);
            Directory.CreateDirectory(project + "/Texture");
            File.WriteAllText(project + "/demo.xml", "<root></root>");
            File.WriteAllText(project + "/demo.txt", "VR");
            File.WriteAllText(project + "/Texture/sky.png", "png");
            // The .meta file is there so the export test can show that no .meta file reaches the
            // destination.
            File.WriteAllText(project + "/Texture/sky.png.meta", "meta");
            // btn_path is the folder with a trailing slash, and btn_pathorname is the full xml
            // path; the tests expect Vive.txt's first line to be that xml's file name.
            EditProjectUI.btn_path = project + "/";
            EditProjectUI.btn_pathorname = project + "/demo.xml";
            var ws = new Workspace("UI");
            var parent = GameObject.Find("ParentObj").transform;
            // The tests compare Vive.txt with this object's local position and Euler angles, and
            // the panorama camera with its world position.
            start = new GameObject("初始点");
            start.transform.SetParent(parent, false);
            start.transform.localPosition = new Vector3(1.5f, 2, -3);
            start.transform.localEulerAngles = new Vector3(10, 20, 0);
            new GameObject("SceneCamera", typeof(Camera)).transform.SetParent(parent, false);
            Engine.Frame();
            return ws;
        }

        /// <summary>
        /// The output folder is not created here; the first test exports into a missing folder, and
        /// the second creates it before exporting.
        /// </summary>
        static string Dest(Workspace ws) => ws.Root + "/out";

        [Fact]
        public void ExportVrCopiesPlayerAndProjectAndCancelCloses()
        {
            using (var ws = OpenProject(out _))
            {
                var panel = Workspace.Find("Canvas/export_vr");
                panel.GetComponent<export_vr>().run(Dest(ws));
                Engine.Frame();
                // level0 and every project file are expected under this data folder, with
                // sub-folders such as Texture kept.
                string data = Dest(ws) + "/rplayer_export_Data";
                Assert.True(File.Exists(data + "/level0"));
                Assert.True(File.Exists(data + "/demo.xml"));
                Assert.True(File.Exists(data + "/demo.txt"));
                Assert.True(File.Exists(data + "/Texture/sky.png"));
                Assert.Empty(Directory.GetFiles(Dest(ws), "*.meta", SearchOption.AllDirectories));
                // The first line of Vive.txt is the project's xml file name.
                Assert.Equal("demo.xml", File.ReadAllLines(data + "/Vive.txt")[0]);

                // A stray object named "camera" is made so the test can check that cancel removes
                // it.
                new GameObject("camera");
                panel.GetComponent<DG.Tweening.DOTweenAnimation>().DOPlayForward();
                // Half a second lets the panel's DOTween animation run before cancel is clicked;
                // the second half second lets the closing take effect.
                Engine.Run(0.5f);
                ExecuteEvents.Execute(panel.transform.Find("cancel").gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
                Engine.Run(0.5f);
                Assert.Null(GameObject.Find("camera"));
                Assert.Equal(Vector3.zero, panel.transform.localScale);
            }
        }

        [Fact]
        public void ViveTxtHoldsTheStartPointOnlyInFoldersTheExportCreates()
        {
            using (var ws = OpenProject(out var start))
            {
                var export = Workspace.Find("Canvas/export_vr").GetComponent<export_vr>();
                // The destination exists before export, which is why the check further down finds
                // no Vive.txt at its root.
                Directory.CreateDirectory(Dest(ws));
                export.run(Dest(ws));
                string[] lines = File.ReadAllLines(Dest(ws) + "/rplayer_export_Data/Vive.txt");
                // The 7 lines are the xml name followed by three position and three Euler values:
                // 1.5, 2, -3, then 10, 20, 0.
                Assert.Equal(7, lines.Length);
                Assert.Equal("demo.xml", lines[0]);
                // Tolerance absorbs float rounding from the text round trip.
                Assert.Equal(new[] { 1.5f, 2, -3, 10, 20, 0 }, lines.Skip(1).Select(float.Parse), new Tolerance());
                // the project's sub-folders are created too, each with its own copy
                Assert.Equal(lines, File.ReadAllLines(Dest(ws) + "/rplayer_export_Data/Texture/Vive.txt"));
                // not in the destination itself, which existed
                Assert.False(File.Exists(Dest(ws) + "/Vive.txt"));

                // exporting again into the same folder keeps the old file
                start.transform.localPosition = new Vector3(7, 7, 7);
                // The start point has moved to (7,7,7), yet the file keeps the first export's
                // values because the folders already exist.
                export.run(Dest(ws));
                Assert.Equal(lines, File.ReadAllLines(Dest(ws) + "/rplayer_export_Data/Vive.txt"));
            }
        }

        [Fact]
        public void PanoramaCameraAtTheStartPointWritesAnImageAndIsReused()
        {
            using (var ws = OpenProject(out var start))
            {
                var panorama = Workspace.Find("Canvas/exportUI").GetComponent<export_vr2>();
                // run(null) is expected to turn off fc, FPSc and the scene camera, and to create a
                // VRcamera at the start point's world position.
                panorama.run(null);
                Assert.False(lightCamera.fc.activeSelf);
                Assert.False(lightCamera.FPSc.activeSelf);
                Assert.False(Workspace.Find("ParentObj/SceneCamera").GetComponent<Camera>().enabled);
                var camera = GameObject.Find("VRcamera");
                Assert.Equal(start.transform.position, camera.transform.position);
                // After 0.5 s the panel has shrunk to zero and the capture has finished: the key
                // flag is cleared and the image sits under persistentDataPath.
                Engine.Run(0.5f);
                Assert.Equal(Vector3.zero, Workspace.Find("Canvas/exportUI").transform.localScale);
                var capture = camera.GetComponent<CapturePanorama.CapturePanorama>();
                Assert.False(capture.captureKeyPressed);
                Assert.True(File.Exists(capture.lastImagePath));
                Assert.StartsWith(Application.persistentDataPath, capture.lastImagePath);

                start.transform.localPosition = new Vector3(4, 0, 4);
                camera.GetComponent<Camera>().enabled = false;
                // A second run after moving the start point and disabling the camera must reuse
                // the same VRcamera. It re-enables the camera, keeps it under ParentObj, moves it
                // to the new point and leaves a capture pending.
                panorama.run(null);
                Assert.Same(camera, GameObject.Find("VRcamera"));
                Assert.True(camera.GetComponent<Camera>().enabled);
                Assert.Equal("ParentObj", camera.transform.parent.name);
                Assert.Equal(start.transform.position, camera.transform.position);
                Assert.True(capture.captureKeyPressed);
            }
        }

        [Theory]
        [InlineData(0)]
        [InlineData(1)]
        [InlineData(3)]
        public void IcosphereRefinesToTheCountsOnTheRadius(int n)
        {
            Mesh m = Icosphere.BuildIcosphere(2.5f, n);
            // Each refinement splits every triangle into four, so pow = 4^n. For n=1: 10*4+2 = 42
            // vertices and 80 triangles, which is 240 indices. For n=0 the counts are the
            // icosahedron's 12 vertices and 20 triangles.
            int pow = 1 << (2 * n);
            Assert.Equal(10 * pow + 2, m.vertices.Length);
            Assert.Equal(20 * pow * 3, m.triangles.Length);
            // Every vertex lies on the sphere of radius 2.5, checked to 4 decimals.
            Assert.All(m.vertices, v => Assert.Equal(2.5f, v.magnitude, 4));
            Assert.All(m.triangles, i => Assert.InRange(i, 0, m.vertices.Length - 1));
        }

        [Fact]
        public void ScreenFadeDrawsItsQuadInTheMaterialColourEachFrame()
        {
            using (new Workspace())
            {
                var fade = new GameObject("FadeCamera", typeof(Camera)).AddComponent<ScreenFadeControl>();
                // A null shader is enough because only the colour recorded in GL.Drawn is checked.
                fade.fadeMaterial = new Material((Shader)null) { color = new Color(0, 0, 0, 0.5f) };
                Engine.Frame();
                Engine.Frame();
                // Two frames give two quads, one per frame.
                Assert.Equal(2, GL.Drawn.Count);
                Assert.All(GL.Drawn, s => Assert.Equal(new Color(0, 0, 0, 0.5f), s.color));
                // The unit-square corners at z = -12, in drawing order.
                Assert.Equal(new[] { new Vector3(0, 0, -12), new Vector3(0, 1, -12), new Vector3(1, 1, -12), new Vector3(1, 0, -12) }, GL.Drawn[0].vertices);
            }
        }

        class Tolerance : System.Collections.Generic.IEqualityComparer<float>
        {
            /// <summary>
            /// Floats within 0.001 are treated as equal; GetHashCode returns 0 so that equal values
            /// always share a hash.
            /// </summary>
            public bool Equals(float a, float b) => System.Math.Abs(a - b) < 1e-3f;
            public int GetHashCode(float f) => 0;
        }
    }
}
