/*
 * Carries a client Guid in a serializable object whose value is set once through the constructor.
 */
using System;

namespace Evvovik.Business.Sidexis3GApp
{
    [Serializable]
    public class LicenseInfoUpdatedNotification
    {
        public LicenseInfoUpdatedNotification(Guid clientGuid)
        {
            ClientGuid = clientGuid;
        }

        public Guid ClientGuid { get; }
    }
}
