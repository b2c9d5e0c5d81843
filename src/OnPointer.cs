/*
 * Tracks a right-button drag on this UI element and mirrors it into MouseManager's
 * isMouseRightDown, clearing both flags on right-button release.
 */
using UnityEngine;
using UnityEngine.EventSystems;
public class OnPointer : MonoBehaviour,IDragHandler,IPointerDownHandler,IPointerUpHandler
{
    MouseManager mouseManager;
    public bool isBo = false;
    void Start()
    {
        mouseManager = GameObject.Find("Manager").GetComponent<MouseManager>();
    }

    void Update()
    {

    }

    public void OnDrag(PointerEventData eventData)
    {
        if (isBo)
        {
            mouseManager.isMouseRightDown = true;
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // Only a right-button press arms isBo; left presses leave it unchanged.
        if (Input.GetMouseButtonDown(1))
        {
            isBo = true;
        }
        
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (Input.GetMouseButtonUp(1))
        {
            isBo = false;
            mouseManager.isMouseRightDown = false;
        } 
    }
}
