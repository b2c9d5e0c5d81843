/*
 * Tests ActionController's logic graphs. Logic makes a project folder with Data/NoisyData.txt
 * holding the globals, plus a graph of ComponentData and LineData built through Obj, C, L, R and
 * Line. Click writes that graph as data.txt with LitJson, then calls InitGlobalData and Check.
 * ActionController resolves uuids through a delegate that searches ParentObj's tree, and Unity log
 * messages collect in Log for asserts. Tests then advance Engine time and check transforms and
 * active state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using CommonComponent;
using LitJson;
using RenderHeads.Media.AVProVideo;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>A project folder with a logic graph (data.txt) and globals, and scene objects under ParentObj.</summary>
    sealed class Logic : IDisposable
    {
        readonly Workspace ws = new Workspace();
        public readonly string Path;
        public readonly GameObject Root = new GameObject("ParentObj");
        public readonly List<string> Log = new List<string>();
        readonly List<ComponentData> comps = new List<ComponentData>();
        readonly List<LineData> lines = new List<LineData>();

        public Logic(string globals = "")
        {
            Path = ws.Root + "/proj/";
            Directory.CreateDirectory(Path + "Data");
            File.WriteAllText(Path + "Data/NoisyData.txt", "[{\"type\":\"globalDate\",\"path\":\"" + globals + "\"}]");
            // Every Unity log message is appended to Log so tests can assert on errors and on
            // "result = 4".
            Application.logMessageReceived += (m, s, t) => Log.Add(m);
            // uuids resolve by searching the scene tree under Root.
            ActionController._FindTargetObjWithUUIDDelegate = uuid => Find(Root.transform, uuid);
        }

        static GameObject Find(Transform t, string uuid)
        {
            foreach (Transform c in t)
            {
                // Each child is checked before its own children; the first match in child order
                // wins, and null means no match anywhere.
                var f = StartScript.GetUUID(c.gameObject) == uuid ? c.gameObject : Find(c, uuid);
                if (f != null) return f;
            }
            return null;
        }

        /// <summary>An object under ParentObj with its uuid child, and its component in the graph.</summary>
        public GameObject Obj(string uuid, ComponentType type = ComponentType.Model, float x = 0)
        {
            var go = new GameObject(uuid);
            go.transform.SetParent(Root.transform, false);
            go.transform.position = new Vector3(x, 0, 0);
            new GameObject("uuid:" + uuid).transform.SetParent(go.transform, false);
            // The component's id, graphObjID and name all equal the uuid, which links the graph
            // entry to the scene object.
            comps.Add(new ComponentData { id = uuid, type = type, graphObjID = uuid, name = uuid });
            return go;
        }

        /// <summary>The component of that id, or a new controller of that kind.</summary>
        public ComponentData C(string id, string name = null)
        {
            var c = comps.Find(x => x.id == id);
            // An unknown id becomes a Control component; name only applies when the component is
            // first created.
            if (c == null) comps.Add(c = new ComponentData { id = id, type = ComponentType.Control, name = name });
            return c;
        }

        /// <summary>
        /// Node ids are component id plus "L" or "R" plus index. A repeated call returns the
        /// existing node, so its later name, value and vector arguments are ignored.
        /// </summary>
        public NodeData L(string c, int i, string name, string value = "1", VectorData v = null) => Node(C(c).leftNodeList, c + "L" + i, i, name, value, v);
        public NodeData R(string c, int i, string name = "", string value = "1") => Node(C(c).rightNodeList, c + "R" + i, i, name, value, null);
        static NodeData Node(List<NodeData> list, string id, int i, string name, string value, VectorData v)
        {
            var n = list.Find(x => x.id == id);
            if (n == null) list.Add(n = new NodeData { id = id, index = i, nodeName = name, controlValue = value, vectorData = v });
            return n;
        }

        /// <summary>A line from a right node to a left node.</summary>
        public string Line(NodeData from, NodeData to)
        {
            // Ids run line0, line1 and so on; the line records only its end node, and the start
            // node lists the line's id.
            lines.Add(new LineData { id = "line" + lines.Count, nodeEndID = to.id });
            from.linesID.Add("line" + (lines.Count - 1));
            return from.linesID[from.linesID.Count - 1];
        }

        public static VectorData V(double x, double y, double time, string type = null, string around = null) =>
            new VectorData { vector_x_Value = x, vector_y_Value = y, time_Value = time, ease_Value = "匀速运动", rotation_Type = type, rotation_uuid = around };

        public void Click(string uuid, string action = "点击")
        {
            // data.txt is rewritten on each Click so that graph changes made after an earlier
            // Click are picked up.
            File.WriteAllText(Path + "data.txt", JsonMapper.ToJson(new GraphicsDataParser.GraphicsData { componentList = comps, lineList = lines }));
            ActionController.Instance.InitGlobalData(Path);
            ActionController.Instance.Check(action, uuid, Path);
        }

        public void Dispose()
        {
            ActionController.Instance.StopAllAction();
            ws.Dispose();
        }
    }

    public class LogicTests
    {
        [Fact]
        public void ClickMovesAnObjectThenItsFollowOnLineHidesAnother()
        {
            using (var g = new Logic())
            {
                var a = g.Obj("a");
                var b = g.Obj("b");
                // Clicking a moves it 2 along x over 1 s, and the line from a's right node 1 then
                // hides b. At 0.5 s x is about 1 and b is still shown; by 1.1 s x is 2 and b is
                // hidden, so the follow-on waits for the move's time.
                g.Line(g.R("a", 0, "点击"), g.L("a", 1, "移动", v: Logic.V(2, 0, 1)));
                g.Line(g.R("a", 1), g.L("b", 0, "隐藏"));
                g.Click("a");
                Engine.Run(0.5f);
                Assert.InRange(a.transform.localPosition.x, 0.95f, 1.05f);
                Assert.True(b.activeSelf);
                Engine.Run(0.6f);
                Assert.Equal(2f, a.transform.localPosition.x, 3);
                Assert.False(b.activeSelf);
            }
        }

        [Fact]
        public void ParallelStartsSequenceLoopAndDelayEachOnItsOwnClock()
        {
            using (var g = new Logic())
            {
                var a = g.Obj("a");
                var b = g.Obj("b");
                var c = g.Obj("c");
                var d = g.Obj("d");
                // One click on a starts seq, loop and delay together through par's single right
                // node.
                g.Line(g.R("a", 0, "点击"), g.L(g.C("par", "并行执行").id, 0, ""));
                g.Line(g.R("par", 0), g.L(g.C("seq", "顺序执行").id, 0, ""));
                g.Line(g.R("par", 0), g.L(g.C("loop", "循环执行").id, 0, "循环：3次", "3"));
                g.Line(g.R("par", 0), g.L(g.C("delay", "定时执行").id, 0, "定时：1.5秒", "1.5"));
                // the sequence's order: its lines' ids in its right node's value
                var seq = g.R("seq", 0);
                string move = g.Line(seq, g.L("a", 1, "移动", v: Logic.V(1, 0, 1)));
                // The value lists the line ids, each with a name, in run order: the move first,
                // then the hide.
                seq.controlValue = move + "&|u移动&|n" + g.Line(seq, g.L("b", 0, "隐藏")) + "&|u隐藏&|n";
                // The loop runs a 30° turn of 0.5 s three times, which gives about 45° at 0.75 s,
                // 75° at 1.25 s and 90° at 2.25 s.
                g.Line(g.R("loop", 0), g.L("c", 0, "旋转", v: Logic.V(0, 30, 0.5, "1")));
                g.Line(g.R("delay", 0), g.L("d", 0, "隐藏"));
                g.Click("a");

                // At 0.75 s the one-second move is three quarters done and b is still shown. By
                // 1.25 s the sequence has hidden b; d hides only after the 1.5 s delay.
                Engine.Run(0.75f);
                Assert.InRange(a.transform.localPosition.x, 0.7f, 0.8f);
                Assert.True(b.activeSelf);
                Assert.InRange(c.transform.localEulerAngles.y, 42f, 48f);
                Engine.Run(0.5f);
                Assert.False(b.activeSelf);
                Assert.InRange(c.transform.localEulerAngles.y, 72f, 78f);
                Assert.True(d.activeSelf);
                Engine.Run(1f);
                Assert.False(d.activeSelf);
                Assert.InRange(c.transform.localEulerAngles.y, 89.9f, 90.1f);
            }
        }

        [Fact]
        public void ArithmeticOnGlobalsFeedsTheComparisons()
        {
            // The globals are g1 = 0 and g2 = 5, written as name, key and value fields joined by
            // the separators.
            using (var g = new Logic("g1&|ua&|u0&|ng2&|ub&|u5&|n"))
            {
                g.Obj("a");
                // g1 = g2 + 3 = 8; g1 * g2 = 40; - 4 = 36; / 9 = 4
                var from = g.R("a", 0, "点击");
                foreach (var op in new[] { "加计算:g2&|ub&|nv&|u3", "乘计算:g1&|ua&|ng2&|ub", "减计算:g1&|ua&|nv&|u4", "除计算:g1&|ua&|nv&|u9" })
                {
                    var parts = op.Split(':');
                    g.Line(from, g.L(g.C(parts[0], parts[0]).id, 0, ""));
                    // Each operator's right node names g1 as the result, followed by its operands,
                    // and then feeds the next operator.
                    from = g.R(parts[0], 0, "", "g1&|ua&|n" + parts[1]);
                }
                // With g1 = 4, eq (4 = 4) and gt (4 > 3) hide their objects, lt (4 < 3) does not,
                // and "g1=4" is malformed, so bad only logs the format error.
                var tests = new[] { "eq:等于某值执行:g1&|u4", "gt:大于某值执行:g1&|u3", "lt:小于某值执行:g1&|u3", "bad:等于某值执行:g1=4" };
                foreach (var test in tests)
                {
                    var parts = test.Split(':');
                    g.Obj(parts[0]);
                    g.Line(from, g.L(g.C("?" + parts[0], parts[1]).id, 0, "", parts[2]));
                    g.Line(g.R("?" + parts[0], 0), g.L(parts[0], 0, "隐藏"));
                }
                g.Click("a");
                Engine.Run(0.3f);
                Assert.Contains("result = 4", g.Log);
                Assert.Equal(new[] { false, false, true, true }, Array.ConvertAll(tests, t => g.Root.transform.Find(t.Split(':')[0]).gameObject.activeSelf));
                Assert.Contains("大小判断模块格式不对", g.Log);
            }
        }

        [Fact]
        public void RotateAroundAnotherObjectRestoresTheParentAfterItsTime()
        {
            using (var g = new Logic())
            {
                var a = g.Obj("a", x: 1);
                g.Obj("p");
                // Rotation type "2" turns a, which starts at x = 1, by 90° around p over 1 s. At
                // 0.5 s z is about -0.707; after the time is up, a is back under ParentObj at
                // (0,0,-1) and rotateCenter is gone.
                g.Line(g.R("a", 0, "点击"), g.L("a", 1, "旋转", v: Logic.V(0, 90, 1, "2", "p")));
                g.Click("a");
                Engine.Run(0.5f);
                Assert.Equal("rotateCenter", a.transform.parent.name);
                Assert.InRange(a.transform.position.z, -0.75f, -0.65f);
                Engine.Run(0.6f);
                Assert.Same(g.Root.transform, a.transform.parent);
                Assert.Null(Engine.FindPath("rotateCenter"));
                Assert.InRange(a.transform.position.x, -0.001f, 0.001f);
                Assert.InRange(a.transform.position.z, -1.001f, -0.999f);
            }
        }

        /// <summary>MPEG-1 Layer III frames, 128 kbit/s, 44.1 kHz, silent.</summary>
        static byte[] Mp3(double seconds)
        {
            // The frame count is seconds*44100/1152, truncated, with 417 bytes per frame. Mp3(1)
            // gives 38 frames, which is 15846 bytes; each frame starts with the four bytes below
            // and the rest are zeros.
            var b = new byte[(int)(seconds * 44100 / 1152) * 417];
            for (int i = 0; i < b.Length; i += 417) { b[i] = 0xFF; b[i + 1] = 0xFB; b[i + 2] = 0x90; b[i + 3] = 0x64; }
            return b;
        }

        [Fact]
        public void MediaAndClipsPlayAndTheirFollowOnWaitsForTheirLength()
        {
            using (var g = new Logic())
            {
                foreach (var dir in new[] { "Source", "Avi" }) Directory.CreateDirectory(g.Path + dir);
                File.WriteAllBytes(g.Path + "Source/m.mp3", Mp3(1));
                File.WriteAllBytes(g.Path + "Avi/v.mp3", Mp3(2));
                // Both static paths point at the project so the media loads resolve under it.
                EditProjectUI.btn_path = xml_to_scene.all_Path = g.Path;
                lightCamera.fc = new GameObject("fc");
                var anim = g.Obj("a").AddComponent<Animation>();
                anim.AddClip(new AnimationClip { length = 0.5f }, "wave");
                var animator = g.Obj("d").AddComponent<Animator>();
                animator.runtimeAnimatorController = new RuntimeAnimatorController { animationClips = new[] { new AnimationClip { name = "jump" } } };
                var video = g.Obj("v", ComponentType.Video).AddComponent<VideoModel>();
                video.SetVideo();
                video.Load("Avi/v.mp3");
                var vp = video.transform.Find("MediaPlayer").GetComponent<MediaPlayer>();
                var m = g.Obj("m", ComponentType.Audio);
                m.AddComponent<MediaPlayer>();
                var music = m.AddComponent<MusicPlayer>();
                music.load("m.mp3");
                var b = g.Obj("b");
                var c = g.Obj("c");
                var click = g.R("a", 0, "点击");
                g.Line(click, g.L("a", 1, "wave"));
                g.Line(click, g.L("a", 3, "nope")); // no such clip: length 0, the other lines still run
                g.Line(g.R("a", 1), g.L("c", 0, "隐藏"));
                g.Line(click, g.L("d", 0, "jump"));
                g.Line(click, g.L("v", 1, "开始"));
                // b hides once the 1 s music ends, while c hides once the 0.5 s wave clip ends.
                g.Line(click, g.L("m", 1, "开始"));
                g.Line(g.R("m", 1), g.L("b", 0, "隐藏"));
                g.Line(g.R("a", 2, "放开"), g.L("v", 2, "暂停"));
                g.Line(g.R("a", 2), g.L("m", 2, "停止"));
                g.Click("a");

                Assert.Equal("wave", anim.playing);
                Assert.Equal("jump", animator.playing);
                Assert.True(vp.Control.IsPlaying() && music.mediaPlayer.Control.IsPlaying());
                // At 0.6 s the wave is over, so c is hidden, but b waits for the music; by 1.1 s b
                // is hidden too.
                Engine.Run(0.6f);
                Assert.False(c.activeSelf);
                Assert.True(b.activeSelf);
                Engine.Run(0.5f);
                Assert.False(b.activeSelf);
                // The "放开" action pauses the video and stops the music; the video stopped at about
                // 1.1 s.
                ActionController.Instance.Check("放开", "a", g.Path);
                Assert.False(vp.Control.IsPlaying() || music.mediaPlayer.Control.IsPlaying());
                Assert.InRange(vp.Control.GetCurrentTimeMs(), 1000, 1200);
            }
        }

        [Fact]
        public void NoGraphOrUnknownObjectIsLoggedAndRunsNothing()
        {
            using (var g = new Logic())
            {
                var b = g.Obj("b");
                g.Line(g.R("b", 0, "点击"), g.L("b", 1, "隐藏"));
                // b has no node for the "放开" action, so nothing runs. Checking against a folder
                // with no graph logs the missing-config message.
                g.Click("b", "放开");
                ActionController.Instance.Check("点击", "b", g.Path + "none/");
                Assert.Contains("找不到动画配置文件!", g.Log);
                // the new-project template: an empty graph
                string template = Application.dataPath + "/Resources/select_window/";
                ActionController.Instance.InitGlobalData(template);
                // The template's graph is empty, so b's component is not found, the error is
                // logged, and b stays shown.
                ActionController.Instance.Check("点击", "b", template);
                Engine.Run(0.2f);
                Assert.Contains("can not find componentData,modelID =b", g.Log);
                Assert.True(b.activeSelf);
            }
        }
    }
}
