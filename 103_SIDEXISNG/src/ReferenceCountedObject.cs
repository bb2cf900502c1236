using System.Runtime.InteropServices;

namespace SIDEXISNG
{
    /// <summary>
    /// Provide a lifetime suited for COM interop.
    /// </summary>
    [ComVisible(false)]
    public class ReferenceCountedObject
    {
        /// <summary>
        /// Increment the reference count.
        /// </summary>
        public ReferenceCountedObject()
        {
            // a reference counted server keeps the server open
            OutProcComServer.Instance.Lock();
        }

        /// <summary>
        /// Decrement the reference count (via finalizers).  Indirectly this may trigger the shutdown of the server
        /// if there are no more references.
        /// </summary>
        ~ReferenceCountedObject()
        {
            // Runs on the finalizer thread at an unpredictable time after the object becomes
            // unreachable, so the server may stay up for a while after the last instance is
            // dropped.
            OutProcComServer.Instance.Unlock();
        }
    }
}
