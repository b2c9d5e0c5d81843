using System;
using UnityEngine;

/// <summary>
/// 一键面板
/// </summary>
public class yijian : MonoBehaviour
{
    public void show()
    {
        throw new NotImplementedException("Music, error log, project-manager panel and links (jobs 23, 24, 25)");
    }
}
