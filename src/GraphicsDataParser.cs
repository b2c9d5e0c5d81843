using System;
using System.Collections.Generic;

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
            throw new NotImplementedException("Run the scene's logic: ActionController (job 10)");
        }

        public string GetParentDataID(string nodeId)
        {
            throw new NotImplementedException("Run the scene's logic: ActionController (job 10)");
        }

        public ComponentData GetComponentDataWithID(string id)
        {
            throw new NotImplementedException("Run the scene's logic: ActionController (job 10)");
        }

        public ComponentData GetComponentDataWithUUID(string uuid)
        {
            throw new NotImplementedException("Run the scene's logic: ActionController (job 10)");
        }
    }

    private static GraphicsDataParser instance;
    public GraphicsData Data = new GraphicsData();

    public static GraphicsDataParser GetInstance()
    {
        if (instance == null)
        {
            instance = new GraphicsDataParser();
        }
        return instance;
    }

    public void StartParser(string[] lines)
    {
        throw new NotImplementedException("Run the scene's logic: ActionController (job 10)");
    }
}
