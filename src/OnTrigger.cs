/*
 * Gives a group of menu buttons hover and selection highlights. Each instance registers in a
 * shared static list; a click clears go on every instance and points this one's go at itself, so
 * only the last-clicked button counts as selected. Update keeps the BackImage1 child shown while a
 * button is selected and hides it when the button is neither selected nor hovered. Pointer enter
 * and exit swap the sprite and text color and resize the image to the new sprite.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections.Generic;

public class OnTrigger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{

    public Sprite spr1;

    public Sprite spr2;

    public Text text;

    public static List<OnTrigger> onTriggerList = new List<OnTrigger>();

    private Image ima;

    public GameObject go;

    private bool isEnter;

    private void Awake()
    {
        this.ima = this.transform.Find("BackImage").GetComponent<Image>();
        // GetComponent<OnTrigger> returns this same instance, so the list holds one entry per
        // component until OnDestroy removes it.
        onTriggerList.Add(this.GetComponent<OnTrigger>());
        this.GetComponent<Button>().onClick.AddListener(delegate
        {
            foreach (var current in onTriggerList)
            {
                current.go = null;
            }
            this.go = this.gameObject;
        });
    }

    private void Update()
    {
        // A selected button stays highlighted even after the pointer leaves; a button that is
        // neither selected nor hovered has its highlight hidden.
        if (this.go != null && this.gameObject == this.go)
        {
            this.ima.transform.Find("BackImage1").gameObject.SetActive(true);
}
else if (!this.isEnter)
{
            this.ima.transform.Find("BackImage1").gameObject.SetActive(false);
}
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        this.isEnter = true;
        this.ima.sprite = this.spr2;
        this.ima.transform.Find("BackImage1").gameObject.SetActive(true);
        if (this.text != null)
        {
            this.text.color = new Color(0.45490196f, 0.62352943f, 0.85490197f);
        }
        this.ima.SetNativeSize();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        this.isEnter = false;
        this.ima.sprite = this.spr1;
        // Only an unselected button hides its highlight on exit; a selected one keeps it.
        if (this.go == null)
        {
            this.ima.transform.Find("BackImage1").gameObject.SetActive(false);
        }
        if (this.text != null)
        {
            this.text.color = new Color(0.8784314f, 0.8784314f, 0.8784314f);
        }
        this.ima.SetNativeSize();
    }

    private void OnDestroy()
    {
        onTriggerList.Remove(this);
    }
}
