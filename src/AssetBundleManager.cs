/*
 * Finds a prefab by name in the .unity3d files under StreamingAssets, instantiates it, and places
 * it under the scene's Canvas. Instance creates the manager lazily on first access; GetName tries
 * the files in the order the directory lists them and stops at the first bundle that holds the
 * asset.
 */
using System.IO;
using UnityEngine;

/// <summary>
/// 从 StreamingAssets 的资源包中取出预制体，放到 Canvas 下
/// </summary>
public class AssetBundleManager
{
    public static Object loadingObj;

    private static AssetBundleManager instance;
    public static AssetBundleManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new AssetBundleManager();
            }
            return instance;
        }
    }

    public GameObject GetName(string name)
    {
        Object asset = null;
        foreach (string file in Directory.GetFiles(Application.streamingAssetsPath, "*.unity3d"))
        {
            WWW www = new WWW("file://" + file);
            if (www.assetBundle != null)
            {
                asset = www.assetBundle.LoadAsset(name);
            }
            if (asset != null)
            {
                break;
            }
        }
        GameObject go = (GameObject)Object.Instantiate(asset);
        // The copy goes under the object named "Canvas", and passing false keeps the prefab's own
        // local layout.
        go.transform.SetParent(GameObject.Find("Canvas").transform, false);
        // Renaming drops the "(Clone)" suffix that Instantiate adds, so the object carries the
        // name it was asked for.
        go.name = name;
        return go;
    }
}
