/*
 * Tests the editor UI scene through Host.Commands text commands: "mouse x y", "pointer path
 * down/up/enter/exit/drag [right]", "type path text", "click path" and "call path Component Method
 * args". Do runs each command and then one frame, so each line sees the effects of the one before.
 * Where state must be read right after a press, Execute is called without a frame. The tests cover
 * layer items snapping to a 10-unit grid, corner resizing, the graph box, the colour window, the
 * layer menu, the mouse manager and the Test_Pon measuring guide.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>The 2D layer, graph box, colour window, menu and measuring guide of the editor's UI scene, driven by the host's typed commands.</summary>
    public class LayerTests
    {
        /// <summary>
        /// This is the path prefix of the layer list's content, under which ImageItem and TextItem
        /// sit.
        /// </summary>
        const string Content = "Canvas/TextEditUI/ScrollView/Viewport/Content/";

        static void Do(params string[] lines)
        {
            foreach (var line in lines)
            {
                Host.Commands.Execute(line);
                Engine.Frame();
            }
        }

        /// <summary>
        /// Get and Size look the object up by scene path on every call.
        /// </summary>
        static T Get<T>(string path) => Workspace.Find(path).GetComponent<T>();
        static Vector2 Size(string path) => Get<RectTransform>(path).sizeDelta;

        [Fact]
        public void LayerItemIsSelectedDraggedSnappedAndKeepsItsText()
        {
            using (new Workspace("UI"))
            {
                var image = Get<EditObj>(Content + "ImageItem");
                var op = TextEditManager.Instance.opTextContainer;
                // Pressing an item selects it: its mask shows and the others' masks hide, it moves
                // to sibling index 1 matching dataModelList[1], and scrolling is off while held.
                Do("mouse 150 650", "pointer " + Content + "ImageItem down");
                Assert.True(image.mask.activeSelf);
                Assert.False(Workspace.Find(Content + "TextItem/Mask").activeSelf);
                Assert.Equal(1, image.transform.GetSiblingIndex());
                Assert.Same(image.dataModel, op.dataModelList[1]);
                Assert.False(op.scrollRect.enabled);

                // Release at (403,96) is expected to leave the item at (270,-570). That position
                // is stored as a fraction of 800 by 600: 270/800 and -570/600.
                Do("mouse 403 96", "pointer " + Content + "ImageItem up");
                Assert.Equal(new Vector3(270, -570, 0), image.transform.localPosition);
                Assert.Equal(270 / 800.0, image.dataModel.pos_x, 5);
                Assert.Equal(-570 / 600.0, image.dataModel.pos_y, 5);
                Assert.Equal(670, Size(Content).y);
                Assert.True(op.scrollRect.enabled);
                Assert.Equal(@"Texture\picture", image.dataModel.imageUrl);

                Do("type " + Content + "TextItem/InputField hello");
                Assert.Equal("hello", Get<EditObj>(Content + "TextItem").dataModel.text);
            }
        }

        [Fact]
        public void SnapRoundsHalvesToEvenAndContainerFollowsTheLowestItem()
        {
            using (new Workspace("UI"))
            {
                var item = Get<EditObj>(Content + "TextItem");
                var rect = (RectTransform)item.transform;
                rect.localPosition = new Vector3(125, -535, 0);
                rect.sizeDelta = new Vector2(205.5f, 64);
                Do("pointer " + Content + "TextItem up");
                // Snapping rounds to tens with halves to even. 125/10 = 12.5 gives 120, -535/10 =
                // -53.5 gives -540, 205.5/10 = 20.55 gives 210, and 6.4 gives 60.
                Assert.Equal(new Vector3(120, -540, 0), rect.localPosition);
                Assert.Equal(new Vector2(210, 60), rect.sizeDelta);
                // The stored values are 120/800 = 0.15, -540/600 = -0.9 and 210/800 = 0.2625.
                Assert.Equal(0.15, item.dataModel.pos_x, 5);
                Assert.Equal(-0.9, item.dataModel.pos_y, 5);
                Assert.Equal(0.2625, item.dataModel.width, 5);
                // The content height follows the lowest item: 540 + 60 = 600.
                Assert.Equal(600, Size(Content).y);

                rect.localPosition = new Vector3(0, -655, 0);
                Do("pointer " + Content + "TextItem up");
                // -65.5 rounds to -66, so the item sits at -660 and the content grows to 660 + 60
                // = 720.
                Assert.Equal(new Vector3(0, -660, 0), rect.localPosition);
                Assert.Equal(720, Size(Content).y);
            }
        }

        [Fact]
        public void CornerResizeFollowsTheMouseAboveMinSizeAndCornerPressScales()
        {
            using (new Workspace("UI"))
            {
                var text = Content + "TextItem";
                // The item is selected and its lower-right corner pressed. Moving the mouse only 5
                // down leaves the size at the 50x30 floor, and later moves make the size follow
                // the mouse.
                Do("mouse 410 650", "pointer " + text + " down", "pointer " + text + " up",
                   "pointer " + text + "/Mask/DownRightButton down", "mouse 410 655");
                Assert.Equal(new Vector2(50, 30), Size(text));
                Do("mouse 700 500");
                Assert.Equal(new Vector2(300, 160), Size(text));
                Do("pointer " + text + "/Mask/DownRightButton up");

                var item = Get<EditObj>(text);
                Do("mouse 695 505");
                // Executed without a frame so the flags are read right after a press near the
                // corner, which starts scaling rather than dragging.
                Host.Commands.Execute("pointer " + text + " down");
                Assert.True(item.isScale);
                Assert.False(item.isDown);
                Do("mouse 100 100");
                // While scaling, moving the mouse far away leaves the position and size as they
                // were.
                Assert.Equal(new Vector3(300, -40, 0), item.transform.localPosition);
                Assert.Equal(new Vector2(300, 160), Size(text));

                // an upper-left corner keeps the lower-right one in place
                Do("pointer " + text + " up", "mouse 380 680", "pointer " + text + "/Mask/UpLeftButton down");
                // The lower-right corner stays put. Before, it was at 300+300 = 600 and -40-160 =
                // -200; after, it is at 280+320 = 600 and -20-180 = -200.
                Assert.Equal(new Vector2(320, 180), Size(text));
                Assert.Equal(new Vector3(280, -20, 0), item.transform.localPosition);
            }
        }

        [Fact]
        public void GraphBoxFollowsTheMouseAndSavesItsSize()
        {
            using (new Workspace("UI"))
            {
                var graph = Get<Graph>("Canvas/GraphBox");
                // Dragging the size button to (1350,620) sets the container to 350x180 and stores
                // that size in graph.data. The first child's data reads (100,-30), and GraphLine
                // is placed and sized to match.
                Do("pointer Canvas/GraphBox/Button_Size down", "mouse 1350 620", "pointer Canvas/GraphBox/Button_Size up");
                Assert.Equal(new Vector2(350, 180), Size("Canvas/GraphBox/Container"));
                Assert.Equal(350, graph.data.width);
                Assert.Equal(180, graph.data.height);
                var component = graph.Container.componentList[0];
                Assert.Equal(100, component.data.x);
                Assert.Equal(-30, component.data.y);
                var line = Get<RectTransform>("Canvas/GraphLine");
                Assert.Equal(new Vector3(1350, 710, 0), line.position);
                Assert.Equal(155.242f, line.sizeDelta.x, 2);
            }
        }

        [Fact]
        public void GraphBoxKeepsItsMinimumAndItsChildren()
        {
            using (new Workspace("UI"))
            {
                Do("pointer Canvas/GraphBox/Button_Size down", "mouse 900 900", "pointer Canvas/GraphBox/Button_Size up");
                // With a child present, the minimum is 170x80; once componentList is cleared, the
                // floor drops to 100x50.
                Assert.Equal(new Vector2(170, 80), Size("Canvas/GraphBox/Container"));
                Get<Graph>("Canvas/GraphBox").Container.componentList.Clear();
                Do("pointer Canvas/GraphBox/Button_Size down", "mouse 900 900", "pointer Canvas/GraphBox/Button_Size up");
                Assert.Equal(new Vector2(100, 50), Size("Canvas/GraphBox/Container"));
            }
        }

        [Fact]
        public void ColourDialogPreviewsAndColoursTextMeshMaterialAndLight()
        {
            using (new Workspace("UI"))
            {
                var window = Get<ColorWindow>("Canvas/ColorWindow");
                // The "call" command invokes Open on Canvas/ColorText; typing 255, 51, 0, 255
                // previews (1, 0.2, 0, 1), since 51/255 = 0.2.
                Do("call Canvas/ColorWindow ColorWindow Open Canvas/ColorText",
                   "type Canvas/ColorWindow/R_InputField 255", "type Canvas/ColorWindow/G_InputField 51",
                   "type Canvas/ColorWindow/B_InputField 0", "type Canvas/ColorWindow/A_InputField 255");
                Assert.Equal(new Color(1, 0.2f, 0, 1), window.previewImage.color);
                // Confirm colours the Text and closes the window.
                Do("click Canvas/ColorWindow/ConfirmButton");
                Assert.Equal(new Color(1, 0.2f, 0, 1), Get<Text>("Canvas/ColorText").color);
                Assert.False(window.gameObject.activeSelf);

                var mesh = new GameObject("label", typeof(TextMesh)).GetComponent<TextMesh>();
                mesh.color = new Color(0.5f, 0.25f, 1, 0.5f);
                var swatch = new GameObject("swatch", typeof(Image)).GetComponent<Image>();
                var alpha = new GameObject("alpha", typeof(Image)).GetComponent<Image>();
                // The "text" mode reads the TextMesh colour into the fields, rounding to the
                // nearest integer: 0.5*255 = 127.5 gives "128", and 0.25*255 = 63.75 gives "64".
                window.SetColor(swatch, alpha, mesh.gameObject, "text", null);
                Assert.Equal(new[] { "128", "64", "255", "128" }, new[] { window.input_R.text, window.input_G.text, window.input_B.text, window.input_A.text });
                Do("type Canvas/ColorWindow/R_InputField 0", "click Canvas/ColorWindow/ConfirmButton");
                // After R is set to 0, the mesh takes the full colour. The swatch takes the same
                // RGB with alpha 1, and the alpha image's fillAmount shows 128/255.
                Assert.Equal(new Color(0, 64 / 255f, 1, 128 / 255f), mesh.color);
                Assert.Equal(new Color(0, 64 / 255f, 1, 1), swatch.color);
                Assert.Equal(128 / 255f, alpha.fillAmount, 4);

                var mat = new Material(Shader.Find("Standard")) { color = new Color(0, 0, 0, 1) };
                // The "material" mode needs no images or object.
                window.SetColor(null, null, null, "material", mat);
                Do("type Canvas/ColorWindow/B_InputField 255", "click Canvas/ColorWindow/ConfirmButton");
                // Only B was typed; R and G come from the material's starting black, giving
                // (0,0,1,1).
                Assert.Equal(new Color(0, 0, 1, 1), mat.color);

                var light = new GameObject("light", typeof(Light)).GetComponent<Light>();
                window.SetColor(null, null, light.gameObject, "light", null);
                Do("type Canvas/ColorWindow/B_InputField 0", "click Canvas/ColorWindow/CancelButton");
                // Cancel leaves the light at white and closes the window.
                Assert.Equal(Color.white, light.color);
                Assert.False(window.gameObject.activeSelf);
            }
        }

        [Fact]
        public void EmptyOrMinusChannelsReadAsZero()
        {
            using (new Workspace("UI"))
            {
                var window = Get<ColorWindow>("Canvas/ColorWindow");
                window.Open(Get<Text>("Canvas/ColorText"));
                // An empty field and a lone "-" both read as 0 and are written back as "0". B
                // keeps 255 from opening on ColorText, and A 51 gives 0.2.
                window.input_R.text = "";
                window.input_A.text = "51";
                window.input_G.text = "-";
                window.ColorInputChange();
                Assert.Equal(new[] { "0", "0", "255", "51" }, new[] { window.input_R.text, window.input_G.text, window.input_B.text, window.input_A.text });
                Assert.Equal(new Color(0, 0, 1, 0.2f), window.previewImage.color);
            }
        }

        [Fact]
        public void MenuFollowsHoverAndSelectionAndManagerKnowsTheRightDrag()
        {
            using (new Workspace("UI"))
            {
                var button = Get<OnTrigger>("Canvas/LayerMenu/ImageButton");
                var back = Get<Image>("Canvas/LayerMenu/ImageButton/BackImage");
                var marker = back.transform.Find("BackImage1").gameObject;
                // Called directly, so the enter state is checked before any frame. Enter swaps in
                // spr2, sizes the back image to 110x34, shows the marker and recolours the text;
                // exit undoes all three.
                Host.Commands.Execute("pointer Canvas/LayerMenu/ImageButton enter");
                Assert.Same(button.spr2, back.sprite);
                Assert.Equal(new Vector2(110, 34), back.rectTransform.sizeDelta);
                Assert.True(marker.activeSelf);
                Assert.Equal(new Color(0.45490196f, 0.62352943f, 0.85490197f), button.text.color);
                Do("pointer Canvas/LayerMenu/ImageButton exit");
                Assert.Same(button.spr1, back.sprite);
                Assert.False(marker.activeSelf);
                Assert.Equal(new Color(0.8784314f, 0.8784314f, 0.8784314f), button.text.color);

                // Selection is exclusive: after TextButton and then ImageButton, only
                // ImageButton's marker stays on.
                Do("click Canvas/LayerMenu/TextButton", "click Canvas/LayerMenu/ImageButton");
                Assert.True(marker.activeSelf);
                Assert.False(Workspace.Find("Canvas/LayerMenu/TextButton/BackImage/BackImage1").activeSelf);

                var mouse = Get<MouseManager>("Canvas/Manager");
                // A right-button down and drag on RightDragArea sets isMouseRightDown, and the
                // right-button up clears it.
                Do("pointer Canvas/RightDragArea down right", "pointer Canvas/RightDragArea drag right");
                Assert.True(mouse.isMouseRightDown);
                Do("pointer Canvas/RightDragArea up right");
                Assert.False(mouse.isMouseRightDown);
            }
        }

        /// <summary>
        /// Each box gets a collider on the "transform" layer, sits under ParentObj and has a child
        /// named "uuid:" plus its id.
        /// </summary>
        static GameObject Box(string uuid, float x, float y, float z)
        {
            var box = new GameObject(uuid, typeof(BoxCollider)) { layer = LayerMask.NameToLayer("transform") };
            box.transform.SetParent(GameObject.Find("ParentObj").transform);
            box.transform.position = new Vector3(x, y, z);
            new GameObject("uuid:" + uuid).transform.SetParent(box.transform);
            return box;
        }

        [Fact]
        public void GuideMeasuresToTheNearestBoxOnEachSide()
        {
            using (new Workspace("UI"))
            {
                // Boxes sit around the target at z = 10. farRight lies beyond right on the same
                // side, and touching is 0.53 behind the target along +Z. The test expects readings
                // only for the nearest box on each side, and disabled labels where it expects
                // none.
                var target = Box("target", 0, 0, 10);
                Box("right", 4, 0, 10);
                Box("farRight", 8, 0, 10);
                Box("left", -2.5f, 0, 10);
                Box("up", 0, 1500, 10);
                Box("down", 0, -3, 10);
                Box("touching", 0, 0, 10.53f);
                Box("back", 0, 0, 6);
                var pon = Test_Pon.Instance;
                pon.GetObj(target);
                Engine.Frame();
                Assert.Equal("3.50", pon.textPlusY.text);
                Assert.Equal(7, pon.transform.Find("CubeY").localScale.y, 3);
                Assert.Equal("2.00", pon.textMinusY.text);
                Assert.Equal("2.50", pon.textMinusX.text);
                Assert.Equal("3.50", pon.textMinusZ.text);
                Assert.Equal(new Vector3(960, 540, 8.25f), pon.textMinusZ.transform.position);
                Assert.False(pon.textPlusX.enabled);
                Assert.Equal(0, pon.transform.Find("CubeX").localScale.y);
                Assert.False(pon.textPlusZ.enabled);

                target.transform.rotation = Quaternion.Euler(0, 0, 90); // local up: world -X; local left: world -Y
                Engine.Frame();
                Assert.Equal("2.00", pon.textPlusX.text);
                Assert.Equal("2.50", pon.textMinusY.text);

                // GetObj with null is expected to hide the guide: scale zero and labels disabled.
                Do("call ParentObj/target/Test_Pon Test_Pon GetObj null");
                Assert.Equal(Vector3.zero, pon.transform.localScale);
                Assert.False(pon.textMinusZ.enabled);
            }
        }
    }
}
