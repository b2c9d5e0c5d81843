/*
 * Plays a remote MP3 through an AVPro MediaPlayer: Start opens it by absolute path or URL, and the
 * button handlers play, pause or stop it, toggling the player's object.
 */
using UnityEngine;

public class Test_mp3 : MonoBehaviour
{
    public RenderHeads.Media.AVProVideo.MediaPlayer go;
    // Use this for initialization
    void Start()
    {
        go.OpenVideoFromFile(RenderHeads.Media.AVProVideo.MediaPlayer.FileLocation.AbsolutePathOrURL, "http://media.example/audio/product/mp3/sample.mp3?e=0&token=YOUR_ACCESS_TOKEN", true);
    }
    public void onPlay()
    {
        go.gameObject.SetActive(true);
        go.Play();
    }

    public void onStop()
    {
        go.Stop();
        go.gameObject.SetActive(false);
    }
    public void onPause()
    {
        go.Pause();
    }
    void Update()
    {
        // Logs the duration and current position in milliseconds every frame.
        Debug.Log(go.Info.GetDurationMs());
        Debug.Log(go.Control.GetCurrentTimeMs());
    }
    System.Collections.IEnumerator TestMp3IE()
    {
        yield return null;
        WWW www = new WWW("file://" + @"E:\KwDownload\song\23" + ".mp3");
    }
}
