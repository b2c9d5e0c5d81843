using UnityEngine;

using System.IO;

/// <summary>
/// This component loads and plays an MP3 file from the project's Source folder.
/// </summary>
public class MusicPlayer : MonoBehaviour
{
    public RenderHeads.Media.AVProVideo.MediaPlayer mediaPlayer;

	void Awake()
	{
        mediaPlayer = GetComponent<RenderHeads.Media.AVProVideo.MediaPlayer>();
	}

    public string path = string.Empty;
    string fullPath = string.Empty;
    string openedFileName = string.Empty;
    /// <summary>
    /// 确认path下是否有需要播放的文件，如果有，则暂停当前音频，加载（load）新的音频
    /// </summary>
    /// <param name="filename">音频文件名称（.mp3）</param>
	private void LoadMusic(string filename)
	{
        // "Source/" is appended directly, so btn_path is expected to end with a separator. The
        // relative path is saved before the existence check, so a missing file is still recorded.
        fullPath = EditProjectUI.btn_path + "Source/" + filename;
        //保存
        NeedJson.Instance.SetPathList(StartScript.GetUUID(this.gameObject),
            "Source/" + filename);

        if (System.IO.File.Exists(fullPath))
        {
            // openedFileName holds the last opened file name. The same name is not reopened, and the
            // file opens without autoplay.
            if (openedFileName != filename)
            {
                mediaPlayer.OpenVideoFromFile(RenderHeads.Media.AVProVideo.MediaPlayer.FileLocation.RelativeToProjectFolder,
                    fullPath,
                    false);
                openedFileName = filename;
            }            
        }
        else
        {
            Debug.Log("没有MP3文件");
        }
	}

    void Update()
    {
        // Objects whose name contains "MusicButton" keep their rotation. All others turn to face
        // tc in top view, otherwise fc.
        if (this.name.IndexOf("MusicButton") < 0)
        {
            if (lightCamera.IsTopCamera)
            {
                this.gameObject.transform.LookAt(lightCamera.tc.transform);
            }
            else
            {
                this.gameObject.transform.LookAt(lightCamera.fc.transform);
            }
        }
    }

    public void load(string _path)
    {
        this.path = _path;
        this.LoadMusic(path);
        Resources.UnloadUnusedAssets();
    }
    /// <summary>
    /// 播放MP3
    /// </summary>
    public void play()
    {
        if (this.mediaPlayer != null)
        {
            this.mediaPlayer.Play();
        }
    }
    /// <summary>
    /// 暂停MP3
    /// </summary>
    public void pause() { 
        if (this.mediaPlayer != null)
        {
            this.mediaPlayer.Pause();
        }
    }
    /// <summary>
    /// 停止MP3
    /// </summary>
    public void stop() {
        if (this.mediaPlayer != null)
        {
            // openedFileName is left unchanged here, so loading the same file name after stop does not
            // reopen it.
            mediaPlayer.m_VideoPath = null;
            this.mediaPlayer.Stop();
        }
    }

    public bool is_onplay = false;

    public float GetVolume()
    {
        if (this.mediaPlayer != null)
        {
            return mediaPlayer.m_Volume;
        }
        // Without a media player, volume and duration both read as 0.
        return 0;
    }
    /// <summary>
    /// 根据volume记录当前的音量，volume值由（AVProVideo的VideoListIDesNew中GetVolum获取）
    /// </summary>
    /// <param name="volume">值0~1，AVProVideo中使用线性比例尺</param>
    public void SetVolume(float volume)
    {
        if (this.mediaPlayer != null)
        {
            mediaPlayer.m_Volume = volume;
            mediaPlayer.Control.SetVolume(volume);
        }
    }
    /// <summary>
    /// 获取当前视频的长度(s)
    /// </summary>
    /// <returns></returns>
    public float GetTime()
    {
        if (this.mediaPlayer != null)
        {
            // Milliseconds to seconds, for example 185000 ms becomes 185 s.
            return mediaPlayer.Info.GetDurationMs() / 1000f;
        }
        return 0;
    }
}
