/*
 * Writes a mesh model out as Wavefront OBJ text in ASCII, with numbers in invariant-culture
 * format. It writes one "v" line per vertex position, then one "vt" line per texture coordinate in
 * the same vertex order, then one "f" line per triangle. Because both lists share that order, each
 * face corner can reuse one index for its position and its texture coordinate.
 */
using System.Globalization;
using System.IO;
using System.Text;
using VelnoLin.Business.MediaManagement.Contracts.LoadSave;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Tools.Exceptions;

namespace Evvovik.MediaStorage.Save
{
    public class ObjSaver : IMediaBaseModelSaver
    {
        public string SupportedFileType
        {
            get { return "OBJ.Mesh"; }
        }

        public Stream Save(IMediaBaseModel model)
        {
            var mesh = model as IMeshModel;

            if (mesh == null)
            {
                throw new OwsInvalidArgumentException("Model is not a Mesh");
            }

            var resultStream = new MemoryStream();
            MemoryStream resultSteam;
            using (var st = new StreamWriter(resultStream, Encoding.ASCII))
            {
                foreach (var v in mesh.Vertices)
                {
                    st.WriteLine(string.Format(CultureInfo.InvariantCulture, "v {0} {1} {2}", v.Position.X, v.Position.Y, v.Position.Z));
                }

                foreach (var v in mesh.Vertices)
                {
                    st.WriteLine(string.Format(CultureInfo.InvariantCulture, "vt {0} {1}", v.TextureMapping.U, v.TextureMapping.V));
                }

                foreach (var t in mesh.TriangleIndices)
                {
                    // OBJ indices start at 1, so a zero-based triangle (0, 1, 2) is written as "f
                    // 1/1 2/2 3/3".
                    st.WriteLine(string.Format(CultureInfo.InvariantCulture, "f {0}/{0} {1}/{1} {2}/{2}", t.X + 1, t.Y + 1, t.Z + 1));
                }

                st.Flush();
                // The bytes are copied here because disposing the writer also closes resultStream.
                // The returned copy starts at position 0.
                resultSteam = new MemoryStream(resultStream.ToArray());
            }

            return resultSteam;
        }
    }
}
