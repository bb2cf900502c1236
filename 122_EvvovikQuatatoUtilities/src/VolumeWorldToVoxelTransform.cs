using System.Windows.Media.Media3D;

namespace Evvovik.Quatato.Utilities
{
    /// <summary>
    /// 	<para> Provides transformations between volume voxels and world coordinates.</para>
    /// </summary>
    public class VolumeWorldToVoxelTransform
    {
        private Matrix3D m_WorldToVoxel;
        private Matrix3D m_VoxelToWorld;

        /// <summary>
        /// <para>Initializes a new instance of the <see cref="T:Evvovik.Quatato.Utilities.VolumeWorldToVoxelTransform" /> class.</para>
        /// </summary>
        /// <param name="modelToWorld">Model to world matrix.</param>
        /// <param name="dimension">The dimensions of the volume in voxel.</param>
        /// <param name="voxelSize">Size of the voxel.</param>
        public VolumeWorldToVoxelTransform(Matrix3D modelToWorld, Size3D dimension, Size3D voxelSize)
        {
            // Default Matrix3D is identity; each call appends, so a voxel is shifted by half the
            // dimension (in voxels), then scaled, then mapped by modelToWorld.
            m_VoxelToWorld.Translate(-0.5 * (Vector3D)dimension);
            // Example: voxelSize 2, dimension 10, identity model: voxel 0 maps to -10, voxel 5 to
            // 0.
            m_VoxelToWorld.Scale((Vector3D)voxelSize);
            m_VoxelToWorld.Append(modelToWorld);
            m_WorldToVoxel = m_VoxelToWorld;
            // Invert throws if the matrix is singular, such as with a zero voxel size component.
            m_WorldToVoxel.Invert();
        }

        /// <summary>
        /// <para>3D transformation from volume world coordinates into voxel coordinates.</para>
        /// </summary>
        /// <returns>
        /// <para>A <see cref="T:System.Windows.Media.Media3D.Point3D" />. </para>
        /// </returns>
        /// <param name="worldPos">World position.</param>
        public Point3D WorldToVoxel(Point3D worldPos)
        {
            return m_WorldToVoxel.Transform(worldPos);
        }

        /// <summary>
        /// <para>3D transformation from volume world coordinates into voxel coordinates.</para>
        /// </summary>
        /// <returns>
        /// <para>A <see cref="T:System.Windows.Media.Media3D.Vector3D" />. </para>
        /// </returns>
        /// <param name="worldVector">World vector.</param>
        public Vector3D WorldToVoxel(Vector3D worldVector)
        {
            // Vector transforms ignore translation, so only scale and the linear part of
            // modelToWorld apply.
            return m_WorldToVoxel.Transform(worldVector);
        }

        /// <summary>
        /// <para>3D transformation from volume voxel coordinates into volume world coordinates.</para>
        /// </summary>
        /// <returns>
        /// <para>A <see cref="T:System.Windows.Media.Media3D.Point3D" />. </para>
        /// </returns>
        /// <param name="voxelPos">Voxel position.</param>
        public Point3D VoxelToWorld(Point3D voxelPos)
        {
            return m_VoxelToWorld.Transform(voxelPos);
        }

        /// <summary>
        /// <para>3D transformation from volume voxel coordinates into volume world coordinates.</para>
        /// </summary>
        /// <returns>
        /// <para>A <see cref="T:System.Windows.Media.Media3D.Vector3D" />. </para>
        /// </returns>
        /// <param name="voxelVector">Voxel vector.</param>
        public Vector3D VoxelToWorld(Vector3D voxelVector)
        {
            // Translation is dropped here too; use the Point3D overload for positions.
            return m_VoxelToWorld.Transform(voxelVector);
        }
    }
}
