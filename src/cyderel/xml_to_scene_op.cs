/*
 * active copies path and all_path into xml_to_scene's static fields, so set them first. It then
 * takes the object AssetBundleManager returns for "xml_to_scenea", renames it and calls its go
 * method; inactive destroys the last object taken.
 */
using UnityEngine;

namespace cyderel
{
    /// <summary>
    /// 打开/关闭场景加载器
    /// </summary>
    public class xml_to_scene_op : MonoBehaviour
    {
        public static string path = string.Empty;
        public static string all_path = string.Empty;
        private static GameObject go;

        public static void active()
        {
            xml_to_scene.path = path;
            xml_to_scene.all_Path = all_path;
            go = AssetBundleManager.Instance.GetName("xml_to_scenea");
            go.name = "xml_to_scene";
            go.GetComponent<xml_to_scene>().go();
        }

        public static void inactive()
        {
            Destroy(go);
        }
    }
}
