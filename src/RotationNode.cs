/*
 * Runs a Unity panel that edits a rotation tween for a node and previews it on clones rendered
 * into a RawImage. Init fills the pivot dropdown from TopFrameUI's type dictionary, and Open
 * clones the given object twice under a shared "NodeParentObj" parent, loads or creates the node's
 * VectorData and fills the fields. The handlers wired in Start keep rotationV3, time_Value and
 * vectorData in step with the controls, and Preview plays a DOTween rotation on a clone. In
 * rotation type 1 the clone turns about itself; in type 2 it is parented under an empty pivot
 * placed at a clone of the chosen objList entry. Close writes the values back to the node and
 * destroys the preview parent with every clone under it.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RotationNode : MonoBehaviour
{
    /// <summary>
    /// Set in Awake to this panel's own component.
    /// </summary>
    public static RotationNode instance;
    RenderTexture render;
    GameObject go;
    /// <summary>
    /// obj1 holds the start pose; obj2 is the clone the preview animates, and it is reset to obj1's
    /// pose before each type 1 run.
    /// </summary>
    GameObject obj1, obj2;
    /// <summary>
    /// Degrees added on local axes by the preview; copied into vectorData by Open and Close.
    /// </summary>
    Vector3 rotationV3;
    float time_Value;

    GameObject parentGO;
    GameObject rotationObj;
    /// <summary>
    /// Empty object at rotationObj's pose that obj2 is parented under in type 2, so rotating it
    /// swings obj2 around the pivot.
    /// </summary>
    GameObject newRotationObj;
    /// <summary>
    /// Its Node component's data supplies vectorData in Open and receives it in Close.
    /// </summary>
    GameObject dataObj;

    Button previewButton, closeButton;
    Toggle rotationXToggle, rotationYToggle, rotationZToggle;

    RawImage raw;
    InputField initialXInputField, initialYInputField, initialZInputField;
    InputField rotationXInputField, rotationYInputField, rotationZInputField, timeInputField;

    Dropdown easeDropdown, rotationTypeDropdown, rotationObjDropdown;

    /// <summary>
    /// The ease and type handlers write straight into this object, so Open must have assigned it
    /// before the user changes either dropdown.
    /// </summary>
    VectorData vectorData;

    /// <summary>
    /// Indices match rotationObjDropdown options because Init fills both lists in the same order.
    /// </summary>
    List<GameObject> objList;
    List<string> strList = new List<string>();

    MouseManager mouse;

    GameObject nodeObj;

    /// <summary>
    /// Each Find uses a fixed child path; a missing child makes GetComponent run on null and throw.
    /// The panel hides itself at the end, and only Open shows it.
    /// </summary>
    void Awake()
    {
        instance = GetComponent<RotationNode>();
        parentGO = this.gameObject;
        previewButton = parentGO.transform.Find("PreviewButton").GetComponent<Button>();
        closeButton = parentGO.transform.Find("CloseButton").GetComponent<Button>();

        rotationXToggle = parentGO.transform.Find("RotationXInputField/Toggle").GetComponent<Toggle>();
        rotationYToggle = parentGO.transform.Find("RotationYInputField/Toggle").GetComponent<Toggle>();
        rotationZToggle = parentGO.transform.Find("RotationZInputField/Toggle").GetComponent<Toggle>();

        initialXInputField = parentGO.transform.Find("InitialXInputField").GetComponent<InputField>();
        initialYInputField = parentGO.transform.Find("InitialYInputField").GetComponent<InputField>();
        initialZInputField = parentGO.transform.Find("InitialZInputField").GetComponent<InputField>();

        rotationXInputField = parentGO.transform.Find("RotationXInputField").GetComponent<InputField>();
        rotationYInputField = parentGO.transform.Find("RotationYInputField").GetComponent<InputField>();
        rotationZInputField = parentGO.transform.Find("RotationZInputField").GetComponent<InputField>();

        raw = parentGO.transform.Find("RawImage").GetComponent<RawImage>();

        timeInputField = parentGO.transform.Find("TimeInputField").GetComponent<InputField>();

        easeDropdown = parentGO.transform.Find("EaseDropdown").GetComponent<Dropdown>();
        rotationTypeDropdown = parentGO.transform.Find("RotationTypeDropdown").GetComponent<Dropdown>();
        rotationObjDropdown = parentGO.transform.Find("RotationObjDropdown").GetComponent<Dropdown>();

        render = Resources.Load<RenderTexture>("NodeCamera");

        rotationV3 = new Vector3();
        time_Value = 0;

        objList = new List<GameObject>();

        // The MouseManager is looked up two levels up under "Manager"; its isThis flag is false
        // while the panel is open and true again after Close.
        mouse = parentGO.transform.parent.parent.transform.Find("Manager").GetComponent<MouseManager>();

        parentGO.SetActive(false);
    }

    void Start()
    {
        // Each axis field replaces only its own component. Unparsable text such as "abc" resets
        // the field to "0" but leaves the stored value unchanged.
        rotationXInputField.onEndEdit.AddListener((str) =>
        {
            if (float.TryParse(str, out float _float))
            {
                rotationV3 = new Vector3(_float, rotationV3.y, rotationV3.z);
            }
            else
            {
                rotationXInputField.text = "0";
            }
        });

        rotationYInputField.onEndEdit.AddListener((str) =>
        {
            if (float.TryParse(str, out float _float))
            {
                rotationV3 = new Vector3(rotationV3.x, _float, rotationV3.z);
            }
            else
            {
                rotationYInputField.text = "0";
            }
        });

        rotationZInputField.onEndEdit.AddListener((str) =>
        {
            if (float.TryParse(str, out float _float))
            {
                rotationV3 = new Vector3(rotationV3.x, rotationV3.y, _float);
            }
            else
            {
                rotationZInputField.text = "0";
            }
        });

        // The parsed value is the tween duration passed to DORotate, in seconds.
        timeInputField.onEndEdit.AddListener((str) =>
        {
            if (float.TryParse(str, out float _float))
            {
                time_Value = float.Parse(str);
            }
            else
            {
                timeInputField.text = "0";
            }
        });

        // Stores the option label, not the index; Open later finds the option again by text.
        easeDropdown.onValueChanged.AddListener((int var) =>
        {
            vectorData.ease_Value = easeDropdown.captionText.text;
        });

        previewButton.onClick.AddListener(delegate
        {
            // The pivot branch is taken only when rotationObj exists and is active, which the type
            // 2 handler ensures.
            if (null != rotationObj && rotationObj.activeSelf)
            {
                // LocalAxisAdd adds to the current rotation, so restoring the pivot's start
                // rotation first makes every preview start from the same pose.
                newRotationObj.transform.localRotation = rotationObj.transform.localRotation;
                Debug.Log("Vector3 =" + rotationV3);
                // The dropdown index is turned into a name from PositionNode.type and parsed as a
                // DOTween Ease. An index past that enum makes GetName return null, and a name that
                // Ease lacks makes Enum.Parse throw.
                newRotationObj.transform.DORotate(rotationV3, time_Value, RotateMode.LocalAxisAdd)
                    .SetEase((Ease)Enum.Parse(typeof(Ease), Enum.GetName(typeof(PositionNode.type), easeDropdown.value)));
            }
            else
            {
                obj2.transform.localEulerAngles = obj1.transform.localEulerAngles;
                obj2.transform.DORotate(rotationV3, time_Value, RotateMode.LocalAxisAdd)
                    .SetEase((Ease)Enum.Parse(typeof(Ease), Enum.GetName(typeof(PositionNode.type), easeDropdown.value)));
            }
        });

        // Index 0 is saved as type "1" and index 1 as type "2". Any exception thrown inside the
        // handler is caught and dropped.
        rotationTypeDropdown.onValueChanged.AddListener((int var) =>
        {
            try
            {
                if (var == 0)
                {
                    // Type 1 hides the pivot and the start clone, snaps obj2 to obj1's world pose
                    // and moves it back under nodeObj so it rotates on its own.
                    rotationObjDropdown.gameObject.SetActive(false);
                    if (rotationObj != null) rotationObj.SetActive(false);
                    obj1.SetActive(false);
                    obj2.transform.position = obj1.transform.position;
                    obj2.transform.rotation = obj1.transform.rotation;
                    vectorData.rotation_Type = "1";

                    obj2.transform.SetParent(nodeObj.transform);
                }
                else if (var == 1)
                {
                    rotationObjDropdown.gameObject.SetActive(true);
                    vectorData.rotation_Type = "2";
                    // With no pivot yet, the first entry is selected so that OnValueChanged
                    // creates rotationObj and newRotationObj before the lines below use them.
                    if (rotationObj == null)
                    {
                        rotationObjDropdown.value = 0;
                        OnValueChanged(0);
                    }
                    rotationObj.SetActive(true);
                    obj1.SetActive(true);
                    obj2.transform.position = obj1.transform.position;
                    obj2.transform.rotation = obj1.transform.rotation;
                    // Rewinds any tween on obj2's transform.
                    obj2.transform.DOPlayBackwards();

                    // SetParent keeps world pose by default, so obj2 stays put but now follows the
                    // pivot's rotation.
                    obj2.transform.SetParent(newRotationObj.transform);
                    // Choosing the first entry again fills rotation_uuid from its children.
                    if (string.IsNullOrEmpty(vectorData.rotation_uuid))
                    {
                        rotationObjDropdown.value = 0;
                        OnValueChanged(0);
                    }
                }
            }
            catch
            {
            }
        });

        rotationObjDropdown.onValueChanged.AddListener((int var) =>
        {
            OnValueChanged(var);
        });

        closeButton.onClick.AddListener(Close);
    }

    /// <summary>
    /// Rebuilds the pivot clone and obj2 for objList[var], reusing newRotationObj if it still
    /// exists, then records the entry's uuid.
    /// </summary>
    public void OnValueChanged(int var)
    {
        Destroy(rotationObj);
        Destroy(obj2);

        rotationObj = Instantiate(objList[var]);
        rotationObj.layer = 16;
        // The fbxObj component, when present, is disabled on the preview clone.
        if (rotationObj.GetComponent<fbxObj>() != null)
        {
            rotationObj.GetComponent<fbxObj>().enabled = false;
        }
        rotationObj.tag = "nodeCamera";
        rotationObj.transform.SetParent(nodeObj.transform);
        // The source's local pose is applied under nodeObj, so it is relative to nodeObj, not to
        // the source's parent.
        rotationObj.transform.localPosition = objList[var].transform.localPosition;
        rotationObj.transform.localEulerAngles = objList[var].transform.localEulerAngles;
        rotationObj.SetActive(true);

        if (newRotationObj == null)
        {
            newRotationObj = new GameObject();
        }

        foreach (Transform item in rotationObj.GetComponentsInChildren<Transform>())
        {
            item.gameObject.layer = 16;
        }
        newRotationObj.transform.SetParent(nodeObj.transform);
        newRotationObj.transform.localPosition = rotationObj.transform.localPosition;
        newRotationObj.transform.localEulerAngles = rotationObj.transform.localEulerAngles;
        newRotationObj.SetActive(true);

        // obj2 is recreated from go under nodeObj with go's local pose, then reparented to the
        // pivot, keeping its world pose.
        obj2 = Instantiate(go);
        obj2.layer = 16;
        if (obj2.GetComponent<fbxObj>() != null)
        {
            obj2.GetComponent<fbxObj>().enabled = false;
        }
        foreach (Transform item in obj2.GetComponentsInChildren<Transform>())
        {
            item.gameObject.layer = 16;
        }
        obj2.tag = "nodeCamera";
        obj2.transform.SetParent(nodeObj.transform);
        obj2.transform.localPosition = go.transform.localPosition;
        obj2.transform.localEulerAngles = go.transform.localEulerAngles;
        obj2.transform.localScale = go.transform.localScale;
        obj2.transform.SetParent(newRotationObj.transform);
        obj2.SetActive(true);

        // Only direct children are checked; a child named "uuid:abc" yields "abc". With several
        // matches the last one wins; with none the previous uuid stays.
        foreach (Transform item in rotationObj.transform)
        {
            if (item.name.Contains("uuid:"))
            {
                vectorData.rotation_uuid = item.name.Replace("uuid:", string.Empty);
            }
        }
    }

    /// <summary>
    /// Rebuilds the dropdown and objList, so it should run before Open, which looks up pivots by
    /// index.
    /// </summary>
    public void Init()
    {
        rotationObjDropdown.ClearOptions();
        if (objList != null)
            objList.Clear();

        if (strList != null)
            strList.Clear();

        foreach (KeyValuePair<string, List<GameObject>> item in TopFrameUI.Instance.typeDic)
        {
            // The first two objects of each list are skipped; a list of five contributes items 2,
            // 3 and 4.
            for (int i = 2; i < item.Value.Count; i++)
            {
                objList.Add(item.Value[i]);
            }
        }

        foreach (GameObject item in objList)
        {
            strList.Add(item.name);
        }

        rotationObjDropdown.AddOptions(strList);
    }

    void Update()
    {
        // Reassigns the render texture to the RawImage on every frame.
        raw.texture = render;
    }

    /// <summary>
    /// Ease and type are already in vectorData from the handlers; this copies the vector and
    /// duration, then stores the object on the node.
    /// </summary>
    public void Close()
    {
        mouse.isThis = true;

        vectorData.vector_x_Value = rotationV3.x;
        vectorData.vector_y_Value = rotationV3.y;
        vectorData.vector_z_Value = rotationV3.z;
        vectorData.time_Value = time_Value;

        // Cleared so the next OnValueChanged creates a fresh pivot; the old one is destroyed with
        // nodeObj.
        newRotationObj = null;
        dataObj.GetComponent<Node>().data.vectorData = vectorData;
        Destroy(nodeObj);
        this.gameObject.SetActive(false);
    }

    public void Open(GameObject _go, GameObject _dataObj)
    {
        go = _go;
        dataObj = _dataObj;

        mouse.isThis = false;

        // An existing NodeParentObj is reused by name; otherwise one is created at the origin.
        if (null == GameObject.Find("NodeParentObj"))
        {
            nodeObj = new GameObject();
            nodeObj.name = "NodeParentObj";
            nodeObj.transform.position = Vector3.zero;
            nodeObj.tag = "nodeCamera";
            nodeObj.layer = 16;
        }
        else
        {
            nodeObj = GameObject.Find("NodeParentObj").gameObject;
        }
        // Applied on every open, so a reused parent is also turned 180 degrees about Y.
        nodeObj.transform.localRotation = Quaternion.Euler(0, 180, 0);

        obj1 = Instantiate(go);
        obj2 = Instantiate(go);
        obj2.layer = obj1.layer = 16;
        // Only go is checked, since its clones carry the same components.
        if (go.GetComponent<fbxObj>() != null)
        {
            obj1.GetComponent<fbxObj>().enabled = obj2.GetComponent<fbxObj>().enabled = false;
        }

        foreach (Transform item in obj1.GetComponentsInChildren<Transform>())
        {
            item.gameObject.layer = 16;
        }
        foreach (Transform item in obj2.GetComponentsInChildren<Transform>())
        {
            item.gameObject.layer = 16;
        }

        obj2.tag = obj1.tag = "nodeCamera";
        obj1.transform.SetParent(nodeObj.transform);
        obj2.transform.SetParent(nodeObj.transform);

        // Chained assignments give both clones go's local pose, now relative to nodeObj.
        obj2.transform.localPosition = obj1.transform.localPosition = go.transform.localPosition;
        obj2.transform.localEulerAngles = obj1.transform.localEulerAngles = go.transform.localEulerAngles;
        obj2.transform.localScale = obj1.transform.localScale = go.transform.localScale;

        obj1.SetActive(true);
        obj2.SetActive(true);

        // Shows position with two decimals, such as 1.5 as "1.50", not rotation.
        initialXInputField.text = go.transform.localPosition.x.ToString("#0.00");
        initialYInputField.text = go.transform.localPosition.y.ToString("#0.00");
        initialZInputField.text = go.transform.localPosition.z.ToString("#0.00");

        if (dataObj.GetComponent<Node>().data.vectorData == null)
        {
            rotationV3 = Vector3.zero;
            time_Value = 0;

            vectorData = new VectorData();
            // Setting Dropdown.value raises onValueChanged only when the index changes, so the
            // type handler may or may not run here.
            easeDropdown.value = 0;

            rotationTypeDropdown.value = 0;
        }
        else
        {
            vectorData = dataObj.GetComponent<Node>().data.vectorData;

            // The saved values are round-tripped through ToString and float.Parse.
            rotationV3 = new Vector3(float.Parse(vectorData.vector_x_Value.ToString()),
                 float.Parse(vectorData.vector_y_Value.ToString()), float.Parse(vectorData.vector_z_Value.ToString()));
            time_Value = float.Parse(vectorData.time_Value.ToString());

            if (!string.IsNullOrEmpty(vectorData.ease_Value))
            {
                for (int i = 0; i < easeDropdown.options.Count; i++)
                {
                    // Matching uses Contains and the loop never breaks, so the last option
                    // containing the saved text is selected.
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
            if (int.TryParse(vectorData.rotation_Type, out int out_int))
            {
                // The saved type is mapped back to an index; "2" becomes 1.
                rotationTypeDropdown.value = out_int - 1;
                if (out_int == 2)
                {
                    rotationObjDropdown.gameObject.SetActive(true);
                }
            }
            else
            {
                rotationTypeDropdown.value = 0;
            }

            // Finds the saved pivot by matching the uuid against each entry's child names. The
            // break leaves only the inner loop, so each later entry that matches calls
            // OnValueChanged again, and the last match stays selected.
            for (int i = 0; i < objList.Count; i++)
            {
                foreach (Transform item in objList[i].transform)
                {
                    if (uuid != null && item.name.Contains(uuid))
                    {
                        rotationObjDropdown.value = i;
                        OnValueChanged(i);
                        break;
                    }
                }
            }
        }

        rotationXInputField.text = rotationV3.x.ToString();
        rotationYInputField.text = rotationV3.y.ToString();
        rotationZInputField.text = rotationV3.z.ToString();

        timeInputField.text = time_Value.ToString();

        // Syncs vectorData with the controls so Close and the handlers start from the same state;
        // the type is saved as index plus one.
        vectorData.vector_x_Value = rotationV3.x;
        vectorData.vector_y_Value = rotationV3.y;
        vectorData.vector_z_Value = rotationV3.z;
        vectorData.time_Value = time_Value;
        vectorData.ease_Value = easeDropdown.captionText.text;
        vectorData.rotation_Type = (rotationTypeDropdown.value + 1).ToString();

        // Enables "Camera_node" under "ForwardCamera"; if either object is missing, this line
        // throws before the panel is shown.
        GameObject.Find("ForwardCamera").transform.Find("Camera_node").gameObject.SetActive(true);
        this.gameObject.SetActive(true);
    }
}
