/*
 * Holds a node-graph box's size, its child boxes and the lines attached to it, and redraws those
 * lines. Each Line stretches and rotates one RectTransform between two boxes' containers;
 * UpdateAllLine redraws a box's own lines, and UpdateChileAllLine walks the child tree doing the
 * same.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 节点图的组件框
/// </summary>
public class Graph : MonoBehaviour
{
    [Serializable]
    public class GraphData
    {
        public float width;
        public float height;
    }

    /// <summary>
    /// 关联线：从 from 框右边中点（输出节点）连到 to 框左边中点（输入节点），
    /// rect 是画线的 UI 物体（轴心 0,0.5：宽 = 长度，按方向旋转）
    /// </summary>
    [Serializable]
    public class Line
    {
        public Graph from;
        public Graph to;
        public RectTransform rect;

        public void Follow()
        {
            RectTransform fromRect = from.Container.GetComponent<RectTransform>();
            RectTransform toRect = to.Container.GetComponent<RectTransform>();
            // Pivot plus (width, -height/2) is the right-edge midpoint when the container's pivot
            // is top-left and its scale is 1.
            Vector3 start = fromRect.position + new Vector3(fromRect.sizeDelta.x, -fromRect.sizeDelta.y / 2f, 0);
            Vector3 end = toRect.position + new Vector3(0, -toRect.sizeDelta.y / 2f, 0);
            Vector3 delta = end - start;
            rect.position = start;
            rect.sizeDelta = new Vector2(delta.magnitude, rect.sizeDelta.y);
            // Example: delta (100, 100) gives a width of about 141.4 and a rotation of 45°.
            rect.rotation = Quaternion.Euler(0, 0, (float)Math.Atan2(delta.y, delta.x) * Mathf.Rad2Deg);
        }
    }

    public Graph_Container Container;
    public List<Graph> child_graph = new List<Graph>();
    public GraphData data = new GraphData();
    /// <summary>
    /// A line shared by two boxes appears in both lists, so moving either box can redraw it.
    /// </summary>
    public List<Line> lines = new List<Line>();   //本组件框连着的线（两端的框都记着）

    /// <summary>
    /// 更新关联线
    /// </summary>
    public void UpdateAllLine()
    {
        foreach (Line line in lines)
        {
            line.Follow();
        }
    }

    /// <summary>
    /// 更新子组件框（及其子框）的关联线
    /// </summary>
    public void UpdateChileAllLine()
    {
        foreach (Graph child in child_graph)
        {
            child.UpdateAllLine();
            // Recursing through each child reaches every descendant box.
            child.UpdateChileAllLine();
        }
    }
}
