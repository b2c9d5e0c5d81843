// The UI scene's 2D layer and small editor parts: the cursor image, the 2D container with an
// image item and a text item, a graph box with its size button (joined to a second box by a
// line), the colour window, a menu of highlighted buttons, the right-drag area and the
// measuring guide. Positions are screen pixels (the Canvas sits at the origin).
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        static partial void BuildLayerPanels(GameObject canvas)
        {
            Add<RawImage>(canvas, "CursorRawImage").transform.localScale = Vector3.zero;
            LayerContainer(canvas);
            GraphBoxes(canvas);
            ColorPanel(canvas);
            var menu = UI(canvas, "LayerMenu");
            foreach (var name in new[] { "TextButton", "ImageButton", "VideoButton" }) MenuButton(menu, name);
            UI(canvas, "RightDragArea", typeof(OnPointer));
            Guide(canvas);
        }

        static Sprite LayerSprite(string name, int w, int h) =>
            Sprite.Create(new Texture2D(w, h) { name = name }, new Rect(0, 0, w, h), new Vector2(0.5f, 0.5f));

        /// <summary>The 2D container: Content (top-left at 100,700; 800×600) in a scroll view.</summary>
        static void LayerContainer(GameObject canvas)
        {
            var panel = UI(canvas, "TextEditUI");
            var scroll = UI(panel, "ScrollView", typeof(ScrollRect));
            var content = (RectTransform)UI(UI(scroll, "Viewport"), "Content").transform;
            content.pivot = new Vector2(0, 1);
            content.sizeDelta = new Vector2(800, 600);
            content.localPosition = new Vector3(100, 700, 0);
            var manager = panel.AddComponent<TextEditManager>();
            var op = manager.opTextContainer;
            op.container = content;
            op.containerSize = content.sizeDelta;
            op.scrollRect = scroll.GetComponent<ScrollRect>();

            var image = LayerItem(content.gameObject, "ImageItem", EditObjType.Image, new Vector3(20, -20, 0), new Vector2(200, 100));
            image.GetComponent<Image>().sprite = LayerSprite("picture", 200, 100);
            var text = LayerItem(content.gameObject, "TextItem", EditObjType.Text, new Vector3(300, -40, 0), new Vector2(240, 60));
            text.inputField = Add<InputField>(text.gameObject, "InputField");
            text.inputField.onEndEdit.AddListener(s => text.InputText());
            op.dataModelList.Add(image.dataModel);
            op.dataModelList.Add(text.dataModel);
        }

        /// <summary>An item: top-left pivot, a hidden mask with the four corner buttons.</summary>
        static EditObj LayerItem(GameObject content, string name, EditObjType type, Vector3 position, Vector2 size)
        {
            var go = UI(content, name, typeof(Image));
            var rect = (RectTransform)go.transform;
            rect.pivot = new Vector2(0, 1);
            rect.sizeDelta = size;
            rect.localPosition = position;
            var mask = UI(go, "Mask");
            foreach (var corner in new[] { "UpLeftButton", "UpRightButton", "DownLeftButton", "DownRightButton" }) Add<Button>(mask, corner);
            mask.SetActive(false);
            var item = go.AddComponent<EditObj>();
            item.mask = mask;
            item.minSize = new Vector2(50, 30);
            item.dataModel.type = type;
            return item;
        }

        /// <summary>Two graph boxes (top-left pivot) joined by a line; the first holds a component and the size button.</summary>
        static void GraphBoxes(GameObject canvas)
        {
            var first = GraphBox(canvas, "GraphBox", new Vector3(1000, 800, 0));
            var component = (RectTransform)UI(first.Container.gameObject, "Component", typeof(G_Component)).transform;
            component.pivot = new Vector2(0.5f, 1);
            component.sizeDelta = new Vector2(120, 40);
            component.localPosition = new Vector3(100, -30, 0);
            first.Container.componentList.Add(component.GetComponent<G_Component>());
            UI(first.gameObject, "Button_Size", typeof(Image)).AddComponent<Button_Size>().graph = first;

            var second = GraphBox(canvas, "GraphBox2", new Vector3(1500, 800, 0));
            var line = (RectTransform)UI(canvas, "GraphLine", typeof(Image)).transform;
            line.pivot = new Vector2(0, 0.5f);
            line.sizeDelta = new Vector2(0, 2);
            var join = new Graph.Line { from = first, to = second, rect = line };
            first.lines.Add(join);
            second.lines.Add(join);
            join.Follow();
        }

        static Graph GraphBox(GameObject canvas, string name, Vector3 position)
        {
            var go = UI(canvas, name);
            var container = (RectTransform)UI(go, "Container", typeof(Graph_Container)).transform;
            container.pivot = new Vector2(0, 1);
            container.sizeDelta = new Vector2(200, 100);
            container.position = position;
            var graph = go.AddComponent<Graph>();
            graph.Container = container.GetComponent<Graph_Container>();
            graph.data.width = 200;
            graph.data.height = 100;
            return graph;
        }

        /// <summary>The colour window (closed): four channel fields whose changes preview, a preview, a text to colour.</summary>
        static void ColorPanel(GameObject canvas)
        {
            var panel = UI(canvas, "ColorWindow");
            var window = panel.AddComponent<ColorWindow>();
            window.input_R = Add<InputField>(panel, "R_InputField");
            window.input_G = Add<InputField>(panel, "G_InputField");
            window.input_B = Add<InputField>(panel, "B_InputField");
            window.input_A = Add<InputField>(panel, "A_InputField");
            foreach (var field in new[] { window.input_R, window.input_G, window.input_B, window.input_A })
            {
                field.text = "255"; // a designed dialog starts with numbers in its fields
                field.onValueChanged.AddListener(s => window.ColorInputChange());
            }
            window.previewImage = Add<Image>(panel, "PreviewImage");
            Add<Button>(panel, "ConfirmButton").onClick.AddListener(window.Confirm);
            Add<Button>(panel, "CancelButton").onClick.AddListener(window.Cancel);
            panel.SetActive(false);
            Add<Text>(canvas, "ColorText").text = "colour";
        }

        /// <summary>A menu button: BackImage (with the BackImage1 marker), a label, two sprites.</summary>
        static void MenuButton(GameObject menu, string name)
        {
            var go = Add<Button>(menu, name).gameObject;
            Add<Image>(Add<Image>(go, "BackImage").gameObject, "BackImage1").gameObject.SetActive(false);
            var trigger = go.AddComponent<OnTrigger>();
            trigger.spr1 = LayerSprite(name + "_normal", 100, 30);
            trigger.spr2 = LayerSprite(name + "_hover", 110, 34);
            trigger.text = Add<Text>(go, "Text");
            trigger.text.text = name;
        }

        /// <summary>The measuring guide (hidden): six bars and six labels on the canvas.</summary>
        static void Guide(GameObject canvas)
        {
            var guide = new GameObject("Test_Pon");
            foreach (var name in new[] { "CubeX", "Cube_X", "CubeY", "Cube_Y", "CubeZ", "Cube_Z" })
                new GameObject(name).transform.SetParent(guide.transform, false);
            guide.transform.localScale = Vector3.zero;
            var labels = UI(canvas, "GuideLabels");
            var pon = guide.AddComponent<Test_Pon>();
            pon.textPlusX = Add<Text>(labels, "TextPlusX");
            pon.textMinusX = Add<Text>(labels, "TextMinusX");
            pon.textPlusY = Add<Text>(labels, "TextPlusY");
            pon.textMinusY = Add<Text>(labels, "TextMinusY");
            pon.textPlusZ = Add<Text>(labels, "TextPlusZ");
            pon.textMinusZ = Add<Text>(labels, "TextMinusZ");
            pon.canvasObj = canvas.GetComponent<Canvas>();
            pon.cameraObj = Engine.FindPath("lightCamera/ForwardCamera").GetComponent<Camera>();
        }
    }
}
