// The UI scene (the editor). Each part of the editor adds its objects in its own file.
using UnityEngine;

namespace Host
{
    public static partial class Scenes
    {
        static void Editor()
        {
            new GameObject("ParentObj", typeof(ParentObj));
            new GameObject("ParentObjcopy");
            var forward = new GameObject("ForwardCamera", typeof(Camera));
            var node = new GameObject("Camera_node", typeof(Camera));
            node.transform.SetParent(forward.transform, false);
            node.SetActive(false);
            new GameObject("TopCamera", typeof(Camera)).SetActive(false);
            new GameObject("FPSCamera", typeof(Camera)).SetActive(false);
            new GameObject("lightCamera", typeof(lightCamera));
            var canvas = UI((Transform)null, "Canvas", typeof(Canvas));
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

        static partial void BuildSceneLoading(GameObject canvas);
        static partial void BuildNodeEditors(GameObject canvas);
        static partial void BuildLayerPanels(GameObject canvas);
        static partial void BuildExportPanels(GameObject canvas);
        static partial void BuildPublishPanels(GameObject canvas);
        static partial void BuildManagerPanels(GameObject canvas);

        static partial void RegisterSceneLoading();
        static partial void RegisterNodeEditors();
        static partial void RegisterLayerPanels();
        static partial void RegisterExportPanels();
        static partial void RegisterPublishPanels();
        static partial void RegisterManagerPanels();
    }
}
