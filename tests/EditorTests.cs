using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>The node editors of the UI scene, opened as a graph node's buttons open them, on objects of a loaded project.</summary>
    public class EditorTests
    {
        // a long-form node (Transform values in the loader's order) with its uuid field "NAME-1"
        static string N(string name, string tag, string p) =>
            $"<node name=\"{name}\" tag=\"{tag}\" layer=\"0\" active=\"True\" class0=\"UnityEngine.Transform\" p=\"{p}\" r=\"(0,0,0)\" s=\"(1,1,1)\">{(name.Contains("uuid") ? "" : N("uuid:" + name + "-1", "Untagged", "(0,0,0)"))}</node>";

        /// <summary>The UI scene on a project with Box (1,2,3), Ball and Lamp (4,0,0), or the given nodes; returns a graph node.</summary>
        static Node Editor(Workspace w, string nodes = null)
        {
            // The project needs Texture and Data folders next to demo.xml; nodes = "" gives an
            // empty root with no objects.
            string dir = w.Root + "/demo/";
            foreach (var d in new[] { "Texture", "Data" }) Directory.CreateDirectory(dir + d);
            File.WriteAllText(dir + "demo.xml", "<root>" + (nodes ?? N("Box", "Model", "(1,2,3)") + N("Ball", "Model", "(0,5,0)") + N("Lamp", "Light", "(4,0,0)")) + "</root>");
            EditProjectUI.btn_path = dir;
            cyderel.xml_to_scene_op.path = dir + "demo.xml";
            // is_Init is reset because it is static and would otherwise carry over from an earlier
            // test's scene.
            Hitinfo.is_Init = false;
            Engine.LoadScene("UI");
            // Eight runs let the scene load and build ParentObj's objects from the xml before any
            // editor opens.
            Engine.Run(8);
            // The returned node is a fresh object outside any graph, so its data holds only what
            // an editor writes.
            return new GameObject("node", typeof(Node)).GetComponent<Node>();
        }

        const string Ui = "Canvas/NodeUI/", P = "PositionNode/", PT = P + "PositionText/Position", R = "RotationNode/", E = "EditorControl/", O = E + "OptionValuesUI/", Grid = E + "GlobalUI/Mask/ParentGrid";
        static T Get<T>(string path) => Workspace.Find(Ui + path).GetComponent<T>();
        static EditorControl Ed => Get<EditorControl>("EditorControl");
        static void Type(string path, string text)
        {
            // Setting text alone does not raise onEndEdit, so the event is invoked by hand as a
            // finished edit would.
            var field = Get<InputField>(path);
            field.text = text;
            field.onEndEdit.Invoke(text);
            Engine.Frame();
        }
        static void Select(string path, int i) { Get<Dropdown>(path).value = i; Engine.Frame(); }
        static void Click(string path) { Get<Button>(path).onClick.Invoke(); Engine.Frame(); }
        static string[] Texts(string prefix, params string[] fields) => fields.Select(f => Get<InputField>(prefix + f + "InputField").text).ToArray();
        /// <summary>
        /// The fields come in a fixed order: x, y, z, time, ease, type, target uuid. This lets a
        /// whole record be compared as one array.
        /// </summary>
        static object[] Values(VectorData v) => new object[] { v.vector_x_Value, v.vector_y_Value, v.vector_z_Value, v.time_Value, v.ease_Value, v.rotation_Type, v.rotation_uuid };
        /// <summary>
        /// 1e-3 allows for float error after a tween ends.
        /// </summary>
        static void Near(Vector3 expected, Vector3 actual) => Assert.True((expected - actual).magnitude < 1e-3f, expected + " != " + actual);

        [Fact]
        public void MoveNodeEditor()
        {
            using (var w = new Workspace())
            {
                var node = Editor(w);
                var box = Workspace.Find("ParentObj/Box");
                void Open(Node n)
                {
                    Get<PositionNode>("PositionNode").Open(box, n.gameObject);
                    Engine.Frame();
                }
                Open(node);
                // The initial fields show Box's position (1,2,3) with two decimals.
                Assert.Equal(new[] { "1.00", "2.00", "3.00" }, Texts(P + "Initial", "X", "Y", "Z"));
                Type(PT + "XInputField", "5");
                Type(PT + "YInputField", "abc"); // not a number: 0
                Type(PT + "ZInputField", "-2");
                Type(P + "TimeInputField", "1");
                Select(P + "EaseDropdown", 2);
                Click(P + "PreviewButton");
                // The preview copy is the second child of NodeParentObj.
                var copy = Workspace.Find("NodeParentObj").transform.GetChild(1);
                Engine.Run(0.5f);
                Assert.InRange(copy.localPosition.x, 3.8f, 4.2f); // 匀减速 (OutQuad) from (1,2,3): three quarters of the way
                Engine.Run(0.6f);
                // After 1.1 s in all, the copy is at the target. y is 0 because "abc" was read as
                // 0.
                Near(new Vector3(5, 0, -2), copy.localPosition);
                Click(P + "CloseButton");
                // Values are stored as doubles and the ease by its label. Type and uuid stay null
                // because no target mode was chosen.
                Assert.Equal(new object[] { 5.0, 0.0, -2.0, 1.0, "匀减速", null, null }, Values(node.data.vectorData));

                // a second node opened fresh leaves the first one's ease alone
                var other = new GameObject("node2", typeof(Node)).GetComponent<Node>();
                Open(other);
                Click(P + "CloseButton");
                Open(node);

                // reopened: the stored values; then toward Lamp, the third object of TopFrameUI.typeDic, closed without Preview
                Assert.Equal(new[] { "5", "0", "-2", "1" }, Texts(PT, "X", "Y", "Z").Append(Get<InputField>(P + "TimeInputField").text));
                // The ease dropdown gets its index back from the stored label.
                Assert.Equal(2, Get<Dropdown>(P + "EaseDropdown").value);
                Select(P + "PositionTypeDropdown", 1);
                Assert.Equal(new[] { "Box", "Ball", "Lamp" }, Get<Dropdown>(P + "PositionObjDropdown").options.Select(o => o.text));
                // Index 2 is Lamp in the object list, and picking it fills the fields with Lamp's
                // position (4,0,0).
                Select(P + "PositionObjDropdown", 2);
                Assert.Equal(new[] { "4", "0", "0" }, Texts(PT, "X", "Y", "Z"));
                Click(P + "PreviewButton");
                Engine.Run(1.1f);
                Near(new Vector3(4, 0, 0), Workspace.Find("NodeParentObj").transform.GetChild(1).localPosition);
                Click(P + "CloseButton");
                // The target is stored as type "2" plus the object's uuid child name, "Lamp-1",
                // which N wrote.
                Assert.Equal(new object[] { 4.0, 0.0, 0.0, 1.0, "匀减速", "2", "Lamp-1" }, Values(node.data.vectorData));

                // the by-values node reopens after a target was picked; the toward-Lamp node reopens on Lamp
                foreach (var n in new[] { other, node })
                {
                    Open(n);
                    Click(P + "CloseButton");
                }
                // After a target was picked on another node, a node opened fresh is saved by
                // values (type "1") with zeros and the default ease 匀速运动.
                Assert.Equal(new object[] { 0.0, 0.0, 0.0, 0.0, "匀速运动", "1", null }, Values(other.data.vectorData));
                Assert.Equal(new object[] { 4.0, 0.0, 0.0, 1.0, "匀减速", "2", "Lamp-1" }, Values(node.data.vectorData));
            }
            // no objects to move toward: back to by values is recorded
            using (var w = new Workspace())
            {
                var node = Editor(w, "");
                Get<PositionNode>("PositionNode").Open(new GameObject("x"), node.gameObject);
                // With no objects to move toward, switching to target mode and back still records
                // by values.
                Select(P + "PositionTypeDropdown", 1);
                Select(P + "PositionTypeDropdown", 0);
                Click(P + "CloseButton");
                Assert.Equal("1", node.data.vectorData.rotation_Type);
            }
        }

        [Fact]
        public void RotateNodeEditor()
        {
            using (var w = new Workspace())
            {
                var node = Editor(w);
                var box = Workspace.Find("ParentObj/Box");
                var editor = Get<RotationNode>("RotationNode");
                void Open(Node n)
                {
                    // Init lists the scene's objects for the target dropdown; without it the
                    // target dropdown options are not set.
                    editor.Init(); // the graph node's button lists the scene's objects, then opens the editor
                    editor.Open(box, n.gameObject);
                    Engine.Frame();
                }
                box.transform.localEulerAngles = new Vector3(0, 30, 0);
                Workspace.Find("ParentObj/Lamp").transform.localEulerAngles = new Vector3(0, 90, 0);
                Open(node);
                Type(R + "RotationYInputField", "90");
                Type(R + "TimeInputField", "1");
                Select(R + "EaseDropdown", 1);
                Click(R + "PreviewButton");
                var preview = Workspace.Find("NodeParentObj").transform;
                Engine.Run(1.1f);
                // The 90° typed is added to Box's starting 30°, so the copy ends at 120°.
                Assert.Equal(120f, preview.GetChild(1).localEulerAngles.y, 2); // added to Box's 30°

                // around Lamp (4,0,0), turned 90°: the copy of Box (1,2,3) orbits it by 90° about y (the preview root is turned 180°)
                Select(R + "RotationTypeDropdown", 1);
                Select(R + "RotationObjDropdown", 2);
                Click(R + "PreviewButton");
                Engine.Run(1.1f);
                // Box relative to Lamp is (−3,2,3). Turned 90° about y this gives (3,2,3), then
                // (7,2,3) after adding Lamp's position. The preview root turned 180° maps it to
                // (−7,2,−3).
                Near(new Vector3(-7, 2, -3), preview.Find("New Game Object").GetChild(0).position);
                Click(R + "CloseButton");
                // Ease index 1 is stored as its label 加速后回弹.
                Assert.Equal(new object[] { 0.0, 90.0, 0.0, 1.0, "加速后回弹", "2", "Lamp-1" }, Values(node.data.vectorData));

                // a second node opened fresh, then the first reopened: its own ease, values and target
                var other = new GameObject("node2", typeof(Node)).GetComponent<Node>();
                Engine.Frame();
                Open(other);
                Click(R + "CloseButton");
                Engine.Frame();
                Open(node);
                Assert.Equal("Lamp-1", node.data.vectorData.rotation_uuid);
                Assert.Equal(new[] { "0", "90", "0", "1" }, Texts(R + "Rotation", "X", "Y", "Z").Append(Get<InputField>(R + "TimeInputField").text));
                // Each dropdown shows this node's own state: ease 1, type 1 (around an object) and
                // target 2 (Lamp).
                Assert.Equal(new[] { 1, 1, 2 }, new[] { "Ease", "RotationType", "RotationObj" }.Select(d => Get<Dropdown>(R + d + "Dropdown").value));
                Select(R + "RotationTypeDropdown", 0); // back to by axes
                Click(R + "CloseButton");
                // Going back to by axes replaces the type with "1"; the assertion does not check
                // the uuid.
                Assert.Equal("1", node.data.vectorData.rotation_Type);
                Open(other = new GameObject("node3", typeof(Node)).GetComponent<Node>()); // fresh, by axes already shown
                Click(R + "CloseButton");
                // A fresh node closed while by axes is already shown still records type "1".
                Assert.Equal("1", other.data.vectorData.rotation_Type);
            }
        }

        /// <summary>
        /// Skips the grid's first child; the remaining children are the global rows, named by their
        /// uuid.
        /// </summary>
        static Transform[] Globals() => Workspace.Find(Ui + Grid).transform.Cast<Transform>().Skip(1).ToArray();
        static string G(int i, string field) => Grid + "/" + Globals()[i].name + "/" + field;
        static void AddGlobals(int count)
        {
            // Opening the arithmetic editor (op −8) shows the global panel where the Add button
            // lives.
            Ed.OptionValuesOpen(new GameObject("n", typeof(Node)), -8);
            Engine.Frame();
            for (int i = 0; i < count; i++) Click(E + "GlobalUI/ButtonImage/AddButton");
        }

        /// <summary>Loop, delay or comparison on a new node (its text), the typed value and the global picked.</summary>
        static Node Input(string label, string value, int global = -1)
        {
            var node = new GameObject("n", typeof(Node), typeof(Text));
            node.GetComponent<Text>().text = label;
            // The node's Text is passed in, so the editor can rewrite the label with the typed
            // value.
            Ed.InputValuesOpen(node.GetComponent<Text>(), node);
            Engine.Frame();
            if (global >= 0) Select(E + "InputValuesUI/InputDropdown", global);
            Type(E + "InputValuesUI/ValueInputField", value);
            Click(E + "InputValuesUI/ConfirmButton");
            return node.GetComponent<Node>();
        }

        /// <summary>Arithmetic: each operand a typed value (string) or a global (its index).</summary>
        static string Calc(Node node, int op, params object[] operands)
        {
            Ed.OptionValuesOpen(node.gameObject, op);
            Engine.Frame();
            string[] names = { "Result", "Value1", "Value2" };
            for (int i = 0; i < 3; i++)
            {
                // OptionDropdown value 0 means a typed value and 1 means a global.
                Select(O + "OptionDropdown" + (i + 1), operands[i] is int ? 1 : 0);
                if (operands[i] is int g) Select(O + names[i] + "/" + names[i] + "Dropdown", g);
                else Type(O + names[i] + "/" + names[i] + "InputField", (string)operands[i]);
            }
            Click(O + "ConfirmButton");
            return node.data.controlValue;
        }

        [Fact]
        public void ControllerValueEditor()
        {
            using (var w = new Workspace())
            {
                var node = Editor(w);
                // no globals yet: saved without one
                Assert.Equal("&|u7.5", Input("大于：0执行", "7.5").data.controlValue);
                // Each slot is saved as key, "&|u", value and "&|n". A result with no global gives
                // an empty key and 空; typed operands are keyed value1 and value2.
                Assert.Equal("&|u空&|nvalue1&|u1&|nvalue2&|u2&|n", Calc(node, -8, 0, "1", "2"));
                AddGlobals(3);
                // New globals get the default name with a numeric suffix.
                Assert.Equal(new[] { "变量", "变量0", "变量1" }, Ed.name_Dic.Values);
                Select(O + "OptionDropdown1", 1);
                Select(O + "Result/ResultDropdown", 2); // the last one, then one is deleted
                Type(G(1, "NameInputField"), "a");
                // A duplicate name gets a suffix, so the second "a" becomes "a0".
                Type(G(2, "NameInputField"), "a");
                Type(G(0, "ValueInputField"), ""); // saved and read back empty
                Assert.Equal(new[] { "变量", "a", "a0" }, Ed.name_Dic.Values);
                Get<Toggle>(G(0, "Toggle")).isOn = true;
                Get<Toggle>(G(1, "Toggle")).isOn = true; // unticks the first
                // Only the second row is ticked when Delete is pressed, so "a" goes. The result
                // dropdown that pointed at index 2 moves to 1, still on a0.
                Click(E + "GlobalUI/ButtonImage/DeleteButton");
                Engine.Frame();
                var uuid = Globals().Select(g => g.name).ToArray();
                Assert.Equal(1, Get<Dropdown>(O + "Result/ResultDropdown").value);
                Assert.Equal(new[] { "变量", "a0" }, Ed.name_Dic.Values);

                var loop = Input("循环：1次", "3").data;
                var delay = Input("定时：1秒", "1.5").data;
                var compare = Input("大于：0执行", "7.5", 1);
                Input("小于：0执行", "1", 0);
                // reopened after another comparison picked the first global: shows and saves its own
                Ed.InputValuesOpen(compare.GetComponent<Text>(), compare.gameObject);
                Engine.Frame();
                Click(E + "InputValuesUI/ConfirmButton");
                // Confirming rewrites the node's label with the value, e.g. 循环：1次 becomes 循环：3次. A
                // comparison saves the chosen global's uuid, then "&|u", then the value.
                Assert.Equal(new[] { "循环：3次", "3", "定时：1.5秒", "1.5", "大于：7.5执行", uuid[1] + "&|u7.5" },
                    new[] { loop.nodeName, loop.controlValue, delay.nodeName, delay.controlValue, compare.data.nodeName, compare.data.controlValue });
                // The result is global 0 (变量), value1 is a typed 9 and value2 is global 1 (a0),
                // each keyed by the global's uuid or valueN.
                string calc = uuid[0] + "&|u变量&|nvalue1&|u9&|n" + uuid[1] + "&|ua0&|n";
                Assert.Equal(calc, Calc(node, -11, 0, "9", 1));
                // A second confirm while the panel closes leaves the saved value as it was; op −11
                // shows "/" as its operator.
                Click(O + "ConfirmButton"); // again while the panel closes
                Assert.Equal(calc, node.data.controlValue);
                Assert.Equal("/", Get<Text>(O + "Text2").text);

                // a sequence's lines: 移动 up, then 显示 down
                node.data.controlValue = "l1&|u显示&|nl2&|u隐藏&|nl3&|u移动&|n";
                Ed.OrderValuesOpen(node.gameObject);
                Engine.Frame();
                var rows = Workspace.Find(Ui + E + "OrderValuesUI/Scroll View/Viewport/Content").transform;
                // Row 0 of Content is skipped by the later check. Row 3 (移动) is moved up twice in
                // effect, once here and once by the Down on 显示, giving 移动, 显示, 隐藏.
                rows.GetChild(3).GetComponent<Button>().onClick.Invoke();
                Click(E + "OrderValuesUI/UpButton");
                rows.GetChild(1).GetComponent<Button>().onClick.Invoke();
                Click(E + "OrderValuesUI/DownButton");
                Assert.Equal(new[] { "1移动", "2显示", "3隐藏" }, rows.Cast<Transform>().Skip(1).Select(r => r.Find("Text").GetComponent<Text>().text + r.Find("NameText").GetComponent<Text>().text));
                Click(E + "OrderValuesUI/ConfirmButton");
                Click(E + "OrderValuesUI/ConfirmButton");
                // The saved sequence keeps each line's own key, so the order changes while l1, l2
                // and l3 stay with their actions.
                Assert.Equal("l3&|u移动&|nl1&|u显示&|nl2&|u隐藏&|n", node.data.controlValue);

                // GlobalDate saves the globals, and the reloaded scene rebuilds the rows from the
                // save. 变量 reads back an empty value and a0 reads back 0.
                Ed.GlobalDate();
                Engine.LoadScene("UI");
                Assert.Equal(new[] { uuid[0] + "变量", uuid[1] + "a00" }, Ed.name_Dic.Select(p => p.Key.name + p.Value + p.Key.transform.Find("ValueInputField").GetComponent<InputField>().text));
            }
        }

        [Fact]
        public void LoopCountAndArithmeticWrittenByTheEditorRunInTheLogic()
        {
            string loop, calc, compare, globals;
            using (var w = new Workspace())
            {
                var node = Editor(w);
                AddGlobals(2);
                // 变量 holds 2 and 变量0 holds 5.
                Type(G(0, "ValueInputField"), "2");
                Type(G(1, "ValueInputField"), "5");
                Ed.GlobalDate();
                loop = Input("循环：1次", "3").data.controlValue;
                // This gives 变量 = 5 + 3 = 8, which the equals-8 comparison on global 0 then meets.
                calc = Calc(node, -8, 0, 1, "3"); // 变量 = 变量0 + 3
                compare = Input("等于：0执行", "8", 0).data.controlValue;
                // The saved globals are joined as "&|n"-terminated entries, the form Logic is
                // given.
                globals = string.Concat(NeedJson.Instance.GetNoisyPathList("globalDate").Select(s => s + "&|n"));
            }
            using (var g = new Logic(globals))
            {
                g.Obj("a");
                var c = g.Obj("c");
                var d = g.Obj("d");
                var click = g.R("a", 0, "点击");
                // Clicking a starts a loop of 3 rounds, and each round turns c by 30° over 0.5 s,
                // so c ends near 90°.
                g.Line(click, g.L(g.C("loop", "循环执行").id, 0, "", loop));
                g.Line(g.R("loop", 0), g.L("c", 0, "旋转", v: Logic.V(0, 30, 0.5, "1")));
                g.Line(click, g.L(g.C("add", "加计算").id, 0, ""));
                // The addition's result goes to the comparison; when 变量 equals 8 it hides d.
                g.Line(g.R("add", 0, "", calc), g.L(g.C("eq", "等于某值执行").id, 0, "", compare));
                g.Line(g.R("eq", 0), g.L("d", 0, "隐藏"));
                g.Click("a");
                Engine.Run(2);
                // The log shows the computed 8, which confirms the editor's strings were parsed
                // into the same operands.
                Assert.Contains("result = 8", g.Log);
                Assert.False(d.activeSelf);
                Assert.InRange(c.transform.localEulerAngles.y, 89.9f, 90.1f);
            }
        }
    }
}
