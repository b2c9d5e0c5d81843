/*
 * Publishes an AR project to a server. Start derives the marker image and zip paths from the
 * current project folder, queues both files for deletion and starts a chain of coroutines.
 * go_delete posts a delete request for the project name and afterwards starts GetWWWIE, which zips
 * the project folder, reads the image and the zip, and posts them with user and project fields.
 * After a successful upload it polls GetDonelist every seven seconds until is_done becomes 1;
 * completion shows a QR panel and deactivates the operator. The shared url field is set by each
 * coroutine before it builds its request, and go() recomputes station_id each time.
 */
using UnityEngine;
using System.Collections;
using LitJson;
using UnityEngine.UI;
using System.Threading;
using System.IO;
using DG.Tweening;
using UnityEngine.Events;

public class ar_post : MonoBehaviour {

    /// <summary>
    /// Each request appends the token directly after one of these URLs, as in url + tokenStr.
    /// </summary>
    string arpublishUrl = EditProjectUI.url_root + "/arvr-web" + GetTable.GetGame("arpublishUrl");
    string arget_Url_2d = EditProjectUI.url_root + "/arvr-web" + GetTable.GetGame("arget_Url_2d");
    string arget_Url_resources = EditProjectUI.url_root + "/arvr-web" + GetTable.GetGame("arget_Url_2d");
    string ardelete = EditProjectUI.url_root + "/arvr-web" + GetTable.GetGame("ardelete");
    string tokenUrl = EditProjectUI.url_root + GetTable.GetGame("tokenUrl");
    public string station_id;

    private string tokenStr;
    string path = string.Empty;
    string url = string.Empty;
    private Thread my_th;

    /// <summary>
    /// Stays -1 while publishing is unfinished; GetDonelist sets it to 1 once the server reports
    /// the first data entry as done, which ends the polling loop in GetWWWIE.
    /// </summary>
    public int is_done = -1;

    public Material image;
    public GameObject ui_bar;
    public GameObject gameObj;
    Button colseButton;
    Button retryButton;

    string imageUUID = string.Empty;
    string imageName = string.Empty;
    string identifyPath = string.Empty;
    string zipPath = string.Empty;
    string zipDriPath;
    string textureName;
    string[] textureNameList;
    /// <summary>
    /// Counts 7-second polls; reset to 0 on a successful upload and on retry, and from 20 polls
    /// (about 140 seconds) on, the retry/close panel is shown.
    /// </summary>
    int sum = 0;








	// Use this for initialization
	void Start () {

        ui_bar =this.gameObject;
		imageUUID = ARCameraInit.Instance.imageNameUUID;
        imageName = ARCameraInit.Instance.imageName;
        identifyPath = "file://" + StartScript.WindowsToIOS(EditProjectUI.btn_path)+ imageName;
        textureNameList = identifyPath.Split('\\');
        // The text after the last backslash; if the path has no backslash, this is the whole file
        // URL.
        textureName = textureNameList[textureNameList.Length - 1];
        zipPath = EditProjectUI.btn_path + imageUUID + ".zip";
        // The whole project folder in backslash form, used as the source directory for the zip.
        zipDriPath = EditProjectUI.btn_path.Replace("/", "\\");
        
        //把识别图和压缩包加入删除队列 保证在此过程中出现的异常退出或崩溃 也能保证其执行
        NeedJson.Instance.AddDestroy((StartScript.WindowsToIOS(EditProjectUI.btn_path)+imageName).Replace("\\\\", "\\") ,zipPath);

        go_id();
        colseButton = gameObj.transform.Find("ColseButton").GetComponent<Button>();
        retryButton = gameObj.transform.Find("RetryButton").GetComponent<Button>();
        // Close runs the queued deletions and then deactivates the operator by name, the same exit
        // used when publishing finishes or the status request fails.
        colseButton.onClick.AddListener(delegate ()
        {
            NeedJson.Instance.GetDestroyData();
            xml_to_scene.invoke_static("cyderel.ar_post_op", "inactive", null);
        });

        // Retry hides the panel, resets the poll counter and stops every coroutine on this
        // component, including a running poll loop, before starting again from the delete step.
        retryButton.onClick.AddListener(delegate ()
        {
            gameObj.SetActive(false);
            sum = 0;
            StopAllCoroutines();
            go_id3();
        });

    }

