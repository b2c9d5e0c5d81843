/*
 * Positions the editor's forward camera after a scene loads: at the ParentObj child named 初始点 when
 * one exists, and at a fixed default otherwise.
 */
using UnityEngine;

/// <summary>
/// 加载场景后放置相机
/// </summary>
public class CameraInit : MonoBehaviour
{
    public static CameraInit Instance;

    //空场景（或没有初始点）时前视相机的位置
    static readonly Vector3 defaultPosition = new Vector3(0, 1, -10);

    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// 前视相机放到 ParentObj 下的初始点，空场景时放到默认位置
    /// </summary>
    public void Init(bool empty)
    {
        Transform start = empty ? null : ParentObj.Instance.transform.Find("初始点");
        if (start != null)
        {
            // World position and rotation are copied, so the start point's placement counts no
            // matter where it sits in the hierarchy.
            lightCamera.fc.transform.position = start.position;
            lightCamera.fc.transform.rotation = start.rotation;
        }
        else
        {
            // Unlike the world-space copy above, the default is applied in local space.
            lightCamera.fc.transform.localPosition = defaultPosition;
            lightCamera.fc.transform.localRotation = Quaternion.identity;
        }
    }
}
