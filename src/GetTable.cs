/*
 * Looks up a key in StreamingAssets/table.txt; both public getters share one reader that rescans
 * the file on every call.
 */
using System.IO;
using UnityEngine;

/// <summary>
/// 读取 StreamingAssets/table.txt 的配置（key=value）
/// </summary>
public class GetTable
{
    public static string GetGame(string key)
    {
        return Read(key);
    }

    public static string GetAttribute(string key)
    {
        return Read(key);
    }

    static string Read(string key)
    {
        string file = Application.streamingAssetsPath + "/table.txt";
        if (!File.Exists(file))
        {
            return null;
        }
        foreach (string line in File.ReadAllLines(file))
        {
            int index = line.IndexOf('=');
            // index > 0 skips lines with no '=' or that start with one; the first match wins, so "
            // speed = 5 " gives "5" for key "speed"; a missing file or key gives null.
            if (index > 0 && line.Substring(0, index).Trim() == key)
            {
                return line.Substring(index + 1).Trim();
            }
        }
        return null;
    }
}