    public void go_id()
    {
        go_id3();
    }
    public void go_id2()
    {
        StartCoroutine(GetDonelist());
    }

    public void go_id3()
    {
        StartCoroutine(go_delete());
    }

    /// <summary>
    /// Callers pass null; both parameters are overwritten with the bytes read from the image and
    /// zip files.
    /// </summary>
    IEnumerator GetWWWIE(byte[] images, byte[] zips)
    {
        is_done = -1;
        url = arpublishUrl;
        ui_bar.transform.localScale = Vector3.one;

        ui_bar.transform.FindChild("ProgressBarUI_ar2/BackSlider").GetComponent<Slider>().value = 0.0f;
        ui_bar.transform.FindChild("ProgressBarUI_ar2/Text (1)").GetComponent<Text>().text = "正在发布中...";
        ui_bar.GetComponent<DOTweenAnimation>().DOPlayForward();

        yield return new WaitForSeconds(3);

        yield return 1;
        // Refreshes station_id from the project folder before it is used in the form fields.
        go();
        yield return 1;
        //获取识别图
        WWW imageWWW = new WWW(identifyPath);
        yield return imageWWW;
        ui_bar.transform.FindChild("ProgressBarUI_ar2/Text (1)").GetComponent<Text>().text = "正在读图...";
        ui_bar.transform.FindChild("ProgressBarUI_ar2/BackSlider").GetComponent<Slider>().value = 0.2f;
        yield return 1;
        images = imageWWW.bytes;

        zipclass zc = new zipclass(1024*2, 9);
        ui_bar.transform.FindChild("ProgressBarUI_ar2/Text (1)").GetComponent<Text>().text = "正在压缩资源";
        ui_bar.transform.FindChild("ProgressBarUI_ar2/BackSlider").GetComponent<Slider>().value = 0.3f;

        yield return 1;
        // The zipper is given backslash paths; the loop then waits one frame at a time while the
        // archive file is still absent.
        zipPath = zipPath.Replace("/", "\\");
        zc.ZipDerctory(zipDriPath,zipPath);
        Debug.Log("zipPath = " + zipPath);
        while (!File.Exists(zipPath))
        {
            yield return 1;
        }
        WWW zipWWW = new WWW("file://" + zipPath);
        yield return zipWWW;
        Debug.Log(zipWWW.error);
        zips = zipWWW.bytes;
        ui_bar.transform.FindChild("ProgressBarUI_ar2/Text (1)").GetComponent<Text>().text = "正在读取资源";
        ui_bar.transform.FindChild("ProgressBarUI_ar2/BackSlider").GetComponent<Slider>().value = 0.4f;
        yield return 1;
        // GetToken returns the string directly, so this yield only delays by one frame.
        yield return tokenStr = Token.Instance.GetToken();
        WWWForm wwwForm = new WWWForm();
        wwwForm.AddField("userId", LoginAccountUI.userId);
        wwwForm.AddField("proName", station_id);
        wwwForm.AddField("imageName", ARCameraInit.Instance.objUUID);
        wwwForm.AddBinaryData("imageData", images, imageName, "multipart/form-data"); //识别图
        wwwForm.AddField("contentType", "contentType");
        wwwForm.AddField("contentName", "contentName");

        wwwForm.AddBinaryData("contentData", zips, imageUUID + ".zip", "multipart/form-data");
        wwwForm.AddField("sceneXml", "<xml/><xml>");

        wwwForm.AddField("des", "des");
        wwwForm.AddField("type", "1");
        Debug.Log("识别图名字imageName = " + imageName);
        Debug.Log("压缩包名字imageUUID = " + imageUUID);

       
        // The QR payload repeats the publish URL with token, user id and project name, and is
        // encoded with ToUrlEncode before it is sent as a form field.
        string userUrl = EditProjectUI.url_root + "/arvr-web/qrcode?width=400&height=400&url=" + url + tokenStr +"&userId=" + LoginAccountUI.userId +"&proName=" + station_id;
        
        userUrl = StartScript.ToUrlEncode(userUrl);
        wwwForm.AddField("qrImage", userUrl);

        ui_bar.transform.FindChild("ProgressBarUI_ar2/Text (1)").GetComponent<Text>().text = "正在上传数据";
        ui_bar.transform.FindChild("ProgressBarUI_ar2/BackSlider").GetComponent<Slider>().value = 0.4f;
        yield return 1;

        WWW www = new WWW(url + tokenStr, wwwForm);
        yield return www;
        // A transport error or a success value of false shows the retry/close panel; success true
        // enters polling.
        if (www.error == null)
        {
            JsonData ret = JsonMapper.ToObject(www.text);
            if (bool.Parse(ret["success"].ToString()))
            {
                sum = 0;
                // Each pass starts a new GetDonelist without waiting for it and then waits seven
                // seconds; the loop exits only when a check sets is_done to 1, so the panel shown
                // after 20 passes does not stop polling.
                while (is_done == -1)
                {
                    StartCoroutine(GetDonelist());
                    yield return new WaitForSeconds(7);
                    sum++;
                    if (sum >= 20)
                    {
                        Debug.Log(1);

                        gameObj.SetActive(true);
                    }
                }

            }
            else if (!bool.Parse(ret["success"].ToString()))
            {
                Debug.Log(www.text);
                gameObj.SetActive(true);
            }
        }
        else
        {
            gameObj.SetActive(true);

            Debug.Log(www.error);
        }

    }
    IEnumerator GetDonelist()
    {
        url = arget_Url_resources;
        go();
        yield return tokenStr = Token.Instance.GetToken();
        ui_bar.transform.FindChild("ProgressBarUI_ar2/Text (1)").GetComponent<Text>().text = "获取处理数据";
        ui_bar.transform.FindChild("ProgressBarUI_ar2/BackSlider").GetComponent<Slider>().value = 0.6f;
        yield return 1;

        string url_tem = url + tokenStr + "&userId=" + LoginAccountUI.userId + "&proName=" + station_id;
        WWW www = new WWW(url_tem);
        yield return www;
        if (www.error == null)
        {
            
            // A response that does not contain the text true counts as not done; otherwise it is
            // parsed and the first data entry's isdone is compared with the string 1.
            if (www.text.Contains("true") == false)
            {
                is_done = -1;
            }
            else
            {
                 
                JsonData ret = JsonMapper.ToObject(www.text);
                // Several polls can be in flight, and the is_done == -1 test keeps a later poll
                // from repeating the completion steps after an earlier one has set it to 1.
                if (is_done == -1 && ret["data"].IsArray && ret["data"].Count > 0 && ret["data"][0]["isdone"].ToString() == "1")
				{
					is_done = 1;


					GameObject uiObj=null;
                    // Reuses an existing ar2UI object if one is found; otherwise it is created
                    // through AssetBundleManager and its RectTransform is stretched to fill its
                    // parent.
                    if (GameObject.Find("ar2UI"))
                    {
                        uiObj = GameObject.Find("ar2UI").gameObject;
                    }
                    else
					{
						uiObj = AssetBundleManager.Instance.GetName("ar2UI");

                        RectTransform rect = uiObj.transform.GetComponent<RectTransform>();
                        rect.offsetMax = new Vector2(0, 0);
                        rect.offsetMin = new Vector2(0, 0);
                        rect.anchorMin = new Vector2(0, 0);
                        rect.anchorMax = new Vector2(1, 1);
                        rect.sizeDelta = new Vector2(0, 0);
                    }

                    
                    

                    // An index equal to the Canvas child count moves the panel to the last
                    // position, so it draws above its siblings.
                    uiObj.transform.SetSiblingIndex(GameObject.Find("Canvas").transform.childCount);
                    // The panel receives the status URL, token included.
                    uiObj.GetComponent<ARmyqr>().show(url_tem);
					uiObj.GetComponent<DOTweenAnimation>().DOPlayForward();
                    ui_bar.transform.FindChild("ProgressBarUI_ar2/Text (1)").GetComponent<Text>().text = "完成";
					ui_bar.transform.FindChild("ProgressBarUI_ar2/BackSlider").GetComponent<Slider>().value = 1f;
					ui_bar.transform.localScale = Vector3.zero;
					uiObj.GetComponent<DOTweenAnimation>().DOPlayForward();
					yield return new WaitForSeconds(2);
					NeedJson.Instance.GetDestroyData();
					xml_to_scene.invoke_static("cyderel.ar_post_op", "inactive", null);
				}
			}
        }
        else
        {
            // On a failed status request, a line with the day of the month, the error, the
            // response text and the URL is appended to error.txt in the project folder, which is
            // created first if missing; the bar then tweens back and the operator closes after the
            // queued deletions.
            if (!File.Exists(EditProjectUI.btn_path + "error.txt"))
            {
                File.CreateText(EditProjectUI.btn_path + "error.txt").Close();
            }
            StreamWriter stream = File.AppendText(EditProjectUI.btn_path + "error.txt");
            stream.WriteLine("时间 = " + System.DateTime.Now.Day.ToString() + "   " + www.error + " " + www.text + " " + url);
            stream.Close();
            yield return new WaitForSeconds(1);

            ui_bar.transform.FindChild("ProgressBarUI_ar2/Text (1)").GetComponent<Text>().text = "获取失败请重试！";
            ui_bar.GetComponent<DOTweenAnimation>().DOPlayBackwards();
            yield return new WaitForSeconds(2);
            NeedJson.Instance.GetDestroyData();
            xml_to_scene.invoke_static("cyderel.ar_post_op", "inactive", null);


        }
    }
    /// <summary>
    /// The delete result is only logged: whether the request succeeds or fails, the publish
    /// coroutine is started afterwards.
    /// </summary>
    IEnumerator go_delete()
    {
        url = ardelete;
        Debug.Log(url);
        go();
        yield return 1;
        yield return tokenStr = Token.Instance.GetToken();
        ui_bar.transform.localScale = Vector3.one;

        yield return 1;
        WWWForm wwwForm = new WWWForm();
        wwwForm.AddField("userId", LoginAccountUI.userId);
        wwwForm.AddField("proName", station_id);


        yield return 1;

        WWW www = new WWW(url + tokenStr, wwwForm);
        yield return www;
        if (www.error == null)
        {
            Debug.Log(url);
            Debug.Log(www.text);

            yield return 1;
            yield return 1;

        }
        else
        {
            Debug.Log(www.error + " " + www.text + " " + url);
            yield return new WaitForSeconds(1);

        }
        StartCoroutine(GetWWWIE(null, null));

    }

