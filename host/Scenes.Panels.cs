// The editor's one-click panel (yijian_pro, found by name, shown by scaling it up) and the
// project-manager panel asset that createprj_op loads from Resources.
using DG.Tweening;
using UnityEngine;

namespace Host
{
    public static partial class Scenes
    {
        static partial void BuildManagerPanels(GameObject canvas)
        {
            var panel = UI(canvas, "yijian_pro", typeof(DOTweenAnimation), typeof(yijian));
            panel.transform.localScale = Vector3.zero;
        }

        static partial void RegisterManagerPanels()
        {
            Engine.RegisterAsset("prjmanager/prjmanageui", () =>
            {
                var panel = UI((Transform)null, "prjmanageui").GetComponent<RectTransform>();
                panel.anchorMin = Vector2.zero;
                panel.anchorMax = Vector2.one;
                panel.sizeDelta = new Vector2(-200, -100);
                return panel.gameObject;
            });
        }
    }
}
