/*
 * Runs a login screen with two panels: an account and password form and a QR-code panel. Awake
 * caches the child controls, creates a persistent Token object and starts QR polling; Start wires
 * the buttons and restores saved credentials from PlayerPrefs, with the password encrypted for the
 * current Windows user. On the account path, GetAccountIE gets a token and SendLoginMsg posts the
 * credentials, fills the static user fields and asks the Loading component to load the Project
 * scene. On the QR path, GetWeixing polls remote endpoints until credentials come back, then sends
 * them down the same account path. Failures show a message in the hint panel.
 */
using UnityEngine;
using System.Collections;

using UnityEngine.UI;
using DG.Tweening;
using LitJson;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

using UnityEngine.SceneManagement;

public class LoginAccountUI : MonoBehaviour
{
    GameObject parentGO;


    /// <summary>
    /// These are static, so the values set by SendLoginMsg after a successful login survive the
    /// scene change that follows.
    /// </summary>
    public static string nickName;
    public static string userId;

    public static Texture2D avatar;

    /// <summary>
    /// Set in Awake, so it points to the most recently awakened instance.
    /// </summary>
    public static LoginAccountUI Instance;

    #region LoginAccountUI 控件变量

    public GameObject loginAccountObj;

    private GameObject loginWeChatObj, hintObj, projectsBackObj;

    //选中记住密码
    bool is_rememb;

    /// <summary>
    /// Shared by both loops in GetWeixing: 50000 marks the end of the wait without success, and
    /// 50002 marks a successful callback.
    /// </summary>
    int pollCount = 0;

    string url;

    /// <summary>
    /// Makes sure the login page opens in the browser at most once during this component's life.
    /// </summary>
    bool is_OpenUrl = false;

    //正在轮询的二维码登录
    Coroutine weixingIE;
    #endregion

    #region LoginIDentityUI

    Text contentText;
    private Button loginButton, cancelButton, weChatButton, backButton, confirmButton;

    private Toggle remembToggle;
    #endregion

    #region WeChatLoginUI
    /// <summary>
    /// Written by GetAccountIE; the same-named parameter of SendLoginMsg hides this field inside
    /// that method.
    /// </summary>
    string token;

    RawImage codeRawImage;

    InputField accountInputField, passwordInputField;

    CanvasGroup accountCanvasGroup, weChatCanvasGroup;
    #endregion


    AsyncOperation async;

    void Awake()
    {
        // The field is static and keeps its value across scene loads, so it is cleared here to
        // drop any avatar from an earlier login.
        avatar = null;
        parentGO = this.gameObject;

        Instance = this;

        loginAccountObj = parentGO.transform.Find("LoginAccount").gameObject;
        loginWeChatObj = parentGO.transform.Find("LoginWeChat").gameObject;
        hintObj = parentGO.transform.Find("HintUI").gameObject;

        accountCanvasGroup = loginAccountObj.GetComponent<CanvasGroup>();
        weChatCanvasGroup = loginWeChatObj.GetComponent<CanvasGroup>();

        loginButton = loginAccountObj.transform.Find("LoginButton").GetComponent<Button>();
        cancelButton = loginAccountObj.transform.Find("CancelButton").GetComponent<Button>();
        weChatButton = loginAccountObj.transform.Find("WeChatButton").GetComponent<Button>();

        remembToggle = loginAccountObj.transform.Find("RemembToggle").GetComponent<Toggle>();

        accountInputField = loginAccountObj.transform.Find("AccountInputField").GetComponent<InputField>();
        passwordInputField = loginAccountObj.transform.Find("PasswordInputField").GetComponent<InputField>();

        backButton = loginWeChatObj.transform.Find("BackButton").GetComponent<Button>();

        // Creates a new object that carries a Token component and is kept across scene loads,
        // before any login path asks Token.Instance for a token.
        InitGlobalToken();
        codeRawImage = loginWeChatObj.transform.Find("CodeRawImage").GetComponent<RawImage>();
        codeRawImage.texture = null;

        contentText = hintObj.transform.Find("ContentText").GetComponent<Text>();
        confirmButton = hintObj.transform.Find("ConfirmButton").GetComponent<Button>();

        weixingIE = StartCoroutine(GetWeixing());
    }

