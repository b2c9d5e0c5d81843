/*
 * Reads a settings text file from the data folder on Awake and places viveObj from its position
 * and rotation values. It then starts a coroutine that adds a directional light, loads two asset
 * bundles from StreamingAssets and instantiates two progress bar prefabs. The coroutine also
 * stores the loader asset in the static obj and points xml_to_scene_op and EditProjectUI at the
 * data folder before activating the loader by type and method name. Start separately shows or
 * hides the weather objects depending on whether a weather data file exists.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System.Text;
using System;

public class Vive_VR : MonoBehaviour {

    public GameObject viveObj;

    public GameObject weatherObj;
    public GameObject weather_Obj;

    private string xml_name = string.Empty;
    /// <summary>
    /// Assigned only at the end of GetXMLObjIE, so it stays null until both bundles have loaded.
    /// </summary>
    public static UnityEngine.Object obj;

    // Use this for initialization
    void Awake()
    {
        if (File.Exists(Application.dataPath + "/Vive.txt"))
        {
            try
            {
                string[] arr = File.ReadAllLines(Application.dataPath + "/Vive.txt", Encoding.UTF8);

                xml_name = arr[0];
                StartCoroutine(GetXMLObjIE());

                // Offsets are added to a base of 90 and -180, so values 10 and 20 give the angles
                // (100, -160, 0).
                viveObj.transform.localEulerAngles = new Vector3(90 + float.Parse(arr[4]), -180 + float.Parse(arr[5]), 0);
                viveObj.transform.localPosition = new Vector3(float.Parse(arr[1]), float.Parse(arr[2]), float.Parse(arr[3]));

                viveObj.transform.localScale = Vector3.one;
            }
            catch
            {
                Debug.Log("失败");
            }
           
        }
    }
    IEnumerator GetXMLObjIE()
    {
        GameObject gaObj = new GameObject();
        gaObj.name = "NewLight";

        Light li = gaObj.AddComponent<Light>();
        li.type = LightType.Directional;

        gaObj.transform.localEulerAngles = new Vector3(50.936f, 0f, 0f);
        gaObj.transform.localPosition = new Vector3(0f, 100f, 0f);

        gaObj.GetComponent<Light>().intensity = 1.1f;
        WWW www = new WWW("file://" + Application.streamingAssetsPath + "/xml_to_scenea_prefab.unity3d");
        yield return www;

        WWW www_bar = new WWW("file://" + Application.streamingAssetsPath + "/progressbar_prefab.unity3d");
        yield return www_bar;

        GameObject go = Instantiate(www_bar.assetBundle.LoadAsset("ProgressBarUI_xml_loader")) as GameObject;
        go.name = "ProgressBarUI_xml_loader";
        yield return go;


        GameObject go1 = Instantiate(www_bar.assetBundle.LoadAsset("ProgressBarUI_obj")) as GameObject;
        go1.name = "ProgressBarUI_obj";
      
        yield return go1;

        obj = www.assetBundle.LoadAsset("xml_to_scenea");

        // These paths must be set before active is invoked by name on the next lines, since the
        // loader reads them from static fields.
        cyderel.xml_to_scene_op.path = Application.dataPath + "/" + xml_name;
        cyderel.xml_to_scene_op.all_path = Application.dataPath + "/";
        // 播放器里工程文件就在 dataPath 下（贴图、音频按 btn_path 记录和查找）
        EditProjectUI.btn_path = Application.dataPath + "/";

		xml_to_scene.invoke_static("cyderel.xml_to_scene_op","active",null);
    }



    // Use this for initialization
    void Start()
    {
        
        if (File.Exists(Application.dataPath + "/Data/WeatherData.txt"))
        {
            weatherObj.SetActive(true);
        }
        else
        {
            weather_Obj.SetActive(false);
        }
    }

        // Update is called once per frame
        void Update () {

    

    }

}
