/*
 * Starts a panoramic export. It hides the fc and FPSc objects and plays the exportUI tween
 * backwards. It then reuses the scene's VRcamera or instantiates the prefab, moves it to
 * ParentObj's 初始点 child, and sets captureKeyPressed on its CapturePanorama component.
 */
using CapturePanorama;
using UnityEngine;
//导出VR功能
public class export_vr2 : MonoBehaviour {
    public GameObject tem_camera;
	public void Start () {
		
	}

    public void run(GameObject go) {
        lightCamera.fc.SetActive(false);
        lightCamera.FPSc.SetActive(false);
        //是否需要显示摄像机
        HierarchyUI.Instance.GetBool(false);
        //先播放场景4的UI动画
        GameObject.Find("exportUI").GetComponent<DG.Tweening.DOTweenAnimation>().DOPlayBackwards();
        //生成封装好的camera预制体
        GameObject tem_vrcamera = null;
        if (GameObject.Find("VRcamera") == null) {
            tem_vrcamera = (GameObject)Instantiate(Resources.Load("exportor/CapturePanorama/VRcamera"));
        }
        else {
            //获取场景中现有的摄像机
            tem_vrcamera = GameObject.Find("VRcamera").gameObject;
            //激活摄像机
            tem_vrcamera.transform.GetComponent<Camera>().enabled = true;
            tem_vrcamera.transform.parent = GameObject.Find("ParentObj").transform;
        }
        
        //设置camera的位置
        if (GameObject.Find("ParentObj").transform.FindChild("初始点")) {
            tem_vrcamera.transform.position = GameObject.Find("ParentObj").transform.FindChild("初始点").position;
            tem_vrcamera.transform.localScale = new Vector3(1, 1, 1);
            tem_vrcamera.name = "VRcamera";
            GameObject.Find("VRcamera").transform.GetComponent<CapturePanorama.CapturePanorama>().captureKeyPressed = true;
        }
    }
}
