/*
 * Gives the 2D layer editor a singleton, set in Awake, that holds its content container.
 * OpTextContainer keeps the container, its base size, the scroll view and the data models. It
 * shows the scale mask of the selected EditObj only, and it grows the container's height to reach
 * its lowest child.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 2D 层编辑
/// </summary>
public class TextEditManager : MonoBehaviour
{
    [Serializable]
    public class OpTextContainer
    {
        public Transform container;
        public Vector2 containerSize;
        public ScrollRect scrollRect;
        public GameObject operationObj;
        public List<DataModel> dataModelList = new List<DataModel>();

        /// <summary>
        /// 选中：只显示该对象的缩放遮罩
        /// </summary>
        public void SelectObj(EditObj editObj)
        {
            foreach (Transform child in container)
            {
                EditObj item = child.GetComponent<EditObj>();
                if (item != null && item.mask != null)
                {
                    // Passing null hides every mask; children without an EditObj or a mask are
                    // skipped.
                    item.mask.SetActive(item == editObj);
                }
            }
        }

        /// <summary>
        /// 容器高度：至少 containerSize.y，向下长到最低的对象（对象以左上角为轴心，y 向下为负）
        /// </summary>
        public void SetContainerHeight()
        {
            float height = containerSize.y;
            foreach (Transform child in container)
            {
                // Every child needs a RectTransform here. With a top-left pivot, a child at y =
                // -300 that is 100 high reaches 400 below the top, so a base height of 320 grows
                // to 400.
                float bottom = child.GetComponent<RectTransform>().sizeDelta.y - child.localPosition.y;
                height = Mathf.Max(height, bottom);
            }
            RectTransform rect = container.GetComponent<RectTransform>();
            // Only the height changes; the width keeps its current value.
            rect.sizeDelta = new Vector2(rect.sizeDelta.x, height);
        }
    }

    public static TextEditManager Instance;
    public OpTextContainer opTextContainer = new OpTextContainer();

    void Awake()
    {
        // The last TextEditManager to wake becomes Instance.
        Instance = this;
    }
}