    void InitGlobalToken()
    {
        var tokenGameObject = new GameObject("GlobalTokenObject");
        if (tokenGameObject != null)
        {
            tokenGameObject.AddComponent<Token>();
            DontDestroyOnLoad(tokenGameObject);
        }
    }

    #region LoginAccountUI切换

    /// <summary>
    /// With is_Bo true the view switches to the QR panel and polling restarts with a blank image;
    /// with false it switches back to the form. Both panels stay active during the cross-fade, and
    /// the target panel becomes the last sibling so it draws on top. After the tween and a 0.4 s
    /// wait, the outgoing panel's alpha drops by 0.01 per step while the other rises. Starting from
    /// 1, that takes about 90 steps to reach 0.1, and each step waits at least one frame. At the
    /// end only the target panel stays active.
    /// </summary>
    IEnumerator TweenIE(bool is_Bo)
    {
        if (is_Bo)
        {
            codeRawImage.texture = null;
            StopCoroutine(weixingIE);
            weixingIE = StartCoroutine(GetWeixing());
        }

        loginAccountObj.SetActive(true);
        loginWeChatObj.SetActive(true);
        
        loginAccountObj.transform.SetSiblingIndex(is_Bo ? 0 : 1);
        loginWeChatObj.transform.SetSiblingIndex(is_Bo ? 1 : 0);

        if (is_Bo)
        {
            loginAccountObj.GetComponent<DOTweenAnimation>().DOPlayForward();
            loginWeChatObj.GetComponent<DOTweenAnimation>().DOPlayForward();
        }
        else
        {
            loginAccountObj.GetComponent<DOTweenAnimation>().DOPlayBackwards();
            loginWeChatObj.GetComponent<DOTweenAnimation>().DOPlayBackwards();
        }

        yield return new WaitForSeconds(0.4f);

        CanvasGroup canvasGroup = is_Bo ? accountCanvasGroup : weChatCanvasGroup;

        while (canvasGroup.alpha > 0.1f)
        {
            accountCanvasGroup.alpha += is_Bo ? -0.01f : 0.01f;

            weChatCanvasGroup.alpha += !is_Bo ? -0.01f : 0.01f;

            yield return new WaitForSeconds(0.001f);
        }

        loginAccountObj.SetActive(!is_Bo);
        loginWeChatObj.SetActive(is_Bo);
    }
    #endregion

