/*
 * A global component reachable through Instance that fetches a session token. It requests the
 * address built from the url_root and tokenUrl table entries and reads the token field of the JSON
 * reply.
 */
using LitJson;
using UnityEngine;

/// <summary>
/// 全局 token，登录时创建并跨场景保留
/// </summary>
public class Token : MonoBehaviour
{
    public static Token Instance;

    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// 同步获取 token，失败返回 null
    /// </summary>
    public string GetToken()
    {
        WWW www = new WWW(GetTable.GetGame("url_root") + GetTable.GetGame("tokenUrl"));
        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.Log("GetToken failed...error = " + www.error);
            return null;
        }
        try
        {
            // A reply that does not parse as JSON ends in the catch, and null is returned.
            return JsonMapper.ToObject(www.text)["token"].ToString();
        }
        catch
        {
            Debug.Log("GetToken failed..." + www.text);
            return null;
        }
    }
}