    /// <summary>
    /// Takes the second-to-last path segment after converting to forward slashes: for C:\proj\demo\
    /// the parts are C:, proj, demo and an empty string, so demo is chosen, while a path without a
    /// trailing separator would yield its parent folder. The value is then written to 1.txt in
    /// dataPath and read back as UTF-8.
    /// </summary>
    public void go()
    {
       
		station_id = EditProjectUI.btn_path.Replace ("\\","/");
		string[] parts = station_id.Split ('/');
		station_id=parts [parts.Length - 2];

        File.WriteAllText(Application.dataPath + "/1.txt", station_id);
        

        byte[] btye = File.ReadAllBytes(Application.dataPath + "/1.txt");

        station_id = System.Text.Encoding.UTF8.GetString(btye);

    }
 
    void OnGUI()
    {
    }


    /// <summary>
    /// Waits for the end of the frame, copies the full screen into an RGB24 texture and encodes it
    /// as PNG. It posts the bytes to the current url as the field post and writes them to path; the
    /// texture can be destroyed right after the post starts because the bytes are already encoded.
    /// </summary>
    IEnumerator getTexture2d()
    {

        yield return new WaitForEndOfFrame();

        int width = Screen.width;
        int height = Screen.height;
        Texture2D tex = new Texture2D(width, height, TextureFormat.RGB24, false);

        yield return new WaitForEndOfFrame();
        // Read screen contents into the texture  
        tex.ReadPixels(new Rect(0, 0, width, height), 0, 0, false);
        tex.Apply();
        // Encode texture into PNG  
        byte[] bytes = tex.EncodeToPNG();
        //WWW 方式上传  
        WWWForm form = new WWWForm();
        form.AddField("Name", "pic1");
        form.AddBinaryData("post", bytes);
        WWW www = new WWW(url, form);

        StartCoroutine(PostData(www));
        //Destroy texture  
        Destroy(tex);
        File.WriteAllBytes(path, bytes);

    }
    // 上传完毕回调函数  
    IEnumerator PostData(WWW www)
    {
        // Waits for the request to finish, then logs the response text.
        yield return www;
        Debug.Log(www.text);
    }










}
