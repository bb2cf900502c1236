using System;

namespace VelnoLin.Business.Model.Contracts.Locking
{
    /// <summary>
    /// The locks acquired together by one call; disposing it releases them.
    /// </summary>
    public interface ILockContainer : IDisposable
    {
    }
}
