/*
 * A video object keeps its shape, loop, trigger and related object, and drives an AVPro
 * MediaPlayer on its child named MediaPlayer. SetVideo must run before Load, Video_Play or
 * Video_Stop, which look the child up and throw if it is missing. isOpen records whether
 * Video_Play or Video_Stop ran last.
 */
using UnityEngine;
using RenderHeads.Media.AVProVideo;

public enum VideoShapeType
{
    Plane,
    Sphere
}

public enum VideoTriggerType
{
    Auto,
    Click,
    Relation
}

/// <summary>
/// 视频物体，子物体 MediaPlayer 播放
/// </summary>
public class VideoModel : MonoBehaviour
{
    public string id;
    public VideoShapeType shape;
    public bool isLoop;
    public VideoTriggerType trigger;
    public string relationObjectID;
    public bool isOpen;

    /// <summary>
    /// 确保有子物体 MediaPlayer（带 AVPro MediaPlayer），并设置循环
    /// </summary>
    public void SetVideo()
    {
        Transform child = transform.Find("MediaPlayer");
        if (child == null)
        {
            child = new GameObject("MediaPlayer").transform;
            child.SetParent(transform, false);
        }
        MediaPlayer player = child.GetComponent<MediaPlayer>();
        if (player == null)
        {
            player = child.gameObject.AddComponent<MediaPlayer>();
        }
        // Loop is applied on every call, so calling SetVideo again after changing isLoop updates
        // the player.
        player.m_Loop = isLoop;
    }

    /// <summary>
    /// 打开工程里的视频文件（path 相对工程目录），不自动播放
    /// </summary>
    public void Load(string path)
    {
        // all_Path is prefixed with no separator, so it must end in one: "C:/proj/" and
        // "video/a.mp4" give "C:/proj/video/a.mp4".
        Player().OpenVideoFromFile(MediaPlayer.FileLocation.AbsolutePathOrURL, xml_to_scene.all_Path + path, false);
    }

    public void Video_Play()
    {
        Player().Play();
        isOpen = true;
    }

    public void Video_Stop()
    {
        Player().Stop();
        isOpen = false;
    }

    MediaPlayer Player()
    {
        return transform.Find("MediaPlayer").GetComponent<MediaPlayer>();
    }
}
