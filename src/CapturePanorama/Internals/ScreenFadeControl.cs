/*
 * After the camera renders, draws one quad tinted with the fade material's color over the whole
 * finished image.
 */
using UnityEngine;

namespace CapturePanorama.Internals
{
    public class ScreenFadeControl : MonoBehaviour
    {
        public Material fadeMaterial = null;


        void OnPostRender()
        {
            fadeMaterial.SetPass(0);

            GL.PushMatrix();
            // LoadOrtho maps 0..1 to the viewport, so corners (0,0) to (1,1) cover the full
            // screen.
            GL.LoadOrtho();
            GL.Color(fadeMaterial.color);
            GL.Begin(GL.QUADS);
            GL.Vertex3(0, 0, -12);
            GL.Vertex3(0, 1, -12);
            GL.Vertex3(1, 1, -12);
            GL.Vertex3(1, 0, -12);
            GL.End();
            GL.PopMatrix();
        }
    }
}
