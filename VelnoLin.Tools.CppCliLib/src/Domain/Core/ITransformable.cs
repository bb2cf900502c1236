namespace VelnoLin.Tools.Domain.Core
{
    /// <summary>
    /// An object placed in space by a <see cref="Transformation"/>.
    /// </summary>
    public interface ITransformable
    {
        Transformation CurrentTransform { get; }
    }
}
