using UnityEngine;

/// <summary>
/// 资源包模型的来源
/// </summary>
public class fbxObj : MonoBehaviour
{
    public string path;
    public string productId;
}
