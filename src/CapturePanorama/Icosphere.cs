using System;
using System.Collections.Generic;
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

        /// <summary>
        /// Splits every triangle in four. The new vertices sit at the edge midpoints, pushed out to
        /// the sphere's radius; two triangles that share an edge share its midpoint.
        /// </summary>
        private static void Refine(Mesh m)
        {
            List<Vector3> vertices = new List<Vector3>(m.vertices);
            int[] triangles = m.triangles;
            int[] refined = new int[triangles.Length * 4];
            Dictionary<long, int> midpoints = new Dictionary<long, int>();
            float radius = vertices[0].magnitude;

            for (int i = 0; i < triangles.Length; i += 3)
            {
                int a = triangles[i], b = triangles[i + 1], c = triangles[i + 2];
                int ab = Midpoint(a, b, vertices, midpoints, radius);
                int bc = Midpoint(b, c, vertices, midpoints, radius);
                int ca = Midpoint(c, a, vertices, midpoints, radius);

                int[] four = { a, ab, ca, b, bc, ab, c, ca, bc, ab, bc, ca };
                four.CopyTo(refined, i * 4);
            }

            m.vertices = vertices.ToArray();
            m.triangles = refined;
        }

        private static int Midpoint(int a, int b, List<Vector3> vertices, Dictionary<long, int> midpoints, float radius)
        {
            long key = ((long)Math.Min(a, b) << 32) | (uint)Math.Max(a, b);
            int index;
            if (!midpoints.TryGetValue(key, out index))
            {
                index = vertices.Count;
                vertices.Add(((vertices[a] + vertices[b]) * 0.5f).normalized * radius);
                midpoints.Add(key, index);
            }
            return index;
        }
    }
}
