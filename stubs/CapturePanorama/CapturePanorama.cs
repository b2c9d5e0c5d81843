// Stand-in for the Capture Panorama plug-in's component (a renderer): when captureKeyPressed is
// set, the next frame writes the panorama image file and clears the flag. The pixels are blank;
// the file, its size and its name are real.
using System;
using System.IO;
using UnityEngine;

namespace CapturePanorama
{
    public class CapturePanorama : MonoBehaviour
    {
        public string panoramaName = "Panorama";
        public int panoramaWidth = 2048;
        /// <summary>Folder of the images; empty means persistentDataPath.</summary>
        public string saveImagePath = string.Empty;
        public bool captureKeyPressed;
        [NonSerialized] public string lastImagePath;

        void Update()
        {
            if (!captureKeyPressed) return;
            captureKeyPressed = false;
            string folder = string.IsNullOrEmpty(saveImagePath) ? Application.persistentDataPath : saveImagePath;
            Directory.CreateDirectory(folder);
            lastImagePath = Path.Combine(folder, panoramaName + "_" + DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss-fff") + ".png");
            File.WriteAllBytes(lastImagePath, new Texture2D(panoramaWidth, panoramaWidth / 2).EncodeToPNG());
            Debug.Log("Panorama saved to " + lastImagePath);
        }
    }
}
