/*
 * Keeps the mesh supplier passed to SetExternalDataSupplier and, on Dispose, asks it to release
 * its data. Disposing before any supplier is set does nothing.
 */
using Evvovik.Quatato.Utilities;
using System;
using System.Windows.Media.Media3D;

namespace Evvovik.Quatato.Domain
{
    /// <summary>
    /// Common representation of a mesh.
    /// </summary>
    public class Mesh : IExternalDataOwner, IDisposable
    {
        #region Properties

        /// <summary>
        /// The source for this mesh.
        /// </summary>
        public IMeshSupplier MeshSupplier { get; private set; }

        #endregion

        public void Dispose()
        {
            var supplier = MeshSupplier;
            if (supplier != null)
            {
                supplier.ReleaseData();
            }
        }

        public void SetExternalDataSupplier(IExternalDataSupplier dataSupplier)
        {
            // The cast throws if the supplier is not an IMeshSupplier. A null supplier is stored
            // as is, and Dispose then skips the release.
            MeshSupplier = (IMeshSupplier)dataSupplier;
        }
    }
}
