/*
 * Imports an OBJ mesh stream into a mesh model. After null checks and a check that the target is
 * an IMeshModel, the whole input is copied into a memory stream and parsed by ObjReader with the
 * loader's transformation matrix. The two parsed parts are then passed to the model's Import in
 * the order ObjReader returns them.
 */
using VelnoLin.Business.MediaManagement.Contracts.LoadSave;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.MediaFileIO;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Windows.Media.Media3D;
using Evvovik.MediaStorage.Configuration;
using System.Linq.Expressions;

namespace Evvovik.MediaStorage.Load
{
        [SuppressMessage("ReSharper", "UnusedMember.Global")]
        public class ObjLoader : IMediaBaseModelLoader
        {
                /// <summary>
                /// Passed to ObjReader.Load on every call, together with the buffered stream.
                /// </summary>
                private readonly Matrix3D _transformation;

                /// <inheritdoc />
                public string SupportedFileType => "OBJ.Mesh";

                /// <inheritdoc />
                public void Load(Stream inputStream, IMediaBaseModel outputModel, bool preferRawForImports)
                {
                        Assertion.NotNull(inputStream, () => inputStream);
                        Assertion.NotNull(outputModel, () => outputModel);

                        var model = outputModel.AssertType<IMeshModel>("Model must be a MeshModel");
                        // The input is buffered fully in memory before parsing begins.
                        var meshData = ObjReader.Load(StreamTools.LoadIntoMemoryStream(inputStream), _transformation);

                        model.Import(meshData.Item1, meshData.Item2);
                }
        }
}
