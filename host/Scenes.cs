// The host's scene builders: they create the objects and components that the project's scripts
// look up (names from their Find calls, public fields a scene would set), and nothing more.
using System;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>
        /// Hands each scene builder to Engine.RegisterScene under its name; the part registrations
        /// run after "UI" has been registered.
        /// </summary>
        public static void Register()
        {
            Engine.RegisterScene("Login", Login);
            RegisterProjectWindow();
            Engine.RegisterScene("UI", Editor);
            RegisterSceneLoading();
            RegisterNodeEditors();
            RegisterLayerPanels();
            RegisterExportPanels();
            RegisterPublishPanels();
            RegisterManagerPanels();
        }

        /// <summary>A UI object (RectTransform) with these components, under parent.</summary>
        public static GameObject UI(Transform parent, string name, params Type[] components)
        {
            // RectTransform always comes first, so every UI object gets one even when components
            // is empty; for example, UI(p, "Text", typeof(Text)) builds with {RectTransform,
            // Text}.
            var go = new GameObject(name, new[] { typeof(RectTransform) }.Concat(components).ToArray());
            // A null parent leaves the object at the scene root; passing false keeps its local
            // position and scale instead of its world ones.
            if (parent != null) go.transform.SetParent(parent, false);
            return go;
        }

        /// <summary>
        /// A null GameObject turns into a null Transform, which gives a root object.
        /// </summary>
        public static GameObject UI(GameObject parent, string name, params Type[] components) => UI(parent?.transform, name, components);
        /// <summary>
        /// Returns the new component, so callers can keep it or set its fields, as LoadingPanel
        /// does with ima1 and ima2.
        /// </summary>
        public static T Add<T>(GameObject parent, string name) where T : Component => UI(parent, name, typeof(T)).GetComponent<T>();

        static void Login()
        {
            // The login scene makes its own Canvas and does not call SceneRoots, so it has no
            // ParentObj and no cameras.
            var canvas = UI((Transform)null, "Canvas", typeof(Canvas));
            var panel = UI(canvas, "LoginAccountUI");
            // Both login panes carry a CanvasGroup and a DOTweenAnimation; the account pane starts
            // fully visible.
            var account = UI(panel, "LoginAccount", typeof(CanvasGroup), typeof(DOTweenAnimation));
            foreach (var name in new[] { "LoginButton", "CancelButton", "WeChatButton" }) Add<Button>(account, name);
            Add<Toggle>(account, "RemembToggle");
            Add<InputField>(account, "AccountInputField");
            Add<InputField>(account, "PasswordInputField");
            var weChat = UI(panel, "LoginWeChat", typeof(CanvasGroup), typeof(DOTweenAnimation));
            // The WeChat pane starts transparent and inactive.
            weChat.GetComponent<CanvasGroup>().alpha = 0;
            Add<Button>(weChat, "BackButton");
            Add<RawImage>(weChat, "CodeRawImage");
            weChat.SetActive(false);
            var hint = UI(panel, "HintUI");
            Add<Text>(hint, "ContentText");
            Add<Button>(hint, "ConfirmButton");
            hint.SetActive(false);
            // LoginAccountUI is added after all of its children exist, so its Awake runs with them
            // already in place.
            panel.AddComponent<LoginAccountUI>();
            // The loading panel is added last, which makes it the Canvas's last child; uGUI draws
            // it over the login panel.
            LoadingPanel(canvas);
        }

        /// <summary>The loading panel: progress text and two turning images.</summary>
        static GameObject LoadingPanel(GameObject parent)
        {
            var loading = UI(parent, "Loading");
            Add<Text>(loading, "Text");
            // The component is added before Image1 and Image2 exist, and its ima1 and ima2 fields
            // are filled in right after.
            var component = loading.AddComponent<Loading>();
            component.ima1 = Add<Image>(loading, "Image1");
            // The offsets of ±50 place the two images diagonally apart around the panel's centre.
            component.ima1.transform.localPosition = new Vector3(50, 50, 0);
            component.ima2 = Add<Image>(loading, "Image2");
            component.ima2.transform.localPosition = new Vector3(-50, -50, 0);
            return loading;
        }
    }
}
