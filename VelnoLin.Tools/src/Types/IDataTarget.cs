using System.Collections.Generic;

namespace VelnoLin.Tools.Types
{
    /// <summary>
    /// A target that may accept items (e.g. a workspace that media is dropped on).
    /// </summary>
    public interface IDataTargetBase<in T>
    {
        /// <summary>Whether all <paramref name="items"/> can be added.</summary>
        bool CanAdd(IEnumerable<T> items);
    }

    /// <summary>
    /// A target that accepts items.
    /// </summary>
    public interface IDataTarget<T> : IDataTargetBase<T>
    {
        /// <summary>Adds the items; callers check <see cref="IDataTargetBase{T}.CanAdd"/> first.</summary>
        void Add(IEnumerable<T> items);
    }
}
