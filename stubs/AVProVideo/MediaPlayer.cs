// Stand-in for the AVPro Video plug-in's MediaPlayer: opens a file or an address, knows the
// media's real duration (read with TagLibSharp) and keeps a playing clock on the engine's
// virtual time. Nothing is decoded or heard: sound and pictures are devices.
using System;
using System.IO;
using UnityEngine;

namespace RenderHeads.Media.AVProVideo
{
    public interface IMediaInfo
    {
        float GetDurationMs();
    }

    public interface IMediaControl
    {
        float GetCurrentTimeMs();
        void SetVolume(float volume);
        bool IsPlaying();
    }

    public class MediaPlayer : MonoBehaviour, IMediaInfo, IMediaControl
    {
        public enum FileLocation { AbsolutePathOrURL, RelativeToProjectFolder, RelativeToStreamingAssetsFolder, RelativeToDataFolder, RelativeToPersistentDataFolder }

        public string m_VideoPath;
        public FileLocation m_VideoLocation;
        public float m_Volume = 1f;
        public bool m_Loop;
        [NonSerialized] float durationMs, positionMs, playingSince;
        [NonSerialized] bool playing, opened;

        public IMediaInfo Info => this;
        public IMediaControl Control => this;

        public bool OpenVideoFromFile(FileLocation location, string path, bool autoPlay = true)
        {
            m_VideoLocation = location;
            m_VideoPath = path;
            playing = false;
            opened = false;
            positionMs = 0;
            durationMs = 0;
            string full = FullPath(location, path);
            try
            {
                byte[] data;
                if (full.StartsWith("http://") || full.StartsWith("https://"))
                {
                    var www = new WWW(full);
                    if (www.error != null) throw new IOException(www.error);
                    data = www.bytes;
                }
                else data = File.ReadAllBytes(full);
                string type = "taglib/" + Path.GetExtension(full.Split('?')[0]).TrimStart('.').ToLowerInvariant();
                using (var f = TagLib.File.Create(new Media(full, data), type, TagLib.ReadStyle.Average))
                    durationMs = (float)f.Properties.Duration.TotalMilliseconds;
            }
            catch (Exception e)
            {
                Debug.LogError("[AVProVideo] Failed to open media " + full + ": " + e.Message);
                return false;
            }
            opened = true;
            if (autoPlay) Play();
            return true;
        }

        /// <summary>A path that starts with \ or / is already absolute.</summary>
        static string FullPath(FileLocation location, string path)
        {
            if (location == FileLocation.AbsolutePathOrURL || path.StartsWith("/") || path.StartsWith("\\")) return path;
            switch (location)
            {
                case FileLocation.RelativeToStreamingAssetsFolder: return Path.Combine(Application.streamingAssetsPath, path);
                case FileLocation.RelativeToDataFolder: return Path.Combine(Application.dataPath, path);
                case FileLocation.RelativeToPersistentDataFolder: return Path.Combine(Application.persistentDataPath, path);
                default: return Path.Combine(Path.GetDirectoryName(Application.dataPath), path);
            }
        }

        /// <summary>Plays the opened media (m_VideoPath is only the path to open, as in AVPro).</summary>
        public void Play()
        {
            if (playing || !opened) return;
            playing = true;
            playingSince = Time.time;
        }

        public void Pause()
        {
            positionMs = GetCurrentTimeMs();
            playing = false;
        }

        public void Stop()
        {
            playing = false;
            positionMs = 0;
        }

        public float GetDurationMs() => durationMs;
        public float GetCurrentTimeMs()
        {
            float t = positionMs + (playing ? (Time.time - playingSince) * 1000f : 0);
            return m_Loop && durationMs > 0 ? t % durationMs : Math.Min(durationMs, t);
        }
        /// <summary>
        /// Only stores the value, unlike AVPro, whose control sets the volume of the audio it
        /// plays.
        /// </summary>
        public void SetVolume(float volume) => m_Volume = volume;
        public bool IsPlaying() => playing && (m_Loop || GetCurrentTimeMs() < durationMs);

        class Media : TagLib.File.IFileAbstraction
        {
            readonly byte[] data;
            public Media(string name, byte[] data) { Name = name; this.data = data; }
            public string Name { get; }
            public Stream ReadStream => new MemoryStream(data, false);
            public Stream WriteStream => throw new NotSupportedException();
            public void CloseStream(Stream stream) => stream.Dispose();
        }
    }
}
