using System;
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

    public void SetParent(GameObject parent, GameObject obj)
    {
        throw new NotImplementedException("Editor and exported VR player load the project's scene from XML (jobs 8 and 9)");
    }
}
