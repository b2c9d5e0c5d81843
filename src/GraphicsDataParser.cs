/*
 * Parses the node-graph text into a GraphicsData held by a lazily created shared parser, and
 * answers lookups on it. StartParser replaces Data as a whole, so lookups always see the last text
 * parsed; every lookup returns the first match or null.
 */
using System;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// 读取节点图 data.txt
/// </summary>
public class GraphicsDataParser
{
    public class GraphicsData
    {
        public List<ComponentData> componentList = new List<ComponentData>();
        public List<LineData> lineList = new List<LineData>();

        public LineData GetLineDataWithID(string id)
        {
            return lineList.Find(l => l.id == id);
        }

        /// <summary>
        /// 节点（左或右）所在组件的 id，找不到为 null
        /// </summary>
        public string GetParentDataID(string nodeId)
        {
            // Searches both node lists; for example, a node in the rightNodeList of component "c2"
            // gives "c2".
            ComponentData data = componentList.Find(c => c.leftNodeList.Exists(n => n.id == nodeId) || c.rightNodeList.Exists(n => n.id == nodeId));
            return data == null ? null : data.id;
        }

        public ComponentData GetComponentDataWithID(string id)
        {
            return componentList.Find(c => c.id == id);
        }

        /// <summary>
        /// 按场景物体的 uuid（graphObjID）查找
        /// </summary>
        public ComponentData GetComponentDataWithUUID(string uuid)
        {
            return componentList.Find(c => c.graphObjID == uuid);
        }
    }

    private static GraphicsDataParser instance;
    /// <summary>
    /// Starts empty, so lookups made before any parse return null.
    /// </summary>
    public GraphicsData Data = new GraphicsData();

    public static GraphicsDataParser GetInstance()
    {
        if (instance == null)
        {
            instance = new GraphicsDataParser();
        }
        return instance;
    }

    /// <summary>
    /// data.txt 的各行拼成一个 JSON 对象：{"componentList":[...],"lineList":[...]}
    /// </summary>
    public void StartParser(string[] lines)
    {
        // Joining with newlines lets an object written over several lines parse as one; if the
        // text throws while parsing, Data keeps its earlier value.
        Data = JsonMapper.ToObject<GraphicsData>(string.Join("\n", lines));
    }
}
