/*
 * Shows a loading overlay in which two images move, scale and turn in a repeating loop while a
 * scene loads in the background and a text shows the percent done. SetScene and
 * SetLoadProjectScene show the overlay, restart both animation loops and begin an asynchronous
 * load; SetScene first runs the XML builders chosen by its is_ar flag. SetProgress lets other code
 * set the percentage directly. Awake caches the overlay object and its text, so it must run before
 * any of these calls.
 */
using DG.Tweening;
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using SQ;

public class Loading : MonoBehaviour
{
    GameObject parentGO;
    AsyncOperation async;
    Text loginText;
    public Image ima1,ima2;

    void Awake()
    {
        parentGO = this.gameObject;  
        loginText = transform.Find("Text").GetComponent<Text>();
    }

    // Use this for initialization
    void Start()
    {

        StartCoroutine(LoadingDGIE(ima1.gameObject));
        StartCoroutine(LoadingDGIE(ima2.gameObject));
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void SetProgress(float _progressFloat)
    {
        if (!parentGO.activeSelf)
        {
            parentGO.SetActive(true);
            loginText.gameObject.SetActive(true);
        }

        // The cast truncates, so a progress of 0.456 gives (int)45.6 = 45 and the text "45%"; the
        // expected range is 0 to 1.
        loginText.text = (int)(_progressFloat * 100) + "%";
    }

    public void SetScene(string _path, bool is_ar)
    {
        parentGO.SetActive(true);
        loginText.gameObject.SetActive(true);
        // Without this, the loops started in Start would keep running beside the new ones and each
        // image would get two competing tweens.
        StopAllCoroutines();
        StartCoroutine(LoadingDGIE(ima1.gameObject));
        StartCoroutine(LoadingDGIE(ima2.gameObject));

        if (is_ar)
        {
            CreateXml.CreateInstance().GetCreateXml(_path, "ar");
            UICreateXml.CreateInstance().createXml();
        }
        if (!is_ar)
        {
            CreateXml.CreateInstance().GetCreateXml(_path, "vr");
        }
        StartCoroutine(LoadUIScene());
    }

    public void SetLoadProjectScene()
    {
        parentGO.SetActive(true);
        StopAllCoroutines();
        StartCoroutine(LoadingDGIE(ima1.gameObject));
        StartCoroutine(LoadingDGIE(ima2.gameObject));
        StartCoroutine(LoadProjectScene());
    }


    /// <summary>
    /// Each pass swaps the scale between 1 and 0.5 and mirrors one axis of the position, moving the
    /// image one quadrant clockwise, (+,+) to (+,-) to (-,-) to (-,+) and back, while adding 90
    /// degrees about Z. An image lying on an axis is not moved. The pass then starts a new copy of
    /// itself, so the cycle repeats until StopAllCoroutines runs.
    /// </summary>
    IEnumerator LoadingDGIE(GameObject go)
    {
        Vector3 vectPos = go.transform.localPosition;
        Vector3 vectSca = go.transform.localScale;
        if (vectSca.x > 0.9f)
        {
            vectSca = new Vector3(0.5f, 0.5f, 0.5f);
        }
        else
        {
            vectSca = Vector3.one;
        }
        if (vectPos.x > 0f && vectPos.y > 0f)
        {
            vectPos = new Vector3(vectPos.x, -vectPos.y, vectPos.z);
        }
        else if (vectPos.x > 0f && vectPos.y < 0f)
        {
            vectPos = new Vector3(-vectPos.x, vectPos.y, vectPos.z);
        }
        else if (vectPos.x < 0f && vectPos.y < 0f)
        {
            vectPos = new Vector3(vectPos.x, -vectPos.y, vectPos.z);
        }
        else if (vectPos.x < 0f && vectPos.y > 0f)
        {
            vectPos = new Vector3(-vectPos.x, vectPos.y, vectPos.z);
        }
        go.transform.DOLocalMove(vectPos, 0.7f, false).SetEase(Ease.Linear);
        go.transform.DOScale(vectSca, 0.7f).SetEase(Ease.Linear);
        go.transform.DORotate(new Vector3(0, 0, 90), 0.7f, RotateMode.LocalAxisAdd).SetEase(Ease.Linear);
        // The 0.9 s wait is longer than the 0.7 s tweens, so each step ends before the next one
        // reads the position and scale.
        yield return new WaitForSeconds(.9f);
        StopCoroutine(LoadingDGIE(go));
        StartCoroutine(LoadingDGIE(go));
    }


    IEnumerator LoadUIScene()
    {
        async = SceneManager.LoadSceneAsync("UI");
        while (!async.isDone)
        {
            loginText.text = (int)(async.progress * 100) + "%";
            // Yielding a plain value waits one frame, so the percentage is refreshed once per
            // frame until the load finishes.
            yield return 1;
        }
    }

    IEnumerator LoadProjectScene()
    {
        async = SceneManager.LoadSceneAsync("Project");
        while (!async.isDone)
        {
            loginText.text = (int)(async.progress * 100) + "%";
            yield return 1;
        }
    }
}