    void Start()
    {
        // The base endpoint ends with an empty token parameter; SendLoginMsg appends each fresh
        // token to it.
        url = GetTable.GetGame("url_root") + "/api/authorize?format=json&interfaceId=100011&timestamp=20160129134502&appId=100000&abilityId=100000&testFlag=0&version=1.0&token=";

        cancelButton.onClick.AddListener(() =>
        {
            Application.OpenURL(GetTable.GetGame("url_cancel"));
        });

        weChatButton.onClick.AddListener(() =>
        {
            StartCoroutine(TweenIE(true));
        });

        backButton.onClick.AddListener(() =>
        {
            StartCoroutine(TweenIE(false));
        });

        if (PlayerPrefs.HasKey("is_rememb"))
        {
            // The stored value is inverted: 0 means remember and 1 means do not, matching the
            // toggle handler below.
            is_rememb = PlayerPrefs.GetInt("is_rememb") == 0 ? true : false;
        }
        remembToggle.isOn = is_rememb;
        remembToggle.onValueChanged.AddListener((var) =>
        {
            PlayerPrefs.SetInt("is_rememb", (var) ? 0 : 1);
            is_rememb = var;
        });

        // onEndEdit also fires when the field loses focus, so the Return check makes only Enter
        // submit. Unlike the button, this path does not reject empty fields.
        passwordInputField.onEndEdit.AddListener((var) =>
        {
            if (Input.GetKeyDown(KeyCode.Return))
            {
                StartCoroutine(GetAccountIE(accountInputField.text, passwordInputField.text));
            }
        });


        loginButton.onClick.AddListener(() =>
        {
            if (accountInputField.text == string.Empty || passwordInputField.text == string.Empty)
            {
                return;
            }
            StartCoroutine(GetAccountIE(accountInputField.text, passwordInputField.text));
        });

        confirmButton.onClick.AddListener(() =>
        {
            hintObj.SetActive(false);
        });

        // If the saved password can't be base64-decoded or decrypted for this user, the catch
        // clears the field instead of failing. When a username is saved without a password, both
        // fields keep their current text.
        if (PlayerPrefs.HasKey("username") && PlayerPrefs.HasKey("password"))
        {
            accountInputField.text = PlayerPrefs.GetString("username");
            try
            {
                passwordInputField.text = Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(PlayerPrefs.GetString("password")), null, DataProtectionScope.CurrentUser));
            }
            catch
            {
                passwordInputField.text = string.Empty;
            }
        }
        else if (!PlayerPrefs.HasKey("username"))
        {
            accountInputField.text = string.Empty;
            passwordInputField.text = string.Empty;
        }

        
    }

    void Update()
    {
        // Tab moves focus between the two fields in either direction; when neither has focus,
        // nothing happens.
        if (Input.GetKeyDown(KeyCode.Tab))
        {
            if (accountInputField.isFocused)
            {
                passwordInputField.Select();
            }
            else if (passwordInputField.isFocused)
            {
                accountInputField.Select();
            }
        }
    }

    #region 账号登陆
    public IEnumerator GetAccountIE(string _username, string _password)
    {
        // The assignment finishes before the yield, and yielding a string only waits one frame, so
        // the token is already known on the next line.
        yield return token = Token.Instance.GetToken();

        if (string.IsNullOrEmpty(token) == false)
        {
            StartCoroutine(SendLoginMsg(token, _username, _password));
        }
        else
        {
            contentText.text = "登录失败！请重新尝试登录";
            hintObj.SetActive(true);
        }
    }

    IEnumerator SendLoginMsg(string token, string _username, string _password)
    {
        // The form carries the username, the password and a fixed client name; the token is added
        // to the URL.
        WWWForm postForm = new WWWForm();
        postForm.AddField("username", _username);
        postForm.AddField("password", _password);
        postForm.AddField("client", "Unity");

        WWW www = new WWW(url + token, postForm);

        yield return www;
        UnityEngine.Debug.Log(www.text);
        JsonData json = new JsonData();


        // The response is parsed only when there was no network error; otherwise json stays an
        // empty JsonData.
        if (string.IsNullOrEmpty(www.error) == true)
        {
            json = JsonMapper.ToObject(www.text);
        }
        if (json.Keys.Contains("data") && json["data"] != null && json["data"].IsObject
            && json["data"].Keys.Contains("avatar") && json["data"]["avatar"] != null)
        {
            if (json["data"]["avatar"].ToString().Contains("http://"))
            {

                WWW avatarWWW = new WWW(json["data"]["avatar"].ToString());
                yield return avatarWWW;
                avatar = avatarWWW.texture;
            }
        }

        // The JSON indexers below throw on missing keys or wrong types, so an unexpected response
        // ends in the catch and shows the generic failure message.
        try
        {
            if (string.IsNullOrEmpty(www.error) == true)
            {
                // A login counts as successful only when code is "00000" and success is true; any
                // other reply goes to the error-code mapping below.
                if (json.Keys.Contains("code") && json["code"].ToString() == "00000" && (bool)json["success"] == true)
                {
                    if (is_rememb == false)
                    {
                        PlayerPrefs.DeleteKey("username");
                        PlayerPrefs.DeleteKey("password");
                    }
                    else
                    {
                        // The password is saved from the input field, not from the parameter,
                        // after encryption bound to the current user and base64 encoding for
                        // PlayerPrefs. On the QR path, GetWeixing fills the field first, so both
                        // paths save the same value.
                        PlayerPrefs.SetString("username", accountInputField.text);
                        PlayerPrefs.SetString("password", Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(passwordInputField.text), null, DataProtectionScope.CurrentUser)));
                    }

                    // The display name falls back in order: nickName, then phone, then eMail, then
                    // a fixed guest label.
                    var data = json["data"];
                    if( data.ContainsKey("nickName") && data["nickName"] != null)
                    {
                        nickName = data["nickName"].ToString();
                    }else if (data.ContainsKey("phone") && data["phone"] != null)
                    {
                        nickName = data["phone"].ToString();
                    }else if( data.ContainsKey("eMail") && data["eMail"]!= null)
                    {
                        nickName = data["eMail"].ToString();
                    }
                    else
                    {
                        nickName = "游客";
                    }
                    userId = data["userId"].ToString();

                    loginAccountObj.SetActive(false);
                    loginWeChatObj.SetActive(false);
                    hintObj.SetActive(false);
                    // The hand-off needs a Loading component on a child named "Loading" under the
                    // "Canvas" object.
                    GameObject.Find("Canvas").transform.Find("Loading").gameObject.GetComponent<Loading>().SetLoadProjectScene();
                    
                }
                else
                {
                    // Each known server error code maps to its own message; any other code gets
                    // the generic retry message.
                    switch (json["response"]["message"]["code"].ToString())
                    {
                        case "10001": contentText.text = "对不起，您输入用户名/密码错误！"; break;
                        case "10003": contentText.text = "用户名为空/对不起，您输入用户名和密码！"; break;
                        case "10004": contentText.text = "密码为空！"; break;
                        case "10006": contentText.text = "对不起，您账号被冻结,请联系管理员！"; break;
                        case "10010": contentText.text = " 对不起，您输入验证码错误！"; break;
                        case "10013": contentText.text = "重复登录5次错误,请等待30分钟..."; break;
                        case "99999": contentText.text = "业务繁忙！"; break;
                        default: contentText.text = "登录失败！请重新尝试登录"; break;
                    }

                    Debug.Log("SendLoginMsg failed...error code=  " + json["response"]["message"]["code"].ToString());
                    PlayerPrefs.SetString("password", null);
                    hintObj.SetActive(true);
                }
            }
            else
            {
                Debug.Log("SendLoginMsg failed...error =  " + www.error);
                contentText.text = "访问不到服务器，请检测您当前的网络！";
                hintObj.SetActive(true);
            }
        }
        catch
        {
            Debug.Log("SendLoginMsg catch ....");
            contentText.text = "登录失败！请重新尝试登录";
            hintObj.SetActive(true);
        }
    }
    #endregion


    #region 获取二维码
    /// <summary>
    /// Fetches a login page and reads a state id from the text between the "405:var h=\"" marker
    /// and "\";h=". The +11 skips the 11-character marker, and the last '/' segment is kept. It
    /// also takes the 31 characters starting at "connect/qrcode/", which leaves 16 characters after
    /// that 15-character prefix; the last segment of that path is the QR uuid. A network error ends
    /// the coroutine without showing a QR image.
    /// </summary>
    IEnumerator GetWeixing()
    {
        pollCount = 0;
        string[] str_s = new string[0];
        string[] str_id = new string[0];
        string src = string.Empty;
        //获取二维码唯一id
        WWW www = new WWW("http://service.example/app-web/wechat/login2");

        yield return www;
        Debug.Log(www.error);
        if (string.IsNullOrEmpty(www.error))
        {
            int min = www.text.IndexOf("405:var h=\"");
            int max = www.text.IndexOf("\";h=");
            str_id = www.text.Substring(min + 11, max - 11 - min).Split('/');
            src = www.text.Substring(www.text.IndexOf("connect/qrcode/"), 31);
            Debug.Log(src);
            str_s = src.Split('/');
            Debug.Log(str_id[str_id.Length - 1]);
        }
        else
        {
            yield break;
        }
        //获取二维码
        WWW qrWWW = new WWW("https://open.weixin.qq.com/" + src);
        yield return qrWWW;
        codeRawImage.texture = qrWWW.texture;
        //获取微信登陆json
        string wx_code = string.Empty;

        // Requests up to 50000 polls, one at a time. The first reply containing "405" yields the
        // code between the first single quote and "';", and setting the counter to 50000 ends the
        // loop.
        while (pollCount < 50000)
        {
            WWW pollWWW = new WWW("https://long.open.weixin.qq.com/connect/l/qrconnect?uuid=" + str_s[str_s.Length - 1]);
            yield return pollWWW;

            if (pollWWW.text.Contains("405"))
            {
                wx_code = pollWWW.text.Substring(pollWWW.text.IndexOf("'") + 1, pollWWW.text.IndexOf("';") - pollWWW.text.IndexOf("'") - 1);
                Debug.Log(wx_code);
                pollCount = 50000;
            }
            else
            {
                pollCount++;
            }
        }

        pollCount = 0;

        pollCount = 0;
        WWW callbackWWW;
        JsonData json;
        // Calls the callback with the state id and code. A reply with success true sets 50002 and
        // ends the loop. Otherwise the counter grows and waitVerify is checked: a code containing
        // "2" opens the login page once, and a code containing "1" starts a new GetWeixing run.
        do
        {
            callbackWWW = new WWW("http://service.example/app-web/wechat/callback/" + str_id[str_id.Length - 1] + "?code=" + wx_code + "&state=" + str_id[str_id.Length - 1]);
            yield return callbackWWW;
            Debug.Log(callbackWWW.url);
            try
            {
                json = JsonMapper.ToObject(callbackWWW.text);
            }
            catch
            {
                json = new JsonData();
            }
            if (json.ContainsKey("success") && bool.Parse(json["success"].ToString()))
            {
                pollCount = 50002;
            }
            else
            {
                pollCount++;
                WWW verifyWWW = new WWW("http://service.example/app-web/wechat/waitVerify/" + str_id[str_id.Length - 1]);
                yield return verifyWWW;
                Debug.Log(verifyWWW.text);
                json = JsonMapper.ToObject(verifyWWW.text);
                if (json["code"].ToString().Contains("2"))
                {
                    //开始登陆
                    if (!is_OpenUrl)
                    {
                        Application.OpenURL("http://service.example/app-web/wechat/login");
                        is_OpenUrl = true;
                    }
                    int waitCount = 0;

                    while (waitCount < 50000)
                    {
                        if (json["code"].ToString().Contains("1"))
                        {
                            StartCoroutine(GetWeixing());
                            waitCount = 50000;
                            yield return null;
                        }
                        waitCount++;
                    }


                }
            }
        } while (pollCount < 50000);
        // 50000 means the loop ran out without success. 50002 means success: the userId and
        // password in the callback reply fill the form and go through GetAccountIE. A missing key
        // throws, and the empty catch ignores it.
        if (pollCount == 50000)
        {
            Debug.Log("登录失败！");
        }
        else
        {
            WWW verifyWWW = new WWW("http://service.example/app-web/wechat/waitVerify/" + str_id[str_id.Length - 1]);
            yield return verifyWWW;
            try
            {
                json = JsonMapper.ToObject(callbackWWW.text);
                if (json["data"]["userId"].ToString() != null)
                {
                    accountInputField.text = json["data"]["userId"].ToString();
                }
                if (json["data"]["password"].ToString() != null)
                {
                    passwordInputField.text = json["data"]["password"].ToString();
                }
                StartCoroutine(GetAccountIE(accountInputField.text, passwordInputField.text));
            }
            catch
            {
            }
            Debug.Log(verifyWWW.text);
            Debug.Log(verifyWWW.url);
        }
    }
    #endregion
}
