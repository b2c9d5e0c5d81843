/*
 * The container of a component box, keeping the list of G_Component entries it holds.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 组件框的容器
/// </summary>
public class Graph_Container : MonoBehaviour
{
    public List<G_Component> componentList = new List<G_Component>();
}
