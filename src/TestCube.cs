using UnityEngine;

/// <summary>
/// 节点预览相机围绕的物体
/// </summary>
public class TestCube : MonoBehaviour
{
    public GameObject center;
}
