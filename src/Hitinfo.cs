using UnityEngine;

public class Hitinfo : MonoBehaviour
{
    /// <summary>
    /// 场景是否已加载过
    /// </summary>
    public static bool is_Init = false;
}
