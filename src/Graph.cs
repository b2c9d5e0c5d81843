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

    public Graph_Container Container;
    public List<Graph> child_graph = new List<Graph>();
    public GraphData data = new GraphData();

    public void UpdateAllLine()
    {
        throw new NotImplementedException("2D layer items, graph-box resize, colour dialog, menu highlight, measuring guides (jobs 14 to 18)");
    }

    public void UpdateChileAllLine()
    {
        throw new NotImplementedException("2D layer items, graph-box resize, colour dialog, menu highlight, measuring guides (jobs 14 to 18)");
    }
}
