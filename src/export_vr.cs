/*
 * Copies a player folder and the project folder into an export destination, and animates the panel
 * that hosts the export. The cancel button destroys the object named camera, plays the panel's
 * tween backwards and shrinks it to zero scale. run starts go, which copies both folder trees
 * through loop_path and then hides the panel. loop_path walks a tree recursively, skips .meta
 * entries, and writes a Vive.txt into each directory it creates.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using System.Linq;
using System.Text;
using DG.Tweening;
public class export_vr : MonoBehaviour {
    Button cancelButton;
    void Start () {
        // Requires a child named cancel that has a Button.
        cancelButton = transform.Find("cancel").GetComponent<Button>();
        cancelButton.onClick.AddListener(cancel);
    }
    //取消
    void cancel(){
        if (null != GameObject.Find("camera")){
            Destroy(GameObject.Find("camera").gameObject);
        }
        StartCoroutine(TweenIE(true));
    }
    /// <summary>
    /// true plays the tween backwards and then shrinks the panel; false plays it forward and then
    /// grows it. Both branches wait 0.2 s first.
    /// </summary>
    IEnumerator TweenIE(bool isBo = true)
    {
        //从场景7回到场景6
        if (isBo) {
            GetComponent<DOTweenAnimation>().DOPlayBackwards();
            yield return new WaitForSeconds(.2f);
        }
        else{
            GetComponent<DOTweenAnimation>().DOPlayForward();
            yield return new WaitForSeconds(.2f);
        }
        if (isBo) {
            if (this.transform.localScale.x > 0.95f){
                transform.localScale = new Vector3(1f, 1f, 1f);
                while (this.transform.localScale.x > 0) {
                    this.transform.localScale -= new Vector3(0.01f, 0.01f, 0.01f);
                    yield return new WaitForSeconds(0.01f);
                    Debug.Log(this.transform.localScale.x);
                }
                this.transform.localScale = Vector3.zero;
            }
        } else {
            // Grows only a nearly hidden panel, then snaps the scale to exactly one.
            if (transform.localScale.x < 0.05f) {
                while (this.transform.localScale.x < 1) {
                    this.transform.localScale += new Vector3(0.01f, 0.01f, 0.01f);
                    yield return new WaitForSeconds(0.01f);
                }
                this.transform.localScale = Vector3.one;
            }
            yield return new WaitForSeconds(.2f);
        }
    }

    public void run(string dest) {
        StartCoroutine(go(dest));
    }
    public IEnumerator go(string dest) {
        // Removing "/Assets" from dataPath gives the project root, so this copies root/player into
        // dest.
        loop_path(Application.dataPath.Replace("/Assets", string.Empty) + "/player", Application.dataPath.Replace("/Assets", string.Empty) + "/player", dest);
        
        string tem = StartScript.WindowsToIOS(EditProjectUI.btn_path);
        // The last character of the converted path is dropped before the path serves as both root
        // and header.
        tem = tem.Substring(0,tem.Length-1);
        loop_path(tem, tem, dest + "/rplayer_export_Data");
        //隐藏节点图，并显示界面
        GetComponent<DOTweenAnimation>().DOPlayBackwards();
        // There is no yield before this point, so all copying finishes inside the StartCoroutine
        // call.
        yield break;
    }


    /// <summary>
    /// 循环创建目录
    /// </summary>
    /// <param name="header">根据系统区分源路径文件夹</param>
    /// <param name="now_node">当前需要创建的节点</param>
    /// <param name="dest">导出地址</param>
    public void loop_path(string header, string now_node, string dest) {
        try {
            // header is the source root and now_node is the directory being walked. Replacing
            // header with dest maps each path: "/p/player/a/b.png" with dest "/out" becomes
            // "/out/a/b.png".
            if (!Directory.Exists(dest)) {
                Directory.CreateDirectory(dest);
            }

            string[] files = Directory.GetFileSystemEntries(now_node);

            foreach (var item in files) {
                
                //排除不需要的文件
                if (item.Contains(".meta")) {
                    // Any entry with ".meta" anywhere in its path is skipped, directories
                    // included.
                    continue;
                }

                if (Directory.Exists(item)) {
                    // Vive.txt is written only for newly created directories. It holds seven
                    // lines: btn_pathorname with btn_path removed, then the local position x, y, z
                    // and the Euler angles x, y, z of 初始点.
                    if (!Directory.Exists(item.Replace(header, dest))) {
                        Directory.CreateDirectory(item.Replace(header, dest));
                        //写入初始点文件
                        GameObject tem_obj = GameObject.Find("ParentObj").transform.FindChild("初始点").gameObject;
                        string[] lines = { EditProjectUI.btn_pathorname.Replace(EditProjectUI.btn_path, string.Empty),
                            tem_obj.transform.localPosition.x.ToString(),tem_obj.transform.localPosition.y.ToString(),
                            tem_obj.transform.localPosition.z.ToString(),tem_obj.transform.localEulerAngles.x.ToString(),
                            tem_obj.transform.localEulerAngles.y.ToString(),tem_obj.transform.localEulerAngles.z.ToString()
                        };
                        System.IO.File.WriteAllLines(item.Replace(header, dest)+"/Vive.txt", lines, Encoding.UTF8);
                    }
                    loop_path(header, item, dest);
                }
                else if (File.Exists(item)) {
                    // Each file is copied whole into memory and overwrites any file already at the
                    // destination.
                    File.WriteAllBytes(item.Replace(header, dest),File.ReadAllBytes(item));
                }
            }
        }
        catch (UnityException e) {
            // A UnityException ends the walk at this level and is logged as a warning.
            Debug.LogWarning(e.Message);
        }
    }

    void Update () {
		
	}
}
