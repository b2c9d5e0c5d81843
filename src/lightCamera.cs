/*
 * Awake stores the ForwardCamera, TopCamera and FPSCamera children in static fields for other
 * code. IsTopCamera is false until then, and afterwards true only while the top camera object
 * itself is active.
 */
using UnityEngine;

/// <summary>
/// 编辑器相机（子物体）：前视、顶视、第一人称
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
        fc = transform.Find("ForwardCamera").gameObject;
        tc = transform.Find("TopCamera").gameObject;
        FPSc = transform.Find("FPSCamera").gameObject;
    }
}
