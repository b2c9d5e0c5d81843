/*
 * Runs the start screen for choosing, creating and opening AR or VR projects. Awake caches UI
 * references and reads the list of known projects from config.txt, and Start wires the buttons.
 * Each panel method calls Init first, so only one panel shows at a time. A new project gets its
 * own folder with asset subfolders, an .xml scene file and a .txt file whose first line is the
 * project type. It also gets a line of the form path*name.xml*flag*date*type appended to
 * config.txt. Creating or opening a project passes its folder to the Loading object and hides this
 * UI; the static btn_path, btn_pathorname and type fields carry the choice to other classes.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.IO;
using System.Text;
using System.Net.Sockets;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine.SceneManagement;


/// <summary>
/// 打开工程窗口
/// </summary>
public class EditProjectUI : MonoBehaviour
{
    /// <summary>
    /// Service addresses filled by SetUrl from GetTable at Awake. They are static, so other classes
    /// read them through the class rather than through Instance.
    /// </summary>
    public static string url_ip;
    public static string url_360vrs;
    public static string url_activemq;
    public static string tokenUrl;
    public static string token;

    /// <summary>
    /// loadingObj stays null until the GetLoading coroutine has finished. create_file, OpenXml and
    /// the open-project button all call into its Loading component, so they depend on that
    /// coroutine having completed.
    /// </summary>
    GameObject parentGO, loadingObj;
    GameObject loginBackObj;
    AsyncOperation async;
    public static EditProjectUI Instance;
    /// <summary>
    /// btn_path is a project folder ending in a slash, btn_pathorname is that folder plus the .xml
    /// file name, and filePath is the default parent folder for new projects.
    /// </summary>
    public static string btn_path, btn_pathorname, filePath;
    /// <summary>
    /// Holds the project type, "AR" or "VR". create_file sets it from is_ar, and OpenXml sets it
    /// from the first line of the project's .txt file.
    /// </summary>
    public static string type;
    /// <summary>
    /// is_ar is set by the AR/VR choice in SelectProject and decides which templates and which
    /// saved projects are listed. is_Icon is set when an opened project has neither a .jpg nor a
    /// .png icon.
    /// </summary>
    public static bool is_ar,is_Icon;

    #region 打开工程
    GameObject selectProjectObj;
    GameObject newProjectObj;
    GameObject openProjectObj;
    GameObject assetStoreObj;
    GameObject logoutObj;
    GameObject openProjectPrefabObj;
    UnZipClass unzip;
    #endregion

    #region 编辑区的功能块
    //编辑区
    private string[] str_s;
    string url;

    //新建，打开，商店，社区入口
    Text nameText, newNameText;
    Image avatarImage;             //头像
    Button newProjectButton, openProjectButton, assetStoreButton, communityButton, profilesButton, logoutButton;
    GameObject newProjectPrefabObj;
    #endregion

    #region 新建工程
    //选择工程
    Button arButton, vrButton;
    //新建AR VR
    Button vacancyButton, moreButton, exampleObj1Button, exampleObj2Button, exampleObj3Button;
    //新建工程
    Button newProject_FoundButton, newProject_changeButton;
    InputField newProject_PathInputField;
    InputField newProject_NameInputField;
    /// <summary>
    /// Set to "AR" or "VR" from is_ar just before a project is created. It is written into
    /// config.txt and the .txt file and passed to StartScript.SetCopy.
    /// </summary>
    string projectType = string.Empty;
    #endregion

    //AR VR模板
    List<string> arrlist = new List<string>();
    List<JsonData> jsonData_List = new List<JsonData>();
    /// <summary>
    /// Maps a config.txt line index to the full line, one map per type. Because the keys are
    /// indices into arrlist, they are unique even when two lines are identical.
    /// </summary>
    Dictionary<int, string> ar_List = new Dictionary<int, string>();
    Dictionary<int, string> vr_List = new Dictionary<int, string>();
    /// <summary>
    /// Keyed by the zip name from down.txt, so reopening the new-project panel does not clone a
    /// template button twice.
    /// </summary>
    Dictionary<string, GameObject> newProjectDic = new Dictionary<string, GameObject>();

    public static string url_root = null;
    /// <summary>
    /// The Find paths must match the prefab hierarchy exactly; a missing child throws here and
    /// leaves every later field unset. SetUrl runs first, so filePath is ready before Start fills
    /// the path field.
    /// </summary>
    void Awake()
    {
        SetUrl();
      
        parentGO = this.gameObject;
        Instance = this;
        selectProjectObj = parentGO.transform.Find("SelectProjectUI").gameObject;
        newProjectObj = parentGO.transform.Find("NewProjectUI").gameObject;
        openProjectObj = parentGO.transform.Find("OpenProjectUI").gameObject;
        assetStoreObj = parentGO.transform.Find("AssetStoreUI").gameObject;
        unzip = new UnZipClass();

        newProjectButton = parentGO.transform.Find("EditUI/NewProjectButton").GetComponent<Button>();
        openProjectButton = parentGO.transform.Find("EditUI/OpenProjectButton").GetComponent<Button>();
        assetStoreButton = parentGO.transform.Find("EditUI/AssetStoreButton").GetComponent<Button>();
        communityButton = parentGO.transform.Find("EditUI/CommunityButton").GetComponent<Button>();
        profilesButton = parentGO.transform.Find("EditUI/ProfilesButton").GetComponent<Button>();

        nameText = parentGO.transform.Find("EditUI/ProfilesButton/NameText").GetComponent<Text>();
        avatarImage = parentGO.transform.Find("EditUI/ProfilesButton/Image/AvatarImage").GetComponent<Image>();

        logoutObj = parentGO.transform.Find("EditUI/ProfilesButton/LogoutImage").gameObject;
        logoutButton = parentGO.transform.Find("EditUI/ProfilesButton/LogoutImage/LogoutButton").GetComponent<Button>();

        openProjectPrefabObj = parentGO.transform.Find("OpenProjectUI/Scroll View/Viewport/Content/prefabObj").gameObject;
        newNameText = parentGO.transform.Find("NewProjectUI/Image/Text").GetComponent<Text>();

        newProjectPrefabObj = parentGO.transform.Find("NewProjectUI/Image/Scroll View/Viewport/Content/PrefabObj").gameObject;
        moreButton = parentGO.transform.Find("NewProjectUI/Image/Scroll View/Viewport/Content/MoreButton").GetComponent<Button>();
        vacancyButton = parentGO.transform.Find("NewProjectUI/Image/Scroll View/Viewport/Content/VacancyButton").GetComponent<Button>();
        exampleObj1Button = parentGO.transform.Find("NewProjectUI/Image/Scroll View/Viewport/Content/ExampleObj1").GetComponent<Button>();
        exampleObj2Button = parentGO.transform.Find("NewProjectUI/Image/Scroll View/Viewport/Content/ExampleObj2").GetComponent<Button>();
        exampleObj3Button = parentGO.transform.Find("NewProjectUI/Image/Scroll View/Viewport/Content/ExampleObj3").GetComponent<Button>();

        newProject_FoundButton = parentGO.transform.Find("NewProjectUI/FoundButton").GetComponent<Button>();
        newProject_changeButton = parentGO.transform.Find("NewProjectUI/ChangeButton").GetComponent<Button>();

        newProject_NameInputField = parentGO.transform.Find("NewProjectUI/NameInputField").GetComponent<InputField>();
        newProject_PathInputField = parentGO.transform.Find("NewProjectUI/PathInputField").GetComponent<InputField>();

        arButton = parentGO.transform.Find("SelectProjectUI/ARButton").GetComponent<Button>();
        vrButton = parentGO.transform.Find("SelectProjectUI/VRButton").GetComponent<Button>();
        // The loading overlay is built asynchronously, while GetConfig runs synchronously and
        // fills the project lists before Start.
        StartCoroutine(GetLoading());
        GetConfig();
    }



    /// <summary>
    /// Loads the "Loading" prefab from a StreamingAssets asset bundle only once, because the loaded
    /// asset is cached in the static AssetBundleManager.loadingObj. Later scene loads just
    /// instantiate that cached asset.
    /// </summary>
    IEnumerator GetLoading()
    {
        if (AssetBundleManager.loadingObj == null)
        {
            WWW www = new WWW("file://" + Application.streamingAssetsPath + "/loading_prefab.unity3d");
            yield return www;
            AssetBundleManager.loadingObj = www.assetBundle.LoadAsset("Loading");
        }
        GameObject uiObj = (GameObject)Instantiate(AssetBundleManager.loadingObj);
        uiObj.name = "Loading";
        // The overlay is parented to the object named "Canvas", so that object must exist when
        // this runs.
        uiObj.transform.parent = GameObject.Find("Canvas").transform;
        uiObj.GetComponent<RectTransform>().anchoredPosition = new Vector3(0, 0, 0);
        uiObj.transform.localScale = Vector3.one;
        // Zero offsets on both corners stretch the overlay to fill its parent, whatever size the
        // prefab was authored at.
        uiObj.GetComponent<RectTransform>().offsetMax = Vector2.zero;
        uiObj.GetComponent<RectTransform>().offsetMin = Vector2.zero;
        uiObj.transform.localRotation = Quaternion.Euler(Vector3.zero);
        yield return uiObj;
        // Polls once per frame until the Loading component is present, so later calls to
        // GetComponent<Loading>() do not return null.
        while (null == uiObj.GetComponent<Loading>())
        {
            yield return 1;
        }
        uiObj.transform.localPosition = Vector3.zero;
        loadingObj = uiObj;
        // The overlay stays hidden until a project is created or opened, when the Loading
        // component's SetScene is called.
        loadingObj.SetActive(false);
    }


    /// <summary>
    /// Reads the service addresses and the token. The url string concatenates url_root with fixed
    /// query parameters and leaves token= empty, so a token has to be appended to it.
    /// </summary>
    public void SetUrl()
    {
        url_ip = GetTable.GetGame("url_ip");
        url_root = GetTable.GetGame("url_root");
        url_360vrs = GetTable.GetGame("url_360vrs");
        url_activemq = GetTable.GetGame("url_activemq");
        // New projects are created under this folder by default. The name field's listener and
        // OnClickVacancy both build the path field as filePath + name + "/".
        filePath = Application.dataPath.Replace("/Assets", "/") + "/";
        url_activemq = GetTable.GetGame("url_activemq");
        url = url_root + "/api/authorize?format=json&interfaceId=100011&timestamp=20160129134502&appId=100000&abilityId=100000&testFlag=0&version=1.0&token=";
        tokenUrl = url_root + GetTable.GetGame("tokenUrl");
        // The token comes from the Token singleton at this point, so Token.Instance must already
        // exist during Awake.
        token = Token.Instance.GetToken();
    }

    /// <summary>
    /// SelectProject runs before the listeners are added, so the screen opens on the AR/VR choice
    /// with the navigation buttons disabled.
    /// </summary>
    void Start()
    {
        SelectProject();
        nameText.text = LoginAccountUI.nickName;
        if (LoginAccountUI.avatar != null)
        {
            avatarImage.gameObject.SetActive(true);
            // The sprite rectangle is fixed at 100×100 pixels, so the avatar texture must be at
            // least that size for Sprite.Create to succeed.
            avatarImage.sprite = Sprite.Create(LoginAccountUI.avatar, new Rect(0, 0, 100, 100), Vector2.zero);
        }
        StartScript.TextSize(nameText, 230);
        newProjectButton.onClick.AddListener(OnClickNewProject);
        openProjectButton.onClick.AddListener(OnClickOpenProject);
        assetStoreButton.onClick.AddListener(OnClickAssetStore);
        communityButton.onClick.AddListener(OnClickCommunity);

        vacancyButton.onClick.AddListener(delegate { OnClickVacancy(); });
        moreButton.onClick.AddListener(OnClickAssetStore);
        // Toggles the logout panel each time the profile button is clicked.
        profilesButton.onClick.AddListener(() =>
        {
            if (logoutObj.activeSelf)
            {
                logoutObj.SetActive(false);
            }
            else
            {
                logoutObj.SetActive(true);
            }
        });
        logoutButton.onClick.AddListener(() =>
        {
            SceneManager.LoadSceneAsync("Login");
        });

        // Opens the SaveFile picker. Its static OnEvent reports the chosen folder and name back
        // through this class's OnEvent.
        newProject_changeButton.onClick.AddListener(() =>
        {
            SaveFile saveFile = new SaveFile();
            SaveFile.OnEvent += new SaveFile.OnEventHandler(OnEvent);
            saveFile.GetSaveFile(newProject_NameInputField.text);
        });
        // Rebuilds the path field from the name as it is typed. For example, typing "demo" with
        // filePath "D:/App/" gives "D:/App/demo/".
        newProject_NameInputField.onValueChanged.AddListener((string var) =>
        {
            newProject_PathInputField.text = filePath + var + "/";
        });
    }

    /// <summary>
    /// Sets the name field before the path field. Setting the name fires the listener that rewrites
    /// the path from filePath, so the picked folder has to be written afterwards to take effect.
    /// </summary>
    public void OnEvent(string _file, string _fileName)
    {
        btn_pathorname = _file;
        btn_path = _fileName;
        newProject_NameInputField.text = _fileName;
        newProject_PathInputField.GetComponent<InputField>().text = _file + "/";
    }

    /// <summary>
    /// Reads every line of config.txt into arrlist and sorts the lines whose folder still exists
    /// into ar_List or vr_List by the fifth '*'-separated field. Lines with a missing folder stay
    /// in arrlist, so deleting a project later rewrites the file with them intact.
    /// </summary>
    public void GetConfig()
    {
        str_s = File.ReadAllLines(Application.dataPath + "/Resources/select_window/config.txt");
        for (int i = 0; i < str_s.Length; i++)
        {
            arrlist.Add((str_s[i]));
        }

        // A line whose folder exists must have at least five fields, or value[4] throws and stops
        // Awake.
        for (int i = arrlist.Count - 1; i >= 0; i--)
        {
            string[] value = arrlist[i].Split('*');
            if (!Directory.Exists(value[0]))
            {
                continue;
            }
            // The match is case-sensitive, so a line ending in anything other than exactly "VR" or
            // "AR" is kept in arrlist but shown in neither list.
            if (value[4] == "VR")
            {
                vr_List.Add(i,arrlist[i]);
            }
            if (value[4] == "AR")
            {
                ar_List.Add(i,arrlist[i]);
            }
        }
    }

    /// <summary>
    /// Resets the screen to a neutral state: all four navigation buttons are clickable and all
    /// panels are hidden. Each panel method calls this and then disables its own button, which
    /// makes it look selected.
    /// </summary>
    public void Init()
    {
        newProjectButton.interactable = true;
        openProjectButton.interactable = true;
        assetStoreButton.interactable = true;
        communityButton.interactable = true;
        selectProjectObj.SetActive(false);
        newProjectObj.SetActive(false);
        openProjectObj.SetActive(false);
        // The asset store is scaled to zero rather than deactivated. Its GameObject stays active,
        // so OnClickAssetStore can still start a coroutine on its AssetStoreUI component.
        assetStoreObj.transform.localScale = Vector3.zero;
    }

    /// <summary>
    /// 选择工程
    /// </summary>
    public void SelectProject()
    {
        // After Init, every navigation button is made non-interactive and its "Image" child
        // hidden, so the AR/VR choice has to be made before anything else can be used.
        Init();
        newProjectButton.interactable = false;
        newProjectButton.transform.Find("Image").gameObject.SetActive(false);
        openProjectButton.interactable = false;
        openProjectButton.transform.Find("Image").gameObject.SetActive(false);
        assetStoreButton.interactable = false;
        assetStoreButton.transform.Find("Image").gameObject.SetActive(false);
        communityButton.interactable = false;
        communityButton.transform.Find("Image").gameObject.SetActive(false);
        profilesButton.transform.Find("Image").gameObject.SetActive(false);

        selectProjectObj.SetActive(true);
        // The AR and VR buttons both open the new-project panel and differ only in the is_ar value
        // they set first.
        arButton.onClick.AddListener(() =>
        {
            is_ar = true;
            OnClickNewProject();
        });
        vrButton.onClick.AddListener(() =>
        {
            is_ar = false;
            OnClickNewProject();
        });
    }

    /// <summary>
    /// 新建工程
    /// </summary>
    public void OnClickNewProject()
    {
        // Shows the navigation icons that SelectProject hid, because the user has now made the
        // AR/VR choice.
        newProjectButton.transform.Find("Image").gameObject.SetActive(true);
        openProjectButton.transform.Find("Image").gameObject.SetActive(true);
        assetStoreButton.transform.Find("Image").gameObject.SetActive(true);
        communityButton.transform.Find("Image").gameObject.SetActive(true);
        profilesButton.transform.Find("Image").gameObject.SetActive(true);
        profilesButton.enabled = false;
        profilesButton.enabled = true;

        Init();
        newProjectButton.interactable = false;
        newProjectObj.SetActive(true);
        // The panel title depends on is_ar, which also filters the downloaded templates listed
        // further down.
        if (is_ar)
        {
            newNameText.text = "请选择AR工程模板";
        }
        else
        {
            newNameText.text = "请选择VR工程模板";
        }

        // Called with no name, so the blank template is preselected and a fresh timestamp-based
        // name and path are filled in each time the panel opens.
        OnClickVacancy();
        // The three built-in example buttons are shown only when their folder exists in
        // StreamingAssets. Each expects an image named after the folder, and they appear whether
        // AR or VR was chosen.
        if (Directory.Exists(Application.streamingAssetsPath + "/AR名片图文"))
        {
            GetLoadImage(exampleObj1Button.transform.Find("ContentImage").GetComponent<Image>(), Application.streamingAssetsPath + "/AR名片图文/AR名片图文.jpg");
            exampleObj1Button.transform.Find("NameText").GetComponent<Text>().text = "AR名片图文";
            exampleObj1Button.gameObject.SetActive(true);
            exampleObj1Button.onClick.AddListener(() =>
            {
                OnClickVacancy("AR名片图文");
            });
        }
        else
        {
            exampleObj1Button.gameObject.SetActive(false);
        }

        if (Directory.Exists(Application.streamingAssetsPath + "/AR名片视频"))
        {
            GetLoadImage(exampleObj2Button.transform.Find("ContentImage").GetComponent<Image>(), Application.streamingAssetsPath + "/AR名片视频/AR名片视频.jpg");
            exampleObj2Button.transform.Find("NameText").GetComponent<Text>().text = "AR名片视频";
            exampleObj2Button.gameObject.SetActive(true);
            exampleObj2Button.onClick.AddListener(() =>
            {
                OnClickVacancy("AR名片视频");
            });
        }
        else
        {
            exampleObj2Button.gameObject.SetActive(false);
        }

        if (Directory.Exists(Application.streamingAssetsPath + "/AR名片图文2"))
        {
            GetLoadImage(exampleObj3Button.transform.Find("ContentImage").GetComponent<Image>(), Application.streamingAssetsPath + "/AR名片图文2/AR名片图文2.jpg");
            exampleObj3Button.transform.Find("NameText").GetComponent<Text>().text = "AR名片图文2";
            exampleObj3Button.gameObject.SetActive(true);
            exampleObj3Button.onClick.AddListener(() =>
            {
                OnClickVacancy("AR名片图文2");
            });
        }
        else
        {
            exampleObj3Button.gameObject.SetActive(false);
        }

        // down.txt lists downloaded templates, one per line, as "name.zip true|false". A template
        // is shown only when its flag equals is_ar and its unzipped folder exists under
        // StreamingAssets.
        string[] reader = new string[0];
        if (File.Exists(Application.streamingAssetsPath + "/down.txt"))
        {
            reader = File.ReadAllLines(Application.streamingAssetsPath + "/down.txt", Encoding.UTF8);
            for (int i = 0; i < reader.Length; i++)
            {
                // A line without a space, or whose second field is not "true" or "false", throws
                // inside the try and is skipped by the empty catch.
                string[] value = reader[i].Split(' ');
                try
                {
                    if (bool.Parse(value[1]) == is_ar)
                    {
                        if (Directory.Exists(Application.streamingAssetsPath + "/" + value[0].Replace(".zip", string.Empty)))
                        {
                            // A cloned button is created only for names not already in
                            // newProjectDic. The clones stay under the content node between
                            // visits, so each name appears once.
                            if (!newProjectDic.ContainsKey(value[0]))
                            {
                                GameObject obj = Instantiate(newProjectPrefabObj);
                                obj.transform.SetParent(newProjectPrefabObj.transform.parent.transform);
                                obj.transform.localScale = Vector3.one;
                                GetLoadImage(obj.transform.Find("ContentImage").GetComponent<Image>(), Application.streamingAssetsPath + "/" + value[0].Replace(".zip", string.Empty) + "/" + value[0].Replace(".zip", string.Empty) + ".jpg");
                                obj.transform.Find("NameText").GetComponent<Text>().text = value[0].Replace(".zip", string.Empty);
                                obj.gameObject.SetActive(true);
                                // Copied into a local variable so each button's listener keeps its
                                // own template name.
                                string str_name = value[0];
                                obj.GetComponent<Button>().onClick.AddListener(() =>
                                {
                                    OnClickVacancy(str_name);
                                });
                                newProjectDic.Add(value[0], obj);
                            }
                        }
                    }
                }
                catch (Exception e)
                {

                }
            }
            // An index equal to childCount is past the last sibling, which puts the More button at
            // the end of the list after the new clones.
            moreButton.transform.SetSiblingIndex(moreButton.transform.parent.transform.childCount);
        }
    }

    /// <summary>
    /// Reads the file's bytes into a texture and sets it as a full-size sprite on the image.
    /// LoadImage replaces the 256×256 placeholder size with the image's own size, and Vector2.zero
    /// puts the pivot at the bottom-left corner.
    /// </summary>
    public void GetLoadImage(Image _ima, string _name)
    {
        Texture2D texture = new Texture2D(256, 256);
        texture.LoadImage(File.ReadAllBytes(_name));
        _ima.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
    }

    /// <summary>
    /// Shows the saved projects of the current type from ar_List or vr_List, which GetConfig filled
    /// at Awake. Projects created after that are not added to these lists.
    /// </summary>
    public void OnClickOpenProject()
    {
        Init();
        openProjectButton.interactable = false;
        openProjectObj.SetActive(true);
        Dictionary<int, string> dic = new Dictionary<int, string>();
        if (is_ar)
        {
            dic = ar_List;
        }
        else
        {
            dic = vr_List;
        }
        // The list is built only while the template row is the content node's only child. After
        // the first visit the existing rows are reused, so switching between AR and VR later does
        // not rebuild them.
        if ((openProjectPrefabObj.transform.parent.childCount) == 1)
        {
           
            foreach (KeyValuePair<int,string> item in dic)
            {
                string key_Value = item.Value;

                string[] str_arr = key_Value.Split('*');
                GameObject obj = Instantiate(openProjectPrefabObj);
                obj.transform.parent = openProjectPrefabObj.transform.parent;
                obj.transform.localScale = Vector3.one;
                // The icon sits next to the project file with the same base name. For example,
                // folder "D:/App/637/" and name "637.xml" give "D:/App/637/637.jpg", with .png
                // tried next.
                if (File.Exists(str_arr[0] + str_arr[1].Replace(".xml", ".jpg")))
                {
                    GetLoadImage(obj.transform.Find("IconImage").GetComponent<Image>(), str_arr[0] + str_arr[1].Replace(".xml", ".jpg"));
                }
                else if (File.Exists(str_arr[0] + str_arr[1].Replace(".xml", ".png")))
                {
                    GetLoadImage(obj.transform.Find("IconImage").GetComponent<Image>(), str_arr[0] + str_arr[1].Replace(".xml", ".png"));
                }
                else
                {
                    is_Icon = true;
                }
                obj.transform.Find("NameText").GetComponent<Text>().text = str_arr[1];
                obj.transform.Find("PathText").GetComponent<Text>().text = str_arr[0];
                obj.transform.Find("TimeText").GetComponent<Text>().text = str_arr[3];
                // The folder is captured here for the close button's listener, which deletes that
                // folder.
                string path_Value = str_arr[0];
                obj.SetActive(true);
                // Starts a second icon load through WWW for the same row, using the same
                // .jpg-then-.png lookup.
                StartCoroutine(GetTexture(obj.transform.Find("IconImage").GetComponent<Image>(), str_arr[0], str_arr[1]));

                // Removing a project drops its exact line from arrlist, rewrites config.txt from
                // the remaining lines, hides the row and deletes the project folder recursively.
                // ar_List and vr_List still hold the line, but the row is already built and is
                // only hidden.
                obj.transform.FindChild("CloseButton").GetComponent<Button>().onClick.AddListener(() =>
                {
                    arrlist.Remove(key_Value);
                    string configStr = string.Empty;
                    for (int i = 0; i < arrlist.Count; i++)
                    {
                        configStr += arrlist[i] + "\n";
                    }
                    File.WriteAllText(Application.dataPath + "/Resources/select_window/config.txt", configStr, Encoding.UTF8);
                    obj.SetActive(false);
                    // The folder is deleted after config.txt is rewritten, so the file no longer
                    // lists the project even if the delete fails.
                    System.IO.Directory.Delete(path_Value, true);
                });

                // The open button rebuilds the project paths from the row's own text fields rather
                // than from the captured line.
                obj.transform.FindChild("OpenButton").GetComponent<Button>().onClick.AddListener(() =>
                {
                    // WindowsToIOS is applied to both parts before they are joined, and the result
                    // also becomes cyderel.xml_to_scene_op.path.
                    btn_path = StartScript.WindowsToIOS(obj.transform.Find("PathText").GetComponent<Text>().text);
                    btn_pathorname = btn_path + StartScript.WindowsToIOS(obj.transform.Find("NameText").GetComponent<Text>().text);
                    cyderel.xml_to_scene_op.path = btn_pathorname;
                    string url = cyderel.xml_to_scene_op.path;

                    // NeedJson's data is cleared before the check below runs, so this happens even
                    // when the project then fails to open.
                    NeedJson.Instance.GetDestroyData();
                    str_s = null;
                    if (File.Exists(url.Replace(".xml", ".txt")))
                    {
                        str_s = File.ReadAllLines(url.Replace(".xml", ".txt"));
                    }

                    // The project opens only when its .txt file exists and has at least one line.
                    // Otherwise the click does nothing visible and this UI stays up.
                    if (str_s != null && str_s.Length > 0)
                    {
                        loadingObj.GetComponent<Loading>().SetScene(btn_path, is_ar);
                        inputMessage.mypro_path = btn_path;
                        this.gameObject.SetActive(false);
                    }
                });
                // Rows are named after the project file plus a fixed suffix, so every row has a
                // distinct name as long as the file names differ.
                obj.name = str_arr[1] + "anniu";
            }
        }
    }

	/// <summary>
	/// Looks for a .jpg and then a .png beside the project file and leaves url empty when neither
	/// exists.
	/// </summary>
	IEnumerator GetTexture(Image _image, string _path, string _name)
	{
		string url = string.Empty;
		if (File.Exists(_path + _name.Replace(".xml", ".jpg")))
		{
			url = _path + _name.Replace(".xml", ".jpg");
		}
		else if (File.Exists(_path + _name.Replace(".xml", ".png")))
		{
			url = _path + _name.Replace(".xml", ".png");
		}
		
		if (string.IsNullOrEmpty(url))
		{
			WWW www = new WWW(url);
			yield return www;
			if (string.IsNullOrEmpty(www.error))
			{
				_image.sprite = Sprite.Create(www.texture, new Rect(0, 0, 100, 100), new Vector2(100, 100));
			}
		}
	}

    public void OnClickAssetStore()
    {
        Init();
        assetStoreButton.interactable = false;
        assetStoreObj.transform.localScale = Vector3.one;
        // The coroutine is started through the store's own component, so it keeps running when
        // this object is deactivated after a project opens.
        assetStoreObj.GetComponent<AssetStoreUI>().StartCoroutine(assetStoreObj.GetComponent<AssetStoreUI>().GetInitIE(1, true));
    }

    public void OnClickCommunity()
    {
        Init();
        communityButton.interactable = false;
        // Opens the community page in the system browser. Its address is the url_cancel entry read
        // through GetTable.
        Application.OpenURL(GetTable.GetGame("url_cancel"));
    }

    /// <summary>
    /// Prepares the new-project form and chooses what the Found button will do. An empty name means
    /// a blank project through create_file, and any other name means that template through
    /// create_xmlfile. Passing open = false creates the project from the template at once.
    /// </summary>
    public void OnClickVacancy(string name = "",bool open = true)
    {
        // DateTime.Now.Ticks gives a default name that differs on each call. Setting it also fires
        // the name listener, which writes the same path as the next line.
        newProject_NameInputField.text = DateTime.Now.Ticks.ToString();
        newProject_PathInputField.text = filePath + newProject_NameInputField.GetComponent<InputField>().text + "/";
        // Old Found listeners are removed first, so one click never runs both the blank and the
        // template action.
        newProject_FoundButton.onClick.RemoveAllListeners();
        // Choosing the blank template clears go on every registered OnTrigger and points the
        // vacancy button's OnTrigger at itself, leaving it as the only one marked.
        if (string.IsNullOrEmpty(name))
        {
            foreach (OnTrigger item in OnTrigger.onTriggerList)
            {
                item.go = null;
            }
            vacancyButton.GetComponent<OnTrigger>().go = vacancyButton.gameObject;
            newProject_FoundButton.onClick.AddListener(() =>
            {
                create_file();
            });
        }
        else
        {
            newProject_FoundButton.onClick.AddListener(() =>
            {
                create_xmlfile(name.Replace(".zip", string.Empty));
            });
            if (open == false)
            {
                create_xmlfile(name.Replace(".zip", string.Empty));
            }
        }
    }


    /// <summary>
    /// StartCoroutine runs IExmlfile up to its first yield before returning, so the unzip happens
    /// before btn_path is set here. IExmlfile reads btn_path only after that first yield.
    /// </summary>
    public void create_xmlfile(string _fileName)
    {
        StartCoroutine(IExmlfile(_fileName));
        btn_path =newProject_PathInputField.GetComponent<InputField> ().text;
        btn_pathorname =btn_path + newProject_NameInputField.GetComponent<InputField> ().text + ".xml";
    }

    public IEnumerator IExmlfile( string _fileName)
    {
        if (is_ar == false)
        {
            projectType = "VR";
        }
        else
        {
            projectType = "AR";
        }
        // Removing "name/" from the path field leaves its parent folder. For example,
        // "D:/App/637/" with name "637" gives "D:/App/", where the zip is extracted.
        string path = newProject_PathInputField.GetComponent<InputField>().text.Replace(newProject_NameInputField.GetComponent<InputField>().text + "/", string.Empty);
        // The template zip must contain a top-level folder named after the template, because the
        // next steps look for path + _fileName.
        unzip.UnZipDirectory(Application.streamingAssetsPath + "/" + _fileName + "/" + _fileName + ".zip", path);
        yield return 1;
        // Dropping the trailing slash turns "D:/App/637/" into "D:/App/637". That is the target
        // that the extracted template folder is moved to, which renames it to the project name.
        string _btn_path = btn_path.Substring(0, btn_path.Length - 1);
        if (Directory.Exists(path + _fileName))
        {
            DirectoryInfo folder = new DirectoryInfo(path + _fileName);
            // If a folder already exists at the target, MoveTo throws and the coroutine stops
            // before OpenXml runs.
            folder.MoveTo(_btn_path);
        }
        yield return 1;
        if (File.Exists(_btn_path + "/" + _fileName + ".xml"))
        {
            FileInfo file = new FileInfo(_btn_path + "/" + _fileName + ".xml");
            // Renames the template's .xml and .txt to the project name, so OpenXml can find
            // "name.txt" from "name.xml" by swapping the extension.
            file.MoveTo(_btn_path + "/" + newProject_NameInputField.GetComponent<InputField>().text + ".xml");
        }
        yield return 1;
        if (File.Exists(_btn_path + "/" + _fileName + ".txt"))
        {
            FileInfo file = new FileInfo(_btn_path + "/" + _fileName + ".txt");
            file.MoveTo(_btn_path + "/" + newProject_NameInputField.GetComponent<InputField>().text + ".txt");
        }
        yield return 1;
        // Each asset subfolder is created and seeded with prefab copies only if the template did
        // not already supply it. Files the template ships are never overwritten here.
        if (!Directory.Exists(btn_path + "Texture"))
        {

            Directory.CreateDirectory(btn_path + "Texture");
            yield return 1;
            StartScript.SetCopy(Application.dataPath + "/LightPrefabs/ImagePrefabs", btn_path + "Texture", projectType);
            yield return 1;
        }


        // Copies the template's preview image as the project icon, trying .jpg before .png, so the
        // open-project list can show it.
        if (File.Exists(Application.streamingAssetsPath + "/" + _fileName + "/" + _fileName + ".jpg"))
        {
            StartScript.SetByte(Application.streamingAssetsPath + "/" + _fileName + "/" + _fileName + ".jpg", _btn_path + "/" + newProject_NameInputField.GetComponent<InputField>().text + ".jpg");
        }
        else if (File.Exists(Application.streamingAssetsPath + "/" + _fileName + "/" + _fileName + ".png"))
        {
            StartScript.SetByte(Application.streamingAssetsPath + "/" + _fileName + "/" + _fileName + ".png", _btn_path + "/" + newProject_NameInputField.GetComponent<InputField>().text + ".png");
        }


        // Source, Model and Avi are seeded from their LightPrefabs folders in the same way as
        // Texture. Particle, ABModel and Data are only created empty.
        if (!Directory.Exists(btn_path + "Source"))
        {
			Directory.CreateDirectory(btn_path + "Source");
			yield return 1;
            StartScript.SetCopy(Application.dataPath + "/LightPrefabs/Mp4Prefabs", btn_path + "Source", projectType);
            yield return 1;
        }
       

        if (!Directory.Exists(btn_path + "Particle"))
        {
        	Directory.CreateDirectory(btn_path + "Particle");
			yield return 1;
        }
        if (!Directory.Exists(btn_path + "ABModel"))
	    {
	    	Directory.CreateDirectory(btn_path + "ABModel");
			yield return 1;
	    }
        if (!Directory.Exists(btn_path + "Model"))
        {
        	Directory.CreateDirectory(btn_path + "Model");
			yield return 1;
       		StartScript.SetCopy(Application.dataPath + "/LightPrefabs/ModelPrefabs", btn_path + "Model", projectType);
			yield return 1;
        }
        if (!Directory.Exists(btn_path + "Avi"))
        {
            Directory.CreateDirectory(btn_path + "Avi");
            yield return 1;
            StartScript.SetCopy(Application.dataPath + "/LightPrefabs/AVIPrefabs", btn_path + "Avi", projectType);
            yield return 1;
        }
        if (!Directory.Exists(btn_path + "Data"))
        {

            Directory.CreateDirectory(btn_path + "Data");
            yield return 1;
        }
        yield return 1;
        // OpenXml(false) appends the config.txt line and hands the project to the Loading object,
        // which completes template creation.
        OpenXml(false);
    }



    /// <summary> 
    /// 创建新工程
    /// </summary>
    public void create_file()
	{
        string year = System.DateTime.Now.Year.ToString();
        string month = System.DateTime.Now.Month.ToString();
        string date = System.DateTime.Now.Day.ToString();
        // Nothing happens when the target folder already exists. The user has to change the name
        // or path for a blank project to be created.
        if (!Directory.Exists(newProject_PathInputField.GetComponent<InputField>().text))
        {
            if (is_ar == false)
            {
                projectType = "VR";
            }
            else
            {
                projectType = "AR";
            }

            Directory.CreateDirectory(StartScript.WindowsToIOS(newProject_PathInputField.GetComponent<InputField>().text));
            // Both files are created empty first, and the next wirteFile calls append their
            // content.
            CreateFile(StartScript.WindowsToIOS(newProject_PathInputField.GetComponent<InputField>().text), StartScript.WindowsToIOS(newProject_NameInputField.GetComponent<InputField>().text) + ".xml", string.Empty);
            CreateFile(StartScript.WindowsToIOS(newProject_PathInputField.GetComponent<InputField>().text), StartScript.WindowsToIOS(newProject_NameInputField.GetComponent<InputField>().text) + ".txt", string.Empty);


            // The config line is folder*name.xml*flag*year-month-day*type. The flag is !is_ar, so
            // an AR project writes "False", and the date parts are not zero-padded (March stays
            // "3"). GetConfig reads the first and fifth fields, and the open list shows the
            // fourth.
            wirteFile(Application.dataPath + "/Resources/select_window/config.txt", StartScript.WindowsToIOS(newProject_PathInputField.GetComponent<InputField>().text) + "*" + StartScript.WindowsToIOS(newProject_NameInputField.GetComponent<InputField>().text) + ".xml*" + !is_ar + "*" + year + "-" + month + "-" + date + "*" + projectType);
            string str_oneScene = "<?xml version=\"1.0\" encoding=\"utf-8\"?><root></root>";
            string path_name = StartScript.WindowsToIOS(newProject_PathInputField.GetComponent<InputField>().text) + StartScript.WindowsToIOS(newProject_NameInputField.GetComponent<InputField>().text) + ".xml";
            string path_config = StartScript.WindowsToIOS(newProject_PathInputField.GetComponent<InputField>().text) + StartScript.WindowsToIOS(newProject_NameInputField.GetComponent<InputField>().text) + ".txt";
            type = projectType;
            // The .xml gets an empty root element and the .txt gets the type as its first line.
            // OpenXml and the open button need that .txt line to open the project later.
            wirteFile(path_name, str_oneScene);
            wirteFile(path_config, projectType);

            // The path field normally ends in "/" and has no ".xml", so this Replace usually
            // leaves it unchanged.
            btn_path = StartScript.WindowsToIOS(newProject_PathInputField.GetComponent<InputField>().text.Replace(".xml", "/"));
            btn_pathorname = btn_path + StartScript.WindowsToIOS(newProject_NameInputField.GetComponent<InputField>().text) + ".xml";
            cyderel.xml_to_scene_op.path = btn_pathorname;

            if (!Directory.Exists(btn_path + "Texture"))
            {
                Directory.CreateDirectory(btn_path + "Texture");
                StartScript.SetCopy(Application.dataPath + "/LightPrefabs/ImagePrefabs", btn_path + "Texture", projectType);
            }
            if (!Directory.Exists(btn_path + "Source"))
            {
                Directory.CreateDirectory(btn_path + "Source");
                StartScript.SetCopy(Application.dataPath + "/LightPrefabs/Mp4Prefabs", btn_path + "Source", projectType);
            }
            if (!Directory.Exists(btn_path + "ABModel"))
            {
                Directory.CreateDirectory(btn_path + "ABModel");
            }
            if (!Directory.Exists(btn_path + "Model"))
            {
                Directory.CreateDirectory(btn_path + "Model");
                StartScript.SetCopy(Application.dataPath + "/LightPrefabs/ModelPrefabs", btn_path + "Model", projectType);
            }

            if (!Directory.Exists(btn_path + "Particle"))
            {
                Directory.CreateDirectory(btn_path + "Particle");
            }
            if (!Directory.Exists(btn_path + "Avi"))
            {
                Directory.CreateDirectory(btn_path + "Avi");
                StartScript.SetCopy(Application.dataPath + "/LightPrefabs/AVIPrefabs", btn_path + "Avi", projectType);
            }
            if (!Directory.Exists(btn_path + "Data"))
            {
                Directory.CreateDirectory(btn_path + "Data");
                // File.Copy does not overwrite, but Data was just created, so the copies cannot
                // collide. data.txt goes in the project root rather than Data.
                File.Copy(Application.dataPath + "/Resources/select_window/addData.txt", btn_path + "/Data/addData.txt");
                File.Copy(Application.dataPath + "/Resources/select_window/ControlData.txt", btn_path + "/Data/ControlData.txt");
                File.Copy(Application.dataPath + "/Resources/select_window/data.txt", btn_path + "/data.txt");
            }
            // A blank project goes straight to the Loading object and does not pass through
            // OpenXml.
            loadingObj.GetComponent<Loading>().SetScene(btn_path, is_ar);
            inputMessage.mypro_path = btn_path;
            this.gameObject.SetActive(false);
        }
		
    }

    /// <summary>
    /// 打开工程
    /// </summary>
    public void OpenXml(bool isBo)
    {
        // Reads the project type from the first line of the .txt beside btn_pathorname, appends a
        // config.txt entry for the project and starts the scene load. Any exception is logged, and
        // this UI is hidden either way.
        cyderel.xml_to_scene_op.path = btn_pathorname;
        string address = cyderel.xml_to_scene_op.path;
        str_s = null;
        try
        {
            if (File.Exists(address.Replace(".xml", ".txt")))
            {
                str_s = File.ReadAllLines(address.Replace(".xml", ".txt"));
            }

            if (str_s.Length > 0)
            {
                string year = System.DateTime.Now.Year.ToString();
                string month = System.DateTime.Now.Month.ToString();
                string date = System.DateTime.Now.Day.ToString();

                type = str_s[0];
                str_s = StartScript.WindowsToIOS(address).Split('\\');
                string xmlName = string.Empty;
                for (int i = 0; i < str_s.Length - 2; i++)
                {
                    xmlName += str_s[i] + "/";
                }
                xmlName += str_s[str_s.Length - 2] + "/*" + str_s[str_s.Length - 1] + "*";
                // Writes "True" for VR and "False" otherwise, which matches create_file's !is_ar
                // flag for the same type.
                if (type == "VR")
                {
                    xmlName += "True*";
                }
                else
                {
                    xmlName += "False*";
                }
                // This appends a line every time it runs. Reopening an existing project through
                // here adds another config.txt line for the same folder.
                wirteFile(Application.dataPath + "/Resources/select_window/config.txt", xmlName + year + "-" + month + "-" + date + "*" + type);

                loadingObj.GetComponent<Loading>().SetScene(btn_path, is_ar);
                inputMessage.mypro_path = btn_path;
            }
        }
        catch (Exception e)
        {
            Debug.Log("出錯了！");
            Debug.Log(e);
        }

        // Runs after both the success and the failure path, so a failed open also hides this UI.
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// 记录文件
    /// </summary>
    private void wirteFile(string path, string info)
    {
        // Opens the file for appending, creating it if it is missing, and writes info followed by
        // a newline. Repeated calls therefore add lines.
        StreamWriter sw;
        FileInfo fileInfo = new FileInfo(path);
        sw = fileInfo.AppendText();
        sw.WriteLine(info);
        sw.Close();
        sw.Dispose();
    }

    /// <summary>
    /// Creates the file at path + name, or empties it if it already exists, and leaves it empty.
    /// The content is written afterwards with wirteFile.
    /// </summary>
    private void CreateFile(string path, string name, string info)
    {
        StreamWriter sw;
        FileInfo fileInfo = new FileInfo(path + name);
        sw = fileInfo.CreateText();
        sw.Close();
        sw.Dispose();
    }

    /// <summary>
    /// Groups a sample's preview texture, name, URI path and id.
    /// </summary>
    private class ProjectData
    {
        public Texture2D image;
        public string sampleName;
        public string uriPath;
        public string sampleId;
    }
}
