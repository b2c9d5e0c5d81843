/*
 * Rebuilds a saved scene from an XML file in two coroutine phases, coordinated through the static
 * now_status. download_methd loads the .jpg and .png files of the project's Texture folder as
 * textures, then reads root/modellist and puts templates for the listed models under
 * ParentObjcopy: OBJ loader objects, asset-bundle prefabs or particle bundles. Update sees
 * on_download with no pending models and starts go_sub. go_sub clones a template or creates an
 * empty object for each top-level XML node, and subdo copies names, transforms, component settings
 * and metadata onto them recursively. go_sub ends by initialising the camera, hiding the progress
 * bar and calling an inactive method by reflection, after which Update returns the status to idel;
 * once Hitinfo.is_Init is set, go skips the download phase and uses SetDownload to clear the scene
 * and jump straight to on_download.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using System.IO;
using System.Xml;
using System;
using System.Reflection;
using DG.Tweening;
using UnityEngine.UI;
using CommonComponent;
using LitJson;

/// <summary>
/// Needs one scene object named ParentObj, used in Awake and go_sub, and one named ParentObjcopy,
/// which holds the model templates that download_methd creates and that go_sub and subdo clone by
/// name.
/// </summary>
public class xml_to_scene : MonoBehaviour
{
    

    //download_list的数量
    public static int download_list_count = 0;
    //下载状态
    public static download_status now_status = download_status.idel;
    //是否是短tag xml
    public bool short_xml = true;

    //图片地址数组
    public static List<texture_struct> textures = new List<texture_struct>();
    /// <summary>
    /// File URLs collected by get_image_list; each call of go appends the Texture folder's files to
    /// this list.
    /// </summary>
    public static List<string> image_urls = new List<string>();
    /// <summary>
    /// Pairs a loaded texture with the URL it came from, which serves as its lookup name.
    /// </summary>
    public class texture_struct
    {
        public string name;
        public Texture2D td;
        //声明构造方法
        public texture_struct(string texture_name,Texture2D texture)
        {
            name = texture_name;
            td = texture;
        }
    }
    //所有实体列表  
    public List<GameObject> objs = new List<GameObject>();
    /// <summary>
    /// Indexes of top-level XML nodes that go_sub has already cloned a model template for; an index
    /// already in the list is not cloned again, and go does not clear it.
    /// </summary>
    public List<int> is_sum_List = new List<int>();

    /// <summary>
    /// Full path of the XML scene file; both download_methd and go_sub load it, so it must be set
    /// before go is called.
    /// </summary>
    public static string path;
    /// <summary>
    /// Project root folder; the code appends Texture, Model/, ABModel and Particle to it to find
    /// images and model files.
    /// </summary>
    public static string all_Path;

    /// <summary>
    /// Handshake flag: go_sub clears it before calling subdo and then yields until it is true, and
    /// subdo sets it once it has handled a non-metadata element with a non-null object.
    /// </summary>
    public bool isBo = false;
    //加载模块
    public GameObject loading_bar;
    /// <summary>
    /// Root under which the built scene lives; SetDownload destroys its children before a rebuild.
    /// </summary>
    public GameObject parentObj;

    /// <summary>
    /// GameObject.Find returns null when no active object has that name, and the .gameObject access
    /// then throws, so ParentObj must exist and be active when this component wakes.
    /// </summary>
    void Awake()
    {
        parentObj = GameObject.Find("ParentObj").gameObject;
    }

    private int onload_obj_status = 0;

    /// <summary>
    /// 开始加载读取XML文件
    /// </summary>
    public void go()
    {
        // Entry point. The status is forced back to idel first, so the check below takes the load
        // path even if an earlier load stopped partway.
        now_status = download_status.idel;
        //没有缓存
        if(GameObject.Find("ProgressBarUI_xml_loader") == null)
        {
            // No progress bar exists yet, so one is created through AssetBundleManager, and its
            // RectTransform is stretched to fill its parent with corner anchors and zero offsets.
            loading_bar = AssetBundleManager.Instance.GetName("ProgressBarUI_xml_loader");
            RectTransform rectSelf = loading_bar.transform.GetComponent<RectTransform>();
            rectSelf.offsetMax = new Vector2(0, 0);
            rectSelf.offsetMin = new Vector2(0, 0);
            rectSelf.anchorMax = new Vector2(1f, 1f);
            rectSelf.anchorMin = new Vector2(0f, 0f);
        }else
        {
            // An existing bar is reused. If the found object sits inside a parent of the same
            // name, the parent is taken instead, because later lookups use paths such as
            // ProgressBarUI_xml_loader/Text (1) relative to loading_bar.
            loading_bar = GameObject.Find("ProgressBarUI_xml_loader");
            if (loading_bar.transform.parent.name.Contains("ProgressBarUI_xml_loader"))
            {
                loading_bar = loading_bar.transform.parent.gameObject;
            }
        }
        // A scale of one makes the bar visible; go_sub scales it to zero at the end.
        loading_bar.transform.localScale = Vector3.one;
        Debug.Log(path);



        if (now_status == download_status.idel)
        {
            // The Texture folder is scanned on every call, but only download_methd, which runs on
            // the first call, turns the URLs into textures.
            get_image_list(StartScript.WindowsToIOS(all_Path) + "Texture\\");

            objs.Clear();
            download_list_count = 0;
            // The first call, with Hitinfo.is_Init still false, runs the full download phase;
            // while the flag stays true, later calls only clear and rebuild the scene from the
            // templates already under ParentObjcopy.
            if (!Hitinfo.is_Init)
            {
                Hitinfo.is_Init = true;
                StartCoroutine(download_methd());
            }
            else
            {
                // SetDownload leaves the status at on_download with zero pending models, so the
                // next Update starts go_sub.
                SetDownload();
            }
        }
    }

    IEnumerator go_loader()
    {
        for (int i = 0; i < image_urls.Count; i++)
        {
            WWW www = new WWW(image_urls[i]);
            yield return www;
            if (www.error == null)
            {
                textures.Add(new texture_struct(image_urls[i], www.texture));
            }
            else
            {
                Debug.Log(www.error);
            }
        }
        yield return new WaitForChangedResult();
    }
    //禁用子节点的实体
    public void loop_obj(GameObject ob,bool value)
    {
        // Sets the enabled flag of the mesh, box and capsule colliders and of the mesh renderer on
        // this object, then recurses into every child, so the whole hierarchy is switched; go_sub
        // and subdo call it with true on fresh clones of templates.
        if (ob.transform.GetComponent<MeshCollider>())
            ob.transform.GetComponent<MeshCollider>().enabled = value;
        if (ob.transform.GetComponent<BoxCollider>())
            ob.transform.GetComponent<BoxCollider>().enabled = value;
        if (ob.transform.GetComponent<CapsuleCollider>())
            ob.transform.GetComponent<CapsuleCollider>().enabled = value;
        if (ob.transform.GetComponent<MeshRenderer>())
            ob.transform.GetComponent<MeshRenderer>().enabled = value;



        for (int i=0;i< ob.transform.childCount;i++)
        {
            loop_obj(ob.transform.GetChild(i).gameObject ,  value);
        }
    }
    /// <summary>
    /// 反射调用
    /// </summary>
    /// <param name="classname"></param>
    /// <param name="methed"></param>
    /// <param name="obj"></param>
    /// <returns></returns>
    public static void invoke_static(string classname, string methed, object[] obj)
    {
        // Looks the type up by its full name in this assembly only, and GetMethod with just a name
        // finds public methods only; the target passed to Invoke is null, so the method must be
        // static, and a type that is not found leaves t null so the next line throws.
        Type t = Assembly.GetExecutingAssembly().GetType(classname);
        t.GetMethod(methed).Invoke(null, obj);
    }

    //转换为xyz
    Vector3 str_to_v(string str)
    {
        // Parses text such as (1.5, 0, -2) into a Vector3: the parentheses are removed, the rest
        // is split on commas and each part is parsed, giving x 1.5, y 0, z -2. float.Parse accepts
        // the leading spaces but follows the current culture, and there is no catch here, so fewer
        // than three parts throws.
        Vector3 _v;
        _v = new Vector3();
        string[] xyz_str = str.Replace("(", string.Empty).Replace(")", string.Empty).Split(',');
        _v.x = float.Parse(xyz_str[0]);
        _v.y = float.Parse(xyz_str[1]);
        _v.z = float.Parse(xyz_str[2]);
        return _v;
    }


    Color str_to_rgb(string str)
    {
        // Parses Unity's Color text form; for example RGBA(1.000, 0.500, 0.000, 1.000) gives r 1,
        // g 0.5, b 0, a 1. A parse error is logged and swallowed, and because the color starts as
        // all zero, components not reached stay 0, so a string with only three values returns
        // alpha 0.
        Color _rgba;
        _rgba = new Color();
        try
        {
            string[] color_str = str.Replace("RGBA(", string.Empty).Replace(")", string.Empty).Split(',');
            _rgba.r = float.Parse(color_str[0]);
            _rgba.g = float.Parse(color_str[1]);
            _rgba.b = float.Parse(color_str[2]);
            _rgba.a = float.Parse(color_str[3]);
        }
        catch
        {
            Debug.Log("str_to_rgb 出错！");
        }
        return _rgba;
    }

    /// <summary>
    /// 获取附加参数
    /// </summary>
    /// <param name="GO"></param>
    /// <param name="field"></param>
    /// <returns></returns>
    public static string get_field_value(GameObject GO, string field)
    {
        // Metadata is kept as child objects named field:value. Returns the text after the first
        // direct child whose name contains the field plus a colon, so a child named
        // model:chair.obj gives chair.obj for field model; grandchildren are not searched and no
        // match gives an empty string.
        for (int i = 0; i < GO.transform.childCount; i++)
        {
            string str = GO.transform.GetChild(i).gameObject.name;
            int indexs = str.IndexOf(field + ":");
            if (indexs >= 0)
            {
                return str.Substring(indexs + field.Length + 1);
            }
        }
        return string.Empty;
    }

    IEnumerator go_sub()
    {
        // Build phase, started by Update. The bar goes to 0.3 here, rises by a total of 0.5 spread
        // over the top-level nodes, and is set to 1 at the end.
        loading_bar.transform.FindChild("ProgressBarUI_xml_loader/Text (1)").GetComponent<Text>().text = "正在创建场景";
        loading_bar.transform.FindChild("ProgressBarUI_xml_loader/BackSlider").GetComponent<Slider>().value = 0.3f;
        // Yields one frame so the bar's text and value are drawn before the synchronous XML load.
        yield return 1;
        now_status = download_status.begin_setting;
        //获取xml数据，开始解析加载

        XmlDocument doc = new XmlDocument();
        // A null resolver stops the document from fetching external DTDs or entities while it
        // loads.
        doc.XmlResolver = null;
        doc.Load(path);
        // 获取到ParentObj
        GameObject parent = GameObject.Find("ParentObj").gameObject;
        //获取节点为"root"的数据
        XmlNode root = doc.SelectSingleNode("root");


        //获取节点为"node"的数据
        XmlNodeList sceneList;
        // The top-level element name depends on short_xml: noe for the short format, node for the
        // long one.
        if (short_xml)
        {
            sceneList = root.SelectNodes("noe");
        }
        else
        {
            sceneList = root.SelectNodes("node");
        }
        //初始化物体并赋新参数
        for (int m = 0; m < sceneList.Count; m++)
        {
            loading_bar.transform.FindChild("ProgressBarUI_xml_loader/Text (1)").GetComponent<Text>().text = "正在创建场景";
            // Each node adds 0.5 divided by the node count; with 4 nodes each adds 0.125 and the
            // bar goes from 0.3 to 0.8 by the last one.
            loading_bar.transform.FindChild("ProgressBarUI_xml_loader/BackSlider").GetComponent<Slider>().value +=  0.5f/sceneList.Count;

            GameObject obj = null;

            // A node whose fifth attribute is named model becomes a clone of the template of that
            // name under ParentObjcopy, and any other node becomes a new empty object; every
            // top-level node needs at least five attributes, or this index throws.
            if (sceneList[m].Attributes[4].Name == "model")
            {
                // Yields frame by frame until download_methd has put the template with that name
                // under ParentObjcopy; as long as no such template appears, the build keeps
                // waiting here.
                while (null == GameObject.Find("ParentObjcopy").transform.FindChild(sceneList[m].Attributes[4].Value))
                {
                    yield return 1;
                }
                isBo = false;
                if (obj == null && !is_sum_List.Contains(m))
                { 
                    // The clone gets its colliders and renderers enabled by loop_obj, subdo
                    // applies this node's own attributes and recurses into its child elements, and
                    // the index is recorded in is_sum_List.
                    obj = (GameObject)Instantiate(GameObject.Find("ParentObjcopy").transform.FindChild(sceneList[m].Attributes[4].Value).gameObject);
                    loop_obj(obj,true);
                    subdo(obj, sceneList[m]);
                    is_sum_List.Add(m);
                }

                // isBo becomes true only inside subdo, when it applies an element's attributes.
                while (isBo == false)
                {
                    yield return null;
                }

                // Child elements are read as node here whatever short_xml says, and they are
                // matched to the clone's children by position: child j gets element j, so the
                // template's child order must match the XML order.
                XmlNodeList xmlList = sceneList[m].SelectNodes("node");



                while (obj == null)
                {
                    yield return null;
                }

                for (int j =0;j< obj.transform.childCount;j++)
                {
                    subdo(obj.transform.GetChild(j).gameObject, xmlList[j]);
                    yield return 1;
                }

                // For the object whose name matches the PanelLightObj entry from GetTable, the
                // build waits until it has at least nine children before going on.
                if (obj.name == GetTable.GetAttribute("PanelLightObj"))
                {
                    while (obj.transform.childCount < 9)
                    {
                        yield return null;
                    }
                }

                // After reparenting through ParentObj, the local rotation is set from the ninth
                // attribute via str_to_v, and asset-bundle prefabs, whose names contain
                // _prefab.unity3d, are then passed to StartScript.SetMesh.
                ParentObj.Instance.SetParent(null, obj);
                obj.transform.localRotation = Quaternion.Euler(str_to_v(sceneList[m].Attributes[8].Value));
                if (sceneList[m].Attributes[4].Value.IndexOf(".unity3d") > 0)
                    if (sceneList[m].Attributes[4].Value.Contains("_prefab.unity3d"))
                        StartScript.SetMesh(obj , obj.transform);

            }
            else
            {
                //得到节点成功
                //动态添加游戏对象
                obj = new GameObject();

                
                    // A non-model node becomes a new empty object under ParentObj that subdo
                    // fills. If one of its direct child elements carries needsave:true, it is also
                    // tagged needsave through StartScript.insert_value; the two branches differ
                    // only in that step.
                    if (is_needsave_obj(sceneList[m]))
                    {
                        obj.transform.parent = parent.transform;
                        isBo = false;
                        subdo(obj, sceneList[m]);
                        while (isBo == false)
                        {
                            yield return 1;
                        }
                        StartScript.insert_value(obj, "needsave", "true");
                        ParentObj.Instance.SetParent(null, obj);
                          
                        // Every direct child's local rotation is reset to zero, one child per
                        // frame.
                        foreach (Transform tra in obj.transform)
                        {
                            tra.localRotation = Quaternion.Euler(Vector3.zero);
                            yield return 1;
                        }
                    }
                    else
                    {
                        obj.transform.parent = parent.transform;
                        isBo = false;
                        subdo(obj, sceneList[m]);
                        while (isBo == false)
                        {
                            yield return 1;
                        }
                        ParentObj.Instance.SetParent(null, obj);
                          
                        foreach (Transform tra in obj.transform)
                        {
                            tra.localRotation = Quaternion.Euler(Vector3.zero);
                            yield return 1;
                        }
                    }
                
            }

           
        }

        // With no top-level nodes the loop never moved the bar, so it is set to 0.5 here.
        if (sceneList.Count == 0)
        {
            loading_bar.transform.FindChild("ProgressBarUI_xml_loader/Text (1)").GetComponent<Text>().text = "正在创建场景";
            loading_bar.transform.FindChild("ProgressBarUI_xml_loader/BackSlider").GetComponent<Slider>().value = 0.5f;
            yield return 1;
        }
       

        
        // The camera initialiser gets true when ParentObj ended up with no children, meaning an
        // empty scene, and false otherwise; EditProjectUI.is_ar chooses the AR initialiser or the
        // normal one.
        if (GameObject.Find("ParentObj").transform.childCount == 0)
        {
            if (!EditProjectUI.is_ar)
            {
                CameraInit.Instance.Init(true);
            }else if(EditProjectUI.is_ar)
            {
                ARCameraInit.Instance.Init(true);
            }
          
        }
        else
        {
            if (!EditProjectUI.is_ar)
            {
                CameraInit.Instance.Init(false);
            }
            else if (EditProjectUI.is_ar)
            {
                ARCameraInit.Instance.Init(false);
            }
        }

        // Update sees end_setting and resets the status to idel, ready for the next go.
        now_status = download_status.end_setting;
        loading_bar.transform.FindChild("ProgressBarUI_xml_loader/Text (1)").GetComponent<Text>().text = "完成创建";
        loading_bar.transform.FindChild("ProgressBarUI_xml_loader/BackSlider").GetComponent<Slider>().value = 1f;

        

        yield return 1;


        // After the memory clean-up the bar's tween plays backwards, and a second later the bar is
        // scaled to zero, which hides it until go or download_methd sets its scale back to one.
        ARVRMemeory.ClearMemory();
        loading_bar.transform.FindChild("ProgressBarUI_xml_loader").GetComponent<DG.Tweening.DOTweenAnimation>().DOPlayBackwards();
        yield return new WaitForSeconds(1f);
        loading_bar.transform.localScale = Vector3.zero;
        yield return new WaitForSeconds(1f);

        // The class is named only as a string, so it is resolved at run time from this assembly
        // and its static inactive method is called with no arguments.
        invoke_static("cyderel.xml_to_scene_op", "inactive", null);
    }

    //判断obj是否存盘，用在加载预制体后，需不需要添加needsave
    public bool is_needsave_obj(XmlNode xn)
    {
        // Checks only the direct node children, whatever short_xml says, and returns true at the
        // first whose first attribute contains needsave:true; with no such child the result is
        // false, and a child without attributes makes the index throw.
        XmlNodeList node = xn.SelectNodes("node");
        for (int i = 0; i < node.Count; i++)
        {
            if (node[i].Attributes[0].Value.Contains("needsave:true"))
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// 获取贴图列表
    /// </summary>
    /// <param name="dirPath"></param>
    public void get_image_list(string dirPath)
    {
        string[] files = System.IO.Directory.GetFiles(dirPath);
        foreach (var file in files)
        {
            if (System.IO.File.Exists(file))
            {
                if (System.IO.Path.GetExtension(file) == ".jpg" || System.IO.Path.GetExtension(file) == ".png")
                {
                    image_urls.Add("file://" + dirPath + System.IO.Path.GetFileName(file));
                }
            } 
        }
    }

    //创建2层元素
    private void subdo(GameObject obj, XmlNode node)
    {
        // Applies one XML element to obj and then walks the element's children. Elements whose
        // first attribute holds needsave:, uuid:, model:, synchro: or name: are metadata, which
        // the parent's loop below stores on the object through StartScript.insert_value, so they
        // are skipped here.
        if (node == null || node.Attributes == null) return;

        if (node.Attributes[0].Value.Contains("needsave:")) return;

        if (node.Attributes[0].Value.Contains("uuid:")) return;

        if (node.Attributes[0].Value.Contains("model:")) return;

        if (node.Attributes[0].Value.Contains("synchro:")) return;

        if (node.Attributes[0].Value.Contains("name:")) return;


        // In the long format, attributes 0 to 3 are the name, tag, layer and active flag. After
        // them, each component has an attribute named class0, class1 and so on, followed by that
        // component's values in a fixed order.
        if (obj != null)
        {
            if (!short_xml)
            {
                int cont = 0;
                obj.name = node.Attributes[0].Value;
                obj.tag = node.Attributes[1].Value;
                obj.layer = int.Parse(node.Attributes[2].Value);
                obj.SetActive(bool.Parse(node.Attributes[3].Value));
                // cont is the number of the next class attribute expected. Each case reads values
                // at fixed offsets after its class attribute and moves i past the ones it uses, so
                // the loop's own i++ lands on the next attribute; a class2 found before class1 is
                // not matched.
                for (int i = 0; i < node.Attributes.Count; i++)
                {
                    if (node.Attributes[i].Name == "class" + cont)
                    {
                        cont++;
                        switch (node.Attributes[i].Value)
                        {
                            // AudioSource: the values at offsets 3 to 7 set mute, spread, time,
                            // timeSamples and volume, and offsets 1 and 2 are skipped. The
                            // component must already be on obj.
                            case "UnityEngine.AudioSource":
                                obj.GetComponent<AudioSource>().mute = bool.Parse(node.Attributes[i + 3].Value);
                                obj.GetComponent<AudioSource>().spread = float.Parse(node.Attributes[i + 4].Value);
                                obj.GetComponent<AudioSource>().time = float.Parse(node.Attributes[i + 5].Value);
                                obj.GetComponent<AudioSource>().timeSamples = int.Parse(node.Attributes[i + 6].Value);
                                obj.GetComponent<AudioSource>().volume = float.Parse(node.Attributes[i + 7].Value);
                                i += 7;
                                break;
                            // MusicPlayer: offset 1 is passed to load, and playback starts only
                            // when offset 2 is exactly True.
                            case "MusicPlayer":
                                obj.GetComponent<MusicPlayer>().load(node.Attributes[i + 1].Value);
                                if (node.Attributes[i + 2].Value == "True")
                                {
                                    obj.GetComponent<MusicPlayer>().play();
                                    obj.GetComponent<MusicPlayer>().is_onplay = true;
                                }
                                else
                                {
                                    obj.GetComponent<MusicPlayer>().is_onplay = false;
                                }

                                i += 2;
                                break;
                            // VideoModel: the id, the shape and trigger enums, the loop flag and
                            // the related object id are set before SetVideo, and Load runs last
                            // with offset 2.
                            case "VideoModel":
                                obj.GetComponent<VideoModel>().id = node.Attributes[i + 1].Value;
                                obj.GetComponent<VideoModel>().shape = (VideoShapeType)int.Parse(node.Attributes[i + 3].Value);
                                obj.GetComponent<VideoModel>().isLoop = bool.Parse(node.Attributes[i + 4].Value);
                                obj.GetComponent<VideoModel>().trigger = (VideoTriggerType)int.Parse(node.Attributes[i + 5].Value);
                                obj.GetComponent<VideoModel>().relationObjectID = node.Attributes[i + 6].Value;
                                obj.GetComponent<VideoModel>().isOpen = false;
                                obj.GetComponent<VideoModel>().SetVideo();
                                obj.GetComponent<VideoModel>().Load(node.Attributes[i + 2].Value);
                                i += 7;
                                break;
                            // MCamera is added and linked to the cameras held by lightCamera.tc
                            // and lightCamera.fc; it uses no value attributes.
                            case "MCamera":
                                obj.AddComponent<MCamera>().m_Camera = lightCamera.tc.GetComponent<Camera>();
                                obj.GetComponent<MCamera>().f_Camera = lightCamera.fc.GetComponent<Camera>();
                                break;
                            // Transform: world position, local rotation as Euler angles and local
                            // scale, all parsed by str_to_v. An object whose tag contains Untagged
                            // keeps its transform, but its three values are still skipped.
                            case "UnityEngine.Transform":
                                if (node.Attributes[1].Value.Contains("Untagged"))
                                {
                                }
                                else
                                {
                                    obj.transform.position = str_to_v(node.Attributes[i + 1].Value);
                                    obj.transform.localRotation = Quaternion.Euler(str_to_v(node.Attributes[i + 2].Value));
                                    obj.transform.localScale = str_to_v(node.Attributes[i + 3].Value);
                                }
                                i += 3;

                                break;
                            // Light: added if missing, then nine values are set; the type and
                            // shadows enums are stored as integers and the color goes through
                            // str_to_rgb.
                            case "UnityEngine.Light":
                                if (obj.GetComponent<Light>() == null)
                                {
                                    obj.AddComponent<Light>();
                                }

                                obj.GetComponent<Light>().intensity = float.Parse(node.Attributes[i + 1].Value);
                                obj.GetComponent<Light>().type = (LightType)int.Parse(node.Attributes[i + 2].Value);
                                obj.GetComponent<Light>().enabled = bool.Parse(node.Attributes[i + 3].Value);
                                obj.GetComponent<Light>().bounceIntensity = float.Parse(node.Attributes[i + 4].Value);
                                obj.GetComponent<Light>().shadows = (LightShadows)int.Parse(node.Attributes[i + 5].Value);
                                obj.GetComponent<Light>().shadowStrength = float.Parse(node.Attributes[i + 6].Value);
                                obj.GetComponent<Light>().color = str_to_rgb(node.Attributes[i + 7].Value);
                                obj.GetComponent<Light>().range = float.Parse(node.Attributes[i + 8].Value);
                                obj.GetComponent<Light>().spotAngle = float.Parse(node.Attributes[i + 9].Value);
                                i += 9;
                                break;
                            // Camera: AddComponent is called without a check, eleven values are
                            // set, and an AudioListener and a GUILayer are added as well.
                            case "UnityEngine.Camera":
                                obj.AddComponent<Camera>().enabled = bool.Parse(node.Attributes[i + 1].Value);
                                obj.GetComponent<Camera>().cameraType = (CameraType)int.Parse(node.Attributes[i + 2].Value);
                                obj.GetComponent<Camera>().aspect = float.Parse(node.Attributes[i + 3].Value);
                                obj.GetComponent<Camera>().backgroundColor = str_to_rgb(node.Attributes[i + 4].Value);
                                obj.GetComponent<Camera>().clearFlags = (CameraClearFlags)int.Parse(node.Attributes[i + 5].Value);
                                obj.GetComponent<Camera>().farClipPlane = float.Parse(node.Attributes[i + 6].Value);
                                obj.GetComponent<Camera>().nearClipPlane = float.Parse(node.Attributes[i + 7].Value);
                                obj.GetComponent<Camera>().orthographic = bool.Parse(node.Attributes[i + 8].Value);
                                obj.GetComponent<Camera>().orthographicSize = float.Parse(node.Attributes[i + 9].Value);
                                obj.GetComponent<Camera>().useOcclusionCulling = bool.Parse(node.Attributes[i + 10].Value);
                                obj.GetComponent<Camera>().depth = float.Parse(node.Attributes[i + 11].Value);
                                obj.AddComponent<AudioListener>();
                                obj.AddComponent<GUILayer>();
                                i += 11;
                                break;
                            // BoxCollider: added if missing, then enabled, center, contactOffset,
                            // the trigger flag and size are set.
                            case "UnityEngine.BoxCollider":
                                if (obj.GetComponent<BoxCollider>() == null)
                                {
                                    obj.AddComponent<BoxCollider>().enabled = bool.Parse(node.Attributes[i + 1].Value);
                                }
                                else
                                {
                                    obj.GetComponent<BoxCollider>().enabled = bool.Parse(node.Attributes[i + 1].Value);
                                }
                                obj.GetComponent<BoxCollider>().center = str_to_v(node.Attributes[i + 2].Value);
                                obj.GetComponent<BoxCollider>().contactOffset = float.Parse(node.Attributes[i + 3].Value);
                                obj.GetComponent<BoxCollider>().isTrigger = bool.Parse(node.Attributes[i + 4].Value);
                                obj.GetComponent<BoxCollider>().size = str_to_v(node.Attributes[i + 5].Value);
                                i += 5;

                                // If the ParentObjcopy template named by this element's fifth
                                // attribute is an asset-bundle prefab, its box collider gets the
                                // same size and center, so later clones of that template start
                                // with them.
                                if(GameObject.Find("ParentObjcopy").transform.Find(node.Attributes[4].Value)!=null)
                                    if (GameObject.Find("ParentObjcopy").transform.Find(node.Attributes[4].Value).gameObject.name.Contains("_prefab.unity3d"))
                                    {

                                        if (GameObject.Find("ParentObjcopy").transform.Find(node.Attributes[4].Value).GetComponent<BoxCollider>() == null)
                                        {
                                            GameObject.Find("ParentObjcopy").transform.Find(node.Attributes[4].Value).gameObject.AddComponent<BoxCollider>().size = obj.GetComponent<BoxCollider>().size;
                                        }
                                        else
                                        { 
                                            GameObject.Find("ParentObjcopy").transform.Find(node.Attributes[4].Value).GetComponent<BoxCollider>().size = obj.GetComponent<BoxCollider>().size;
                                        }
                                        GameObject.Find("ParentObjcopy").transform.Find(node.Attributes[4].Value).GetComponent<BoxCollider>().center = obj.GetComponent<BoxCollider>().center;
                                    }
                                break;
                            // MeshCollider and CapsuleCollider use four values each: enabled, then
                            // convex for the mesh collider or center for the capsule, then
                            // contactOffset and the trigger flag.
                            case "UnityEngine.MeshCollider":
                                if (obj.GetComponent<MeshCollider>() == null)
                                {
                                    obj.AddComponent<MeshCollider>().enabled = bool.Parse(node.Attributes[i + 1].Value);

                                }
                                else
                                {
                                    obj.GetComponent<MeshCollider>().enabled = bool.Parse(node.Attributes[i + 1].Value);
                                }
                                obj.GetComponent<MeshCollider>().convex = bool.Parse(node.Attributes[i + 2].Value);
                                obj.GetComponent<MeshCollider>().contactOffset = float.Parse(node.Attributes[i + 3].Value);
                                obj.GetComponent<MeshCollider>().isTrigger = bool.Parse(node.Attributes[i + 4].Value);
                                i += 4;
                                break;
                            case "UnityEngine.CapsuleCollider":
                                if (obj.GetComponent<CapsuleCollider>() == null)
                                {
                                    obj.AddComponent<CapsuleCollider>().enabled = bool.Parse(node.Attributes[i + 1].Value);

                                }
                                else
                                {
                                    obj.GetComponent<CapsuleCollider>().enabled = bool.Parse(node.Attributes[i + 1].Value);
                                }
                                obj.GetComponent<CapsuleCollider>().center = str_to_v(node.Attributes[i + 2].Value);
                                obj.GetComponent<CapsuleCollider>().contactOffset = float.Parse(node.Attributes[i + 3].Value);
                                obj.GetComponent<CapsuleCollider>().isTrigger = bool.Parse(node.Attributes[i + 4].Value);
                                i += 4;
                                break;
                            // MeshRenderer: offset 1 is enabled and offset 2 the material count N,
                            // followed by six attributes per material from offset 3: emission
                            // color, specular color, glossiness, texture name, main color and a
                            // flag. Material j starts at i + 3 + 6j, so with N = 2 the second
                            // starts at i + 9 and i advances by 2 + 12 = 14.
                            case "UnityEngine.MeshRenderer":
                                if (obj.GetComponent<MeshRenderer>())
                                {
                                    obj.GetComponent<MeshRenderer>().enabled = bool.Parse(node.Attributes[i + 1].Value);
                                }
                                else
                                {
                                    obj.AddComponent<MeshRenderer>().enabled = bool.Parse(node.Attributes[i + 1].Value);
                                }
                                int sum_m = int.Parse(node.Attributes[i + 2].Value);
                                for (int j = 0; j < sum_m; j++)
                                {
                                    int n = 0;
                                    // N must not exceed the number of materials on the renderer,
                                    // or this index throws.
                                    Material m = obj.transform.GetComponent<MeshRenderer>().materials[j];
                                    //setemission

                                    
                                    m.SetColor("_EmissionColor", new Color(str_to_rgb(node.Attributes[i + 3 + j * 6 + n].Value).r, str_to_rgb(node.Attributes[i + 3 + j * 6 + n].Value).g, str_to_rgb(node.Attributes[i + 3 + j * 6 + n].Value).b)); ;
                                    // Emission keeps only the parsed RGB, with alpha 1 from the
                                    // three-argument Color constructor, and the _EMISSION keyword
                                    // is enabled whatever the color is.
                                    m.EnableKeyword("_EMISSION");
                                    n++;
                                    //setspec
                                    m.SetColor("_SpecColor", new Color(str_to_rgb(node.Attributes[i + 3 + j * 6 + n].Value).r, str_to_rgb(node.Attributes[i + 3 + j * 6 + n].Value).g, str_to_rgb(node.Attributes[i + 3 + j * 6 + n].Value).b));
                                    n++;
                                    //setneaa
                                    m.SetFloat("_Glossiness", float.Parse(node.Attributes[i + 3 + j * 6 + n].Value));
                                    n++;
                                    // A texture name ending in _textured refers to an image in the
                                    // Texture folder: the suffix is removed and the rest is
                                    // compared with the file URLs in textures. On a match the
                                    // texture is assigned, its path pair is registered with
                                    // NeedJson, and the texture is renamed to the suffixed name.
                                    if (node.Attributes[i + 3 + j * 6 + n].Value.Contains("_textured"))
                                    {
                                        for (int k = 0; k < textures.Count; k++)
                                        {
                                            if (textures[k].name == "file://" + StartScript.WindowsToIOS(all_Path) + "Texture\\" + node.Attributes[i + 3 + j * 6 + n].Value.Replace("_textured", string.Empty))
                                            {
                                                m.SetTexture("_MainTex", textures[k].td);
                                                NeedJson.Instance.SetPathList(
                                                    textures[k].name.Replace("file://" + StartScript.WindowsToIOS(all_Path), string.Empty),
                                                    textures[k].name.Replace("file://" + StartScript.WindowsToIOS(EditProjectUI.btn_path), string.Empty)
                                                );
                                                m.mainTexture.name = node.Attributes[i + 3 + j * 6 + n].Value;
                                            }
                                        }
                                    }
                                    n++;
                                    // _Color keeps the parsed alpha, which decides the
                                    // transparency switch below.
                                    m.SetColor("_Color", str_to_rgb(node.Attributes[i + 3 + j * 6 + n].Value));
                                    n++;
                                    if (node.Attributes[i + 3 + j * 6 + n].Value != "false")
                                    {
                                    }
                                    // An alpha below 1 switches the material to premultiplied
                                    // transparency: one and one-minus-source-alpha blending, no
                                    // depth writes, only the premultiply keyword enabled, and
                                    // render queue 3000, Unity's transparent queue.
                                    if (m.color.a < 1.0f)
                                    {
                                        m.SetFloat("_Mode", 3);
                                        m.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.One);
                                        m.SetInt("_DstBlend", (int)(UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha));
                                        m.SetInt("_ZWrite", 0);
                                        m.DisableKeyword("_ALPHATEST_ON");
                                        m.DisableKeyword("_ALPHABLEND_ON");
                                        m.EnableKeyword("_ALPHAPREMULTIPLY_ON");
                                        m.renderQueue = 3000;
                                    }
                                    //分配全局照明标志
                                    var shouldEmissionBeEnabled = m.GetColor("_EmissionColor").grayscale > (0.1f / 255.0f);
                                    var globalIlluminationFlags = m.globalIlluminationFlags;
                                    if ((globalIlluminationFlags & MaterialGlobalIlluminationFlags.AnyEmissive) != 0)
                                    {
                                        globalIlluminationFlags &= ~MaterialGlobalIlluminationFlags.EmissiveIsBlack;
                                        if (!shouldEmissionBeEnabled)
                                            globalIlluminationFlags |= MaterialGlobalIlluminationFlags.EmissiveIsBlack;
                                        m.globalIlluminationFlags = globalIlluminationFlags;
                                    }
                                }
                                // Skips the count and the six attributes of each material; the
                                // loop's i++ then moves past the last flag.
                                i += 2 + 6 * sum_m;
                                break;
                            // TextMesh: alignment, font size, anchor, font name, style, text and
                            // color are set. A dynamic OS font is created only when the current
                            // font is missing or has a different name.
                            case "UnityEngine.TextMesh":
                                if (obj.GetComponent<TextMesh>() == null)
                                {
                                    obj.AddComponent<TextMesh>().alignment = (TextAlignment)int.Parse(node.Attributes[i + 1].Value);

                                }
                                else
                                {
                                    obj.GetComponent<TextMesh>().alignment = (TextAlignment)int.Parse(node.Attributes[i + 1].Value);
                                }
                                obj.GetComponent<TextMesh>().fontSize = int.Parse(node.Attributes[i + 2].Value);
                                obj.GetComponent<TextMesh>().anchor = (TextAnchor)int.Parse(node.Attributes[i + 3].Value);
                                if (obj.GetComponent<TextMesh>().font == null || obj.GetComponent<TextMesh>().font.name != node.Attributes[i + 4].Value)
                                    obj.GetComponent<TextMesh>().font = Font.CreateDynamicFontFromOSFont(node.Attributes[i + 4].Value, obj.GetComponent<TextMesh>().fontSize);
                                obj.GetComponent<TextMesh>().fontStyle = (FontStyle)int.Parse(node.Attributes[i + 5].Value);
                                obj.GetComponent<TextMesh>().text = node.Attributes[i + 6].Value;
                                obj.GetComponent<TextMesh>().color = new Color(str_to_rgb(node.Attributes[i + 7].Value).r,
                                                                                str_to_rgb(node.Attributes[i + 7].Value).g,
                                                                                str_to_rgb(node.Attributes[i + 7].Value).b, str_to_rgb(node.Attributes[i + 7].Value).a);
                                i += 6;
                                break;
                        }
                    }
                }
            }
            // Lets go_sub's wait loops go on; this is reached for any non-metadata element with an
            // object, in the short format too.
            isBo = true;
        }
        // Child elements are handled recursively, read with the same noe or node choice as the top
        // level.
        XmlNodeList sceneList;
        if (short_xml)
        {
            sceneList = node.SelectNodes("noe");
        }
        else
        {
            sceneList = node.SelectNodes("node");
        }
        //初始化物体并赋新参数
        GameObject all_obj = null;


        // When obj carries a model field, meaning a child named model:something, plain child
        // elements are matched to obj's existing children by index; otherwise plain elements get a
        // null object, which skips their attribute step. In both branches, model elements are
        // cloned from ParentObjcopy and attached under obj through ParentObj.SetParent.
        if (obj && get_field_value(obj, "model") != string.Empty)
        {
            for (int m = 0; m < sceneList.Count; m++)
            {
                if (sceneList[m].Attributes[4].Name == "model")
                {
                    all_obj = (GameObject)Instantiate(GameObject.Find("ParentObjcopy").transform.FindChild(sceneList[m].Attributes[4].Value).gameObject);
                    loop_obj(all_obj,true);
                    // The clone records its template name from the fifth attribute, its sixth
                    // attribute as name, and needsave true through insert_value.
                    StartScript.insert_value(all_obj, "model", sceneList[m].Attributes[4].Value);
                    StartScript.insert_value(all_obj, "name", sceneList[m].Attributes[5].Value);
                    StartScript.insert_value(all_obj, "needsave", "true");
                    ParentObj.Instance.SetParent(obj, all_obj);
                }
                else
                {
                    // Metadata elements are stored on obj itself: needsave when one of the
                    // element's own child nodes carries needsave:true, otherwise the value after
                    // model:, uuid: or synchro:. For name:, the value is stored only if no child
                    // of obj already has a name containing name:, so a name set once is not added
                    // again.
                    if (is_needsave_obj(sceneList[m]))
                        StartScript.insert_value(obj, "needsave", "true");
                    else if (sceneList[m].Attributes[0].Value.Contains("model:"))
                        StartScript.insert_value(obj, "model", sceneList[m].Attributes[0].Value.Replace("model:", string.Empty));
                    else if (sceneList[m].Attributes[0].Value.Contains("uuid:"))
                    {
                        StartScript.insert_value(obj, "uuid", sceneList[m].Attributes[0].Value.Replace("uuid:", string.Empty));
                    }
                    else if (sceneList[m].Attributes[0].Value.Contains("synchro:"))
                        StartScript.insert_value(obj, "synchro", sceneList[m].Attributes[0].Value.Replace("synchro:", string.Empty));
                    else if (sceneList[m].Attributes[0].Value.Contains("name:"))
                    {
                        // 再次宇航骑士消失Bug，设置name 为 「name:」
                        bool isNamed = false;
                        foreach (Transform tra in obj.transform)
                        {
                            if (tra.name.Contains("name:"))
                            {
                                isNamed = true;
                                break;
                            }
                        }
                        if (!isNamed) { 
                            StartScript.insert_value(obj, "name", sceneList[m].Attributes[0].Value.Replace("name:", string.Empty));
                        }
                        
                    }
                    else
                        all_obj = obj.transform.GetChild(m).gameObject;
                }

                // Plain elements are applied to the child of obj at the same index m, so obj's
                // children must be in the XML order.
                subdo(all_obj, sceneList[m]);
            }
        }
        else
        {
            for (int m = 0; m < sceneList.Count; m++)
            {
                if (sceneList[m].Attributes[4].Name == "model")
                {
                    all_obj = (GameObject)Instantiate(GameObject.Find("ParentObjcopy").transform.FindChild(sceneList[m].Attributes[4].Value).gameObject);
                    // Here the clone is parented to obj directly and loop_obj runs after the
                    // metadata is written; the rest matches the branch above.
                    all_obj.transform.parent = obj.transform;
                    StartScript.insert_value(all_obj, "model", sceneList[m].Attributes[4].Value);
                    StartScript.insert_value(all_obj, "name", sceneList[m].Attributes[5].Value);
                    StartScript.insert_value(all_obj, "needsave", "true");
                    loop_obj(all_obj, true);
                    ParentObj.Instance.SetParent(obj, all_obj);
                }
                else
                {
                    if (is_needsave_obj(sceneList[m]))
                        StartScript.insert_value(obj, "needsave", "true");
                    else if (sceneList[m].Attributes[0].Value.Contains("model:"))
                        StartScript.insert_value(obj, "model", sceneList[m].Attributes[0].Value.Replace("model:", string.Empty));
                    else if (sceneList[m].Attributes[0].Value.Contains("uuid:"))
                    {
                        StartScript.insert_value(obj, "uuid", sceneList[m].Attributes[0].Value.Replace("uuid:", string.Empty));
                    }else if (sceneList[m].Attributes[0].Value.Contains("synchro:"))
                        StartScript.insert_value(obj, "synchro", sceneList[m].Attributes[0].Value.Replace("synchro:", string.Empty));
                    else if (sceneList[m].Attributes[0].Value.Contains("name:"))
                    {
                        // 再次宇航骑士消失Bug，设置name 为 「name:」
                        bool isNamed = false;
                        foreach (Transform tra in obj.transform)
                        {
                            if (tra.name.Contains("name:"))
                            {
                                isNamed = true;
                                break;
                            }
                        }
                        if (!isNamed) { 
                            StartScript.insert_value(obj, "name", sceneList[m].Attributes[0].Value.Replace("name:", string.Empty));
                        }
                        
                    }else
                    all_obj = null;
                }

                // A null all_obj makes the nested call skip its attribute step, and with no object
                // to read a model field from, it uses this same branch for its own children.
                subdo(all_obj, sceneList[m]);
            }
        }
    }


    /// <summary>
    /// 下载列表
    /// </summary>
    /// <returns></returns>
    public IEnumerator download_methd()
    {
        // Download phase, run only on the first go; done counts finished image requests, failed
        // ones included.
        int done = 0;

        loading_bar.transform.localScale = Vector3.one;
        loading_bar.transform.FindChild("ProgressBarUI_xml_loader/Text (1)").GetComponent<Text>().text = "正在处理";
        loading_bar.transform.FindChild("ProgressBarUI_xml_loader").GetComponent<DG.Tweening.DOTweenAnimation>().DOPlayForward();
        // Shows the bar, plays its tween forward and waits one second before any loading starts.
        yield return new WaitForSeconds(1f);


        // Images load one after another, each request awaited before the next begins; failed loads
        // are logged and left out of textures, so materials that name them keep their current
        // texture.
        for (int i = 0; i < image_urls.Count; i++)
        {
            WWW www = new WWW(image_urls[i]);
            yield return www;
            if (www.error == null)
            {
                done++;
                textures.Add(new texture_struct(image_urls[i], www.texture));
            }
            else
            {
                done++;
                Debug.Log(www.error);
            }
        }
        loading_bar.transform.FindChild("ProgressBarUI_xml_loader/Text (1)").GetComponent<Text>().text = "正在加载图片资源";
        loading_bar.transform.FindChild("ProgressBarUI_xml_loader/BackSlider").GetComponent<Slider>().value = 0;

        yield return 1;

        while (done != image_urls.Count)
        {
            yield return new WaitForFixedUpdate();
        }

        loading_bar.transform.FindChild("ProgressBarUI_xml_loader/Text (1)").GetComponent<Text>().text = "正在解析XML";
        loading_bar.transform.FindChild("ProgressBarUI_xml_loader/BackSlider").GetComponent<Slider>().value = 0.1f;


        yield return 1;


        //获取xml数据，开始解析加载
        XmlDocument xmlDocument = new XmlDocument();
        xmlDocument.XmlResolver = null;
        xmlDocument.Load(path);

        // Each modellist element names one model file in its first attribute. The .obj entries are
        // counted first, with one frame yielded per match.
        XmlNodeList xnl = xmlDocument.SelectNodes("root/modellist");

        int counts = 0;
        for (int i = 0; i < xnl.Count; i++)
        {
            if (xnl[i].Attributes[0].Value.Contains(".obj"))
            {
                counts++;
                yield return 1;
            }
        }


        download_list_count = counts;
       

        // Asset bundle and particle models (the entries that are not .obj) are loaded in the loop
        // below too.
        if (download_list_count > 0 || xnl.Count > counts)
        {
            // begindownload marks that templates are being created; Update takes no action in this
            // state.
            now_status = download_status.begindownload;

        }
        else
        {
            // With no model entries, on_download and a count of zero let the next Update start
            // go_sub right away.
            now_status = download_status.on_download;
            yield break;
        }

        int i1;
        for (i1 = 0; i1 < xnl.Count; i1++)
        {
            if (xnl[i1].Attributes[0].Value.Contains(".obj"))
            {
                // A template is looked up by the exact entry name under ParentObjcopy; if one
                // exists it is reused and no longer counted as pending.
                if (GameObject.Find("ParentObjcopy").transform.FindChild(xnl[i1].Attributes[0].Value))
                {
                    download_list_count--;
                }
                else
                {
                    GameObject model_obj;
                    //如果不存在
                    model_obj = new GameObject();
                    model_obj.transform.SetParent(GameObject.Find("ParentObjcopy").transform);
                    model_obj.name = xnl[i1].Attributes[0].Value;

                    // For a missing .obj template, an empty object named after the entry is added
                    // under ParentObjcopy with an OBJ loader, so entry desk.obj loads all_Path +
                    // Model/desk/desk.obj. download_list_count is not lowered here, and the build
                    // waits until the count drops to zero or below.
                    model_obj.AddComponent<OBJ>().objPath = all_Path + "Model/" + xnl[i1].Attributes[0].Value.Replace(".obj", string.Empty) + "/" + xnl[i1].Attributes[0].Value;
                    model_obj.GetComponent<OBJ>().usemultobj = true;
                    model_obj.GetComponent<OBJ>().go_load();
                    yield return model_obj;
                }
            }
            else
            {
                // IndexOf above 0 needs .unity3d after at least one character. Asset-bundle
                // prefabs are looked for in the ABModel folder first and particles in the Particle
                // folder second; if neither folder exists the entry is passed over.
                if (xnl[i1].Attributes[0].Value.IndexOf(".unity3d") > 0)
                {
                    string filepath = StartScript.WindowsToIOS(all_Path);
                    if (Directory.Exists(filepath + "ABModel\\" + xnl[i1].Attributes[0].Value.Replace("_prefab.unity3d", string.Empty)))
                    {
                        if (xnl[i1].Attributes[0].Value.Contains("_prefab.unity3d"))
                        {
                            // For entry chair_prefab.unity3d the bundle is read from the root plus
                            // ABModel\chair\chair_prefab.unity3d and the asset named chair is
                            // instantiated; Unload(false) frees the bundle but keeps the loaded
                            // asset and the new instance.
                            WWW www = new WWW("file://" + filepath + "ABModel\\" + xnl[i1].Attributes[0].Value.Replace("_prefab.unity3d", string.Empty) + "\\" + xnl[i1].Attributes[0].Value);
                            yield return www;
                            GameObject model_obj;
                            model_obj = Instantiate(www.assetBundle.LoadAsset(xnl[i1].Attributes[0].Value.Replace("_prefab.unity3d", string.Empty))) as GameObject;
                            www.assetBundle.Unload(false);
                            www.Dispose();

                            model_obj.transform.parent = GameObject.Find("ParentObjcopy").transform;
                            model_obj.name = xnl[i1].Attributes[0].Value;
                            model_obj.tag = "Fbx";
                            model_obj.layer = 8;
                            // The template is tagged Fbx, put on layer 8 and scaled to zero so it
                            // does not show in the scene.
                            model_obj.transform.localScale = Vector3.zero;
                            model_obj.AddComponent<fbxObj>().path = filepath + "ABModel\\" + xnl[i1].Attributes[0].Value.Replace("_prefab.unity3d", string.Empty) + "\\" + xnl[i1].Attributes[0].Value;
                            // The product id is the first item of NeedJson's list for the bundle's
                            // base name, so that list must have at least one item.
                            model_obj.GetComponent<fbxObj>().productId = NeedJson.Instance.GetNoisyPathList(xnl[i1].Attributes[0].Value.Replace("_prefab.unity3d", string.Empty))[0];
                            yield return model_obj;
                        }
                    }
                    else if (Directory.Exists(filepath + @"Particle\" + xnl[i1].Attributes[0].Value.Replace("_particle.unity3d", string.Empty)) || Directory.Exists(filepath + @"Particle\" + xnl[i1].Attributes[0].Value.Replace("_prefab.unity3d", string.Empty)))
                    {
                        // A particle folder is accepted under either the _particle or the _prefab
                        // base name, and the bundle is loaded the same way as above.
                        GameObject model_obj = null;
                        if (xnl[i1].Attributes[0].Value.Contains("_particle.unity3d"))
                        {
                            WWW www = new WWW("file://" + filepath + @"Particle\" + xnl[i1].Attributes[0].Value.Replace("_particle.unity3d", string.Empty) + "\\" + xnl[i1].Attributes[0].Value);
                            yield return www;
                            model_obj = Instantiate(www.assetBundle.LoadAsset(xnl[i1].Attributes[0].Value.Replace("_particle.unity3d", string.Empty))) as GameObject;
                            www.assetBundle.Unload(false);
                            www.Dispose();
                        }else if (xnl[i1].Attributes[0].Value.Contains("_prefab.unity3d"))
                        {
                            WWW www = new WWW("file://" + filepath + @"Particle\" + xnl[i1].Attributes[0].Value.Replace("_prefab.unity3d", string.Empty) + "\\" + xnl[i1].Attributes[0].Value);
                            yield return www;
                            model_obj = Instantiate(www.assetBundle.LoadAsset(xnl[i1].Attributes[0].Value.Replace("_prefab.unity3d", string.Empty))) as GameObject;
                            www.assetBundle.Unload(false);
                            www.Dispose();
                        }


                        model_obj.transform.parent = GameObject.Find("ParentObjcopy").transform;
                        // Each particle template gets the particle/particle Resources prefab as a
                        // child at its origin, flattened on z to 0.01, and is stored inactive with
                        // the tag particle.
                        GameObject goObj = Instantiate(Resources.Load<GameObject>("particle/particle"));
                        goObj.transform.parent = model_obj.transform;
                        goObj.transform.localPosition = Vector3.zero;
                        goObj.transform.localScale = new Vector3(1, 1, 0.01f);
                        model_obj.name = xnl[i1].Attributes[0].Value;
                        model_obj.tag = "particle";
                        model_obj.layer = 8;
                        model_obj.SetActive(false);
                        yield return model_obj;
                    }

                }
                else
                {
                    if (xnl[i1].Attributes[0].Value.Contains(".txt"))
                    {
                        continue;
                    }
                }
            }
        }
        if (i1 >= xnl.Count)
        {
            // After every entry has been walked the status moves to on_download, and Update still
            // waits for download_list_count to be zero or less.
            now_status = download_status.on_download;
        }
    }

    /// <summary>
    /// Phases in order: idel, begindownload while templates are created, on_download while models
    /// are pending, end_download once Update starts the build, begin_setting during go_sub, and
    /// end_setting when it is done, which Update turns back into idel.
    /// </summary>
    public enum download_status
    {
        idel,
        begindownload,
        on_download,
        end_download,
        begin_setting,
        end_setting
    }


    /// <summary>
    /// Plays the tween on the object named xml_to_scene forward, sets its bar text and waits one
    /// second.
    /// </summary>
    public IEnumerator show()
    {
        GameObject.Find("xml_to_scene").GetComponent<DG.Tweening.DOTweenAnimation>().DOPlayForward();
        GameObject.Find("xml_to_scene").transform.FindChild("ProgressBarUI_xml_loader/Text").GetComponent<Text>().text = "正在加载...";
        yield return new WaitForSeconds(1f);
    }

    /// <summary>
    /// Waits a second, sets the finished text and plays the xml_to_scene tween backwards, then
    /// after further waits calls the same inactive method as go_sub.
    /// </summary>
    public IEnumerator hide()
    {
        yield return new WaitForSeconds(1f);
        GameObject.Find("xml_to_scene").transform.FindChild("ProgressBarUI_xml_loader/Text").GetComponent<Text>().text = "加载完成...";
        GameObject.Find("xml_to_scene").GetComponent<DG.Tweening.DOTweenAnimation>().DOPlayBackwards();
        yield return new WaitForSeconds(1f);
        loading_bar.transform.localScale = Vector3.one;
        yield return new WaitForSeconds(1f);

        invoke_static("cyderel.xml_to_scene_op", "inactive", null);
    }

    /// <summary>
    /// When on_download has no pending models, the status moves to end_download before go_sub
    /// starts, so the coroutine starts only once per load; end_setting is turned back into idel.
    /// </summary>
    private void Update()
    {
        if (now_status == download_status.on_download && download_list_count <= 0)
        {
            now_status = download_status.end_download;

            StartCoroutine(go_sub());

        }
        if (now_status == download_status.end_setting)
        {
            now_status = download_status.idel;
        }

        
    }


    /// <summary>
    /// 重新刷新场景
    /// </summary>
    public void SetDownload()
    {
        // Clears the previous scene for a rebuild. Destroy is deferred to the end of the frame, so
        // the children are removed after this call returns.
        foreach (Transform tr in parentObj.transform)
        {
            Destroy(tr.gameObject);
        }
        // rotateCenter objects are removed by a coroutine, one per frame.
        StartCoroutine(DestroyIE());
        // 停止计时器
        TimerController.StopAllTimers();
        // 销毁层级面板

        foreach (HierarchyUI.OnObj onObj in HierarchyUI.Instance.onObjList)
        {
            foreach (GameObject button in onObj.ButList)
            {
                Destroy(button);
            }
            Destroy(onObj.GridObj);
            Destroy(onObj.PareObj);
        }
        // The list is emptied after each entry's buttons, grid and parent objects have been queued
        // for destruction.
        HierarchyUI.Instance.onObjList.Clear();

        // The templates under ParentObjcopy stay, so on_download with zero pending models makes
        // the next Update start go_sub without downloading again.
        now_status = download_status.on_download;
        download_list_count = 0;
    }

    private IEnumerator DestroyIE() {
        // GameObject.Find returns the first active match and Destroy takes effect only at the end
        // of the frame, so yielding after each Destroy lets that object go before the next lookup;
        // without the yield, Find would keep returning the same object.
        while (null != GameObject.Find("rotateCenter"))
        {
            Destroy(GameObject.Find("rotateCenter").gameObject);
            yield return 1;
        }
        
        yield return 1;
    }

}
