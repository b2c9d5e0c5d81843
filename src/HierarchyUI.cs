/*
 * The hierarchy panel: a single instance set in Awake, a list of OnObj entries (buttons, a grid
 * object and a parent object), and a switch that turns every camera under ParentObj on or off.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 层级面板
/// </summary>
public class HierarchyUI : MonoBehaviour
{
    public class OnObj
    {
        public List<GameObject> ButList = new List<GameObject>();
        public GameObject GridObj;
        public GameObject PareObj;
    }

    public static HierarchyUI Instance;
    public List<OnObj> onObjList = new List<OnObj>();

    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// 打开或关闭场景物体自带的相机
    /// </summary>
    public void GetBool(bool show)
    {
        // includeInactive=true reaches cameras on inactive objects as well; GameObject.Find only
        // returns active objects, so ParentObj must be active.
        foreach (Camera camera in GameObject.Find("ParentObj").GetComponentsInChildren<Camera>(true))
        {
            camera.enabled = show;
        }
    }
}
