namespace Evvovik.MediaDisplay.Model
{
    /// <summary>
    /// Backing fields of properties in the other pieces that no piece declares.
    /// </summary>
    public partial class LightDeskWorkspaceModel
    {
        /// <summary>Backs <see cref="IsLayoutTableViewInRegistration"/>.</summary>
        private bool _isLayoutTableViewInRegistration;

        /// <summary>Backs <see cref="ProtectedIsOverlayInUse"/>.</summary>
        private bool _isOverlayInUse;

        /// <summary>The lock that gives exclusive access under the process lock (see <see cref="ProcessLock"/>).</summary>
        protected object ExclusiveAccessWithProcessLock => ProcessLock;
    }
}
