/*
 * Turns STL data, ASCII or binary, into lists of vertices, normals and triangles, and then into
 * surface models. Load takes a file path or a memory stream. FillMeshData detects the format and
 * hands the stream to one of two parsers. Each parser applies the given transformation to
 * positions and its inverse transpose to facet normals, and tracks the bounding box as it goes.
 * BuildSurfaces then merges the boxes of several loaded meshes and rescales every vertex in place,
 * so the combined model is centred on the origin with its longest side of length 1. It wraps each
 * mesh, with a one-pixel texture, in a surface created by the media factory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Media.Media3D;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.CadCam;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.Types;

namespace Evvovik.MediaImExport.FileImport
{
    /// <summary>
    /// reads stl files (ASCII or binary) into mesh data
    /// </summary>
    public static class StlReader
    {
        /// <summary>
        /// The extension test ignores case, so "PART.STL" passes, and the whole file is read into
        /// memory before parsing starts.
        /// </summary>
        public static StlReaderOutput Load(string fileName, Matrix3D transformation)
        {
            if (!fileName.ToLowerInvariant().EndsWith(".stl"))
            {
                throw new OwsInvalidOperationException("Please specify an stl file!");
            }
            return Load(new MemoryStream(File.ReadAllBytes(fileName)), transformation);
        }

        /// <summary>
        /// The lists are new and are filled only by this call; the stream is disposed once parsing
        /// ends, so it can't be read again.
        /// </summary>
        public static StlReaderOutput Load(MemoryStream inputStream, Matrix3D transformation)
        {
            var vertices = new List<Point3D>();
            var normals = new List<Vector3D>();
            var triangles = new List<Triangle>();
            MeshExtent extent = FillMeshData(transformation, inputStream, vertices, normals, triangles);
            return new StlReaderOutput(vertices, normals, triangles, extent);
        }

        /// <summary>
        /// stlData must hold at least one entry, because the first one seeds the combined extent.
        /// When stlDataAlreadyAdjusted is true, acceptedOrderedMeshSettings is indexed in step with
        /// stlData. The out value is the longest side of the combined box before scaling, so
        /// multiplying the unit-sized coordinates by it restores the original size.
        /// </summary>
        public static List<ISurfaceModel> BuildSurfaces(IMediaFactory mediaFactory, List<StlReaderOutput> stlData, bool stlDataAlreadyAdjusted, List<ICadCamMeshSetting> acceptedOrderedMeshSettings, out double uniformMeshScalingFactor)
        {
            MeshExtent extent = stlData[0].MinMaxExtent;
            for (int index = 1; index < stlData.Count; index++)
            {
                // Taking the component-wise minimum and maximum over every entry gives one box
                // that encloses all meshes together.
                extent.Min = MinVec(extent.Min, stlData[index].MinMaxExtent.Min);
                extent.Max = MaxVec(extent.Max, stlData[index].MinMaxExtent.Max);
            }
            Vector3D size = extent.Max - extent.Min;
            double maxSize = Math.Max(size.X, Math.Max(size.Y, size.Z));
            uniformMeshScalingFactor = maxSize;
            var surfaces = new List<ISurfaceModel>();
            Point3D center = extent.Min + 0.5 * size;
            // Example: a combined box from (0,0,0) to (10,4,2) gives maxSize 10, centre (5,2,1)
            // and scale 0.1, so the corner (10,4,2) maps to (0.5,0.2,0.1); every coordinate ends
            // up within [-0.5, 0.5].
            double scale = 1d / maxSize;
            var translation = new Vector3D(-center.X, -center.Y, -center.Z);

            for (int dataIndex = 0; dataIndex < stlData.Count; dataIndex++)
            {
                StlReaderOutput data = stlData[dataIndex];
                for (int vertexIndex = 0; vertexIndex < data.Vertices.Count; vertexIndex++)
                {
                    // This overwrites the caller's vertex list in place, so the StlReaderOutput
                    // objects hold normalized coordinates afterwards. Normals are left unchanged
                    // and are not passed to the mesh.
                    data.Vertices[vertexIndex] = ScaleTranslateVertex(data.Vertices[vertexIndex], scale, translation);
                }
                // Every vertex gets texture coordinate (0,0); with the single-pixel texture below,
                // they all sample that one pixel.
                List<Vertex> meshVertices = data.Vertices
                    .Select(point3D => new Vertex(new Vector3D(point3D.X, point3D.Y, point3D.Z), new TextureMapping(0d, 0d)))
                    .ToList();

                var surface = mediaFactory.CreateMediaModel<ISurfaceModel>("CADCAM.Surface");
                surfaces.Add(surface);

                var mesh = mediaFactory.CreateMediaModel<IMeshModel>("Mesh.Intraoral");
                // The descriptor starts as the default value and is replaced only when the data
                // was already adjusted.
                mesh.MeshDescriptor = default(CadCamMeshDescriptor);
                mesh.Import(data.Triangles, meshVertices);
                if (stlDataAlreadyAdjusted)
                {
                    // Settings are matched by position, so the i-th setting gives the type and
                    // name of the i-th mesh.
                    mesh.MeshDescriptor = acceptedOrderedMeshSettings[dataIndex].CadCamModelType;
                    ((IMediaBaseModel)mesh).Name = acceptedOrderedMeshSettings[dataIndex].Name;
                }
                ((INewMediaBaseModel)surface).AddChild((IMediaBaseModel)mesh);

                var textureSequence = mediaFactory.CreateMediaModel<ITextureSequenceModel>("CADCAM.TextureSequence");
                // One 24-bit pixel, three bytes in Rgb24 order, colours the whole surface
                // uniformly.
                var texture = new Texture
                {
                    Width = 1,
                    Height = 1,
                    BitsPerPixel = 24,
                    ColorFormat = PixelColorFormat.Rgb24,
                    Orientation = TextureOrientation.TopDown,
                    Pixel = new byte[] { 130, 197, 206 }
                };
                textureSequence.Import(texture);
                ((INewMediaBaseModel)surface).AddChild((IMediaBaseModel)textureSequence);
            }
            return surfaces;
        }

        /// <summary>
        /// Component-wise maximum; together with MinVec it widens a bounding box one point at a
        /// time.
        /// </summary>
        private static Point3D MaxVec(Point3D first, Point3D second)
        {
            return new Point3D(Math.Max(first.X, second.X), Math.Max(first.Y, second.Y), Math.Max(first.Z, second.Z));
        }

        private static Point3D MinVec(Point3D first, Point3D second)
        {
            return new Point3D(Math.Min(first.X, second.X), Math.Min(first.Y, second.Y), Math.Min(first.Z, second.Z));
        }

        /// <summary>
        /// The point is translated first and then scaled, so the centre of the box lands on the
        /// origin before the model shrinks.
        /// </summary>
        private static Point3D ScaleTranslateVertex(Point3D vert, double scale, Vector3D translation)
        {
            return new Point3D((vert.X + translation.X) * scale, (vert.Y + translation.Y) * scale, (vert.Z + translation.Z) * scale);
        }

        /// <summary>
        /// BinaryReader reads each float as four little-endian bytes, so each call consumes 12
        /// bytes of the record.
        /// </summary>
        private static Vector3D ReadBinaryFloatVector(BinaryReader reader)
        {
            float x = reader.ReadSingle();
            float y = reader.ReadSingle();
            float z = reader.ReadSingle();
            return new Vector3D(x, y, z);
        }

        private static Point3D ReadBinaryFloatPosition(BinaryReader reader)
        {
            float x = reader.ReadSingle();
            float y = reader.ReadSingle();
            float z = reader.ReadSingle();
            return new Point3D(x, y, z);
        }

        /// <summary>
        /// An unexpected end of input becomes a format error instead of a null line. Trimming lets
        /// the later StartsWith checks ignore indentation.
        /// </summary>
        private static string ReadLineSafe(TextReader reader)
        {
            string line = reader.ReadLine();
            if (line == null)
            {
                throw new OwsInvalidOperationException("During STL reading, file has ended!");
            }
            return line.Trim();
        }

        /// <summary>
        /// Parsing resumes after the "solid" line that FillMeshData has already consumed, and goes
        /// facet by facet until "endsolid" or the end of the stream. Each vertex is stored once per
        /// facet with that facet's normal, so shared corners are duplicated. If no vertex is read,
        /// the extent stays at the origin.
        /// </summary>
        private static MeshExtent FillMeshDataFromASCIIFile(Matrix3D transformation, Matrix3D normalMatrix, StreamReader reader, List<Point3D> vertices, List<Vector3D> normals, List<Triangle> triangles)
        {
            var max = new Point3D(0d, 0d, 0d);
            var min = new Point3D(0d, 0d, 0d);
            int vertexOffset = 0;
            while (!reader.EndOfStream)
            {
                string line = ReadLineSafe(reader);
                if (line.StartsWith("endsolid"))
                {
                    break;
                }
                string[] parts = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                // A facet header splits into exactly five tokens: "facet", "normal" and three
                // numbers.
                if (parts.Length != 5)
                {
                    throw new OwsInvalidOperationException("stl file has an incorrect ASCII format!");
                }
                if (parts[0].Equals("facet") && parts[1].Equals("normal"))
                {
                    Vector3D normal = StlReaderUtil.ParseVector(parts, 2);
                    // The inverse transpose keeps normals perpendicular to their faces under
                    // non-uniform scaling; normalizing then restores unit length.
                    normal = normalMatrix.Transform(normal);
                    normal.Normalize();
                    if (!ReadLineSafe(reader).StartsWith("outer loop"))
                    {
                        throw new OwsInvalidOperationException("stl file has an incorrect ASCII format!");
                    }
                    string vertexLine = ReadLineSafe(reader);
                    int vertexCount = 0;
                    for (; !vertexLine.StartsWith("endloop"); vertexLine = ReadLineSafe(reader))
                    {
                        string[] vertexParts = vertexLine.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                        if (vertexParts.Length != 4 || !vertexParts[0].Equals("vertex"))
                        {
                            throw new OwsInvalidOperationException("stl file has an incorrect vertex format!");
                        }
                        Point3D position = StlReaderUtil.ParsePosition(vertexParts, 1);
                        Point3D transformed = transformation.Transform(position);
                        // The very first vertex seeds both bounds, so the origin is not pulled
                        // into the box.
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
                        normals.Add(normal);
                        vertexCount++;
                    }
                    vertexLine = ReadLineSafe(reader);
                    if (!vertexLine.StartsWith("endfacet"))
                    {
                        throw new OwsInvalidOperationException("stl file has an incorrect facet format!");
                    }
                    // A loop needs at least three vertices to form a triangle.
                    if (vertexCount <= 2)
                    {
                        throw new OwsInvalidOperationException("stl file has an incorrect vertex format!");
                    }
                    // Polygons are fan-triangulated from their first vertex: a four-vertex loop at
                    // offset 6 gives triangles (6,7,8) and (6,8,9).
                    for (int index = 0; index < vertexCount - 2; index++)
                    {
                        var triangle = new Triangle(vertexOffset, vertexOffset + index + 1, vertexOffset + index + 2);
                        triangles.Add(triangle);
                    }
                    // The offset turns per-facet indices into indices into the shared vertex list.
                    vertexOffset += vertexCount;
                }
                else if (!string.IsNullOrEmpty(line))
                {
                    throw new OwsInvalidOperationException("stl file has an incorrect ASCII format!");
                }
            }
            Console.WriteLine("loading finished");
            // Closing the reader also closes the underlying stream.
            reader.Close();
            return new MeshExtent { Max = max, Min = min };
        }

        /// <summary>
        /// The binary layout is an 80-byte header and a 32-bit triangle count, followed by 50-byte
        /// records: a normal and three corners (twelve floats), then a 2-byte attribute.
        /// </summary>
        private static MeshExtent FillMeshDataFromBinaryFile(Matrix3D transformation, Matrix3D normalMatrix, Stream workStream, List<Point3D> vertices, List<Vector3D> normals, List<Triangle> triangles)
        {
            var max = new Point3D(0d, 0d, 0d);
            var min = new Point3D(0d, 0d, 0d);
            // The stream is rewound because the StreamReader in FillMeshData has already read
            // ahead from the same stream.
            workStream.Seek(0L, SeekOrigin.Begin);
            var reader = new BinaryReader(workStream);
            reader.ReadBytes(80);
            int triangleCount = reader.ReadInt32();
            for (int triangleIndex = 0; triangleIndex < triangleCount; triangleIndex++)
            {
                Vector3D normal = ReadBinaryFloatVector(reader);
                normal = normalMatrix.Transform(normal);
                normal.Normalize();
                Point3D first = ReadBinaryFloatPosition(reader);
                Point3D second = ReadBinaryFloatPosition(reader);
                Point3D third = ReadBinaryFloatPosition(reader);
                vertices.Add(transformation.Transform(first));
                vertices.Add(transformation.Transform(second));
                vertices.Add(transformation.Transform(third));
                normals.Add(normal);
                normals.Add(normal);
                normals.Add(normal);
                // Each triangle owns three consecutive vertices, so triangle 4 uses indices 12, 13
                // and 14.
                var triangle = new Triangle(triangleIndex * 3, triangleIndex * 3 + 1, triangleIndex * 3 + 2);
                triangles.Add(triangle);
                if (triangleIndex == 0)
                {
                    // The first triangle seeds the bounds from two of its corners, and the loop
                    // below then folds in all three, so the result is the true box. With zero
                    // triangles the extent stays at the origin.
                    min = vertices[0];
                    max = vertices[1];
                }
                for (int corner = 0; corner < 3; corner++)
                {
                    int vertexIndex = triangleIndex * 3 + corner;
                    max = MaxVec(vertices[vertexIndex], max);
                    min = MinVec(vertices[vertexIndex], min);
                }
                // This skips the 2-byte attribute that ends each record.
                reader.ReadInt16();
            }
            Console.WriteLine("Binary STL Import finished!");
            reader.Close();
            return new MeshExtent { Max = max, Min = min };
        }

        private static MeshExtent FillMeshData(Matrix3D transformation, Stream workStream, List<Point3D> vertices, List<Vector3D> normals, List<Triangle> triangles)
        {
            // The stream is rewound so the first line is read from the start; a header starting
            // whose first word is "solid" selects the ASCII parser, anything else the binary one.
            workStream.Seek(0L, SeekOrigin.Begin);
            // Normals need the inverse transpose of the position transformation; Matrix3D.Invert
            // throws if the transformation cannot be inverted.
            Matrix3D normalMatrix = StlReaderUtil.TransposeMatrix(transformation);
            normalMatrix.Invert();
            MeshExtent extent;
            // A binary file whose header also begins with "solid" is told apart by its length.
            var header = new byte[84];
            // 50L keeps the length arithmetic in 64 bits, so a large count can't wrap around.
            // Example: a count of 2 requires exactly 84 + 100 = 184 bytes; a stream of any other
            // length, or shorter than 84 bytes, is not taken as binary by this test.
            bool isBinary = workStream.Read(header, 0, 84) == 84 && 84 + 50L * BitConverter.ToUInt32(header, 80) == workStream.Length;
            workStream.Seek(0L, SeekOrigin.Begin);
            using (var reader = new StreamReader(workStream))
            {
                // Only "solid" on its own or followed by a space counts, so a first line such as
                // "solidmodel" does not select the ASCII parser.
                string firstLine = reader.ReadLine().Trim();
                if (!isBinary && (firstLine == "solid" || firstLine.StartsWith("solid ")))
                {
                    extent = FillMeshDataFromASCIIFile(transformation, normalMatrix, reader, vertices, normals, triangles);
                }
                else
                {
                    extent = FillMeshDataFromBinaryFile(transformation, normalMatrix, workStream, vertices, normals, triangles);
                }
            }
            workStream.Dispose();
            return extent;
        }
    }
}
