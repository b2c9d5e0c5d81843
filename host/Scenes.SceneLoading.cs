// Scene loading: the editor's start (StartScript) and camera placers in the UI scene, the
// assets of xml_to_scenea_prefab.unity3d (the xml_to_scenea loader) and progressbar_prefab.unity3d
// (ProgressBarUI_xml_loader, ProgressBarUI_obj), and the Player scene of the exported VR player.
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        static partial void RegisterSceneLoading()
        {
            Engine.RegisterScene("Player", Player);
            Engine.RegisterAsset("xml_to_scenea", () =>
            {
                var loader = UI((Transform)null, "xml_to_scenea", typeof(DOTweenAnimation));
                loader.AddComponent<xml_to_scene>().short_xml = false;
                ProgressBar(loader, "ProgressBarUI_xml_loader");
                return loader;
            });
            Engine.RegisterAsset("ProgressBarUI_xml_loader", () => ProgressBar(null, "ProgressBarUI_xml_loader"));
            Engine.RegisterAsset("ProgressBarUI_obj", () => ProgressBar(null, "ProgressBarUI_obj"));
        }

        /// <summary>A bar as the loader looks it up: NAME/NAME (tweened) holding Text, Text (1), BackSlider.</summary>
        static GameObject ProgressBar(GameObject parent, string name)
        {
            var bar = UI(parent, name);
            var inner = UI(bar, name, typeof(DOTweenAnimation));
            Add<Text>(inner, "Text");
            Add<Text>(inner, "Text (1)");
            Add<Slider>(inner, "BackSlider");
            return bar;
        }

        static partial void BuildSceneLoading(GameObject canvas)
        {
            new GameObject("StartScript", typeof(StartScript), typeof(CameraInit), typeof(ARCameraInit));
        }

        /// <summary>The exported VR player: Vive_VR and the scene parts the loader uses.</summary>
        static void Player()
        {
            SceneRoots();
            new GameObject("CameraInit", typeof(CameraInit), typeof(ARCameraInit));

            var vive = new GameObject("Vive_VR");
            var rig = new GameObject("viveObj");
            rig.transform.SetParent(vive.transform, false);
            var weather = new GameObject("weatherObj");
            weather.transform.SetParent(vive.transform, false);
            weather.SetActive(false);
            var noWeather = new GameObject("weather_Obj");
            noWeather.transform.SetParent(vive.transform, false);
            var player = vive.AddComponent<Vive_VR>();
            player.viveObj = rig;
            player.weatherObj = weather;
            player.weather_Obj = noWeather;
        }
    }
}
