using System;
using VelnoLin.Tools.CppCliLib;

namespace Evvovik.Quatato.Domain
{
    /// <summary>
    /// Provides a supplier of a triangle mesh
    /// </summary>
    public interface IMeshSupplier : IExternalDataSupplier
    {
        /// <summary>
        /// Gets the model.
        /// </summary>
        /// <value>
        /// The model.
        /// </value>
        GeometricModel<ITriangleMeshCli> Model { get; }

        /// <summary>
        /// Gets the texture.
        /// </summary>
        /// <value>
        /// The texture.
        /// </value>
        System.Windows.Media.Imaging.BitmapSource Texture { get; }

        /// <summary>
        /// Loads the mesh.
        /// </summary>
        void LoadMesh();

        /// <summary>
        /// Saves the mesh.
        /// </summary>
        /// <param name="target">The target.</param>
        void SaveMesh(String target);
    }
}
