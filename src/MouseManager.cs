/*
 * Shared mouse flags: whether the right button is down, and isThis, which starts true.
 */
using UnityEngine;

/// <summary>
/// 鼠标状态
/// </summary>
public class MouseManager : MonoBehaviour
{
    public bool isMouseRightDown = false;
    public bool isThis = true;
}
