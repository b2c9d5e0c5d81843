/*
 * Opens the AR publish panel from Resources/ar_post/ar_post under the object named Canvas, and
 * closes it. While cancall is 1 a second active call does nothing; inactive resets cancall and
 * destroys the panel.
 */
using UnityEngine;

namespace cyderel
{
    /// <summary>
    /// 打开/关闭 AR 发布面板
    /// </summary>
    public class ar_post_op : MonoBehaviour
    {
        public static int cancall = 0;
        private static GameObject go;

        public static void active()
        {
            if (cancall == 0)
            {
                cancall = 1;
                go = (GameObject)Instantiate(Resources.Load("ar_post/ar_post"));
                go.transform.SetParent(GameObject.Find("Canvas").transform, false);
                go.name = "ar_post";
                RectTransform rTransform = go.transform.GetComponent<RectTransform>();
                // With stretching anchors, zero offsets on both corners make the panel fill the
                // Canvas.
                rTransform.offsetMax = new Vector2(0, 0);//right top
                rTransform.offsetMin = new Vector2(0, 0);//left bottom
            }
        }

        public static void inactive()
        {
            cancall = 0;
            Destroy(go);
        }
    }
}
