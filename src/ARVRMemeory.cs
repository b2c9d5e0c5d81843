/*
 * Frees memory on request: unloads assets that nothing references, then forces a garbage
 * collection.
 */
using System;
using UnityEngine;

public class ARVRMemeory
{
    /// <summary>
    /// 释放未使用的资源
    /// </summary>
    public static void ClearMemory()
    {
        Resources.UnloadUnusedAssets();
        GC.Collect();
    }
}
