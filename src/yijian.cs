using DG.Tweening;
using UnityEngine;

/// <summary>
/// 一键面板（yijian_pro，平时缩放为零）
/// </summary>
public class yijian : MonoBehaviour
{
    /// <summary>
    /// 打开面板：DOTweenAnimation 正向播放（缩放到一）
    /// </summary>
    public void show()
    {
        GetComponent<DOTweenAnimation>().DOPlayForward();
    }
}
