// The UI scene (the editor). Each part of the editor adds its objects in its own file.
using UnityEngine;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>
        /// Builds the "UI" scene in a fixed order: the shared roots first, then the mouse manager,
        /// top frame and hierarchy objects under the canvas, then the objects of each editor part.
        /// </summary>
        static void Editor()
        {
            // SceneRoots has to run first, because it creates ParentObj and the cameras and
            // returns the Canvas that every later object is placed under.
            var canvas = SceneRoots();
            UI(canvas, "Manager", typeof(MouseManager));
            UI(canvas, "TopFrameUI", typeof(TopFrameUI));
            UI(canvas, "HierarchyUI", typeof(HierarchyUI));
            BuildSceneLoading(canvas);
            BuildNodeEditors(canvas);
            BuildLayerPanels(canvas);
            BuildExportPanels(canvas);
            BuildPublishPanels(canvas);
            BuildManagerPanels(canvas);
        }

        /// <summary>The roots the editor and the player share: ParentObj, ParentObjcopy, the cameras, the Canvas.</summary>
        static GameObject SceneRoots()
        {
            // The ParentObj component's Awake runs as soon as it is added, so ParentObj.Instance
            // is set before any part is built; ParentObjcopy gets no components.
            new GameObject("ParentObj", typeof(ParentObj));
            new GameObject("ParentObjcopy");
            var cameras = new GameObject("lightCamera");
            // The three view cameras become children of lightCamera, and passing false keeps their
            // local transform values.
            foreach (var name in new[] { "ForwardCamera", "TopCamera", "FPSCamera" })
                new GameObject(name, typeof(Camera)).transform.SetParent(cameras.transform, false);
            // Camera_node sits under ForwardCamera, and the Find path on the next line depends on
            // that nesting.
            new GameObject("Camera_node", typeof(Camera)).transform.SetParent(cameras.transform.Find("ForwardCamera"), false);
            // Of the cameras, only ForwardCamera stays active; Camera_node, TopCamera and
            // FPSCamera start disabled.
            cameras.transform.Find("ForwardCamera/Camera_node").gameObject.SetActive(false);
            cameras.transform.Find("TopCamera").gameObject.SetActive(false);
            cameras.transform.Find("FPSCamera").gameObject.SetActive(false);
            // The component is added after the camera children are built and deactivated, so they
            // already exist when its Awake runs.
            cameras.AddComponent<lightCamera>();
            // The Canvas gets a null parent, which makes it a top-level root.
            return UI((Transform)null, "Canvas", typeof(Canvas));
        }

        /// <summary>
        /// Each part's own file supplies these bodies; under C# partial-method rules, a declaration
        /// with no body turns its call into a no-op.
        /// </summary>
        static partial void BuildSceneLoading(GameObject canvas);
        static partial void BuildNodeEditors(GameObject canvas);
        static partial void BuildLayerPanels(GameObject canvas);
        static partial void BuildExportPanels(GameObject canvas);
        static partial void BuildPublishPanels(GameObject canvas);
        static partial void BuildManagerPanels(GameObject canvas);

        /// <summary>
        /// These are the registration counterparts, called from Scenes.Register after the "UI"
        /// scene is registered.
        /// </summary>
        static partial void RegisterSceneLoading();
        static partial void RegisterNodeEditors();
        static partial void RegisterLayerPanels();
        static partial void RegisterExportPanels();
        static partial void RegisterPublishPanels();
        static partial void RegisterManagerPanels();
    }
}
