/*
 * Drives one editor popup for a node in three modes: a single number input for text containing
 * "循环", "定时" or "执行", a three-operand arithmetic form, and a reorder list. Awake caches the child
 * UI, hides the popup and rebuilds the global-variable rows from stored text. name_Dic maps each
 * row object to its name and feeds every dropdown through GetOption, so dropdown index i means the
 * i-th key of name_Dic. Each Open method parses the node's controlValue into str_Dic, clears old
 * handlers with Init, then wires confirm to write a new controlValue and cancel to close through
 * TweeningIE. Stored strings put "&|u" between fields and "&|n" after each entry.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

//输入选项值界面 逻辑层
public class EditorControl : MonoBehaviour
{
    /// <summary>
    /// Popup root: each Open method shows it and plays its tween forward, and TweeningIE shrinks it
    /// closed.
    /// </summary>
    private GameObject parentGO;
    /// <summary>
    /// Set in Awake to the instance that awoke most recently.
    /// </summary>
    public static EditorControl Instance;


    //存储乱序值
    private Dictionary<GameObject, string> obj_Dic = new Dictionary<GameObject, string>();
    //存储结果值，value1，value2
    public Dictionary<string, string> str_Dic = new Dictionary<string, string>();
    //全局值
    public Dictionary<GameObject, string> name_Dic = new Dictionary<GameObject, string>();
    /// <summary>
    /// Suffixes that GetControlValue adds to the first field of entries 0, 1 and 2, so keys stay
    /// distinct by position; e.g. entry 1 "value1&amp;|u4" becomes key "value1$v1". Readers strip
    /// the suffix again with Replace.
    /// </summary>
    List<string> typeList = new List<string> { "$re", "$v1", "$v2" };
    /// <summary>
    /// One Toggle per global row, in creation order; the row object is the toggle's parent, which
    /// is how the delete and exclusive-selection handlers find it.
    /// </summary>
    List<Toggle> toggle_List =new List<Toggle>();
    //输入界面
    Text text1;
    Text text2;

    Button upButton;
    Button downButton;
    Button cancelButton;
    Button confirmButton;
    Dropdown inputDropdown;
    InputField valueInputField;
    ////逻辑界面1
    InputField resultInputField;
    InputField value1InputField;
    InputField value2InputField;
    ////计算方式
    Dropdown optionDropdown1;
    Dropdown optionDropdown2;
    Dropdown optionDropdown3;
    //结果值
    Dropdown resultDropdown;
    //一号数值
    Dropdown value1Dropdown;
    //二号数值
    Dropdown value2Dropdown;


    GameObject resultObj;
    GameObject value1Obj;
    GameObject value2Obj;
    GameObject inputValuesUI;
    GameObject optionValuesUI;
    GameObject orderValuesUI;
    GameObject globalUI;
    GameObject orderValuesContent;
    GameObject orderValuesPrefabs;
    GameObject globalGrid;
    GameObject globalPrefabObj;
    Button addButton;
    Button deleteButton;

    ////全局值选项
    List<string> str_List;
    private void Awake()
    {
        //找到自己的物体
        parentGO = gameObject;
        Instance = this;
        //找到子物体并赋值组件-----BEGIN-----
        inputValuesUI = parentGO.transform.Find("InputValuesUI").gameObject;
        optionValuesUI = parentGO.transform.Find("OptionValuesUI").gameObject;
        orderValuesUI = parentGO.transform.Find("OrderValuesUI").gameObject;
        globalUI = parentGO.transform.Find("GlobalUI").gameObject;
        text1 = inputValuesUI.transform.Find("Text1").GetComponent<Text>();
        text2 = inputValuesUI.transform.Find("Text2").GetComponent<Text>();
        inputDropdown = inputValuesUI.transform.Find("InputDropdown").GetComponent<Dropdown>();
        valueInputField = inputValuesUI.transform.Find("ValueInputField").GetComponent<InputField>();
        resultObj = optionValuesUI.transform.Find("Result").gameObject;
        value1Obj = optionValuesUI.transform.Find("Value1").gameObject;
        value2Obj = optionValuesUI.transform.Find("Value2").gameObject;
        optionDropdown1 = optionValuesUI.transform.Find("OptionDropdown1").GetComponent<Dropdown>();
        optionDropdown2 = optionValuesUI.transform.Find("OptionDropdown2").GetComponent<Dropdown>();
        optionDropdown3 = optionValuesUI.transform.Find("OptionDropdown3").GetComponent<Dropdown>();
        resultInputField = resultObj.transform.Find("ResultInputField").GetComponent<InputField>();
        value1InputField = value1Obj.transform.Find("Value1InputField").GetComponent<InputField>();
        value2InputField = value2Obj.transform.Find("Value2InputField").GetComponent<InputField>();
        resultDropdown = resultObj.transform.Find("ResultDropdown").GetComponent<Dropdown>();
        value1Dropdown = value1Obj.transform.Find("Value1Dropdown").GetComponent<Dropdown>();
        value2Dropdown = value2Obj.transform.Find("Value2Dropdown").GetComponent<Dropdown>();
        orderValuesContent = orderValuesUI.transform.Find("Scroll View/Viewport/Content").gameObject;
        orderValuesPrefabs = orderValuesUI.transform.Find("Scroll View/Viewport/Content/Prefabs").gameObject;
        upButton = orderValuesUI.transform.Find("UpButton").GetComponent<Button>();
        downButton = orderValuesUI.transform.Find("DownButton").GetComponent<Button>();
        globalGrid = globalUI.transform.Find("Mask/ParentGrid").gameObject;
        globalPrefabObj = globalUI.transform.Find("Mask/ParentGrid/prefabObj").gameObject;
        addButton = globalUI.transform.Find("ButtonImage/AddButton").GetComponent<Button>();
        deleteButton = globalUI.transform.Find("ButtonImage/DeleteButton").GetComponent<Button>();
        //找到子物体并赋值组件-----END-----

        parentGO.SetActive(false);

        // Each stored entry must hold three "&|u"-separated fields (uuid, name, value) as
        // GlobalDate writes them; an entry with fewer fields makes the indexing below throw.
        // Rebuilt rows keep the stored uuid as their object name.
        string[] tempList = NeedJson.Instance.GetNoisyPathList("globalDate");

        foreach (var item in tempList)
        {
            string[] tempItem = item.Split(new string[] { "&|u" }, System.StringSplitOptions.None);

            InstantiateGlobal(tempItem[0], tempItem[1],tempItem[2]);
        }

    }

    /// <summary>
    /// Awake deactivates the popup, so Start runs the first time an Open method activates it, and
    /// these listeners are added then.
    /// </summary>
    private void Start()
    {
        // Option 0 shows the typed-number field and option 1 the global-variable dropdown; value1
        // and value2 follow the same pattern. The confirm handler in OptionValuesOpen decides what
        // to save by which of each pair is active.
        optionDropdown1.onValueChanged.AddListener(delegate (int var) {

            if (optionDropdown1.value == 0 )
            {
                resultInputField.gameObject.SetActive(true);
                resultDropdown.gameObject.SetActive(false);
            }
            else if(optionDropdown1.value == 1)
            {
                resultInputField.gameObject.SetActive(false);
                resultDropdown.gameObject.SetActive(true);
            }
        });
        optionDropdown2.onValueChanged.AddListener(delegate (int var) {
            
            if (optionDropdown2.value == 0)
            {
                value1InputField.gameObject.SetActive(true);
                value1Dropdown.gameObject.SetActive(false);
            }
            else if(optionDropdown2.value == 1)
            {
                value1InputField.gameObject.SetActive(false);
                value1Dropdown.gameObject.SetActive(true);
            }
        });
        optionDropdown3.onValueChanged.AddListener(delegate (int var) {
            
            if (optionDropdown3.value == 0)
            {
                value2InputField.gameObject.SetActive(true);
                value2Dropdown.gameObject.SetActive(false);
            }
            else if(optionDropdown3.value == 1)
            {
                value2InputField.gameObject.SetActive(false);
                value2Dropdown.gameObject.SetActive(true);
            }
        });
        // New rows get a fresh Guid as their object name; InstantiateGlobal makes the default name
        // unique.
        addButton.onClick.AddListener(delegate () {
            InstantiateGlobal(string.Empty,"变量","0");
        });
        deleteButton.onClick.AddListener(delegate ()
        {
            // The toggle handler turns the others off, so at most one row is checked; breaking
            // right after RemoveAt means the shifted indices are never used.
            for (int i = 0; i < toggle_List.Count; i++)
            {
                if (toggle_List[i].isOn)
                {
                    name_Dic.Remove(toggle_List[i].transform.parent.gameObject);
                    Destroy(toggle_List[i].transform.parent.gameObject);
                    toggle_List.RemoveAt(i);
                    break;
                }
            }
            // Rebuilds the dropdowns so the removed name disappears and selections stay in range.
            GetOption();
        });
    }
    private void Update ()
    {
        
    }
    //实例化一个全局参数预制体
    public void InstantiateGlobal( string uuid = "",string name = "变量",string value = "0")
    {
        // Clones the hidden template row that sits under globalGrid.
        GameObject go = Instantiate(globalPrefabObj);

        // Becomes true on the first edit of this row's name; until then onEndEdit returns without
        // touching name_Dic.
        bool isBo = false;
        go.transform.SetParent(globalGrid.transform);
        go.SetActive(true);
        go.transform.localScale = Vector3.one;
        if (uuid == string.Empty)
        {
            go.name = System.Guid.NewGuid().ToString();
        }
        else
        {
            go.name = uuid;
        }
        int sum = 0;

        // Picks a name that no row holds: if "变量" is taken, the loop tries "变量0", then "变量1", and
        // so on. The retried names always use the "变量" base, even when a different name was passed
        // in.
        while (name_Dic.ContainsValue(name))
        {
            name = "变量" + sum++;
        }
        go.transform.Find("NameInputField").GetComponent<InputField>().text = name;
        go.transform.Find("ValueInputField").GetComponent<InputField>().text = value;

        go.transform.Find("NameInputField").GetComponent<InputField>().onValueChanged.AddListener(delegate (string var)
        {

            // name_Dic follows every keystroke, so the dropdowns show the text as typed, even
            // while it equals another row's name.
            name_Dic[go] = var;
            isBo = true;
            GetOption();
        });

        go.transform.Find("NameInputField").GetComponent<InputField>().onEndEdit.AddListener(delegate (string var)
        {
            if (!isBo)
            {
                return;
            }
            name = var;
            sum = 0;
            // Blanking this row's own entry stops ContainsValue from matching itself; e.g. typing
            // "a" while another row holds "a" yields "a0", while an unchanged unique name gets no
            // suffix.
            name_Dic[go] = null; //不和自己比较
            while (name_Dic.ContainsValue(name))
            {
                name = var + sum++;
            }
            go.transform.Find("NameInputField").GetComponent<InputField>().text = name;
            name_Dic[go] = name;
            GetOption();
        });

        go.transform.Find("Toggle").GetComponent<Toggle>().onValueChanged.AddListener(delegate (bool var)
        {
            if (var)
            {
                // Turning one toggle on turns every other row off, making the selection exclusive;
                // turning one off changes nothing else.
                foreach (var item in toggle_List)
                {
                    if (go != item.transform.parent.gameObject)
                    {
                        item.isOn = false;
                    }
                }
            }
        });
        toggle_List.Add(go.transform.Find("Toggle").GetComponent<Toggle>());
        // The name stored here is the unique one from the loop above, not necessarily the
        // argument.
        name_Dic.Add(go, name);
        GetOption();
    }
    //存储全局参数
    public void GlobalDate ()
    {
        // Each row becomes uuid&|uname&|uvalue&|n, the three fields Awake splits on load, in
        // name_Dic order.
        string str_Con = string.Empty;
        foreach (var item in name_Dic)
        {
            str_Con += item.Key.name + "&|u" + item.Value + "&|u" + item.Key.transform.Find("ValueInputField").GetComponent<InputField>().text + "&|n";
        }
        NeedJson.Instance.SetNoisyPathList("globalDate", str_Con, true);
    }
    
    //获取全局参数选项
    void GetOption ()
    {

        // Values come out in the same order as name_Dic.Keys, which the confirm handlers rely on
        // to turn a dropdown index back into a row object.
        str_List = new List<string>(name_Dic.Values);
        if (str_List.Count ==0)
        {
            // A placeholder keeps the dropdowns non-empty; the confirm handlers check the row
            // count and write an empty uuid in that case.
            str_List.Add("空");
        }
        resultDropdown.options.Clear();
        value1Dropdown.options.Clear();
        value2Dropdown.options.Clear();

        inputDropdown.options.Clear();

        resultDropdown.AddOptions(str_List);
        value1Dropdown.AddOptions(str_List);
        value2Dropdown.AddOptions(str_List);
        inputDropdown.AddOptions(str_List);
        //删除后不超出选项
        resultDropdown.value = System.Math.Min(resultDropdown.value, str_List.Count - 1);
        value1Dropdown.value = System.Math.Min(value1Dropdown.value, str_List.Count - 1);
        value2Dropdown.value = System.Math.Min(value2Dropdown.value, str_List.Count - 1);
        inputDropdown.value = System.Math.Min(inputDropdown.value, str_List.Count - 1);
    }
    //初始化
    void Init ()
    {
        // Each Open method assigns cancelButton and confirmButton to its own panel's buttons
        // before calling this, so RemoveAllListeners drops that panel's handlers from its last
        // opening instead of stacking them.
        inputValuesUI.SetActive(false);
        optionValuesUI.SetActive(false);
        orderValuesUI.SetActive(false);
        globalUI.SetActive(false);

        inputDropdown.gameObject.SetActive(false);
        cancelButton.onClick.RemoveAllListeners();
        confirmButton.onClick.RemoveAllListeners();
        valueInputField.onValueChanged.RemoveAllListeners();
        upButton.onClick.RemoveAllListeners();
        downButton.onClick.RemoveAllListeners();
    }
    //打开输入值界面
    public void InputValuesOpen (Text _text, GameObject g_com)
    {
        cancelButton = inputValuesUI.transform.Find("CancelButton").GetComponent<Button>();
        confirmButton = inputValuesUI.transform.Find("ConfirmButton").GetComponent<Button>();
        Init();

        

        // A controlValue of "1" is not parsed, and str_Dic keeps its earlier content; any other
        // value is parsed so the 执行 branch can preselect the variable.
        if (g_com.GetComponent<Node>().data.controlValue != "1" )
        {
            GetControlValue(g_com.GetComponent<Node>().data);
        }

            inputValuesUI.SetActive(true);
        string _text1 = _text.text;

        parentGO.SetActive(true);
        parentGO.GetComponent<DOTweenAnimation>().DOPlayForward();
        string[] stringlist = new string[0];
        valueInputField.gameObject.SetActive(true);
        if (_text1.Contains("循环"))
        {
            text1.text = "循环";
            text2.text = "次";
            // The number is the text after the last full-width colon with its unit removed, e.g.
            // "循环：5次" gives "5".
            stringlist = _text1.Split('：');

            valueInputField.contentType = InputField.ContentType.IntegerNumber;
            valueInputField.text = stringlist[stringlist.Length - 1].Replace("次", string.Empty);

        }
        else if (_text1.Contains("定时"))
        {
            text1.text = "定时";
            text2.text = "秒";
            stringlist = _text1.Split('：');
            valueInputField.contentType = InputField.ContentType.DecimalNumber;
            valueInputField.text = stringlist[stringlist.Length - 1].Replace("秒", string.Empty);

        }
        else if (_text1.Contains("执行"))
        {
            if (_text1.Contains("大于"))
            {
                text1.text = "大于";

            }
            else if (_text1.Contains("小于"))
            {
                text1.text = "小于";

            }
            else if (_text1.Contains("等于"))
            {
                text1.text = "等于";

            }
            inputDropdown.gameObject.SetActive(true);
            GetOption();
            globalUI.SetActive(true);
            List<GameObject> lo = new List<GameObject>(name_Dic.Keys);
            if (str_Dic.Count != 0)
            {
                for (int i = 0; i < lo.Count; i++)
                {
                    // The first stored key is a uuid plus "$re", so stripping the suffix leaves
                    // the uuid; the row whose object name contains it gives the index for
                    // inputDropdown.
                    if (lo[i].name.Contains(new List<string>(str_Dic.Keys)[0].Replace(typeList[0], string.Empty)))
                    {
                        inputDropdown.value = i;
                    }
                }
            }
            
            text2.text = "执行";
            stringlist = _text1.Split('：');
            valueInputField.contentType = InputField.ContentType.DecimalNumber;
            valueInputField.text = stringlist[stringlist.Length - 1].Replace("执行", string.Empty);
        }

        confirmButton.onClick.AddListener(delegate ()
        {
            
            // The dropdown is active only in the 执行 case, so this branch also stores the chosen
            // row's uuid: uuid G with value 3 gives "G&|u3". With no rows the uuid part is empty.
            if (inputDropdown.gameObject.activeSelf)
            {
                List<GameObject> name_List = new List<GameObject>(name_Dic.Keys);
                _text.text = text1.text + "：" + valueInputField.text + text2.text;
                g_com.GetComponent<Node>().data.nodeName = _text.text;
                g_com.GetComponent<Node>().data.controlValue = (name_List.Count > 0 ? name_List[inputDropdown.value].name : string.Empty) + "&|u" + valueInputField.text;
            }
            else if (valueInputField.gameObject.activeSelf)
            {
                _text.text = text1.text + "：" + valueInputField.text + text2.text;
                g_com.GetComponent<Node>().data.controlValue = valueInputField.text;
                g_com.GetComponent<Node>().data.nodeName = _text.text;
            }
            
            StartCoroutine(TweeningIE());
        });
        cancelButton.onClick.AddListener(delegate()
        {
            StartCoroutine(TweeningIE());
        });
    }
    /// <summary>
    /// Plays the open tween backwards, waits one second, and if the scale is still above 0.9,
    /// lowers it by 0.01 every 0.01 seconds (about 100 steps from 1) before pinning it to zero. The
    /// object stays active; only its scale hides it.
    /// </summary>
    IEnumerator TweeningIE()
    {
        parentGO.GetComponent<DOTweenAnimation>().DOPlayBackwards();
        yield return new WaitForSeconds(1);
        if (parentGO.transform.localScale.x > 0.9f)
        {
            while (parentGO.transform.localScale.x > 0)
            {
                parentGO.transform.localScale -= new Vector3(0.01f, 0.01f, 0.01f);
                yield return new WaitForSeconds(0.01f);
            }
            parentGO.transform.localScale = Vector3.zero;
        }
    
        yield return null;
    }

    //打开运算界面
    public void OptionValuesOpen(GameObject g_com,int wei)
    {
        cancelButton = optionValuesUI.transform.Find("CancelButton").GetComponent<Button>();
        confirmButton = optionValuesUI.transform.Find("ConfirmButton").GetComponent<Button>();
        Init();
      
        GetOption();
        
        NodeData g_nodeData = g_com.GetComponent<Node>().data;

        // Unlike InputValuesOpen, this always parses the node's value first.
        GetControlValue(g_nodeData);
        
        string str_Con = string.Empty;
       
        // With fewer than three parsed entries, such as a fresh node, all three operands reset to
        // a typed 0.
        if (str_Dic != null 
            && str_Dic.Count >= 3)
            {
            // A key of exactly "result$re" means the result was saved as typed text. Any other key
            // is a row uuid, so the saved name is looked up among the current options, and index 0
            // is used if it no longer exists.
            if (str_Dic.ContainsKey("result" + typeList[0]))
            {
                optionDropdown1.value = 0;
                resultInputField.text = str_Dic["result" + typeList[0]];
            }
            else
            {
                optionDropdown1.value = 1;
                if (str_List.Contains(new List<string>(str_Dic.Values)[0]))
                {
                    // Setting the dropdown value fires its listener only when the value changes,
                    // so these explicit SetActive calls cover an option that was already 1.
                    resultDropdown.gameObject.SetActive(true);
                    resultInputField.gameObject.SetActive(false);
                    resultDropdown.value = str_List.IndexOf(new List<string>(str_Dic.Values)[0]);
                
                }
                else
                {
                    resultDropdown.value = 0;
                }
            }
        
        
            if (str_Dic.ContainsKey("value1" + typeList[1]))
            {
                optionDropdown2.value = 0;
                value1InputField.text = str_Dic["value1" + typeList[1]];
            }
            else
            {
                optionDropdown2.value = 1;
                if (str_List.Contains(new List<string>(str_Dic.Values)[1]))
                {
                    value1Dropdown.gameObject.SetActive(true);
                    value1InputField.gameObject.SetActive(false);
                    value1Dropdown.value = str_List.IndexOf(new List<string>(str_Dic.Values)[1]);
                }
                else
                {
                    value1Dropdown.value = 0;
                }
            }
        
            if (str_Dic.ContainsKey("value2" + typeList[2]))
            {
                optionDropdown3.value = 0;
                value2InputField.text = str_Dic["value2" + typeList[2]];
            }
            else
            {
                optionDropdown3.value = 1;
                if (str_List.Contains(new List<string>(str_Dic.Values)[2]))
                {
                    value2Dropdown.gameObject.SetActive(true);
                    value2InputField.gameObject.SetActive(false);
                    value2Dropdown.value = str_List.IndexOf(new List<string>(str_Dic.Values)[2]);
                    Debug.Log("value2Dropdown.value =" + value2Dropdown.value);
                        
                }
                else
                {
                    value2Dropdown.value = 0;
                }
            }
        }
        else
        {
            Debug.Log("12");
            optionDropdown1.value = 0;
            optionDropdown2.value = 0;
            optionDropdown3.value = 0;
            resultInputField.text = "0";
            value1InputField.text = "0";
            value2InputField.text = "0";
            resultDropdown.value = 0;
            value1Dropdown.value = 0;
            value2Dropdown.value = 0;
        }

        globalUI.SetActive(true);
        optionValuesUI.SetActive(true);

        // wei only sets the operator label between the operands: -8 "+", -9 "-", -10 "*", -11 "/";
        // any other value leaves the previous label.
        switch (wei)
        {
            case -8:
                optionValuesUI.transform.Find("Text2").GetComponent<Text>( ).text = "+";
                break;
            case -9:
                optionValuesUI.transform.Find("Text2").GetComponent<Text>().text = "-";
                break;
            case -10:
                optionValuesUI.transform.Find("Text2").GetComponent<Text>().text = "*";
                break;
            case -11:
                optionValuesUI.transform.Find("Text2").GetComponent<Text>().text = "/";
                break;
            default:
                break;
        }
        parentGO.SetActive(true);
        parentGO.GetComponent<DOTweenAnimation>().DOPlayForward();
        
        confirmButton.onClick.AddListener(delegate () {
            // Writes one entry per operand in the fixed order result, value1, value2. A typed
            // operand saves its literal slot name and text; a global saves the row uuid and the
            // displayed name. Volist[index] matches the dropdown because both follow name_Dic
            // order.
            str_Con = string.Empty;
            List<GameObject> Volist = new List<GameObject>(name_Dic.Keys);
            if (resultInputField.gameObject.activeSelf)
            {
                str_Con += "result" + "&|u" + resultInputField.text + "&|n";
            }else if (resultDropdown.gameObject.activeSelf)
            {
                str_Con += (Volist.Count > 0 ? Volist[resultDropdown.value].name : string.Empty) + "&|u" + resultDropdown.captionText.text + "&|n";
            }


            if (value1InputField.gameObject.activeSelf)
            {
                str_Con += "value1" + "&|u" + value1InputField.text + "&|n";
            }
            else if (value1Dropdown.gameObject.activeSelf)
            {
                str_Con += (Volist.Count > 0 ? Volist[value1Dropdown.value].name : string.Empty) + "&|u" + value1Dropdown.captionText.text + "&|n";
            }


            if (value2InputField.gameObject.activeSelf)
            {
                str_Con += "value2" + "&|u" + value2InputField.text + "&|n";
            }else if (value2Dropdown.gameObject.activeSelf)
            {
                str_Con += (Volist.Count > 0 ? Volist[value2Dropdown.value].name : string.Empty) + "&|u" + value2Dropdown.captionText.text + "&|n";
            }
            g_nodeData.controlValue = str_Con;
            g_com.GetComponent<Node>().data = g_nodeData;
            
            StartCoroutine(TweeningIE());
        });
        cancelButton.onClick.AddListener(delegate ()
        {
            StartCoroutine(TweeningIE());
        });
    }

    //获取值
    void GetControlValue (NodeData g_nodeData)
    {
        // Rebuilds str_Dic from scratch. Entries split on "&|n" and fields on "&|u" with empties
        // dropped, and entries with fewer than two fields are skipped ("&|u5" is ignored).
        // "result&|u3&|nG&|u变量0&|n" gives result$re→3 and G$v1→变量0.
        str_Dic.Clear();
        string[] sv = g_nodeData.controlValue.Split(new string[] { "&|n" }, System.StringSplitOptions.RemoveEmptyEntries);
        for (int i = 0;  i < sv.Length; i++)
        {
            if (sv[i].Split(new string[] { "&|u" }, System.StringSplitOptions.RemoveEmptyEntries).Length > 1)
            {
                str_Dic.Add(sv[i].Split(new string[] { "&|u" }, System.StringSplitOptions.RemoveEmptyEntries)[0] + typeList[i], sv[i].Split(new string[] { "&|u" }, System.StringSplitOptions.RemoveEmptyEntries)[1]);
            }
            
        }
    }
    //打开乱序界面
    public void OrderValuesOpen (GameObject g_com)
    {
        // The row picked by the last click; the up and down buttons move it.
        GameObject currentGO = null;

        NodeData g_nodeData = g_com.GetComponent<Node>().data;
        GetControlValue(g_nodeData);

        cancelButton = orderValuesUI.transform.Find("CancelButton").GetComponent<Button>();
        confirmButton = orderValuesUI.transform.Find("ConfirmButton").GetComponent<Button>();
        Init();
        upButton.onClick.RemoveAllListeners();
        downButton.onClick.RemoveAllListeners();

        // Rows from the previous opening are destroyed and forgotten before new ones are built.
        foreach (var item in obj_Dic)
        {
            Destroy(item.Key);
        }
        obj_Dic.Clear();

        orderValuesContent.SetActive(true);
        for (int i = 0; i < str_Dic.Count; i++)
        {
            GameObject go = Instantiate(orderValuesPrefabs);
            go.transform.SetParent(orderValuesContent.transform);

            // Labels start at 1, in entry order.
            go.transform.Find("Text").GetComponent<Text>().text = (obj_Dic.Count + 1).ToString();
            go.transform.Find("NameText").GetComponent<Text>().text = new List<string>(str_Dic.Values)[i];
            
            go.GetComponent<Button>(). onClick.AddListener(delegate () {

                // A click re-enables every child, including the template, then disables the
                // clicked row to mark the selection.
                foreach (Transform item in orderValuesContent.transform)
                {
                    item.GetComponent<Button>().interactable = true;
                }
                go.GetComponent<Button>().interactable = false;
                currentGO = go;
            });
            // Stores field 0 without its position suffix, e.g. key "G$v1" becomes "G".
            obj_Dic.Add(go, new List<string>(str_Dic.Keys)[i].Replace(typeList[i],string.Empty));
            go.SetActive(true);
        }

        orderValuesUI.SetActive(true);
       
        parentGO.SetActive(true);
        parentGO.GetComponent<DOTweenAnimation>().DOPlayForward();

        upButton.onClick.AddListener(delegate () {
            try
            {
                // Sibling index 0 holds the template row, so the first real row sits at 1 and
                // cannot move above it. With nothing selected, currentGO is null, and the catch
                // ignores the click.
                if (currentGO.transform.GetSiblingIndex() > 1)
                {

                    currentGO.transform.SetSiblingIndex(currentGO.transform.GetSiblingIndex() - 1);
                    foreach (Transform item in orderValuesContent.transform)
                    {
                        Text txt = item.transform.Find("Text").GetComponent<Text>();
                        int i = item.transform.GetSiblingIndex();
                        // Labels are redrawn from sibling indices, which equal display positions
                        // because the template takes index 0.
                        txt.text = i.ToString();
                    }
                }
            }
            catch
            {

                return;
            }
        });
        downButton.onClick.AddListener(delegate () {
            if(currentGO != null && currentGO.transform.GetSiblingIndex() < orderValuesContent.transform.childCount)
            {
                 
                currentGO.transform.SetSiblingIndex(currentGO.transform.GetSiblingIndex()+1);
                foreach (Transform item in orderValuesContent.transform)
                {
                    Text txt = item.transform.Find("Text").GetComponent<Text>();
                    int i = item.transform.GetSiblingIndex();
                    txt.text = i.ToString();
                }
            }
        });
        string str_Con = string.Empty;

        confirmButton.onClick.AddListener(delegate () {
            str_Con = string.Empty;
            // Reads rows in their current sibling order, so the saved list keeps the user's
            // reordering; the template is not in obj_Dic and is skipped.
            foreach (Transform item in orderValuesContent.transform)
            {
                if (obj_Dic.ContainsKey(item.gameObject))
                {
                     
                    str_Con += obj_Dic[item.gameObject] + "&|u" + item.transform.Find("NameText").GetComponent<Text>().text + "&|n";
                }
            }
            g_nodeData.controlValue = str_Con;
            g_com.GetComponent<Node>().data = g_nodeData;
            
            StartCoroutine(TweeningIE());
        });
        cancelButton.onClick.AddListener(delegate () {
            StartCoroutine(TweeningIE());
        });
    }
}
