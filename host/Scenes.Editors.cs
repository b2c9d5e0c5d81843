// The UI scene's node editors: the move-node (PositionNode) and rotate-node (RotationNode)
// panels and the controller-value panel (EditorControl) under Canvas/NodeUI, two sample graph
// nodes (Node with its Text) to open them on, and the NodeCamera render texture their preview shows.
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        // The ease names the logic runtime maps, in the order of PositionNode.type.
        static readonly string[] Eases = { "匀速运动", "加速后回弹", "匀减速", "先加速后减速", "先加速后加速" };

        static partial void RegisterNodeEditors()
        {
            Engine.RegisterAsset("NodeCamera", () => new RenderTexture(512, 512, 24) { name = "NodeCamera" });
        }

        static partial void BuildNodeEditors(GameObject canvas)
        {
            var group = UI(canvas, "NodeUI");
            Add<Text>(UI(group, "LoopNode", typeof(Node)), "Text").text = "循环：1次";
            Add<Text>(UI(group, "CompareNode", typeof(Node)), "Text").text = "大于：0执行";
            VectorPanel(group, "PositionNode", "Position", "PositionTypeDropdown", "PositionObjDropdown", "自定义位置", "移到其他物体")
                .AddComponent<PositionNode>();
            VectorPanel(group, "RotationNode", "Rotation", "RotationTypeDropdown", "RotationObjDropdown", "按轴旋转", "绕其他物体旋转")
                .AddComponent<RotationNode>();
            ControlPanel(group);
        }

        /// <summary>A dropdown with its caption Text and options.</summary>
        static Dropdown Drop(GameObject parent, string name, params string[] options)
        {
            var drop = Add<Dropdown>(parent, name);
            drop.captionText = Add<Text>(drop.gameObject, "Label");
            drop.AddOptions(new List<string>(options));
            return drop;
        }

        /// <summary>A move or rotate panel: initial and target fields (rotation ones with a Toggle), time, ease, type and object dropdowns, preview.</summary>
        static GameObject VectorPanel(GameObject parent, string name, string kind, string typeName, string objName, string byValue, string byObject)
        {
            var panel = UI(parent, name);
            Add<Button>(panel, "PreviewButton");
            Add<Button>(panel, "CloseButton");
            var targets = kind == "Position" ? Add<Text>(panel, "PositionText").gameObject : panel;
            foreach (var axis in new[] { "X", "Y", "Z" })
            {
                Add<InputField>(panel, "Initial" + axis + "InputField");
                var field = Add<InputField>(targets, kind + axis + "InputField");
                if (kind == "Rotation") Add<Toggle>(field.gameObject, "Toggle");
            }
            Add<RawImage>(panel, "RawImage").gameObject.AddComponent<TestCube>();
            Add<InputField>(panel, "TimeInputField");
            Drop(panel, "EaseDropdown", Eases);
            Drop(panel, typeName, byValue, byObject);
            Drop(panel, objName).gameObject.SetActive(false);
            return panel;
        }

        /// <summary>A dropdown that picks a typed value (0) or a global (1), and the two fields under NAME.</summary>
        static void Operand(GameObject parent, string name, string dropdown)
        {
            Drop(parent, dropdown, "数值", "全局变量");
            var operand = UI(parent, name);
            Add<InputField>(operand, name + "InputField");
            Drop(operand, name + "Dropdown").gameObject.SetActive(false);
        }

        /// <summary>EditorControl: input values (loop, delay, comparison), arithmetic, sequence order and globals.</summary>
        static void ControlPanel(GameObject parent)
        {
            var panel = UI(parent, "EditorControl", typeof(DOTweenAnimation));
            panel.transform.localScale = Vector3.zero;
            var input = UI(panel, "InputValuesUI");
            Add<Text>(input, "Text1");
            Add<Text>(input, "Text2");
            Drop(input, "InputDropdown");
            Add<InputField>(input, "ValueInputField");
            var option = UI(panel, "OptionValuesUI");
            Operand(option, "Result", "OptionDropdown1");
            Operand(option, "Value1", "OptionDropdown2");
            Operand(option, "Value2", "OptionDropdown3");
            Add<Text>(option, "Text2");
            var order = UI(panel, "OrderValuesUI");
            var line = Add<Button>(UI(UI(UI(order, "Scroll View"), "Viewport"), "Content"), "Prefabs").gameObject;
            Add<Text>(line, "Text");
            Add<Text>(line, "NameText");
            line.SetActive(false);
            Add<Button>(order, "UpButton");
            Add<Button>(order, "DownButton");
            foreach (var ui in new[] { input, option, order })
            {
                Add<Button>(ui, "CancelButton");
                Add<Button>(ui, "ConfirmButton");
            }
            var global = UI(panel, "GlobalUI");
            var item = UI(UI(UI(global, "Mask"), "ParentGrid"), "prefabObj");
            Add<InputField>(item, "NameInputField");
            Add<InputField>(item, "ValueInputField");
            Add<Toggle>(item, "Toggle");
            item.SetActive(false);
            var buttons = UI(global, "ButtonImage");
            Add<Button>(buttons, "AddButton");
            Add<Button>(buttons, "DeleteButton");
            panel.AddComponent<EditorControl>();
        }
    }
}
