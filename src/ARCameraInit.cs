using System;
using UnityEngine;

/// <summary>
/// 加载场景后放置相机
/// </summary>
public class ARCameraInit : MonoBehaviour
{
    public static ARCameraInit Instance;

    public string imageName = string.Empty;
    public string imageNameUUID = string.Empty;
    public string objUUID = string.Empty;

    void Awake()
    {
        Instance = this;
    }

    public void Init(bool empty)
    {
        throw new NotImplementedException("Editor and exported VR player load the project's scene from XML (jobs 8 and 9)");
    }
}
