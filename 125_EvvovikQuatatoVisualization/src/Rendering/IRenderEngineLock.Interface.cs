/*
 * Disposable render engine lock whose LockTaken tells whether acquisition succeeded.
 */
using System;

namespace Evvovik.Quatato.Visualization.Rendering
{
    public interface IRenderEngineLock : IDisposable
    {
        bool LockTaken { get; }
    }
}
