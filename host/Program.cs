// The host: does what the Unity player does for this project. It sets the application paths,
// registers the scene builders and assets, loads the first scene, runs frames on virtual time
// and reads typed commands on standard input in place of mouse and keyboard.
using System;
using UnityEngine;

namespace Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: Host.exe <dataPath> [Login|Player]");
                return 2;
            }
            Start(args[0]);
            Application.logMessageReceived += Print;
            Engine.LoadScene(args.Length > 1 ? args[1] : "Login");
            Engine.Run(0.1f);
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line == string.Empty || line.StartsWith("#")) continue;
                if (line == "quit") break;
                try { Commands.Execute(line); }
                catch (Exception e) { Console.WriteLine("! " + e.Message); }
                Engine.Run(0.1f);
            }
            return 0;
        }

        /// <summary>Sets the paths and registers the scenes and assets; the tests start here too.</summary>
        public static void Start(string dataPath)
        {
            Engine.Reset();
            Application.SetDataPath(dataPath);
            Scenes.Register();
        }

        static void Print(string condition, string stackTrace, LogType type)
        {
            Console.WriteLine(type == LogType.Log ? condition : type + ": " + condition);
            if (type == LogType.Exception) Console.WriteLine(stackTrace);
        }
    }
}
