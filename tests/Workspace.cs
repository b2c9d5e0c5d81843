/*
 * Gives each test a fresh temporary copy of src/Assets and src/player, found by walking up to
 * Project.sln. It starts the host on the Assets copy and optionally loads a first scene. Dispose
 * resets the engine and then deletes the folder. Tests run one at a time because engine state is
 * static.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>A fresh copy of src/Assets and src/player, started as the host starts the editor.</summary>
    public sealed class Workspace : IDisposable
    {
        public static readonly string Repo = FindRepo();
        public readonly string Root = Path.Combine(Path.GetTempPath(), "ws-" + Guid.NewGuid().ToString("N"));
        public string Assets => Root + "/Assets";

        public Workspace(string firstScene = null)
        {
            Copy(Repo + "/src/Assets", Assets);
            Copy(Repo + "/src/player", Root + "/player");
            Host.Program.Start(Assets);
            if (firstScene != null)
            {
                Engine.LoadScene(firstScene);
                Engine.Frame();
            }
        }

        static string FindRepo()
        {
            var dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "Project.sln"))) dir = Path.GetDirectoryName(dir);
            return dir;
        }

        public static void Copy(string from, string to)
        {
            Directory.CreateDirectory(to);
            // A missing source still leaves an empty target folder.
            if (!Directory.Exists(from)) return;
            foreach (var f in Directory.GetFiles(from)) File.Copy(f, Path.Combine(to, Path.GetFileName(f)), true);
            foreach (var d in Directory.GetDirectories(from)) Copy(d, Path.Combine(to, Path.GetFileName(d)));
        }

        /// <summary>The Project scene as the login leaves it: the global Token object is kept across scenes.</summary>
        public static void OpenProjectWindow()
        {
            // Kept across scene loads, like the token object a login leaves behind.
            UnityEngine.Object.DontDestroyOnLoad(new GameObject("GlobalTokenObject", typeof(Token)));
            Engine.LoadScene("Project");
            Engine.Run(0.5f);
        }

        /// <summary>
        /// Throws an ArgumentException naming the path instead of returning null.
        /// </summary>
        public static GameObject Find(string path) => Engine.FindPath(path) ?? throw new ArgumentException("no object " + path);

        public void Dispose()
        {
            // The engine is reset before the folder is deleted; a failed delete is ignored.
            Engine.Reset();
            try { Directory.Delete(Root, true); } catch (IOException) { }
        }
    }
}
