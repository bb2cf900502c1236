/*
 * Holds a mesh's placement as WPF Media3D values: a translation, a rotation quaternion and a
 * per-axis scale, each a plain read-write property over its own field. It also reports a fixed
 * type identifier for the versionable configuration contract.
 */
using VelnoLin.Business.Model.Contracts.Configuration;
using System.Windows.Media.Media3D;

namespace Evvovik.MediaStorage.Configuration;

/// <summary>
/// A model configuration, representing a mesh.
/// </summary>
public class MeshModelConfiguration : IVersionableConfiguration
{
    private Vector3D translation;

    private Quaternion rotation;

    /// <summary>
    /// If never set, this stays (0, 0, 0), which is zero on every axis rather than unit scale.
    /// </summary>
    private Vector3D scale;

    public Vector3D Translation
    {
        get
        {
            return translation;
        }
        set
        {
            translation = value;
        }
    }

    public Quaternion Rotation
    {
        get
        {
            return rotation;
        }
        set
        {
            rotation = value;
        }
    }

    public Vector3D Scale
    {
        get
        {
            return scale;
        }
        set
        {
            scale = value;
        }
    }

    /// <inheritdoc />
    public string TypeIdentifier => "MeshModelConfiguration";
}
