/*
 * Runs a color-picker panel that edits one target's color through four 0–255 integer fields. Open
 * targets a UI Text; SetColor targets a TextMesh, material or Light chosen by a type string and
 * preloads the fields from its current color. Confirm converts the fields to a Color, applies it
 * to the target the type string selects, and hides the panel.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ColorWindow : MonoBehaviour
{
    public static ColorWindow Instance;
    public Text text;
    public InputField input_R;
    public InputField input_G;
    public InputField input_B;
    public InputField input_A;
    public Image previewImage;
    public Color col = new Color();
    public GameObject obj;
    public Image ima;
    public Image aima;
    /// <summary>
    /// Chooses Confirm's target: "text", "material" or "light"; any other value, including empty,
    /// colors the UI Text.
    /// </summary>
    public string typString = string.Empty;
    public Material mat;
    void Awake()
    {
        Instance = this;
    }
    void Update()
    {
        // The index is taken from the Canvas child count, so a window parented to Canvas sits
        // second from last, above all siblings but the final one.
        gameObject.transform.SetSiblingIndex(GameObject.Find("Canvas").transform.childCount - 2);
    }
    public void Confirm()
    {
        if (ima != null)
        {
            // ima gets the color fully opaque while aima's fill carries alpha, e.g. an A field of
            // 128 gives a fillAmount of about 0.502.
            ima.color = new Color(int.Parse(input_R.text) / 255f, int.Parse(input_G.text) / 255f, int.Parse(input_B.text) / 255f, 1);
            aima.fillAmount = int.Parse(input_A.text) / 255f;
        }
        // int.Parse throws on non-numeric text; ColorInputChange only turns an empty or lone "-"
        // field into "0".
        Color c = new Color(int.Parse(input_R.text) / 255f, int.Parse(input_G.text) / 255f, int.Parse(input_B.text) / 255f, int.Parse(input_A.text) / 255f);
        switch (typString)
        {
            case "text":
                obj.GetComponent<TextMesh>().color = c;
                break;
            case "material":
                mat.color = c;
                break;
            case "light":
                obj.GetComponent<Light>().color = c;
                break;
            default:
                text.color = c;
                break;
        }
        Close();
    }

    public void Cancel()
    {
        Close();
    }

    public void Open(Text text)
    {
        // Clearing the other targets makes Confirm fall to its default branch and color this Text;
        // the input fields keep their previous values.
        this.obj = null;
        this.typString = string.Empty;
        this.ima = null;
        this.aima = null;
        this.mat = null;
        this.text = text;
        this.gameObject.SetActive(true);
    }

    public void Close()
    {
        this.gameObject.SetActive(false);
    }

    public void ColorInputChange()
    {
        if (input_R.text == string.Empty || input_R.text == "-")
        {
            input_R.text = "0";
        }
        if (input_G.text == string.Empty || input_G.text == "-")
        {
            input_G.text = "0";
        }
        if (input_B.text == string.Empty || input_B.text == "-")
        {
            input_B.text = "0";
        }
        if (input_A.text == string.Empty || input_A.text == "-")
        {
            input_A.text = "0";
        }
        previewImage.color = new Color(int.Parse(input_R.text) / 255f, int.Parse(input_G.text) / 255f, int.Parse(input_B.text) / 255f, int.Parse(input_A.text) / 255f);
    }
    public void SetColor(Image _ima,Image _aima, GameObject go, string typ,Material _mat)
    {
        obj = go;
        typString = typ;
        ima = _ima;
        aima = _aima;
        mat = _mat;
        // For any other type col keeps its previous value, and the fields below show that.
        switch (typString)
        {
            case "text":
                col = obj.GetComponent<TextMesh>().color;
                break;
            case "material":
                col = mat.color;
                break;
            case "light":
                col = obj.GetComponent<Light>().color;
                break;
        }
        // Shown as whole numbers, e.g. r = 0.5 gives "128".
        input_R.text = (col.r * 255f).ToString("#0");
        input_G.text = (col.g * 255f).ToString("#0");
        input_B.text = (col.b * 255f).ToString("#0");
        input_A.text = (col.a * 255f).ToString("#0");
        previewImage.color = new Color(col.r, col.g, col.b, col.a);
        this.gameObject.SetActive(true);
    }
}
