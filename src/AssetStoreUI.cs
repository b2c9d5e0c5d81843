/*
 * Drives a paged store screen: it fetches one page of up to 15 samples from a server, shows each
 * sample's icon, name and download button, and downloads a chosen zip into streaming assets. Awake
 * looks up the UI objects by hierarchy path. Start clones the item template 15 times and wires the
 * paging and popup buttons. GetInitIE then fills a page; called with _isBo true it also numbers
 * the page buttons and wires their clicks. Two dictionaries shared by GetInitIE, OnClickDownlond
 * and GetDownlond link each download url to the button that started it, and each visible button to
 * the url it now shows, so a finished download only restyles a button still showing that item.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using DG.Tweening;
using ICSharpCode.SharpZipLib.Zip;
using LitJson;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class AssetStoreUI : MonoBehaviour
{
    /// <summary>
    /// Button states used by SetDownlondType: none leaves the button clickable, ziping marks a
    /// download started from that same button, and completed means the zip is already on disk.
    /// </summary>
    private enum DownlondType
    {
        /// <summary>
        /// 未下载
        /// </summary>
        none = 0,
        /// <summary>
        /// 下载中
        /// </summary>
        ziping = 1,
        /// <summary>
        /// 已下载
        /// </summary>
        completed = 2
    }

    /// <summary>
    /// 父物体
    /// </summary>
    private GameObject parentGO;
    /// <summary>
    /// 实例
    /// </summary>
    public static AssetStoreUI Instance;
    /// <summary>
    /// 资源预制体
    /// </summary>
    private GameObject assetStorePrefabObj;
    /// <summary>
    /// 资源地址
    /// </summary>
    private GameObject addressObj;
    /// <summary>
    /// 资源地址预制体
    /// </summary>
    private GameObject addressPrefabObj;
    /// <summary>
    /// 分页按钮
    /// </summary>
    private GameObject pageButtonObj;
    /// <summary>
    /// 分页按钮存放区
    /// </summary>
    private GameObject pageGrid;
    /// <summary>
    /// 转圈
    /// </summary>
    private GameObject loginTween;
    /// <summary>
    /// 下载进度弹窗
    /// </summary>
    private GameObject downloadProgressImage;
    /// <summary>
    /// 下载完成弹窗
    /// </summary>
    private GameObject downloadCompleteImage;
    /// <summary>
    /// 按钮类型记录表
    /// </summary>
    private Dictionary<string, GameObject> downTypeDic;
    /// <summary>
    /// 反向按钮表
    /// </summary>
    private Dictionary<GameObject, string> _downTypeDic;
    /// <summary>
    /// 页数
    /// </summary>
    private int totalPage;
    /// <summary>
    /// 记录当前页数
    /// </summary>
    private int currentPage;
    /// <summary>
    /// token
    /// </summary>
    private string token;

    /// <summary>
    /// Folder name of the chosen download, which is the file name with ".zip" removed. It is set on
    /// click and again when a zip is written, shown on the small address card by GetSize, and
    /// passed to EditProjectUI on confirm.
    /// </summary>
    private string downLoadName;

    /// <summary>
    /// 所有资源数总和页
    /// </summary>
    private Text totalPageText;
    /// <summary>
    /// 左上角 地址UI 的 loading 条
    /// </summary>
    private Image addressImage_Scrollbar;
    /// <summary>
    /// 上一页按钮
    /// </summary>
    private Button pageUpButton;
    /// <summary>
    /// 下一页按钮
    /// </summary>
    private Button pageDownButton;
    /// <summary>
    /// goto 按钮
    /// </summary>
    private Button goButton;
    /// <summary>
    /// 下载进度界面的大小 按钮
    /// </summary>
    private Button downloadProgress_SizeButton;
    /// <summary>
    /// 下载进度界面的关闭按钮
    /// </summary>
    private Button downloadProgress_CloseButton;
    /// <summary>
    /// 下载完成界面的关闭按钮
    /// </summary>
    private Button downloadComplete_CloseButton;
    /// <summary>
    /// 下载完成界面的确定按钮
    /// </summary>
    private Button downloadComplete_ConfirmButton;
    /// <summary>
    /// 下载完成界面的确定后不在出现Toggle
    /// </summary>
    private Toggle downloadComplete_IfToggle;
    /// <summary>
    /// 下载进度UI的 loading 条
    /// </summary>
    private Scrollbar downloadProgress_Scrollbar;
    /// <summary>
    /// 当前分页输入框 goto_input_filed
    /// </summary>
    private InputField addressUI_GotoInputField;

    /// <summary>
    /// 资源列表
    /// </summary>
    private List<GameObject> assetStorePrefabObjList;
    /// <summary>
    /// 分页 所有分页对象
    /// </summary>
    public List<GameObject> totalPageObjList = new List<GameObject>();

    /// <summary>
    /// Caches every child by a fixed hierarchy path. If a child is renamed, Transform.Find returns
    /// null and the following .gameObject or GetComponent access throws, so these paths must match
    /// the scene.
    /// </summary>
    private void Awake()
    {
        parentGO = gameObject;
        downTypeDic = new Dictionary<string, GameObject>();
        _downTypeDic = new Dictionary<GameObject, string>();
        // Item template inside the scroll view. Start clones it, and the template itself stays in
        // the hierarchy until GetDownlond hides it after a download.
        assetStorePrefabObj = parentGO.transform.Find("Scroll View/Viewport/Content/Button").gameObject;
        addressObj = parentGO.transform.Find("AddressUI/AddressImage").gameObject;
        // Small card under AddressImage. Its Image child is the fill bar that GetDownlond drives,
        // and GetSize writes the download name into its NameText.
        addressPrefabObj = parentGO.transform.Find("AddressUI/AddressImage/prefabObj").gameObject;

        pageButtonObj = parentGO.transform.Find("AddressUI/PageGrid/Grid/PageButtonObj").gameObject;
        pageGrid = parentGO.transform.Find("AddressUI/PageGrid/Grid").gameObject;
        totalPageText = parentGO.transform.Find("AddressUI/PageGrid/Text").GetComponent<Text>();
        pageUpButton = parentGO.transform.Find("AddressUI/PageGrid/PageUpButton").GetComponent<Button>();
        pageDownButton = parentGO.transform.Find("AddressUI/PageGrid/PageDownButton").GetComponent<Button>();
        goButton = parentGO.transform.Find("AddressUI/PageGrid/GoToInputField/GoButton").GetComponent<Button>();
        addressImage_Scrollbar = parentGO.transform.Find("AddressUI/AddressImage/prefabObj/Image").GetComponent<Image>();
        addressUI_GotoInputField = parentGO.transform.Find("AddressUI/PageGrid/GoToInputField").GetComponent<InputField>();

        // The two popups are shown and hidden by playing their DOTweenAnimation forward or
        // backwards, not only by SetActive.
        downloadProgressImage = parentGO.transform.Find("DownloadProgressImage").gameObject;
        downloadCompleteImage = parentGO.transform.Find("DownloadCompleteImage").gameObject;
        downloadProgress_SizeButton = parentGO.transform.Find("DownloadProgressImage/SizeButton").GetComponent<Button>();
        downloadProgress_CloseButton = parentGO.transform.Find("DownloadProgressImage/CloseButton").GetComponent<Button>();
        downloadProgress_Scrollbar = parentGO.transform.Find("DownloadProgressImage/Scrollbar").GetComponent<Scrollbar>();

        downloadComplete_ConfirmButton = parentGO.transform.Find("DownloadCompleteImage/ConfirmButton").GetComponent<Button>();
        downloadComplete_IfToggle = parentGO.transform.Find("DownloadCompleteImage/IfToggle").GetComponent<Toggle>();
        downloadComplete_CloseButton = parentGO.transform.Find("DownloadCompleteImage/CloseButton").GetComponent<Button>();
        loginTween = parentGO.transform.Find("LoginTween").gameObject;
    }

    // Use this for initialization
    void Start()
    {
        assetStorePrefabObjList = new List<GameObject>();
        // Exactly 15 slots match the showCount of 15 that GetInitIE posts, so each item of a
        // returned page has a slot at the same index.
        for (var i = 0; i < 15; i++)
        {
            var _assetStorePrefabObj = Instantiate(assetStorePrefabObj);
            // The clones are parented beside the template so the content layout arranges them.
            // Scale is reset because SetParent keeps world scale by default, which could leave a
            // clone resized.
            _assetStorePrefabObj.transform.SetParent(assetStorePrefabObj.transform.parent.transform);
            _assetStorePrefabObj.transform.localScale = Vector3.one;
            assetStorePrefabObjList.Add(_assetStorePrefabObj);
        }
        downloadProgress_CloseButton.onClick.AddListener(() =>
        {
            downloadProgressImage.GetComponent<DOTweenAnimation>().DOPlayBackwards();
        });
        downloadComplete_CloseButton.onClick.AddListener(() =>
        {
            downloadCompleteImage.GetComponent<DOTweenAnimation>().DOPlayBackwards();
        });
        // Paging only starts a load when a neighbouring page exists. For example, on page 1 the up
        // button does nothing, and on the last page the down button does nothing. currentPage is
        // set by GetInitIE, and totalPage only on its _isBo path.
        pageUpButton.onClick.AddListener(() =>
        {
            if (currentPage > 1)
            {
                StartCoroutine(GetInitIE(currentPage - 1));
            }
        });
        pageDownButton.onClick.AddListener(() =>
        {
            if (currentPage < totalPage)
            {
                StartCoroutine(GetInitIE(currentPage + 1));
            }
        });
        // Shrinks the progress popup toward the small address card so the download continues in
        // the corner.
        downloadProgress_SizeButton.onClick.AddListener(() =>
        {
            GetSize(downloadProgressImage.transform, addressPrefabObj.transform.position, true);
        });
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// 获取初始化场景列表内容
    /// </summary>
    /// <param name="value"> 当前页数  </param>
    /// <returns></returns>
    public IEnumerator GetInitIE(int value, bool _isBo = false)
    {
        // Icon cache folder under the data path. Icons are stored here by a derived file name and
        // reused on later page loads.
        if (!Directory.Exists(Application.dataPath + "/Video"))
        {
            Directory.CreateDirectory(Application.dataPath + "/Video");
        }

        // The token must be fetched before the URL is built, because it is appended to the request
        // URL. Yielding the string just delays one frame.
        yield return token = Token.Instance.GetToken();
        WWWForm wwwForm = new WWWForm();
        // Asks the server for 15 items of page value. The response is expected to carry
        // "page.totalPage" and a "data" array of items.
        wwwForm.AddField("showCount", 15);
        wwwForm.AddField("currentPage", value);

        WWW www = new WWW(GetTable.GetGame("url_root") + GetTable.GetGame("url_goods_sample") + token, wwwForm);
        yield return www;

        // Every slot is hidden before the result is checked, so on a request error the list stays
        // empty and only the error is logged.
        for (int i = 0; i < assetStorePrefabObjList.Count; i++)
        {
            assetStorePrefabObjList[i].SetActive(false);
        }
        if (string.IsNullOrEmpty(www.error))
        {
            JsonData jsonData = JsonMapper.ToObject(www.text);
            Debug.Log(www.text);
            // When EditProjectUI.is_ar is false, the coroutine yields once and ends, leaving all
            // slots hidden.
            if (EditProjectUI.is_ar == false)
            {
                yield return 1;
            }
            else
            {
                if (_isBo)
                {
                    // Only this first-load path updates totalPage, which the paging buttons and
                    // SetCurrentPage rely on later.
                    totalPage = int.Parse(jsonData["page"]["totalPage"].ToString());
                    // Labels at most the first six page buttons 1..n. For example, totalPage 4
                    // labels buttons 1–4, and totalPage 9 labels 1–6.
                    for (var i = 0; i < ((int.Parse(jsonData["page"]["totalPage"].ToString()) >= 6) ? 6 : int.Parse(jsonData["page"]["totalPage"].ToString())); i++)
                    {
                        totalPageObjList[i].transform.Find("Text").GetComponent<Text>().text = (i + 1).ToString();
                        totalPageObjList[i].SetActive(true);
                    }
                    // Above six pages, the "Text" ellipsis is shown and moved to the
                    // second-to-last child of the grid, just before the last button. The last
                    // button is labelled with the total, so 9 pages read 1–6 … 9.
                    if (int.Parse(jsonData["page"]["totalPage"].ToString()) > 6)
                    {
                        pageGrid.transform.Find("Text").gameObject.SetActive(true);

                        pageGrid.transform.Find("Text").SetSiblingIndex(pageGrid.transform.childCount - 2);
                        totalPageObjList[totalPageObjList.Count - 1].transform.Find("Text").GetComponent<Text>().text = jsonData["page"]["totalPage"].ToString();
                        totalPageObjList[totalPageObjList.Count - 1].SetActive(true);
                    }
                    // Wires every page button and then disables the first one as the current page.
                    // Enabling happens inside OnClickTotalPageObj, so it must run before this
                    // line.
                    OnClickTotalPageObj();
                    totalPageObjList[0].GetComponent<Button>().interactable = false;
                    totalPageText.text = "共" + totalPage + "页";

                }
                else
                {
                    // Later loads renumber the buttons first and then disable whichever button's
                    // label equals the requested page, so the current page is found by its label
                    // rather than by its index.
                    SetCurrentPage(value, totalPage, true);
                    foreach (var totalPageObj in totalPageObjList)
                    {
                        if (totalPageObj.transform.Find("Text").GetComponent<Text>().text == value.ToString())
                        {
                            totalPageObj.GetComponent<Button>().interactable = false;
                        }
                        else
                        {
                            totalPageObj.GetComponent<Button>().interactable = true;
                        }
                    }
                }

                // Shows one slot per returned item before any icon loads. Slots beyond the item
                // count stay hidden from the loop above.
                for (var i = 0; i < jsonData["data"].Count; i++)
                {
                    assetStorePrefabObjList[i].SetActive(true);
                }

                // The spinner stays up while the icons load one after another, because each
                // iteration yields on its own image request.
                loginTween.SetActive(true);
                // Buttons now belong to the items of this page, so the button-to-url map is
                // rebuilt from scratch at the assignment below.
                _downTypeDic.Clear();
                for (var i = 0; i < jsonData["data"].Count; i++)
                {
                    // Cache file name is the image URL with the configured prefix removed and
                    // slashes turned into underscores. For example, a remainder "a/b.png" becomes
                    // "a_b.png".
                    var imageName = jsonData["data"][i]["image"].ToString().Replace(GetTable.GetGame("sampleimage"), string.Empty).Replace("/", "_");
                    WWW imageWWW;
                    var imagePath = Application.dataPath + "/Video/" + imageName;
                    // If the derived name resolves outside the Video folder, for example through
                    // "..", the icon is still fetched from the network but never written to disk.
                    var canCacheImage = IsInsideFolder(Application.dataPath + "/Video", imagePath);
                    if (!canCacheImage || !File.Exists(imagePath))
                    {
                        imageWWW = new WWW(jsonData["data"][i]["image"].ToString());
                        yield return imageWWW;
                        // A failed load clears the texture so a reused slot doesn't keep the
                        // previous page's icon.
                        if (imageWWW.error != null)
                        {
                            assetStorePrefabObjList[i].transform.Find("IconImage").GetComponent<RawImage>().texture = null;
                        }
                        if (imageWWW.error == null)
                        {
                            assetStorePrefabObjList[i].transform.Find("IconImage").GetComponent<RawImage>().texture = imageWWW.texture;
                            if (canCacheImage)
                            {
                                File.WriteAllBytes(imagePath, imageWWW.bytes);
                            }
                        }
                    }
                    else
                    {
                        imageWWW = new WWW("file://" + Application.dataPath + "/Video/" + imageName);
                        yield return imageWWW;
                        if (imageWWW.error != null)
                        {
                            assetStorePrefabObjList[i].transform.Find("IconImage").GetComponent<RawImage>().texture = null;
                        }
                        if (imageWWW.error == null)
                        {
                            assetStorePrefabObjList[i].transform.Find("IconImage").GetComponent<RawImage>().texture = imageWWW.texture;
                        }
                    }
                    currentPage = value;
                    assetStorePrefabObjList[i].SetActive(true);
                    assetStorePrefabObjList[i].transform.Find("NameText").GetComponent<Text>().text = jsonData["data"][i]["sampleName"].ToString();
                    var url = jsonData["data"][i]["uriPath"].ToString();
                    var name = jsonData["data"][i]["fileName"].ToString();
                    // The icon bytes are kept so GetDownlond can save them as a .jpg beside the
                    // downloaded zip.
                    var _bytes = imageWWW.bytes;
                    var butObj = assetStorePrefabObjList[i].transform.Find("DownlondButton").gameObject;
                    _downTypeDic[butObj] = url;
                    // State priority: a zip already on disk wins. Otherwise the button shows
                    // ziping only if this url's download was started from this same slot object.
                    // In every other case it is reset and rebound to the current item.
                    if (GetDownlondType(name))
                    {
                        SetDownlondType(butObj, DownlondType.completed);
                    }
                    else
                    {
                        if (downTypeDic.ContainsKey(url) && downTypeDic[url] == butObj)
                        {
                            SetDownlondType(butObj, DownlondType.ziping);
                        }
                        else
                        {
                            SetDownlondType(butObj, DownlondType.none);
                            // Listeners are removed before rebinding, so clicking a reused slot
                            // can't also start the download of an item shown there earlier.
                            butObj.GetComponent<Button>().onClick.RemoveAllListeners();
                            OnClickDownlond(butObj, url, name, _bytes);
                        }
                    }
                }
                // Hides the spinner and refreshes the page buttons and goto field for the loaded
                // page.
                loginTween.SetActive(false);
                currentPage = value;
                SetCurrentPage(value, totalPage, true);
            }
        }
        else
        {
            Debug.Log(www.error);
        }
    }
    /// <summary>
    /// 当前下载对象添加事件
    /// </summary>
    /// <param name="butObj"></param>
    /// <param name="url"></param>
    /// <param name="name"></param>
    /// <param name="_bytes"></param>
    public void OnClickDownlond(GameObject butObj, string url, string name, byte[] _bytes)
    {
        // The closure captures this item's url, name and icon bytes, so the click downloads
        // exactly the item bound at bind time. The url entry is only added once, because
        // Dictionary.Add throws on a duplicate key.
        butObj.GetComponent<Button>().onClick.AddListener(() =>
        {
            butObj.GetComponent<Button>().interactable = false;
            if (!downTypeDic.ContainsKey(url))
            {
                downTypeDic.Add(url, butObj);
            }
            butObj.transform.Find("DownlondImage").GetComponent<Image>().color = Color.gray;
            butObj.transform.Find("DownlondText").GetComponent<Text>().text = "下载中";
            butObj.transform.Find("DownlondText").GetComponent<Text>().color = Color.gray;
            StartCoroutine(GetDownlond(url, name, _bytes));
            downLoadName = name.Replace(".zip", string.Empty);
        });
    }

    /// <summary>
    /// 设置资源下载状态
    /// </summary>
    /// <param name="butObj"></param>
    /// <param name="_type"></param>
    private void SetDownlondType(GameObject butObj, DownlondType _type)
    {
        // Completed and ziping both disable and grey the button and differ only in the label. None
        // re-enables the button with white colours.
        switch (_type)
        {
            case DownlondType.completed:
                butObj.GetComponent<Button>().interactable = false;
                butObj.transform.Find("DownlondImage").GetComponent<Image>().color = Color.gray;
                butObj.transform.Find("DownlondText").GetComponent<Text>().color = Color.gray;

                butObj.transform.Find("DownlondText").GetComponent<Text>().text = "已下载";
                break;
            case DownlondType.ziping:
                butObj.GetComponent<Button>().interactable = false;
                butObj.transform.Find("DownlondImage").GetComponent<Image>().color = Color.gray;
                butObj.transform.Find("DownlondText").GetComponent<Text>().color = Color.gray;
                butObj.transform.Find("DownlondText").GetComponent<Text>().text = "下载中";
                break;
            case DownlondType.none:
                butObj.GetComponent<Button>().interactable = true;
                butObj.transform.Find("DownlondImage").GetComponent<Image>().color = Color.white;
                butObj.transform.Find("DownlondText").GetComponent<Text>().color = Color.white;
                butObj.transform.Find("DownlondText").GetComponent<Text>().text = "下载";
                break;
        }
    }

    /// <summary>
    /// 获取资源是否已下载到本地
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    private bool GetDownlondType(string name)
    {
        // True only when both the folder and the zip inside it exist. For example, "x.zip"
        // requires streamingAssets/x/x.zip. Replace removes every ".zip" in the name, not just the
        // suffix.
        if (!Directory.Exists(Application.streamingAssetsPath + "/" + name.Replace(".zip", string.Empty)))
        {
            return false;
        }
        else
        {
            if (!File.Exists(Application.streamingAssetsPath + "/" + name.Replace(".zip", string.Empty) + "/" + name))
            {
                return false;
            }
        }
        return true;

    }
    /// <summary>
    /// 获取下载内容
    /// </summary>
    /// <param name="url"> 下载链接 </param>
    /// <returns></returns>
    private IEnumerator GetDownlond(string url, string name, byte[] _bytes)
    {
        // Defers the work to the next frame, so StartCoroutine returns to the click handler right
        // away.
        yield return null;
        var assetFolder = Application.streamingAssetsPath + "/" + name.Replace(".zip", string.Empty);
        // Before any network call, the target folder and both target files must resolve strictly
        // inside streaming assets. For example, "../y.zip" resolves to a sibling of streaming
        // assets and is rejected with only a log line.
        if (!IsInsideFolder(Application.streamingAssetsPath, assetFolder)
            || !IsInsideFolder(assetFolder, assetFolder + "/" + name)
            || !IsInsideFolder(assetFolder, assetFolder + "/" + name.Replace(".zip", ".jpg")))
        {
            Debug.Log("Invalid file name: " + name);
            yield break;
        }
        WWW www = new WWW(url);
        // Recentres the progress popup and opens it before the request is polled.
        downloadProgressImage.transform.localPosition = Vector3.zero;
        downloadProgressImage.SetActive(true);
        downloadProgressImage.GetComponent<DOTweenAnimation>().DOPlayForward();
        while (!www.isDone)
        {
            // Progress runs from 0 to 1. The popup bar gets half of it and the card fill gets all
            // of it, so progress 0.4 gives a bar size of 0.2 and a fill of 0.4. The popup bar is
            // only set to 1 after the files are written.
            downloadProgress_Scrollbar.size = www.progress * 100 * 0.005f;
            addressImage_Scrollbar.fillAmount = www.progress * 100 * 0.01f;
            yield return null;
        }

        if (string.IsNullOrEmpty(www.error))
        {
            yield return www;
            // Skips writing when the zip is already on disk. Otherwise it creates the folder and
            // writes the icon as name with ".zip" replaced by ".jpg", then the zip. The loop then
            // nudges the bar by 0.001 every 10 ms until the zip file exists.
            if (!GetDownlondType(name))
            {
                downLoadName = name.Replace(".zip", string.Empty);
                Directory.CreateDirectory(Application.streamingAssetsPath + "/" + name.Replace(".zip", string.Empty));
                File.WriteAllBytes(Application.streamingAssetsPath + "/" + name.Replace(".zip", string.Empty) + "/" + name.Replace(".zip", ".jpg"), _bytes);
                File.WriteAllBytes(Application.streamingAssetsPath + "/" + name.Replace(".zip", string.Empty) + "/" + name, www.bytes);

                while (!File.Exists(Application.streamingAssetsPath + "/" + name.Replace(".zip", string.Empty) + "/" + name))
                {
                    downloadProgress_Scrollbar.size += 0.001f;
                    yield return new WaitForSeconds(0.01f);
                }
            }
            // Fills the bar, waits a second, closes the progress popup, and waits another second
            // for it to close. It then hides the template and the address card and shows the
            // completion popup.
            downloadProgress_Scrollbar.size = 1f;
            yield return new WaitForSeconds(1f);
            downloadProgressImage.GetComponent<DOTweenAnimation>().DOPlayBackwards();
            yield return new WaitForSeconds(1f);
            assetStorePrefabObj.SetActive(false);
            addressObj.SetActive(false);
            downloadCompleteImage.SetActive(true);

            // Appends "name is_ar" to down.txt, for example "x.zip True", since a bool prints as
            // True or False. A missing file is created empty as UTF-8 first.
            if (File.Exists(Application.streamingAssetsPath + "/down.txt"))
            {
                wirteFile(Application.streamingAssetsPath + "/down.txt", name + " " + EditProjectUI.is_ar);
            }
            else
            {
                File.WriteAllText(Application.streamingAssetsPath + "/down.txt", string.Empty, Encoding.UTF8);
                wirteFile(Application.streamingAssetsPath + "/down.txt", name + " " + EditProjectUI.is_ar);
            }
            // The button is only marked completed if it still maps back to this url. For example,
            // if a download starts from slot 3 on page 1 and the user then moves to page 2, slot 3
            // shows another item and is left alone.
            if (downTypeDic.ContainsKey(url))
            {
                if (_downTypeDic.ContainsKey(downTypeDic[url]) && _downTypeDic[downTypeDic[url]] == url)
                {
                    SetDownlondType(downTypeDic[url], DownlondType.completed);
                }
            }
            downloadCompleteImage.GetComponent<DOTweenAnimation>().DOPlayForward();
            // Old listeners are cleared so a second finished download doesn't make confirm run
            // twice.
            downloadComplete_ConfirmButton.onClick.RemoveAllListeners();
            downloadComplete_ConfirmButton.onClick.AddListener(() =>
            {
                OnDownLoadConfirm();
            });
        }
        else
        {
            Debug.Log(www.error);
            // On failure the button is reset only if it still shows this item. Removing the url
            // entry lets a later click add it again and retry.
            if (_downTypeDic.ContainsKey(downTypeDic[url]) && _downTypeDic[downTypeDic[url]] == url)
            {
                SetDownlondType(downTypeDic[url], DownlondType.none);
            }
            downTypeDic.Remove(url);
            downloadProgressImage.GetComponent<DOTweenAnimation>().DOPlayBackwards();
        }
    }

    /// <summary>
    /// Treats the page buttons as a row: index 0 is page 1, the last index is the total, and the
    /// indices between form a sliding window. "Text1" is the left ellipsis at sibling 2, and "Text"
    /// is the right ellipsis just before the last child. With six or fewer pages no branch matches,
    /// and the labels stay as GetInitIE set them.
    /// </summary>
    public void SetCurrentPage(int _currentPage, int _maxCurrentPage, bool _isBo)
    {
        pageGrid.transform.Find("Text").gameObject.SetActive(false);
        pageGrid.transform.Find("Text1").gameObject.SetActive(false);
        addressUI_GotoInputField.text = _currentPage.ToString();
        //当前页数大于5 && 当前页数小于总页数-4  显示第1个省略号、当前页总页数从左往右四个按钮；
        if (_currentPage >= 5 && _currentPage <= _maxCurrentPage - 4)
        {
            // Example with seven buttons, page 6 of 12 and _isBo true: indices 1–5 become 5–9, so
            // the row reads 1 … 5 6 7 8 9 … 12. With _isBo false the window starts at the current
            // page instead, giving 6–10.
            if (_isBo == false)
            {
                for (var i = 1; i < totalPageObjList.Count - 1; i++)
                {
                    if (_currentPage + i - 1 <= _maxCurrentPage)
                    {
                        totalPageObjList[i].transform.Find("Text").GetComponent<Text>().text = (_currentPage + i - 1).ToString();
                    }
                }
            }
            else
            {
                for (var i = 1; i < totalPageObjList.Count - 1; i++)
                {
                    if (_currentPage + i - 2 <= _maxCurrentPage)
                    {
                        totalPageObjList[i].transform.Find("Text").GetComponent<Text>().text = (_currentPage + i - 2).ToString();
                    }
                }
            }
            pageGrid.transform.Find("Text1").gameObject.SetActive(true);

            pageGrid.transform.Find("Text1").SetSiblingIndex(2);

            // The right ellipsis shows only while a gap remains before the last button. For
            // example, a window starting at 5 with 12 pages gives 5 < 8, so it is shown.
            if (int.Parse(totalPageObjList[1].transform.Find("Text").GetComponent<Text>().text) < _maxCurrentPage - 4)
            {
                pageGrid.transform.Find("Text").gameObject.SetActive(true);
            }
            else
            {
                pageGrid.transform.Find("Text").gameObject.SetActive(false);
            }

            pageGrid.transform.Find("Text").SetSiblingIndex(pageGrid.transform.childCount - 2);
        }
        //当前页数小于5 && 总数大于6 
        else if (_currentPage < 5 && _maxCurrentPage > 6)
        {
            // Near the start, every button but the last is labelled from 1 upward, so seven
            // buttons with 12 pages read 1 2 3 4 5 6 … 12. Only the right ellipsis shows.
            if (_currentPage >= 1)
            {
                for (var i = 0; i < totalPageObjList.Count - 1; i++)
                {
                    totalPageObjList[i].transform.Find("Text").GetComponent<Text>().text = (i + 1).ToString();
                }
            }
            pageGrid.transform.Find("Text").gameObject.SetActive(true);
            pageGrid.transform.Find("Text1").gameObject.SetActive(false);
            pageGrid.transform.Find("Text").SetSiblingIndex(pageGrid.transform.childCount - 2);
        }
        else if (_currentPage > _maxCurrentPage - 5 && _maxCurrentPage > 6)
        {
            if (_currentPage <= _maxCurrentPage)
            {
                // Near the end, indices 1 to Count-2 count up to the page before the total. For
                // seven buttons and 12 pages they get 7–11, so the row reads 1 … 7 8 9 10 11 12.
                // Only the left ellipsis shows.
                for (var i = totalPageObjList.Count - 2; i >= 1; i--)
                {
                    totalPageObjList[totalPageObjList.Count - 1 - i].transform.Find("Text").GetComponent<Text>().text = (_maxCurrentPage - i).ToString();
                }
            }
            pageGrid.transform.Find("Text1").gameObject.SetActive(true);
            pageGrid.transform.Find("Text").gameObject.SetActive(false);
            pageGrid.transform.Find("Text1").SetSiblingIndex(2);
        }
        addressUI_GotoInputField.text = _currentPage.ToString();
    }

    /// <summary>
    /// 切换当前分页数事件
    /// </summary>
    private void OnClickTotalPageObj()
    {
        // Each handler reads its button's label at click time, because SetCurrentPage relabels
        // buttons while the handlers stay attached. Listeners are cleared first so repeated first
        // loads don't stack handlers.
        foreach (var totalPageObj in totalPageObjList)
        {
            var but = totalPageObj.GetComponent<Button>();
            but.interactable = true;
            but.onClick.RemoveAllListeners();
            but.onClick.AddListener(() =>
            {
                // 按钮上当前显示的页数（翻页后按钮会重新编号）
                var value = int.Parse(totalPageObj.transform.Find("Text").GetComponent<Text>().text);
                foreach (var pageObj in totalPageObjList)
                {
                    pageObj.GetComponent<Button>().interactable = true;
                }
                Debug.Log(value);
                StartCoroutine(GetInitIE(value));
                but.interactable = false;
            });
        }
    }
    private void OnDownLoadConfirm()
    {
        // The "IfToggle" preference is only ever set to "true" here and is never cleared.
        if (downloadComplete_IfToggle.isOn == true)
        {
            PlayerPrefs.SetString("IfToggle", "true");
        }
        // Hands the last stored download name to EditProjectUI, then closes the completion popup.
        EditProjectUI.Instance.OnClickVacancy(downLoadName, false);
        downloadCompleteImage.GetComponent<DOTweenAnimation>().DOPlayBackwards();
    }
    /// <summary>
    /// 缩小或者开启图片
    /// </summary>
    /// <param name="tran"></param>
    /// <param name="vect"></param>
    private void GetSize(Transform tran, Vector3 vect, bool _isbo)
    {
        // Only called with true in this code. It moves the progress popup onto the address card
        // over 0.8 s after a 0.2 s delay, shows the card with the download name sized by
        // StartScript.TextSize, and plays the popup animation backwards.
        if (_isbo)
        {
            tran.DOMove(vect, 0.8f).SetDelay(0.2f);
            tran.DOPlayForward();
            addressObj.SetActive(true);
            addressPrefabObj.transform.Find("NameText").GetComponent<Text>().text = downLoadName;
            StartScript.TextSize(addressPrefabObj.transform.Find("NameText").GetComponent<Text>(), 394);
            addressPrefabObj.SetActive(true);
            tran.GetComponent<DOTweenAnimation>().DOPlayBackwards();
        }
        else
        {
            tran.DOMove(vect, 1f).PlayForward();
            tran.GetComponent<DOTweenAnimation>().DOPlayBackwards();
        }
    }

    private static bool IsInsideFolder(string baseFolder, string path)
    {
        // The root is normalised to end in exactly one separator, so "/data/Video" does not match
        // "/data/Video2/x". Requiring a strictly longer path rejects the folder itself. Comparison
        // ignores case.
        var root = Path.GetFullPath(baseFolder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
        var full = Path.GetFullPath(path);
        return full.Length > root.Length && full.StartsWith(root, System.StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// 在指定位置写入文件 并不本覆盖
    /// </summary>
    /// <param name="path"></param>
    /// <param name="info"></param>
    private void wirteFile(string path, string info)
    {
        StreamWriter sw;
        // FileInfo.AppendText creates the file if it is missing and otherwise appends, so earlier
        // lines are kept. Each call adds one line ending in a newline.
        FileInfo fi = new FileInfo(path);
        sw = fi.AppendText();
        sw.WriteLine(info);
        sw.Close();
        sw.Dispose();
    }
}
