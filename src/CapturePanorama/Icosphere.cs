using System;
using UnityEngine;

namespace CapturePanorama
{
    /// <summary>
    /// An Icosphere is a regular polyhedral sphere, composed entirely of evenly-sized triangles. While the UV Sphere has 
    /// very large polar triangles and smaller ones at the eqater, an Icosphere is composed mostly of equilateral triangles
    /// of uniformly distributed sizes. This is useful for all sorts of things, one of which is an almost perfect represenation
    /// of a spherical environment map when rendered to a cubemap.
    /// </summary>
    public static class Icosphere
    {
        public static Mesh BuildIcosphere(float radius, int iterations)
        {
            Mesh m = BuildIcosahedron(radius);

            // With zero or fewer iterations the loop doesn't run and the icosahedron is returned
            // as built.
            for (int i = 0; i < iterations; i++)
            {
                Refine(m);
            }

            return m;
        }

        /// <summary>
        /// The starting point for the Icosphere is an Icosahedron.
        /// We need to first construct the Icosahedron mesh, then refine it.
        /// </summary>
        public static Mesh BuildIcosahedron(float radius)
        {
            Mesh m = new Mesh();

            // t is the golden ratio, (1 + √5) / 2 ≈ 1.618. The twelve points (±1, ±t, 0) and their
            // cyclic permutations are the corners of a regular icosahedron.
            float t = (float)((1 + Math.Sqrt(5)) / 2);

            Vector3[] vertices = new Vector3[] {                
                new Vector3(-1, t, 0),
                new Vector3(1, t, 0),
                new Vector3(-1, -t, 0),
                new Vector3(1, -t, 0),

                new Vector3(0, -1, t),
                new Vector3(0, 1, t),
                new Vector3(0, -1, -t),
                new Vector3(0, 1, -t),

                new Vector3(t, 0, -1),
                new Vector3(t, 0, 1),
                new Vector3(-t, 0, -1),
                new Vector3(-t, 0, 1),                
            };

            // Every vertex has the same length, √(1 + t²) ≈ 1.902, so this scale puts all twelve
            // on a sphere of the given radius. Radius 1 gives a scale of about 0.526.
            float scale = radius / new Vector3(1, t, 0).magnitude;
            for (int i = 0; i < vertices.Length; i++)
                vertices[i] *= scale;

            m.vertices = vertices;
            // Twenty faces of three vertex indices each: five around vertex 0, five next to them,
            // five around vertex 3, and five closing the band.
            m.triangles = new int[]
            {
                0, 11, 5, 
                0, 5, 1, 
                0, 1, 7, 
                0, 7, 10, 
                0, 10, 11, 
                
                1, 5, 9, 
                5, 11, 4, 
                11, 10, 2, 
                10, 7, 6, 
                7, 1, 8, 
                
                3, 9, 4, 
                3, 4, 2, 
                3, 2, 6, 
                3, 6, 8, 
                3, 8, 9, 
                
                4, 9, 5, 
                2, 4, 11, 
                6, 2, 10, 
                8, 6, 7, 
                9, 8, 1,
            }; ;

            return m;
        }

        private static void Refine(Mesh m)
        {
            throw new Exception("TODO");
        }
    }
}
