/*
 * A singleton, set in Awake, that holds lists of scene objects keyed by type name for the top
 * menu.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 顶部菜单：按类型记录场景物体（每个列表先放该类型的按钮和面板）
/// </summary>
public class TopFrameUI : MonoBehaviour
{
    public static TopFrameUI Instance;
    public Dictionary<string, List<GameObject>> typeDic = new Dictionary<string, List<GameObject>>();

    void Awake()
    {
        Instance = this;
    }
}
