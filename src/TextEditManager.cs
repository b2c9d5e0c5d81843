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

        public void SelectObj(EditObj editObj)
        {
            throw new NotImplementedException("2D layer items, graph-box resize, colour dialog, menu highlight, measuring guides (jobs 14 to 18)");
        }

        public void SetContainerHeight()
        {
            throw new NotImplementedException("2D layer items, graph-box resize, colour dialog, menu highlight, measuring guides (jobs 14 to 18)");
        }
    }

    public static TextEditManager Instance;
    public OpTextContainer opTextContainer = new OpTextContainer();

    void Awake()
    {
        Instance = this;
    }
}
