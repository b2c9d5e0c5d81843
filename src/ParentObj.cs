/*
 * The root under which scene objects are placed. SetParent attaches an object either to a given
 * parent or to this root; objects placed at the top level are also grouped by tag in
 * TopFrameUI.typeDic, where each tag's list starts with a generated button object and panel
 * object, followed by the objects themselves.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 场景物体的根节点
/// </summary>
public class ParentObj : MonoBehaviour
{
    public static ParentObj Instance;

    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// 把 obj 放到 parent 下（parent 为空时放到 ParentObj 下）；顶层物体按 tag 记入 TopFrameUI.typeDic
    /// </summary>
    public void SetParent(GameObject parent, GameObject obj)
    {
        if (parent != null)
        {
            // Setting transform.parent keeps the world position; nested objects are not recorded
            // in typeDic.
            obj.transform.parent = parent.transform;
            return;
        }
        obj.transform.parent = transform;
        // When no TopFrameUI exists, the object is parented but not recorded.
        if (TopFrameUI.Instance == null)
        {
            return;
        }
        List<GameObject> list;
        if (!TopFrameUI.Instance.typeDic.TryGetValue(obj.tag, out list))
        {
            //每种类型的列表先放顶部菜单的按钮和面板
            GameObject button = new GameObject(obj.tag + "Button");
            button.transform.SetParent(TopFrameUI.Instance.transform, false);
            GameObject panel = new GameObject(obj.tag + "Panel");
            panel.transform.SetParent(TopFrameUI.Instance.transform, false);
            // Example: the first object tagged "Model" creates ModelButton and ModelPanel, giving
            // the list [ModelButton, ModelPanel, obj]; objects start at index 2.
            list = new List<GameObject> { button, panel };
            TopFrameUI.Instance.typeDic[obj.tag] = list;
        }
        // The check stops an object that is attached to the root again from being listed twice.
        if (!list.Contains(obj))
        {
            list.Add(obj);
        }
    }
}
