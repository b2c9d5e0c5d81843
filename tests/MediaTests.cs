/*
 * Tests music playback in the editor scene, the Test_mp3 player against a local HTTP listener,
 * OutLog's daily file and line buffer, and the project manager panel. Mp3 builds frames with
 * headers and silent bodies, and Seconds converts a frame count to play time, so durations and
 * positions are checked within tolerances. OpenEditor creates a project through
 * ImportTests.NewProject and returns its folder, into which tests write source files before a
 * MusicPlayer loads them. Positions are read from the AVPro control in milliseconds after
 * Engine.Run advances time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using RenderHeads.Media.AVProVideo;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class MediaTests
    {
        /// <summary>MPEG-1 Layer III, 128 kbit/s, 44.1 kHz: 417-byte frames of 1152 samples, zeros after each header.</summary>
        static byte[] Mp3(int frames)
        {
            // 100 frames give 41,700 bytes.
            var bytes = new byte[417 * frames];
            for (int i = 0; i < frames; i++)
                new byte[] { 0xFF, 0xFB, 0x90, 0x64 }.CopyTo(bytes, i * 417);
            return bytes;
        }

        /// <summary>
        /// Seconds(100) = 115200 / 44100 ≈ 2.612 s; Seconds(50) ≈ 1.306 s.
        /// </summary>
        static float Seconds(int frames) => frames * 1152f / 44100f;

        /// <summary>A new project through the Project window, then the editor scene it opens; returns the project folder.</summary>
        static string OpenEditor(Workspace ws)
        {
            ImportTests.NewProject(ws);
            // One second lets the editor scene load so its camera exists.
            Engine.Run(1f);
            Assert.NotNull(lightCamera.fc);
            return EditProjectUI.btn_path;
        }

        static MusicPlayer Music(string name)
        {
            var go = new GameObject(name, typeof(MediaPlayer), typeof(MusicPlayer));
            // The child is named "uuid:" plus the player name and sits under the player object.
            new GameObject("uuid:" + name).transform.SetParent(go.transform, false);
            return go.GetComponent<MusicPlayer>();
        }

        static float Position(MusicPlayer music) => music.mediaPlayer.Control.GetCurrentTimeMs();

        [Fact]
        public void MusicPlayerPlaysTheProjectsSourceFileAndFacesTheCamera()
        {
            using (var ws = new Workspace())
            {
                string project = OpenEditor(ws);
                File.WriteAllBytes(project + "Source/a.mp3", Mp3(100));
                var music = Music("m1");

                music.load("a.mp3");
                // The load records the project-relative path under the player name, before any
                // playback.
                Assert.Equal(new[] { "Source/a.mp3" }, NeedJson.Instance.GetNoisyPathList("m1"));
                // 100 frames give about 2.612 s, checked within 10 ms.
                Assert.InRange(music.GetTime(), Seconds(100) - 0.01f, Seconds(100) + 0.01f);
                music.play();
                Engine.Run(1f);
                // Loading the same file again while it plays must not restart it: 1 s of play plus
                // 0.5 s more gives a position between 1400 and 1600 ms.
                music.load("a.mp3");
                Engine.Run(0.5f);
                Assert.InRange(Position(music), 1400, 1600);
                music.pause();
                Engine.Run(1f);
                // While paused, a further second leaves the position where it was.
                Assert.InRange(Position(music), 1400, 1600);
                music.SetVolume(0.3f);
                Assert.Equal(0.3f, music.GetVolume());
                music.stop();
                // Stop rewinds to zero, and play then counts from there, so 0.5 s gives 400 to 600
                // ms.
                Assert.Equal(0, Position(music));
                music.play();
                Engine.Run(0.5f);
                Assert.InRange(Position(music), 400, 600);

                // With the player at the origin and fc at x = 10, facing the camera means forward
                // becomes Vector3.right.
                lightCamera.fc.transform.position = new Vector3(10, 0, 0);
                Engine.Frame();
                Assert.True((Vector3.right - music.transform.forward).magnitude < 0.01f);
                // Once tc is active at z = -10, the player turns to it, so forward becomes
                // Vector3.back.
                lightCamera.tc.transform.position = new Vector3(0, 0, -10);
                lightCamera.tc.SetActive(true);
                Engine.Frame();
                Assert.True((Vector3.back - music.transform.forward).magnitude < 0.01f);
            }
        }

        [Fact]
        public void MissingFileIsLoggedAndMusicButtonKeepsItsRotation()
        {
            using (var ws = new Workspace())
            {
                OpenEditor(ws);
                var logs = new List<string>();
                // The handler is attached before load so its log line is caught.
                Application.logMessageReceived += (text, stack, type) => logs.Add(text);
                var button = Music("MusicButton");
                button.load("none.mp3");
                Assert.Contains("没有MP3文件", logs);
                // A missing file leaves the video path unset but still records the needed path.
                Assert.Null(button.mediaPlayer.m_VideoPath);
                Assert.Equal(new[] { "Source/none.mp3" }, NeedJson.Instance.GetNoisyPathList("MusicButton"));
                lightCamera.fc.transform.position = new Vector3(10, 0, 0);
                Engine.Frame();
                // A player named MusicButton keeps its forward after the camera moves, unlike m1
                // above.
                Assert.Equal(Vector3.forward, button.transform.forward);
            }
        }

        [Fact]
        public void TestMp3OpensItsAddressAndActsOnThePlayer()
        {
            // Binding port 0 gets a free port from the system; the listener is stopped at once so
            // HttpListener can take that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            using (var http = new HttpListener())
            using (var ws = new Workspace())
            {
                http.Prefixes.Add("http://127.0.0.1:" + port + "/");
                http.Start();
                // Serves a single request, answering with 50 frames (about 1.306 s of audio); the
                // background flag keeps the thread from holding the process open.
                new Thread(() =>
                {
                    var context = http.GetContext();
                    byte[] body = Mp3(50);
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }) { IsBackground = true }.Start();
                // The old value is saved and put back after the run; the new one points the host
                // name it contains at the local listener.
                string hosts = Environment.GetEnvironmentVariable("UNITY_HOSTS");
                Environment.SetEnvironmentVariable("UNITY_HOSTS", "media.example=http://127.0.0.1:" + port);
                var logs = new List<string>();
                Application.logMessageReceived += (text, stack, type) => logs.Add(text);
                var player = new GameObject("player", typeof(MediaPlayer)).GetComponent<MediaPlayer>();
                var test = new GameObject("test").AddComponent<Test_mp3>();
                test.go = player;

                Engine.Run(1f);
                Environment.SetEnvironmentVariable("UNITY_HOSTS", hosts);
                float duration = player.Info.GetDurationMs();
                // 50 frames give about 1306 ms, checked within 10 ms.
                Assert.InRange(duration, Seconds(50) * 1000 - 10, Seconds(50) * 1000 + 10);
                // Test_mp3 is expected to have logged both the duration and the current time, as
                // read here.
                Assert.Contains(duration.ToString(), logs);
                Assert.Contains(player.Control.GetCurrentTimeMs().ToString(), logs);
                // After 1 s of play, the position is past 900 ms.
                Assert.True(player.Control.GetCurrentTimeMs() > 900);
                test.onPause();
                float paused = player.Control.GetCurrentTimeMs();
                Engine.Run(0.3f);
                Assert.Equal(paused, player.Control.GetCurrentTimeMs());
                test.onStop();
                // Stop deactivates the player's object and rewinds it; play reactivates it.
                Assert.False(player.gameObject.activeSelf);
                Assert.Equal(0, player.Control.GetCurrentTimeMs());
                test.onPlay();
                Engine.Run(0.3f);
                Assert.True(player.gameObject.activeSelf);
                Assert.True(player.Control.GetCurrentTimeMs() > 200);
            }
        }

        static IEnumerator Throws()
        {
            // Yielding once makes the throw happen inside the coroutine on a later frame, not
            // during StartCoroutine.
            yield return null;
            throw new InvalidOperationException("boom");
        }

        [Fact]
        public void OutLogAppendsWarningsErrorsAndExceptionsToTheDaysFile()
        {
            using (var ws = new Workspace())
            {
                OpenEditor(ws);
                var outLog = new GameObject("OutLog").AddComponent<OutLog>();
                // One frame lets the OutLog component start before the messages are sent.
                Engine.Frame();
                Debug.LogWarning("w-1");
                Debug.LogError("e-1");
                Debug.Log("plain-1");
                outLog.StartCoroutine(Throws());
                Engine.Run(0.2f);

                // The file is named after the local date with zero-padded month and day; each line
                // ends with the type, two spaces and the message.
                var lines = File.ReadAllLines(Application.persistentDataPath + "/" + DateTime.Now.ToString("yyyy-MM-dd") + ".txt");
                Assert.Single(lines, l => l.EndsWith(":Warning  w-1"));
                Assert.Single(lines, l => l.EndsWith(":Error  e-1"));
                Assert.Single(lines, l => l.Contains(":Exception  ") && l.Contains("boom"));
                // Plain Debug.Log messages are left out.
                Assert.DoesNotContain(lines, l => l.Contains("plain-1"));
            }
        }

        [Fact]
        public void OutLogLogKeepsTheLast21JoinedLines()
        {
            // 30 calls with i = 0..29 leave 21 lines, from 9 to 29, each joined as "i, a".
            for (int i = 0; i < 30; i++) OutLog.Log(i, "a");
            // Read through reflection because the buffer is a private static field.
            var lines = (List<string>)typeof(OutLog).GetField("mLines", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
            Assert.Equal(21, lines.Count);
            Assert.Equal("9, a", lines[0]);
            Assert.Equal("29, a", lines[20]);
        }

        [Fact]
        public void ManagerPanelOpensOnceAndLinksOpen()
        {
            using (var ws = new Workspace())
            {
                OpenEditor(ws);
                var canvas = GameObject.Find("Canvas").transform;
                cyderel.createprj_op.active();
                // The second call must not add a second panel.
                cyderel.createprj_op.active();
                Engine.Frame();
                var panels = new List<Transform>();
                foreach (Transform child in canvas) if (child.name == "prjmanageui") panels.Add(child);
                var rect = Assert.Single(panels).GetComponent<RectTransform>();
                // Zero offsets and anchorMax one give a panel stretched over the whole canvas.
                Assert.Equal(Vector2.zero, rect.offsetMin);
                Assert.Equal(Vector2.zero, rect.offsetMax);
                Assert.Equal(Vector2.one, rect.anchorMax);
                cyderel.createprj_op.inactive();
                // The frame is needed before the panel is gone from the canvas.
                Engine.Frame();
                Assert.Null(canvas.Find("prjmanageui"));
                cyderel.createprj_op.active();
                // Reopening works at once, without waiting a frame.
                Assert.NotNull(canvas.Find("prjmanageui"));
                cyderel.createprj_op.inactive();

                cyderel.yijian_op.active();
                Assert.Equal("http://community.example/forum-2-1.html", Application.LastOpenedURL);
                cyderel.yijian_op.create();
                Engine.Run(0.5f);
                // Half a second gives the created panel time to reach full scale.
                Assert.Equal(Vector3.one, GameObject.Find("yijian_pro").transform.localScale);
            }
        }
    }
}
