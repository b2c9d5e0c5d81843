using UnityEngine;

/// <summary>
/// 编辑器相机：前视、顶视、第一人称
/// </summary>
public class lightCamera : MonoBehaviour
{
    public static GameObject fc;
    public static GameObject tc;
    public static GameObject FPSc;

    public static bool IsTopCamera
    {
        get { return tc != null && tc.activeSelf; }
    }

    void Awake()
    {
        fc = GameObject.Find("ForwardCamera");
        tc = GameObject.Find("TopCamera");
        FPSc = GameObject.Find("FPSCamera");
    }
}
