/*
 * Loads an STL mesh into vertex, per-vertex normal and triangle index lists, together with the
 * axis-aligned bounding box of the transformed vertices. Load reads the whole file into memory and
 * passes it to FillMeshData, which builds the normal matrix, chooses between the ASCII and binary
 * layout, and calls the matching parser. Both parsers append to the three lists created empty in
 * Load. Vertices are never shared between facets, so each vertex carries its own facet's normal.
 * Each parser closes the reader, and FillMeshData then disposes the stream.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Media.Media3D;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Types;
using VelnoLin.Tools.Extensions;

namespace Evvovik.MediaImExport.FileImport
{
    public static class STLReader
    {
        public static StlReaderOutput Load(string fileName, Matrix3D transformation, bool autoScale)
        {
            // The extension check ignores case, so "MODEL.STL" is accepted.
            if(!fileName.ToLowerInvariant().EndsWith(".stl"))
                throw new OwsInvalidOperationException("Please specify an stl file!");

            var input = new MemoryStream(File.ReadAllBytes(fileName));

            var vertices = new List<Point3D>();
            var normals = new List<Vector3D>();
            var triangles = new List<Triangle>();

            var meshExtent = FillMeshData(transformation, input, vertices, normals, triangles);

            return new StlReaderOutput(vertices, normals, triangles, meshExtent);
        }

        public static Point3D MaxVec(Point3D first, Point3D second)
        {
            // Component-wise maximum: (1,5,2) and (3,0,4) give (3,5,4).
            return new Point3D(Math.Max(first.X, second.X), Math.Max(first.Y, second.Y), Math.Max(first.Z, second.Z));
        }

        public static Point3D MinVec(Point3D first, Point3D second)
        {
            return new Point3D(Math.Min(first.X, second.X), Math.Min(first.Y, second.Y), Math.Min(first.Z, second.Z));
        }

        public static Point3D ScaleTranslateVertex(Point3D vert, double scale, Vector3D translation)
        {
            // Translation happens before scaling: the vertex (1,2,3) with translation (1,0,0) and
            // scale 2 gives (4,4,6).
            return new Point3D((vert.X + translation.X) * scale, (vert.Y + translation.Y) * scale, (vert.Z + translation.Z) * scale);
        }

        private static Vector3D ReadBinaryFloatVector(BinaryReader reader)
        {
            // BinaryReader reads little-endian 32-bit floats, which matches the binary STL layout.
            var binaryVectorX = reader.ReadSingle();
            var binaryVectorY = reader.ReadSingle();
            var binaryVectorZ = reader.ReadSingle();
            return new Vector3D(binaryVectorX, binaryVectorY, binaryVectorZ);
        }

        private static Point3D ReadBinaryFloatPosition(BinaryReader reader)
        {
            var posX = reader.ReadSingle();
            var posY = reader.ReadSingle();
            var posZ = reader.ReadSingle();
            return new Point3D(posX, posY, posZ);
        }

        private static string ReadLineSafe(StreamReader reader)
        {
            // Trimming here lets the callers test keywords with StartsWith even when lines are
            // indented; end of input inside a facet is an error instead of null.
            var line = reader.ReadLine();
            if (line != null)
                line = line.Trim();
            else 
                throw new OwsInvalidOperationException("During STL reading, file has ended!");
            return line;
        }

        private static MeshExtent FillMeshDataFromASCIIFile(
            Matrix3D transformation,
            Matrix3D normalMatrix,
            StreamReader reader, 
            List<Point3D> vertices,
            List<Vector3D> normals, 
            List<Triangle> triangles)
        {
            var max = new Point3D(0, 0, 0);
            var min = new Point3D(0, 0, 0);
            var curIndex = 0;
            // The reader enters this loop already past the first "solid" line, which FillMeshData
            // read.
            while (!reader.EndOfStream)
            {
                //read line into array:
                var line = ReadLineSafe(reader);
                if (line.StartsWith("endsolid"))
                    break;
                var lineContents = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                // A facet header must be exactly "facet normal nx ny nz"; any other token count,
                // including a blank line, fails here.
                if (lineContents.Length != 5)
                    throw new OwsInvalidOperationException("stl file has an incorrect ASCII format!");
                if (!lineContents[0].Equals("facet") || !lineContents[1].Equals("normal"))
                {
                   if(!line.IsNullOrEmpty())
                       throw new OwsInvalidOperationException("stl file has an incorrect ASCII format!"); 
                }
                else //begin facet:
                {
                    //vector:
                    var normal = ReaderUtil.ParseVector(lineContents, 2);
                    // The normal matrix keeps normals perpendicular to the surface under
                    // non-uniform scaling; renormalizing restores unit length afterwards.
                    normal = normalMatrix.Transform(normal);
                    normal.Normalize();
                    

                    //read outer loop tag...
                    line = ReadLineSafe(reader);
                    if(!line.StartsWith("outer loop"))
                        throw new OwsInvalidOperationException("stl file has an incorrect ASCII format!");
                    //read vertices...
                    line = ReadLineSafe(reader);
                    var facetVertices = 0;
                    // A facet may list any number of vertices up to "endloop". They are collected
                    // as a polygon and triangulated below.
                    while (!line.StartsWith("endloop"))
                    {
                        lineContents = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                        if (lineContents.Length != 4 || !lineContents[0].Equals("vertex"))
                            throw new OwsInvalidOperationException("stl file has an incorrect vertex format!");
                        var position = ReaderUtil.ParsePosition(lineContents, 1);
                        //apply model transformation
                        var transformed = transformation.Transform(position);
                        // On the first vertex, min and max start from that vertex rather than from
                        // the origin. This relies on the vertices list being empty on entry, as it
                        // is from Load.
                        if (vertices.Count == 0)
                        {
                            min = transformed;
                            max = transformed;
                        }
                        else
                        {
                            max = MaxVec(transformed, max);
                            min = MinVec(transformed, min);
                        }
                        vertices.Add(transformed);
                        // The facet normal is repeated for every vertex, so the normals list stays
                        // index-aligned with the vertices list.
                        normals.Add(normal);
                        facetVertices++;
                        line = ReadLineSafe(reader);
                    }
                    //end loop encountered...
                    //read endfacet tag
                    line = ReadLineSafe(reader);
                    if (!line.StartsWith("endfacet"))
                        throw new OwsInvalidOperationException("stl file has an incorrect facet format!");
                    //generate index lists...
                    if (facetVertices <= 2)
                        throw new OwsInvalidOperationException("stl file has an incorrect vertex format!");
                    // Fan triangulation around the facet's first vertex: a four-vertex facet
                    // starting at index 0 yields (0,1,2) and (0,2,3).
                    for (int tris = 0; tris < facetVertices - 2; ++tris)
                    {
                        var tri = new Triangle(curIndex, curIndex + tris + 1, curIndex + tris + 2);
                        triangles.Add(tri);
                    }
                    // Advancing by the facet's vertex count keeps the indices valid in the global
                    // vertices list.
                    curIndex += facetVertices;
                }
            }
            Console.WriteLine("loading finished");
            reader.Close();
            // With no facets, the extent stays at the origin for both Min and Max.
            return new MeshExtent{Max = max, Min = min};
        }

        private static MeshExtent FillMeshDataFromBinaryFile(
            Matrix3D transformation,
            Matrix3D normalMatrix,
            MemoryStream workStream,
            List<Point3D> vertices,
            List<Vector3D> normals,
            List<Triangle> triangles)
        {
            var max = new Point3D(0, 0, 0);
            var min = new Point3D(0, 0, 0);
            // The StreamReader used for the format check has already read ahead, so the position
            // must be reset before the header is skipped.
            workStream.Seek(0, SeekOrigin.Begin);
            var reader = new BinaryReader(workStream);
            // The 80-byte header is skipped; the 32-bit triangle count follows it.
            reader.ReadBytes(80);
            var nTriangles = reader.ReadInt32();
            // Each record holds 50 bytes: a 12-byte normal, three 12-byte vertices, and a 2-byte
            // attribute field that is skipped at the end.
            for (var triangleIndex = 0; triangleIndex < nTriangles; ++triangleIndex)
            {
                var normal = ReadBinaryFloatVector(reader);
                normal = normalMatrix.Transform(normal);
                normal.Normalize();
                var p1 = ReadBinaryFloatPosition(reader);
                var p2 = ReadBinaryFloatPosition(reader);
                var p3 = ReadBinaryFloatPosition(reader);
                
                vertices.Add(transformation.Transform(p1));
                vertices.Add(transformation.Transform(p2));
                vertices.Add(transformation.Transform(p3));
                normals.Add(normal);
                normals.Add(normal);
                normals.Add(normal);

                // Vertices are stored three per triangle, so triangle i always uses indices 3i,
                // 3i+1 and 3i+2.
                var tri = new Triangle(triangleIndex * 3, triangleIndex * 3 + 1, triangleIndex * 3 + 2);
                triangles.Add(tri);

                if (triangleIndex == 0)
                {
                    // Seeding min and max from two of the first triangle's own vertices is
                    // harmless, because the loop below then folds in all three.
                    min = vertices[0];
                    max = vertices[1];
                }
  
                for(var j = 0; j < 3; ++j)
                {
                    var currVertIndex = triangleIndex * 3 + j;
                    max = MaxVec(vertices[currVertIndex], max);
                    min = MinVec(vertices[currVertIndex], min);
                }
                // The 2-byte attribute count is read only to advance to the next record.
                reader.ReadInt16();
            }

            Console.WriteLine("Binary STL Import finished!");
            reader.Close();
            return new MeshExtent{Max = max, Min = min};
        }

        private static MeshExtent FillMeshData(Matrix3D transformation, MemoryStream workStream, List<Point3D> vertices,
            List<Vector3D> normals, List<Triangle> triangles)
        {
            workStream.Seek(0, SeekOrigin.Begin);
            // The normal matrix is the inverse of the transposed transformation; a singular
            // transformation makes Invert throw.
            var normalMatrix = ReaderUtil.TransposeMatrix(transformation);
            normalMatrix.Invert();
            var meshExtent = new MeshExtent();
            using (var reader = new StreamReader(workStream))
            {
                var line = reader.ReadLine();
                var bytes = workStream.ToArray();
                // A binary file holds an 84-byte header plus 50 bytes per triangle, so a count of
                // 2 requires exactly 184 bytes. The 50L keeps the product in long, so large counts
                // cannot overflow.
                var isBinary = bytes.Length >= 84 && 84 + 50L * BitConverter.ToUInt32(bytes, 80) == bytes.Length;
                // A first line that is "solid" or begins with "solid " selects the ASCII parser,
                // unless the stream length matches the binary layout. Everything else is read as
                // binary.
                if (!isBinary && (line == "solid" || line.StartsWith("solid ")))
                {
                    meshExtent = FillMeshDataFromASCIIFile(transformation, normalMatrix, reader, vertices, normals, triangles);
                }
                else
                {
                    meshExtent = FillMeshDataFromBinaryFile(transformation, normalMatrix, workStream, vertices, normals, triangles);
                }
            }
            // The parsers have already closed the stream through their readers; disposing it again
            // has no further effect.
            workStream.Dispose();
            return meshExtent;
        }
    }
}
