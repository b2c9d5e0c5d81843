/*
 * Holds two camera references, m_Camera and f_Camera, for a camera object in the scene.
 */
using UnityEngine;

/// <summary>
/// 场景中的相机物体，记录编辑器的顶视与前视相机
/// </summary>
public class MCamera : MonoBehaviour
{
    public Camera m_Camera;
    public Camera f_Camera;
}
