using System;

namespace VelnoLin.Tools
{
    /// <summary>
    /// An object identified by a <see cref="System.Guid"/>.
    /// </summary>
    public interface IIdentifyable
    {
        Guid Guid { get; }
    }
}
