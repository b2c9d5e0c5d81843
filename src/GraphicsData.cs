/*
 * Plain data types for the node graph: components with left and right node lists, nodes with
 * optional move parameters, and lines identified by id. All fields are public so LitJson can fill
 * them by name.
 */
using System.Collections.Generic;

public enum ComponentType
{
    Model,
    Texture,
    Particle,
    Light,
    objText,
    Video,
    Audio,
    ImgText,
    Control
}

/// <summary>
/// 节点图的节点
/// </summary>
public class NodeData
{
    public string id;
    public int index;
    public string nodeName;
    /// <summary>
    /// The ids here match LineData.id.
    /// </summary>
    public List<string> linesID = new List<string>();
    /// <summary>
    /// Stays "1" when the JSON leaves it out.
    /// </summary>
    public string controlValue = "1";
    public VectorData vectorData;
}

/// <summary>
/// 移动/旋转/缩放节点的参数
/// </summary>
public class VectorData
{
    public double vector_x_Value;
    public double vector_y_Value;
    public double vector_z_Value;
    public double time_Value;
    public string ease_Value;
    public string rotation_Type;
    public string rotation_uuid;
}

/// <summary>
/// 节点图的组件（一个场景物体或一个控制器）
/// </summary>
public class ComponentData
{
    public string id;
    public ComponentType type;
    /// <summary>
    /// The scene object's uuid; GetComponentDataWithUUID searches by this field.
    /// </summary>
    public string graphObjID;
    public string name;
    public List<NodeData> leftNodeList = new List<NodeData>();
    public List<NodeData> rightNodeList = new List<NodeData>();
}

/// <summary>
/// 连接线
/// </summary>
public class LineData
{
    public string id;
    public string nodeEndID;
}
