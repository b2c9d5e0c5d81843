/*
 * Shows a single project-manager panel: active loads a prefab from Resources, parents it under the
 * "Canvas" object and makes it match its anchors; inactive destroys it. The cancall flag blocks a
 * second panel while one is open, and inactive resets it. Instance lazily creates a host object
 * with double-checked locking.
 */
using UnityEngine;
using UnityEngine.UI;

namespace cyderel{
public class createprj_op :MonoBehaviour {

		private static volatile createprj_op instance = null;
		private static object lockHelper = new object();
		public static createprj_op Instance
		{
			get
			{
				if (instance == null)
				{
					lock (lockHelper)
					{
						if (instance == null)
							instance = new GameObject("createprj_op").AddComponent<createprj_op>();
					}
				}
				return instance;
			}
		}

		/// <summary>
		/// 0 means no panel is open and 1 means one is; only active and inactive change it.
		/// </summary>
		public static int cancall=0;
		public static string test=string.Empty;
		private static  GameObject go;

		private static string _xmlPath;

		public static void active(){
			if (cancall==0) {
				cancall = 1;
				go = (GameObject)Instantiate (Resources.Load ("prjmanager/prjmanageui"));

				go.transform.parent = GameObject.Find ("Canvas").transform;
				go.name = "prjmanageui";
				go.transform.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (0,0);
				RectTransform rTransform = go.transform.GetComponent<RectTransform> ();
				// Zero offsets make the rect fill exactly the anchor area set in the prefab.
				rTransform.offsetMax = new Vector2 (0, 0);//right top
				rTransform.offsetMin = new Vector2 (0, 0);//left bottom
			} else
				return;
		}

		/// <summary>
		/// Resetting the flag lets the next active call create a new panel.
		/// </summary>
		public static void inactive(){
			cancall = 0;
			Destroy (go);
		}


	}



}
