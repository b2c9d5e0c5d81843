/*
 * Makes one item on the edit canvas selectable, draggable and resizable, and mirrors its layout
 * into its DataModel. Pointer down selects the item through the shared TextEditManager container,
 * brings it to the front, and either starts a drag that Update follows each frame or, near the
 * bottom-right corner, sets isScale instead. Update resizes the item from four named corner
 * buttons while the mask is active. Pointer up snaps position and size to a 10-unit grid and
 * stores them as fractions of the container size.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;

public class EditObj : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public DataModel dataModel = new DataModel(); //数据类
    /// <summary>
    /// When locked, pointer down still selects and raises the item but starts no drag or
    /// bottom-right resize, and pointer up skips snapping.
    /// </summary>
    public bool isLock = false; //是否锁定
    public bool isDown = false; //是否按下
    public bool isScale = false; //是否是缩放

    /// <summary>
    /// Lower bound for each dimension during corner resizing; the snapping on pointer up does not
    /// use it.
    /// </summary>
    public Vector2 minSize;
    /// <summary>
    /// Copies of the model's width and height fractions from the last snap.
    /// </summary>
    public double Thiswidth = 0;
    public double Thisheight = 0;
    private Vector3 dragOffset; //拖拽偏移
    public InputField inputField; //文本框
    public GameObject mask;  //缩放遮罩
    private RawImage cursorRawImage = null;
    Vector2 vec;
    void Start()
    {
        cursorRawImage = GameObject.Find(@"Canvas/CursorRawImage").GetComponent<RawImage>();
    }

    void Update()
    {
        ControlObjScaleAndDrag();
        if (mask != null && inputField == null)
        {
            // Image items (mask set, no input field) record their sprite name without "_textured",
            // prefixed with "Texture\" when missing, e.g. "wood_textured" becomes "Texture\wood".
            dataModel.imageUrl = GetComponent<Image>().sprite.name.Replace("_textured",string.Empty);
            if (!dataModel.imageUrl.Contains(@"Texture\"))
            {
                dataModel.imageUrl = @"Texture\" + dataModel.imageUrl;
            }
        }
        // Size is stored as a fraction of the container every frame, e.g. 200 wide in an 800-wide
        // container gives 0.25.
        dataModel.width = this.GetComponent<RectTransform>().sizeDelta.x / TextEditManager.Instance.opTextContainer.containerSize.x;
        dataModel.height = this.GetComponent<RectTransform>().sizeDelta.y / TextEditManager.Instance.opTextContainer.containerSize.y;
    }

    /// <summary>
    /// 输入文本
    /// </summary>
    public void InputText()
    {
        dataModel.text = inputField.text;
    }

    /// <summary>
    /// 左键按下 事件
    /// </summary>
    public void OnPointerDown(PointerEventData eventData)
    {
        // Scrolling is off while the pointer is down so dragging does not scroll the container;
        // OnPointerUp turns it back on.
        TextEditManager.Instance.opTextContainer.scrollRect.enabled = false;
        TextEditManager.Instance.opTextContainer.SelectObj(this);
        TextEditManager.Instance.opTextContainer.operationObj = this.gameObject;
        // SetParent places the item last among the new parent's children, so leaving and rejoining
        // the container makes it the last sibling, drawn on top.
        this.gameObject.transform.SetParent(this.transform.parent.parent);
        this.gameObject.transform.SetParent(TextEditManager.Instance.opTextContainer.container);
        //显示到最前面
        // Moving the model to the end keeps list order in step with sibling order.
        TextEditManager.Instance.opTextContainer.dataModelList.Remove(dataModel);
        TextEditManager.Instance.opTextContainer.dataModelList.Add(dataModel);

        if (!isLock)
        {
            // A press within 20 units of the right and bottom edges starts a resize, assuming a
            // top-left pivot: at position (100, 500) with size (200, 100), x above 280 and y below
            // 420 qualify, and the method returns without starting a drag.
            if (Input.mousePosition.x > transform.position.x + transform.GetComponent<RectTransform>().sizeDelta.x - 20)
            {
                if (Input.mousePosition.y < transform.position.y - transform.GetComponent<RectTransform>().sizeDelta.y + 20)
                {
                    isScale = true;
                    return;
                }
            }

            // The offset from pointer to position keeps the item from jumping to the cursor while
            // dragging.
            dragOffset = transform.position - Input.mousePosition;
            isDown = true;
        }
    }

    /// <summary>
    /// 左键抬起 事件
    /// </summary>
    public void OnPointerUp(PointerEventData eventData)
    {
        TextEditManager.Instance.opTextContainer.scrollRect.enabled = true;
        if (!isLock)
        {
            isDown = false;
            isScale = false;

            //松手的时候 是10的整数倍
            int step = 10;
            // Rounds to the nearest multiple of 10, with halves going to the even multiple: 147
            // gives 150, 144 gives 140, and 145 gives 140.
            var ix = Mathf.RoundToInt(transform.localPosition.x / step) * step;  //定义被整除后的值 
            var iy = Mathf.RoundToInt(transform.localPosition.y / step) * step;  //定义被整除后的值 
            var iwidth = Mathf.RoundToInt(this.GetComponent<RectTransform>().sizeDelta.x / step) * step;  //定义被整除后的值 
            var iHeight = Mathf.RoundToInt(this.GetComponent<RectTransform>().sizeDelta.y / step) * step;  //定义被整除后的值
            this.GetComponent<RectTransform>().sizeDelta = new Vector2(iwidth, iHeight);
            transform.localPosition = new Vector3(ix, iy);
            dataModel.pos_x = transform.localPosition.x / TextEditManager.Instance.opTextContainer.containerSize.x;
            dataModel.pos_y = transform.localPosition.y / TextEditManager.Instance.opTextContainer.containerSize.y;
            dataModel.width = this.GetComponent<RectTransform>().sizeDelta.x / TextEditManager.Instance.opTextContainer.containerSize.x;
            dataModel.height = this.GetComponent<RectTransform>().sizeDelta.y / TextEditManager.Instance.opTextContainer.containerSize.y;
            Thiswidth = dataModel.width;
            Thisheight = dataModel.height;
            TextEditManager.Instance.opTextContainer.SetContainerHeight();
        }
    }

    /// <summary>
    /// 控制对象的缩放和拖动
    /// </summary>
    private void ControlObjScaleAndDrag()
    {
        if (mask.activeSelf)
        {
            RectTransform rectTransform = transform.GetComponent<RectTransform>();
            // A corner resize needs the left button held over UI and a selected object; any
            // selected object sets isScale, but only the four corner names change the size.
            if (UnityEngine.Input.GetMouseButton(0) && EventSystem.current.IsPointerOverGameObject())//当鼠标落在UGUI控件上返回值是true
            {
                if (EventSystem.current.currentSelectedGameObject != null)
                {
                    isScale = true;
                    // Size is measured from the corner opposite the dragged one to the cursor; end is
                    // the bottom-right corner. Button names must match exactly, or the size is left
                    // unchanged.
                    Vector3 end = transform.position + new Vector3(rectTransform.sizeDelta.x, -rectTransform.sizeDelta.y);
                    string corner = EventSystem.current.currentSelectedGameObject.name;
                    switch (corner)
                    {
                        case "UpLeftButton":
                            // With position (100, 500) and size (200, 100), end is (300, 400);
                            // dragging this corner to (80, 520) gives size (220, 120), and the
                            // position updates below move the top-left to (80, 520).
                            rectTransform.sizeDelta = new Vector2(end.x - Input.mousePosition.x, Input.mousePosition.y - end.y);
                            break;
                        case "UpRightButton":
                            rectTransform.sizeDelta = new Vector2(Input.mousePosition.x - transform.position.x, Input.mousePosition.y - end.y);
                            break;
                        case "DownLeftButton":
                            rectTransform.sizeDelta = new Vector2(end.x - Input.mousePosition.x, transform.position.y - Input.mousePosition.y);
                            break;
                        case "DownRightButton":
                            rectTransform.sizeDelta = new Vector2(Input.mousePosition.x - transform.position.x, transform.position.y - Input.mousePosition.y);
                            break;
                    }

                    // Clamped to minSize so a corner dragged past the opposite corner cannot give a
                    // zero or negative size.
                    if (rectTransform.sizeDelta.x < minSize.x)
                    {
                        rectTransform.sizeDelta = new Vector2(minSize.x, rectTransform.sizeDelta.y);
                    }

                    if (rectTransform.sizeDelta.y < minSize.y)
                    {
                        rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, minSize.y);
                    }

                    // A left or upper corner moves the top-left position, so the opposite edges stay.
                    if (corner == "UpLeftButton" || corner == "DownLeftButton")
                    {
                        transform.position = new Vector3(end.x - rectTransform.sizeDelta.x, transform.position.y, transform.position.z);
                    }

                    if (corner == "UpLeftButton" || corner == "UpRightButton")
                    {
                        transform.position = new Vector3(transform.position.x, end.y + rectTransform.sizeDelta.y, transform.position.z);
                    }
                }
                else
                {
                    isScale = false;
                }
            }
            else
            {
                isScale = false;
            }

            // On release without a resize the system cursor returns and the custom cursor image is
            // hidden by scaling it to zero.
            if (UnityEngine.Input.GetMouseButtonUp(0) && !isScale)
            {
                Cursor.visible = true;
                cursorRawImage.transform.localScale = Vector3.zero;
            }
        }

        if (isDown)
        {
            Cursor.visible = true;
            cursorRawImage.transform.localScale = Vector3.zero;
            // A top-left pivot makes position the top-left corner, which the corner math and the
            // hit test in OnPointerDown assume.
            transform.GetComponent<RectTransform>().pivot = new Vector2(0, 1);
            transform.position = Input.mousePosition + dragOffset;
            isScale = false;
        }
    }
}
