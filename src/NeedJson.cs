/*
 * Keeps two records on disk: a JSON array of {type, path} entries in the project's
 * Data/NoisyData.txt, and a line list of files to delete under persistentDataPath. Every read or
 * write goes back to the file through Load, so nothing is cached between calls; AddDestroy appends
 * to the delete list, and GetDestroyData later deletes those files and empties it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using LitJson;
using UnityEngine;

/// <summary>
/// 工程 Data/NoisyData.txt 的读写（{type, path} 数组），以及待删除文件队列
/// </summary>
public class NeedJson
{
    private static NeedJson instance;
    public static NeedJson Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new NeedJson();
            }
            return instance;
        }
    }

    string NoisyFile
    {
        // Follows EditProjectUI.btn_path, so switching projects points this at another project's
        // file.
        get { return EditProjectUI.btn_path + "Data/NoisyData.txt"; }
    }

    string DestroyFile
    {
        // The list lives under persistentDataPath, outside any project, so it survives a project
        // switch.
        get { return Application.persistentDataPath + "/destroy.txt"; }
    }

    JsonData Load()
    {
        JsonData data = null;
        if (File.Exists(NoisyFile))
        {
            data = JsonMapper.ToObject(File.ReadAllText(NoisyFile));
        }
        // A missing file, a null parse or a non-array falls back to an empty array, so callers can
        // always index it and Add to it.
        if (data == null || !data.IsArray)
        {
            data = new JsonData();
            data.SetJsonType(JsonType.Array);
        }
        return data;
    }

    /// <summary>
    /// replace 为 true 时替换该类型的记录（没有则添加），否则添加一条
    /// </summary>
    public void SetNoisyPathList(string type, string path, bool replace)
    {
        JsonData data = Load();
        bool done = false;
        if (replace)
        {
            for (int i = 0; i < data.Count; i++)
            {
                // Only the first record of that type is updated; duplicates left by earlier
                // appends remain.
                if (data[i]["type"].ToString() == type)
                {
                    data[i]["path"] = path;
                    done = true;
                    break;
                }
            }
        }
        // Replace mode with no match also appends; for example, ("Model", "a.obj", true) on a
        // missing file writes [{"type":"Model","path":"a.obj"}].
        if (!done)
        {
            JsonData item = new JsonData();
            item["type"] = type;
            item["path"] = path;
            data.Add(item);
        }
        // The whole array is rewritten on every call.
        File.WriteAllText(NoisyFile, data.ToJson());
    }

    /// <summary>
    /// 该类型所有记录的 path，按 &|n 切分
    /// </summary>
    public string[] GetNoisyPathList(string type)
    {
        List<string> list = new List<string>();
        JsonData data = Load();
        for (int i = 0; i < data.Count; i++)
        {
            if (data[i]["type"].ToString() == type)
            {
                // Example: "a.png&|nb.png" gives ["a.png", "b.png"]; empty pieces are dropped, and
                // several records of the same type are joined in file order.
                list.AddRange(data[i]["path"].ToString().Split(new string[] { "&|n" }, StringSplitOptions.RemoveEmptyEntries));
            }
        }
        return list.ToArray();
    }

    /// <summary>
    /// 记录物体使用的工程文件
    /// </summary>
    public void SetPathList(string key, string path)
    {
        // Always uses replace mode, so each key keeps a single record.
        SetNoisyPathList(key, path, true);
    }

    /// <summary>
    /// 把两个文件加入删除队列（存盘，崩溃后也能删除）
    /// </summary>
    public void AddDestroy(string path1, string path2)
    {
        // Each path goes on its own line, two lines per call.
        File.AppendAllText(DestroyFile, path1 + "\n" + path2 + "\n");
    }

    /// <summary>
    /// 删除队列中存在的文件并清空队列
    /// </summary>
    public void GetDestroyData()
    {
        if (!File.Exists(DestroyFile))
        {
            return;
        }
        foreach (string path in File.ReadAllLines(DestroyFile))
        {
            // Blank lines and files that are already gone are skipped, so running this again is
            // harmless.
            if (path != string.Empty && File.Exists(path))
            {
                File.Delete(path);
            }
        }
        // The list is emptied only after every deletion; if File.Delete throws, the list stays
        // intact for the next call.
        File.WriteAllText(DestroyFile, string.Empty);
    }
}
