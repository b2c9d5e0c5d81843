/*
 * Static helpers used across the editor for slash replacement, children named after fields,
 * copying template files, shortening UI text, percent-encoding and adding mesh colliders. As a
 * component, Start hands EditProjectUI.btn_path to the scene loader and opens it.
 */
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 公共方法；挂在 UI 场景里时，Start 打开工程场景
/// </summary>
public class StartScript : MonoBehaviour
{
    void Start()
    {
        cyderel.xml_to_scene_op.all_path = EditProjectUI.btn_path;
        cyderel.xml_to_scene_op.active();
    }

    public static string WindowsToIOS(string path)
    {
        // Every forward slash becomes a backslash: "a/b/c" becomes "a\b\c".
        return path.Replace("/", "\\");
    }

    public static string GetUUID(GameObject go)
    {
        return xml_to_scene.get_field_value(go, "uuid");
    }

    /// <summary>
    /// 把 field: 子物体改名为 field:value，没有则添加一个
    /// </summary>
    public static void insert_value(GameObject go, string field, string value)
    {
        // Only the first child whose name starts with "field:" is renamed. For field "uuid" and
        // value "7", "uuid:3" becomes "uuid:7"; later duplicates keep their old value.
        foreach (Transform child in go.transform)
        {
            if (child.name.StartsWith(field + ":"))
            {
                child.name = field + ":" + value;
                return;
            }
        }
        GameObject fieldObj = new GameObject(field + ":" + value);
        // With worldPositionStays false, the new child keeps an identity local transform under go.
        fieldObj.transform.SetParent(go.transform, false);
    }

    public static void SetByte(string from, string to)
    {
        // Reads the whole source into memory and overwrites the target if it exists.
        File.WriteAllBytes(to, File.ReadAllBytes(from));
    }

    /// <summary>
    /// 复制模板 fromDir/type 下的文件（.meta 除外）
    /// </summary>
    public static void SetCopy(string fromDir, string toDir, string type)
    {
        string dir = fromDir + "/" + type;
        // A missing template folder copies nothing. Subfolders are not copied, and files of the
        // same name in toDir are overwritten.
        if (!Directory.Exists(dir))
        {
            return;
        }
        foreach (string file in Directory.GetFiles(dir))
        {
            if (Path.GetExtension(file) != ".meta")
            {
                SetByte(file, toDir + "/" + Path.GetFileName(file));
            }
        }
    }

    /// <summary>
    /// 文字超出宽度时截短并加 "..."（中文按一个字号宽，其他按半个）
    /// </summary>
    public static void TextSize(Text text, float width)
    {
        string str = text.text ?? string.Empty;
        // Text that already fits is left as it is, without an ellipsis.
        if (TextWidth(str, text.fontSize) <= width)
        {
            return;
        }
        // Removes one character at a time until the text plus "..." fits. With fontSize 20 and
        // width 50, "ABCDEF" (60 wide) shrinks until "AB..." (50) fits. If nothing fits, the
        // result is just "...".
        while (str.Length > 0 && TextWidth(str + "...", text.fontSize) > width)
        {
            str = str.Substring(0, str.Length - 1);
        }
        text.text = str + "...";
    }

    static float TextWidth(string str, int fontSize)
    {
        // Characters from U+2E80 up count a full fontSize and all others count half, so fontSize
        // 20 makes "中a" 30 wide.
        return str.Sum(c => c >= 0x2E80 ? fontSize : fontSize / 2f);
    }

    public static string ToUrlEncode(string str)
    {
        StringBuilder sb = new StringBuilder();
        // Every UTF-8 byte is escaped, letters and digits included, so "a中" becomes
        // "%61%E4%B8%AD".
        foreach (byte b in Encoding.UTF8.GetBytes(str))
        {
            sb.Append("%" + b.ToString("X2"));
        }
        return sb.ToString();
    }

    /// <summary>
    /// 给 t 下每个网格加 MeshCollider，便于点选
    /// </summary>
    public static void SetMesh(GameObject go, Transform t)
    {
        // Inactive children are included. An existing MeshCollider is reused and given the
        // filter's current mesh.
        foreach (MeshFilter filter in t.GetComponentsInChildren<MeshFilter>(true))
        {
            MeshCollider collider = filter.GetComponent<MeshCollider>() ?? filter.gameObject.AddComponent<MeshCollider>();
            collider.sharedMesh = filter.sharedMesh;
        }
    }
}
