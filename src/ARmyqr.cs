using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 显示发布地址的二维码
/// </summary>
public class ARmyqr : MonoBehaviour
{
    public void show(string url)
    {
        throw new NotImplementedException("Publish an AR project (job 22)");
    }
}
