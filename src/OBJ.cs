using System;
using UnityEngine;

/// <summary>
/// 读取 .obj 模型（及 .mtl 颜色）
/// </summary>
public class OBJ : MonoBehaviour
{
    public string objPath;
    public bool usemultobj;

    public void go_load()
    {
        throw new NotImplementedException("Editor and exported VR player load the project's scene from XML (jobs 8 and 9)");
    }
}
