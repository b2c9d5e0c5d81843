/*
 * Places the camera through CameraInit, then records the loaded scene's marker image: the image's
 * file name, the marker object's UUID, and a temporary copy of the image file in the project
 * folder. Init clears all three strings first, so an empty scene, or one without the marker,
 * leaves them empty.
 */
using System.IO;
using UnityEngine;

/// <summary>
/// 加载场景后放置相机，并记下识别图
/// </summary>
public class ARCameraInit : MonoBehaviour
{
    public static ARCameraInit Instance;

    public string imageName = string.Empty;
    public string imageNameUUID = string.Empty;
    public string objUUID = string.Empty;

    void Awake()
    {
        Instance = this;
    }

    public void Init(bool empty)
    {
        CameraInit.Instance.Init(empty);
        // Clearing the fields on every call stops the values of a previous scene from carrying
        // over.
        imageName = imageNameUUID = objUUID = string.Empty;
        //识别图：ParentObj 下名为「识别图」的物体，其材质贴图是 Texture 下的图片（subdo 把贴图命名为 "文件名_textured"）
        Transform image = empty ? null : ParentObj.Instance.transform.Find("识别图");
        // Returns early when the child is missing, has no MeshRenderer, or has no texture.
        if (image == null || image.GetComponent<MeshRenderer>() == null || image.GetComponent<MeshRenderer>().material.mainTexture == null)
        {
            return;
        }
        // Example: the texture "cover.jpg_textured" gives file "cover.jpg".
        string file = image.GetComponent<MeshRenderer>().material.mainTexture.name.Replace("_textured", string.Empty);
        objUUID = StartScript.GetUUID(image.gameObject);
        // With no UUID, "cover.jpg" gives "cover" and imageName "cover.jpg"; with UUID "abc",
        // imageName becomes "abc.jpg".
        imageNameUUID = objUUID != string.Empty ? objUUID : Path.GetFileNameWithoutExtension(file);
        //发布用的临时识别图（工程目录下，发布后由删除队列删掉）
        imageName = imageNameUUID + Path.GetExtension(file);
        // Passing true overwrites an earlier copy with the same name when Init runs again.
        File.Copy(EditProjectUI.btn_path + "Texture\\" + file, EditProjectUI.btn_path + imageName, true);
    }
}
