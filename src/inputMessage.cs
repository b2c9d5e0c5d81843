/*
 * Manages a project folder on disk and imports user-picked files into it. Static fields hold the
 * project path and name: CreatDialog records the name and creates the folder, CreateXmlFile saves
 * a small XML document named after the project, and re_filename lists the folder's entries.
 * OpenDialog, reached through the lazily created Instance, shows the Win32 open-file dialog, makes
 * Texture, Source and Model subfolders, sends the picked file and, for models, its texture maps
 * and .mtl files to StartScript.SetByte with destinations under those folders, then raises
 * SubEvent with the detected kind.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Xml;
using System.IO;
using System.Text;
using System;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
public class inputMessage
{
    public delegate void SubEventHandler(string st);   //订阅注册的方法
    /// <summary>
    /// Receives fileKind after a successful pick: "obj", "jpg", "mp3", or empty when no extension
    /// group matched.
    /// </summary>
    public event SubEventHandler SubEvent;  //委托类型
    public WebCamTexture cameraTexture;
    public string cameraName=string.Empty;
    #region 设置工程储存目录
    public static string mypro_path = string.Empty;
    public static string mypro_XML_file = string.Empty;
    /// <summary>
    /// Rebuilt by re_filename; each entry pairs a full path with a name.
    /// </summary>
    public static List<re_name> filenamelist = new List<re_name>();
    public class re_name
    {
        public string re_filepath;
        public string re_filename;
        public re_name(string re_filepath, string re_filename)
        {
            this.re_filepath = re_filepath;
            this.re_filename = re_filename;
        }
    }
    /// <summary>
    /// 获取该文件夹下的所有文件
    /// </summary>
    public static void re_filename()
    {
        // Cleared first, so an empty path leaves the list empty rather than stale.
        filenamelist.Clear();
        if (mypro_path != string.Empty)
        {
            DirectoryInfo TheFolder = new DirectoryInfo(mypro_path);
            // GetFileSystemInfos returns subfolders as well as files, so both are listed; only
            // .meta entries are skipped.
            FileSystemInfo[] fileArr = TheFolder.GetFileSystemInfos();
            foreach (FileSystemInfo fi in fileArr)
            {
                if (fi.Extension == ".meta")
                {
                    continue;
                }
                filenamelist.Add(new re_name(fi.FullName, fi.Name));
                Debug.Log(@"Selected file with full path: {2}"+ filenamelist.Count);
            }
        }
        else
        {
            Debug.Log(@"Selected file with full path: {2}文件夹名称不能为空");
        }
    }
    #endregion
    private static inputMessage instance;
    string textureFileName,sourceFileName, modelFileName;
    private bool isPlay;
    string fileKind;
    #region 注册自定义处理事件
    protected void Notify()
    {
        // An event with no subscribers is null, so raising it unchecked would throw.
        if (SubEvent != null)
        {
            SubEvent(fileKind);
        }
    }
    #endregion
    #region 创建工程文件夹
    public void CreateXmlFile()
    {
        //创建一个xml的文档实例
        XmlDocument doc = new XmlDocument();
        //创建xml的声明部分，并将声明部分插入到文档中
        XmlNode node = doc.CreateXmlDeclaration("1.0", "utf-8", string.Empty);
        doc.AppendChild(node);

        //创建根节点
        XmlNode root = doc.CreateElement("User");
        doc.AppendChild(root);

        //创建子节点，并将子节点插入到根节点中
        CreateNode(doc, root, "name", "demo_user");

        //创建子节点，并将子节点插入到根节点中
        CreateNode(doc, root, "sex", "male");

        //创建子节点，并将子节点插入到根节点中
        CreateNode(doc, root, "age", "25");

        // The document is saved as mypro_path/mypro_XML_file.xml, where the name comes from
        // CreatDialog; save failures are logged, not thrown.
        if (mypro_path != string.Empty)
        {
            try
            {
                doc.Save(mypro_path + "/" + mypro_XML_file + ".xml");
                Debug.Log(@"Selected file with full path: {0}" + mypro_path + "/" + mypro_XML_file + ".xml");
            }
            catch(Exception ex)
            {
                Debug.Log(@"Selected file with full path: {0}" + ex.Message);
            }
            
        }
        else
        {
            Debug.Log(@"Selected file with full path: {0}工程不存在");
        }
        

    }
    /// <summary>
    /// 根据节点名称创建节点
    /// </summary>
    /// <param name="xmlDoc">XML对象</param>
    /// <param name="parentNode">父节点</param>
    /// <param name="name">节点名称</param>
    /// <param name="value">节点值</param>
    public void CreateNode(XmlDocument xmlDoc, XmlNode parentNode, string name, string value)
    {
        // A null namespace URI puts the element in no namespace.
        XmlNode node = xmlDoc.CreateNode(XmlNodeType.Element, name, null);
        node.InnerText = value;
        parentNode.AppendChild(node);
    }
    #endregion
    #region 输入文件导入工程文件夹中
    public static inputMessage Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new inputMessage();
            }
            return instance;
        }
    }
    public void OpenDialog()
    {
        OpenFileName ofn = new OpenFileName();
        // The Win32 call requires the struct size to match its marshaled size.
        ofn.structSize = Marshal.SizeOf(ofn);

        // Win32 filter format: display text, a NUL, semicolon-separated patterns, and a double NUL
        // ending the list.
        ofn.filter = "All Files\0*.jpg;*.png;*.mp3;*.wma;*.obj;*.fbx\0\0";
        // The path buffer holds 256 characters and the title buffer 64; the max lengths are read
        // from these buffers.
        ofn.file = new string(new char[256]);
        ofn.maxFile = ofn.file.Length;

        ofn.fileTitle = new string(new char[64]);
        ofn.maxFileTitle = ofn.fileTitle.Length;

        ofn.initialDir = Application.dataPath;//默认路径

        ofn.title = "选择导入文件";
        ofn.defExt = "JPG";//显示文件的类型
        //注意 一下项目不一定要全选 但是0x00000008项不要缺少
        ofn.flags = 0x00080000 | 0x00001000 | 0x00000800 | 0x00000200 | 0x00000008;//OFN_EXPLORER|OFN_FILEMUSTEXIST|OFN_PATHMUSTEXIST| OFN_ALLOWMULTISELECT|OFN_NOCHANGEDIR

        // mypro_path is joined without a separator, so it must end with one: "C:/proj/" gives
        // "C:/proj/Texture", while "C:/proj" gives "C:/projTexture" beside the project.
        textureFileName = mypro_path+"Texture";
        sourceFileName = mypro_path + "Source";
        modelFileName = mypro_path+"Model";

        // Subfolders are made before the dialog opens, so they exist even if the pick is
        // cancelled.
        if (!Directory.Exists(textureFileName))
        {
            Directory.CreateDirectory(textureFileName);
        }
        if (!Directory.Exists(sourceFileName))
        {
            Directory.CreateDirectory(sourceFileName);
        }
        if (!Directory.Exists(modelFileName))
        {
            Directory.CreateDirectory(modelFileName);
        }

        // False when the dialog is cancelled; then nothing is sent and no event is raised.
        if (WindowDll.GetOpenFileName(ofn))
        {
            
            fileKind = string.Empty;
            // These are substring tests on the title, and the three checks are independent. A
            // title that matches several groups is copied to each, and fileKind keeps the last
            // match.
            if (ofn.fileTitle.IndexOf(".obj") != -1 || ofn.fileTitle.IndexOf(".fbx") != -1)
            {
                // Only ".obj" is removed from the folder name: "chair.obj" goes to
                // Model/chair/chair.obj, but "chair.fbx" keeps a folder named "chair.fbx".
                string newName = ofn.fileTitle.Replace(".obj", string.Empty);
                Directory.CreateDirectory(modelFileName + "/" + newName);
                StartScript.SetByte(ofn.file, modelFileName + "/" + newName + "/" + ofn.fileTitle);
                // Removing the title from the full path leaves the source folder, e.g.
                // "D:\m\chair.obj" gives "D:\m\".
                string _dir = ofn.file.Replace(ofn.fileTitle, string.Empty);
                GetRest(_dir, newName);
                fileKind = "obj";
            }
            if (ofn.fileTitle.IndexOf(".jpg") != -1 || ofn.fileTitle.IndexOf(".png") != -1)
            {
                StartScript.SetByte(ofn.file, textureFileName + "/" + ofn.fileTitle);
                fileKind = "jpg";
            }
            if (ofn.fileTitle.IndexOf(".mp3") != -1 || ofn.fileTitle.IndexOf(".wma") != -1)
            {
                StartScript.SetByte(ofn.file, sourceFileName + "/" + ofn.fileTitle);
                fileKind = "mp3";
            }
            Notify();
        }
    }
    /// <summary>
    /// 获取obj文件 与材质名
    /// </summary>
    /// <param name="_dir"></param>
    /// <param name="_name"></param>
    public void GetRest(string _dir, string _name)
    {
        // Two passes over the model's source folder: subfolders named "map" are mirrored into the
        // model's map folder, then top-level .mtl files are scanned for texture lines and sent,
        // along with any entry whose name contains "Name.txt".
        DirectoryInfo theFolder = new DirectoryInfo(_dir);
        //遍历文件夹
        DirectoryInfo[] dirInfo = theFolder.GetDirectories();
        //遍历文件夹
        foreach (DirectoryInfo NextFolder in dirInfo)
        {
            // The .meta tests here and below are substring checks on the name.
            if(NextFolder.Name.Contains(".meta"))
            {
                continue;
            }
            if (NextFolder.Name == "map")
            {
                Directory.CreateDirectory(modelFileName + "/" + _name + "/" + NextFolder.Name);
                FileSystemInfo[] maps = NextFolder.GetFileSystemInfos();
                foreach (FileSystemInfo map in maps)
                {
                    if(map.Name.Contains(".meta"))
                    {
                        continue;
                    }
                    Debug.Log(map.Name);
                    // Entries whose names contain "Materials" are skipped; files and subfolders
                    // are otherwise passed on alike.
                    if (map.Name.Contains("Materials") == false)
                    {
                        StartScript.SetByte(map.FullName, modelFileName + "/" + _name + "/" + NextFolder.Name + "/" + map.Name);
                    }
                }
            }
        }
        FileSystemInfo[] dirInfomaps = theFolder.GetFileSystemInfos();
        foreach (FileSystemInfo NextFolder in dirInfomaps)
        {
            if (NextFolder.Name.Contains(".meta"))
            {
                continue;
            }
            if (NextFolder.Name.Contains(".mtl"))
            {
                string contextString = File.ReadAllText(NextFolder.FullName, Encoding.UTF8);
                // Splitting on '\n' leaves a trailing '\r' on CRLF lines; the Trim below removes
                // it.
                string[] filStrings = contextString.Split('\n');
                // The map folder is created before any texture is sent to it.
                if (!Directory.Exists(modelFileName + "/" + _name + "/map"))
                {
                    Directory.CreateDirectory(modelFileName + "/" + _name + "/map");
                }
                for (int i = 0; i < filStrings.Length; i++)
                {
                    // The keyword may start the line or follow indentation.
                    if (filStrings[i].IndexOf("map_Ka ") >= 0 || filStrings[i].IndexOf("map_Kd ") >= 0)
                    {
                        // Keeps the file name after the keyword and the last folder separator, e.g.
                        // "\tmap_Kd C:\tex\wood.jpg\r" and "map_Kd wood.jpg" give "wood.jpg".
                        string[] tempstr = filStrings[i].Substring(filStrings[i].IndexOf("map_") + 7).Trim().Split('\\', '/');
                        string textureName;
                        if (tempstr.Length > 0)
                        {
                            textureName = tempstr[tempstr.Length - 1];
                        }
                        else
                        {
                            Debug.Log("str = "+ filStrings[i].Remove(filStrings[i].IndexOf("map_") + 3, filStrings[i].Length));
                            textureName = filStrings[i].Remove(filStrings[i].IndexOf("map_") + 3, filStrings[i].Length);
                        }
                        // Any top-level entry whose name contains the texture name matches, e.g.
                        // "wood.jpg" also matches "oldwood.jpg", and each match is sent.
                        foreach (FileSystemInfo NextFoldermap in dirInfomaps)
                        {
                            if (NextFoldermap.Name.Contains(".meta"))
                            {
                                continue;
                            }
                            if (NextFoldermap.Name.Contains(textureName))
                            {
                                StartScript.SetByte(NextFoldermap.FullName, modelFileName + "/" + _name + "/map/" + NextFoldermap.Name);
                            }
                        }

                    }
                }
                // The .mtl file itself is sent after its textures.
                StartScript.SetByte(NextFolder.FullName, modelFileName + "/" + _name + "/" + NextFolder.Name);

            }
            if (NextFolder.Name.Contains("Name.txt"))
            {
                StartScript.SetByte(NextFolder.FullName, modelFileName + "/" + _name + "/" + NextFolder.Name);
            }
        }
    }
    #endregion
    #region  创建工程储存文件
    //创建工程
    public bool CreatDialog(string project_name)
    {
        // Trim is used only for the emptiness test; the untrimmed name is stored.
        if (project_name.Trim() != string.Empty)
        {
            Debug.Log(@"Selected file with full path: {1}" + project_name);
            Debug.Log(Application.dataPath + "/Resources/Myproject/");
            mypro_XML_file = project_name;
            // The folder is mypro_path, set by the caller; the project name does not change it.
            // Returns true only when the folder is newly created.
            if (!Directory.Exists(mypro_path))
            {
                Directory.CreateDirectory(mypro_path);
                return true;
            }
            else
            {
                Debug.Log(@"Selected file with full path: {1}已结存在该项目名称");
                return false;
            }
        }
        else
        {
            Debug.Log(@"Selected file with full path: {1}文件夹名称不能为空");
            return false;
        }

    }
    #endregion

}
