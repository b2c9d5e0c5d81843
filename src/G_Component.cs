/*
 * A component in the component box, holding its x/y position as a serializable pair.
 */
using System;
using UnityEngine;

/// <summary>
/// 组件框中的组件
/// </summary>
public class G_Component : MonoBehaviour
{
    [Serializable]
    public class ComponentPosition
    {
        public float x;
        public float y;
    }

    public ComponentPosition data = new ComponentPosition();
}
