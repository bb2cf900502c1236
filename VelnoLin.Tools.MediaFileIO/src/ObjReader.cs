using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows.Media.Media3D;
using VelnoLin.Tools.Types;

namespace VelnoLin.Tools.MediaFileIO
{
    /// <summary>Reads Wavefront OBJ meshes (v, vt and f records; faces with more than three corners are fanned).</summary>
    public static class ObjReader
    {
        /// <summary>
        /// Reads the mesh; every position is transformed by <paramref name="transformation"/>.
        /// Vertex i takes position i and, if present, texture coordinate i. Returns the triangles and vertices.
        /// </summary>
        public static (List<Triangle>, List<Vertex>) Load(Stream stream, Matrix3D transformation)
        {
            var positions = new List<Point3D>();
            var textures = new List<TextureMapping>();
            var triangles = new List<Triangle>();
            using (var reader = new StreamReader(stream))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    var parts = line.Trim().Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                    if (parts.Length == 0)
                        continue;
                    switch (parts[0])
                    {
                        case "v":
                            positions.Add(transformation.Transform(new Point3D(Parse(parts[1]), Parse(parts[2]), Parse(parts[3]))));
                            break;
                        case "vt":
                            textures.Add(new TextureMapping(Parse(parts[1]), parts.Length > 2 ? Parse(parts[2]) : 0.0));
                            break;
                        case "f":
                            var corners = new int[parts.Length - 1];
                            for (int i = 1; i < parts.Length; i++)
                            {
                                int index = int.Parse(parts[i].Split('/')[0], CultureInfo.InvariantCulture);
                                corners[i - 1] = index < 0 ? positions.Count + index : index - 1;
                            }
                            for (int i = 1; i + 1 < corners.Length; i++)
                                triangles.Add(new Triangle(corners[0], corners[i], corners[i + 1]));
                            break;
                    }
                }
            }

            var vertices = new List<Vertex>(positions.Count);
            for (int i = 0; i < positions.Count; i++)
            {
                var p = positions[i];
                vertices.Add(new Vertex(new Vector3D(p.X, p.Y, p.Z), i < textures.Count ? textures[i] : new TextureMapping(0, 0)));
            }
            return (triangles, vertices);
        }

        private static double Parse(string text) => double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
    }
}
