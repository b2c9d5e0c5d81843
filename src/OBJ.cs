/*
 * Reads the Wavefront .obj file at objPath into meshes, placed on this object, or on one child per
 * o/g group when usemultobj is set. The first pass collects the file-wide positions and texture
 * coordinates and builds per-group vertex lists, with Corner giving each distinct face-corner
 * string its own vertex. The second pass turns each group that has faces into a Mesh with a
 * Standard material coloured from the .mtl. At the end, xml_to_scene.download_list_count is
 * decremented.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

/// <summary>
/// 读取 .obj 模型（及 .mtl 颜色）
/// </summary>
public class OBJ : MonoBehaviour
{
    /// <summary>
    /// Must be set before go_load is called.
    /// </summary>
    public string objPath;
    //每个 o/g 组作为一个子物体
    public bool usemultobj;

    /// <summary>
    /// One output mesh; index maps a corner string to that corner's vertex in the group, so a
    /// repeated corner reuses its vertex.
    /// </summary>
    class Group
    {
        public string name;
        public string mtl;
        public List<Vector3> vertices = new List<Vector3>();
        public List<Vector2> uv = new List<Vector2>();
        public List<int> triangles = new List<int>();
        public Dictionary<string, int> index = new Dictionary<string, int>();
    }

    public void go_load()
    {
        // v and vt cover the whole file, because faces in any group use global indices.
        List<Vector3> v = new List<Vector3>();
        List<Vector2> vt = new List<Vector2>();
        List<Group> groups = new List<Group>();
        Dictionary<string, Color> colors = new Dictionary<string, Color>();
        Group group = null;
        // The current usemtl name, which carries over across group boundaries.
        string mtl = null;

        foreach (string line in File.ReadAllLines(objPath))
        {
            // Lines with fewer than two tokens are skipped, and unlisted keywords such as vn or #
            // fall through the switch.
            string[] p = line.Trim().Split(new char[] { ' ', '\t' }, System.StringSplitOptions.RemoveEmptyEntries);
            if (p.Length < 2)
            {
                continue;
            }
            switch (p[0])
            {
                case "v":
                    // Only the first three coordinates are read; a fourth (w) value is ignored.
                    v.Add(new Vector3(ParseFloat(p[1]), ParseFloat(p[2]), ParseFloat(p[3])));
                    break;
                case "vt":
                    vt.Add(new Vector2(ParseFloat(p[1]), ParseFloat(p[2])));
                    break;
                case "o":
                case "g":
                    // Without usemultobj, o and g lines are ignored, so every face goes into one
                    // "default" group.
                    if (usemultobj)
                    {
                        // The name is the rest of the line after the keyword; for example, "g
                        // wheel left" gives "wheel left".
                        groups.Add(group = new Group { name = line.Trim().Substring(1).Trim() });
                    }
                    break;
                case "usemtl":
                    mtl = p[1];
                    break;
                case "mtllib":
                    // Substring(6) drops "mtllib", and the file is looked up next to the .obj; for
                    // example, "mtllib car.mtl" beside C:\m\car.obj reads C:\m\car.mtl.
                    ReadMtl(Path.Combine(Path.GetDirectoryName(objPath), line.Trim().Substring(6).Trim()), colors);
                    break;
                case "f":
                    if (group == null)
                    {
                        // Faces that appear before any group go into a group named "default".
                        groups.Add(group = new Group { name = "default" });
                    }
                    //每组一个材质：组内第一个面所用的材质
                    if (group.triangles.Count == 0)
                    {
                        group.mtl = mtl;
                    }
                    //多边形按扇形拆成三角形
                    for (int i = 3; i < p.Length; i++)
                    {
                        group.triangles.Add(Corner(group, p[1], v, vt));
                        group.triangles.Add(Corner(group, p[i - 1], v, vt));
                        group.triangles.Add(Corner(group, p[i], v, vt));
                    }
                    break;
            }
        }

        foreach (Group g in groups)
        {
            // Groups without faces are skipped, so an empty o or g makes no child.
            if (g.triangles.Count == 0)
            {
                continue;
            }
            // Without usemultobj there is at most one group, and its mesh goes on this object.
            GameObject go = gameObject;
            if (usemultobj)
            {
                go = new GameObject(g.name);
                go.transform.SetParent(transform, false);
            }
            Mesh mesh = new Mesh();
            mesh.name = g.name;
            mesh.vertices = g.vertices.ToArray();
            mesh.uv = g.uv.ToArray();
            mesh.triangles = g.triangles.ToArray();
            // Normals are recomputed because vn data is never read.
            mesh.RecalculateNormals();
            mesh.RecalculateBounds();
            go.AddComponent<MeshFilter>().sharedMesh = mesh;
            Material m = new Material(Shader.Find("Standard"));
            m.name = g.mtl ?? "default";
            // A colour is applied only when the .mtl defined that material name.
            if (g.mtl != null && colors.ContainsKey(g.mtl))
            {
                m.color = colors[g.mtl];
            }
            go.AddComponent<MeshRenderer>().material = m;
        }
        //子物体创建完毕，xml_to_scene 等待的模型数减一
        xml_to_scene.download_list_count--;
    }

    //面的一个角 "v/vt/vn"（索引从 1 开始，负数从末尾数）
    int Corner(Group g, string corner, List<Vector3> v, List<Vector2> vt)
    {
        int at;
        // Identical corner strings such as "5/2/1" share a vertex; "5/2" and "5/2/1" count as
        // different corners.
        if (g.index.TryGetValue(corner, out at))
        {
            return at;
        }
        string[] ids = corner.Split('/');
        g.vertices.Add(v[Index(ids[0], v.Count)]);
        // A missing or empty texture index, as in "5//3", gives UV (0, 0).
        g.uv.Add(ids.Length > 1 && ids[1] != string.Empty ? vt[Index(ids[1], vt.Count)] : Vector2.zero);
        g.index[corner] = g.vertices.Count - 1;
        return g.vertices.Count - 1;
    }

    static int Index(string s, int count)
    {
        int i = int.Parse(s);
        // Example: "3" gives 2, and "-1" with count 10 gives 9, the last entry.
        return i < 0 ? count + i : i - 1;
    }

    static float ParseFloat(string s)
    {
        // The invariant culture makes "0.5" parse the same on systems that use a comma as the
        // decimal separator.
        return float.Parse(s, CultureInfo.InvariantCulture);
    }

    //.mtl：newmtl 名称，Kd 漫反射颜色，d 不透明度
    static void ReadMtl(string path, Dictionary<string, Color> colors)
    {
        if (!File.Exists(path))
        {
            return;
        }
        string name = null;
        foreach (string line in File.ReadAllLines(path))
        {
            string[] p = line.Trim().Split(new char[] { ' ', '\t' }, System.StringSplitOptions.RemoveEmptyEntries);
            if (p.Length < 2)
            {
                continue;
            }
            if (p[0] == "newmtl")
            {
                name = p[1];
                // A new material starts as opaque white, so Kd and d can each appear alone or in
                // either order.
                colors[name] = Color.white;
            }
            else if (p[0] == "Kd" && name != null && p.Length > 3)
            {
                // Keeps the alpha that an earlier d line set.
                colors[name] = new Color(ParseFloat(p[1]), ParseFloat(p[2]), ParseFloat(p[3]), colors[name].a);
            }
            else if (p[0] == "d" && name != null)
            {
                Color c = colors[name];
                c.a = ParseFloat(p[1]);
                colors[name] = c;
            }
        }
    }
}
