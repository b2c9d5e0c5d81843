using UnityEngine;

/// <summary>
/// 节点图上的节点物体
/// </summary>
public class Node : MonoBehaviour
{
    public NodeData data = new NodeData();
}
