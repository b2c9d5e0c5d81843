// AR publish: the object that carries cyderel.ar_post_op in the UI scene (so that the host's
// `call` reaches its static active/inactive), the publish panel that ar_post_op loads from
// Resources (ar_post/ar_post: progress bar, retry panel) and the QR panel ar2UI of the bundles.
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        static partial void BuildPublishPanels(GameObject canvas)
        {
            UI(canvas, "ar_post_op", typeof(cyderel.ar_post_op));
        }

        static partial void RegisterPublishPanels()
        {
            Engine.RegisterAsset("ar_post/ar_post", () =>
            {
                var panel = UI((Transform)null, "ar_post", typeof(DOTweenAnimation));
                var bar = UI(panel, "ProgressBarUI_ar2");
                Add<Slider>(bar, "BackSlider");
                Add<Text>(bar, "Text (1)");
                var retry = UI(panel, "RetryUI");
                Add<Button>(retry, "ColseButton");
                Add<Button>(retry, "RetryButton");
                retry.SetActive(false);
                panel.AddComponent<ar_post>().gameObj = retry;
                return panel;
            });
            Engine.RegisterAsset("ar2UI", () =>
            {
                var qr = UI((Transform)null, "ar2UI", typeof(DOTweenAnimation), typeof(RawImage), typeof(ARmyqr));
                qr.transform.localScale = Vector3.zero;
                return qr;
            });
        }
    }
}
