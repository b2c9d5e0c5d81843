using System;
using UnityEngine;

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

    public void SetVideo()
    {
        throw new NotImplementedException("Editor and exported VR player load the project's scene from XML (jobs 8 and 9)");
    }

    public void Load(string path)
    {
        throw new NotImplementedException("Editor and exported VR player load the project's scene from XML (jobs 8 and 9)");
    }

    public void Video_Play()
    {
        throw new NotImplementedException("Run the scene's logic: ActionController (job 10)");
    }

    public void Video_Stop()
    {
        throw new NotImplementedException("Run the scene's logic: ActionController (job 10)");
    }
}
