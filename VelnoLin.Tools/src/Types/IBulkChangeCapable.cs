using System;

namespace VelnoLin.Tools.Types
{
    /// <summary>
    /// A collection whose change notifications can be batched.
    /// </summary>
    public interface IBulkChangeCapable
    {
        /// <summary>
        /// Starts a bulk change: notifications are held back until the returned handle is disposed,
        /// then one notification is sent if anything changed. Bulk changes may nest.
        /// </summary>
        IDisposable BeginBulkChange();
    }
}
