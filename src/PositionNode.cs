/*
 * Drives a panel that edits a node's move-to-position settings and previews the move. Open clones
 * the node's model twice under a shared parent object, loads any saved VectorData into the fields
 * and dropdowns, and shows the panel. The user then types a target position or picks a target
 * object, whose clone goes under the same parent. Preview tweens one clone with DOTween using the
 * chosen ease and duration. Close writes the position and time back into the node's data, destroys
 * the shared parent with every clone under it, and hides the panel; Preview and Close rely on
 * state that Open sets.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class PositionNode : MonoBehaviour
{
    /// <summary>
    /// Option labels for positionObjDropdown, rebuilt by Init from objList, so index i in both
    /// lists names the same object.
    /// </summary>
    private List<string> strList = new List<string>();

    public static PositionNode instance;
    /// <summary>
    /// The node object passed to Open; Close writes vectorData into its Node component.
    /// </summary>
    private static GameObject dataObj;

    private RenderTexture render;
    private GameObject go;
    private GameObject obj1;
    private GameObject obj2;
    /// <summary>
    /// Target local position of the move, set from the typed fields or from the chosen target
    /// clone, and written to vectorData by Close.
    /// </summary>
    private Vector3 positionV3;
    private float time_Value;
    private GameObject parentGO;
    private GameObject positionObj;
    private GameObject positionTextObj;
    private Button previewButton;
    private Button closeButton;
    private RawImage raw;
    private InputField initialXInputField;
    private InputField initialYInputField;
    private InputField initialZInputField;
    private InputField positionXInputField;
    private InputField positionYInputField;
    private InputField positionZInputField;
    private InputField timeInputField;
    private Dropdown easeDropdown;
    private Dropdown positionTypeDropdown;
    private Dropdown positionObjDropdown;
    /// <summary>
    /// Settings being edited: the same object already held by the node's data, or a new one when
    /// that is null.
    /// </summary>
    private VectorData vectorData;
    /// <summary>
    /// Candidate target objects gathered by Init; OnValueChanged clones the entry at the chosen
    /// dropdown index.
    /// </summary>
    private List<GameObject> objList;
    private MouseManager mouse;
    private GameObject nodeobj;

    /// <summary>
    /// Ease choices in dropdown order: index n maps through this enum's n-th name to the DOTween
    /// Ease of the same name, e.g. 3 gives InOutQuad and then Ease.InOutQuad.
    /// </summary>
    public enum type
    {
        Linear,
        OutBack,
        OutQuad,
        InOutQuad,
        InOutCubic
    }
    
    void Awake()
    {
        instance = GetComponent<PositionNode>();
        parentGO = this.gameObject;
        previewButton = parentGO.transform.Find("PreviewButton").GetComponent<Button>();
        closeButton = parentGO.transform.Find("CloseButton").GetComponent<Button>();
        initialXInputField = parentGO.transform.Find("InitialXInputField").GetComponent<InputField>();
        initialYInputField = parentGO.transform.Find("InitialYInputField").GetComponent<InputField>();
        initialZInputField = parentGO.transform.Find("InitialZInputField").GetComponent<InputField>();
        positionTextObj = parentGO.transform.Find("PositionText").gameObject;
        positionXInputField = parentGO.transform.Find("PositionText/PositionXInputField").GetComponent<InputField>();
        positionYInputField = parentGO.transform.Find("PositionText/PositionYInputField").GetComponent<InputField>();
        positionZInputField = parentGO.transform.Find("PositionText/PositionZInputField").GetComponent<InputField>();
        raw = parentGO.transform.Find("RawImage").GetComponent<RawImage>();
        timeInputField = parentGO.transform.Find("TimeInputField").GetComponent<InputField>();
        easeDropdown = parentGO.transform.Find("EaseDropdown").GetComponent<Dropdown>();
        positionTypeDropdown = parentGO.transform.Find("PositionTypeDropdown").GetComponent<Dropdown>();
        positionObjDropdown = parentGO.transform.Find("PositionObjDropdown").GetComponent<Dropdown>();
        render = Resources.Load<RenderTexture>("NodeCamera");
        Resources.UnloadUnusedAssets();
        positionV3 = new Vector3();
        time_Value = 0;
        objList = new List<GameObject>();
        // Open clears this manager's isThis flag and Close sets it again.
        mouse = parentGO.transform.parent.parent.Find("Manager").GetComponent<MouseManager>();
        // Hiding the panel here means Start, which attaches every listener, runs only after Open
        // first activates it, so values Open sets before that first activation fire no listener.
        parentGO.SetActive(false);
    }

    void Start()
    {
        // Each coordinate field replaces only its own component of positionV3, so the fields can
        // be edited in any order; unparsable text resets the field to "0".
        positionXInputField.onEndEdit.AddListener((var) =>
        {
            float out_float;
            if (float.TryParse(var, out out_float))
            {
                positionV3 = new Vector3(out_float, positionV3.y, positionV3.z);
            }
            else
            {
                positionXInputField.text = "0";
            }
        });
        positionYInputField.onEndEdit.AddListener((var) =>
        {
            float out_float;
            if (float.TryParse(var, out out_float))
            {
                positionV3 = new Vector3(positionV3.x, out_float, positionV3.z);
            }
            else
            {
                positionYInputField.text = "0";
            }
        });
        positionZInputField.onEndEdit.AddListener((var) =>
        {
            float out_float;
            if (float.TryParse(var, out out_float))
            {
                positionV3 = new Vector3(positionV3.x, positionV3.y, out_float);
            }
            else
            {
                positionZInputField.text = "0";
            }
        });
        // Duration in seconds passed to DOLocalMove.
        timeInputField.onEndEdit.AddListener((var) =>
        {
            float out_float;
            if (float.TryParse(var, out out_float))
            {
                time_Value = out_float;
            }
            else
            {
                timeInputField.text = "0";
            }
        });
        easeDropdown.onValueChanged.AddListener((var) =>
        {
            // The caption text is stored so Open can later reselect the option whose text contains
            // it.
            vectorData.ease_Value = easeDropdown.captionText.text;
        });
        previewButton.onClick.AddListener(() =>
        {
            // obj2 is snapped back to obj1 first so every preview starts from the node's original
            // place; obj1, obj2 and positionObj are all children of nodeobj, so their local
            // positions share one space.
            obj2.transform.localPosition = obj1.transform.localPosition;
            if (null != positionObj && positionObj.activeSelf)
            {
                // In object mode the target is re-read from the target clone's current position.
                positionV3 = positionObj.transform.localPosition;
                obj2.transform.DOLocalMove(positionV3, time_Value).SetEase((Ease)Enum.Parse(typeof(Ease), Enum.GetName(typeof(type), easeDropdown.value)));
            }
            else
            {
                obj2.transform.DOLocalMove(positionV3, time_Value).SetEase((Ease)Enum.Parse(typeof(Ease), Enum.GetName(typeof(type), easeDropdown.value)));
            }
        });
        // Index 0 is typed-position mode (rotation_Type "1") and index 1 is target-object mode
        // ("2"); Open maps a stored type back to the index type minus one. Exceptions thrown here
        // are swallowed.
        positionTypeDropdown.onValueChanged.AddListener((var) =>
        {
            try
            {
                if (var == 0)
                {
                    positionObjDropdown.gameObject.SetActive(false);
                    if (positionObj != null) positionObj.SetActive(false);
                    vectorData.rotation_Type = "1";
                    positionXInputField.text = "0";
                    positionYInputField.text = "0";
                    positionZInputField.text = "0";
                    positionXInputField.interactable = true;
                    positionYInputField.interactable = true;
                    positionZInputField.interactable = true;
                }
                else if (var == 1)
                {             
                    // Init rebuilds the candidate list and calls OnValueChanged(0), which creates
                    // positionObj and fills the fields.
                    Init();
                    if (positionObj == null)
                    {
                        OnValueChanged(0);
                    }
                    positionObj.SetActive(true);
                    positionXInputField.text = positionObj.transform.localPosition.x.ToString();
                    positionYInputField.text = positionObj.transform.localPosition.y.ToString();
                    positionZInputField.text = positionObj.transform.localPosition.z.ToString();
                    positionXInputField.interactable = false;
                    positionYInputField.interactable = false;
                    positionZInputField.interactable = false;
                }
            }
            catch
            {

            }
        });
        positionObjDropdown.onValueChanged.AddListener((var) =>
        {
            OnValueChanged(var);
        });
        closeButton.onClick.AddListener(Close);
    }


    /// <summary>
    /// Replaces the target clone with a fresh copy of objList[var] under nodeobj and makes its
    /// position the move target; var must be a valid index into the list that Init filled.
    /// </summary>
    public void OnValueChanged(int var)
    {
        Destroy(positionObj);
        positionObj = Instantiate(objList[var]);
        positionObj.layer = 16;
        if (positionObj.GetComponent<fbxObj>() != null)
        {
            positionObj.GetComponent<fbxObj>().enabled = false;
        }
        positionObj.tag = "nodeCamera";
        positionObj.transform.SetParent(nodeobj.transform);
        positionObj.transform.localPosition = objList[var].transform.localPosition;
        positionObj.transform.localEulerAngles = objList[var].transform.localEulerAngles;
        positionObj.SetActive(true);
        positionV3 = positionObj.transform.localPosition;

        // The layer is set on every descendant, because a parent's layer does not carry over to
        // its children.
        foreach (var item in positionObj.GetComponentsInChildren<Transform>())
        {
            item.gameObject.layer = 16;
        }

        // Only direct children are checked; a child named "uuid:X" stores "X", and the last match
        // wins.
        foreach (Transform item in positionObj.transform)
        {
            if (item.name.Contains("uuid:"))
            {
                vectorData.rotation_uuid = item.name.Replace("uuid:", string.Empty);
            }
        }

        positionXInputField.text = positionObj.transform.localPosition.x.ToString();
        positionYInputField.text = positionObj.transform.localPosition.y.ToString();
        positionZInputField.text = positionObj.transform.localPosition.z.ToString();
        positionXInputField.interactable = false;
        positionYInputField.interactable = false;
        positionZInputField.interactable = false;
    }

    public void Init()
    {
        positionObjDropdown.ClearOptions();

        if (objList != null)
            objList.Clear();
        if (strList != null)
            strList.Clear();

        // The first two entries of each typeDic list are skipped; the rest become candidates in
        // dictionary order.
        foreach (var item in TopFrameUI.Instance.typeDic)
        {
            for (int i = 2; i < item.Value.Count; i++)
            {
                objList.Add(item.Value[i]);
            }
        }
        foreach (GameObject item in objList)
        {
            strList.Add(item.name);
        }
        positionObjDropdown.AddOptions(strList);
        positionObjDropdown.gameObject.SetActive(true);
        vectorData.rotation_Type = "2";
        // Setting the value fires onValueChanged only when it changes, so OnValueChanged(0) is
        // called directly to make sure the clone exists.
        positionObjDropdown.value = 0;
        OnValueChanged(0);
    }

    void Update()
    {
        // Reassigned every frame, so the RawImage keeps showing the node camera's render texture.
        raw.texture = render;
    }

    public void Close()
    {
        mouse.isThis = true;
        vectorData.vector_x_Value = positionV3.x;
        vectorData.vector_y_Value = positionV3.y;
        vectorData.vector_z_Value = positionV3.z;
        vectorData.time_Value = time_Value;
        dataObj.GetComponent<Node>().data.vectorData = vectorData;
        // Destroying nodeobj also destroys obj1, obj2 and positionObj, since all are its children.
        Destroy(nodeobj);
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Sets up the preview for model _go and the data of node _dataObj, then shows the panel.
    /// </summary>
    public void Open(GameObject _go,GameObject _dataObj)
    {
        go = _go;
        dataObj = _dataObj;
        mouse.isThis = false;

        //创建模型，挂载到节点相机上面，记录起始位置。这里使用两个是因为有动画的时候经过预览会脱离 使用两个来确保动画起始不变
        if (null == GameObject.Find("NodeParentObj"))
        {
            nodeobj = new GameObject();
            nodeobj.name = "NodeParentObj";

            nodeobj.transform.position = Vector3.zero;
            nodeobj.tag = "nodeCamera";
            nodeobj.layer = 16;
        }
        else
        {
            nodeobj = GameObject.Find("NodeParentObj").gameObject;
        }

        // The shared parent is turned 180 degrees about Y on each Open, whether it was just
        // created or found.
        nodeobj.transform.localRotation = Quaternion.Euler(0f, 180f, 0f);

        obj1 = Instantiate(go);
        obj2 = Instantiate(go);
        obj1.layer = obj2.layer = 16;

        foreach (var item in obj1.GetComponentsInChildren<Transform>())
        {
            item.gameObject.layer = 16;
        }
        foreach (var item in obj2.GetComponentsInChildren<Transform>())
        {
            item.gameObject.layer = 16;
        }
        obj2.tag = obj1.tag = "nodeCamera";
        obj1.transform.SetParent(nodeobj.transform);
        obj2.transform.SetParent(nodeobj.transform);
        // Chained assignment gives both clones the source model's local position, rotation and
        // scale.
        obj2.transform.localPosition = obj1.transform.localPosition = go.transform.localPosition;
        obj2.transform.localEulerAngles = obj1.transform.localEulerAngles = go.transform.localEulerAngles;
        obj2.transform.localScale = obj1.transform.localScale = go.transform.localScale;
        // "#0.00" shows two decimals, e.g. 1.5 becomes "1.50" and 3 becomes "3.00".
        initialXInputField.text = go.transform.localPosition.x.ToString("#0.00");
        initialYInputField.text = go.transform.localPosition.y.ToString("#0.00");
        initialZInputField.text = go.transform.localPosition.z.ToString("#0.00");
        obj1.SetActive(true);
        obj2.SetActive(true);

        // With no saved data, everything starts from zero, the first ease and typed-position mode.
        if (dataObj.GetComponent<Node>().data.vectorData == null)
        {
            positionV3 = Vector3.zero;
            time_Value = 0;
            vectorData = new VectorData();
            easeDropdown.value = 0;
            positionTypeDropdown.value = 0;
        }
        else
        {
            vectorData = dataObj.GetComponent<Node>().data.vectorData;
            // Stored values are converted to float through their string form.
            positionV3 = new Vector3(float.Parse(vectorData.vector_x_Value.ToString()), float.Parse(vectorData.vector_y_Value.ToString()), float.Parse(vectorData.vector_z_Value.ToString()));
            time_Value = float.Parse(vectorData.time_Value.ToString());

            if (!string.IsNullOrEmpty(vectorData.ease_Value))
            {       
                for (int i = 0; i < easeDropdown.options.Count; i++)
                {
                    // The last option whose text contains the saved caption is chosen; with no
                    // match the dropdown keeps its current value.
                    if (easeDropdown.options[i].text.Contains(vectorData.ease_Value))
                    {
                        easeDropdown.value = i;
                    }
                }
            }
            else
            {
                easeDropdown.value = 0;
            }
            
            string uuid = vectorData.rotation_uuid;
            int positionType;
            if (int.TryParse(vectorData.rotation_Type, out positionType))
            {
                // A stored "2" selects index 1; if that changes the value after listeners are
                // attached, the type listener runs Init and switches to object mode.
                positionTypeDropdown.value = positionType - 1;
                if (positionType == 2)
                {
                    positionObjDropdown.gameObject.SetActive(true);
                }
            }
            else
            {
                positionTypeDropdown.value = 0;
            }
            // objList holds what the last Init built; the candidate with a direct child whose name
            // contains the saved uuid is selected, the last one if several match.
            for (int i = 0; i < objList.Count; i++)
            {
                foreach (Transform item in objList[i].transform)
                {
                    if (uuid != null && item.name.Contains(uuid))
                    {
                        positionObjDropdown.value = i;
                    }
                }
            }
        }
        positionXInputField.text = positionV3.x.ToString();
        positionYInputField.text = positionV3.y.ToString();
        positionZInputField.text = positionV3.z.ToString();
        timeInputField.text = time_Value.ToString();
        // The shown values are written into vectorData at once, so it matches the panel even if
        // the user closes without editing anything.
        vectorData.vector_x_Value =positionV3.x;
        vectorData.vector_y_Value = positionV3.y;
        vectorData.vector_z_Value = positionV3.z;
        vectorData.time_Value = time_Value;
        vectorData.ease_Value = easeDropdown.captionText.text;
        // Turns on the node camera object under "ForwardCamera" and hands nodeobj to the
        // RawImage's TestCube as its center before the panel is shown.
        GameObject.Find("ForwardCamera").transform.Find("Camera_node").gameObject.SetActive(true);
        gameObject.transform.Find("RawImage").GetComponent<TestCube>().center = nodeobj;
        gameObject.SetActive(true);
    }
}
