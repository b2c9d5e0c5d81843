// The editor's export panels (UI scene) and the panorama capture camera asset.
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>
        /// The cancel button exists under export_vr before export_vr is added, and exportUI gets
        /// its DOTweenAnimation and export_vr2 at creation.
        /// </summary>
        static partial void BuildExportPanels(GameObject canvas)
        {
            UI(canvas, "exportUI", typeof(DOTweenAnimation), typeof(export_vr2));
            var player = UI(canvas, "export_vr", typeof(DOTweenAnimation));
            Add<Button>(player, "cancel");
            player.AddComponent<export_vr>();
        }

        static partial void RegisterExportPanels()
        {
            // The factory builds a GameObject named VRcamera holding a Camera and a
            // CapturePanorama component.
            Engine.RegisterAsset("exportor/CapturePanorama/VRcamera",
                () => new GameObject("VRcamera", typeof(Camera), typeof(CapturePanorama.CapturePanorama)));
        }
    }
}
