/*
 * Holds static entry points: active opens a web page in the system browser, inactive resets
 * cancall and destroys the static go, and create calls show on the yijian component of the
 * yijian_pro object. Instance lazily creates a host GameObject under a lock.
 */
using UnityEngine;

namespace cyderel
{
    public class yijian_op : MonoBehaviour
    {

        private static volatile yijian_op instance = null;
        private static object lockHelper = new object();

        public static yijian_op Instance
        {
            get
            {
                if (instance == null)
                {
                    // The null test is repeated inside the lock, so two callers that both pass the
                    // first test still create only one host object.
                    lock (lockHelper)
                    {
                        if (instance == null)
                        {
                            instance = new GameObject("yijian_op").AddComponent<yijian_op>();
                        }
                    }
                }
                return instance;
            }
        }

        public static int cancall = 0;
        public static string test = string.Empty;

        private static GameObject go;
        private static string _xmlPath;
        public static void active()
        {
			string path="http://community.example/forum-2-1.html";

			Application.OpenURL(path);
        }
        public static void inactive()
        {
            cancall = 0;
            Destroy(go);

        }


        public static void create()
        {
            // GameObject.Find returns null when no active object has this name, and the
            // GetComponent call then throws.
            GameObject.Find("yijian_pro").GetComponent<yijian>().show();
        }

    }
}
