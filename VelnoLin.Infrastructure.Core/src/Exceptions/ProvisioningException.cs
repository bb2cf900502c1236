using System;

namespace VelnoLin.Infrastructure.Core.Exceptions
{
    /// <summary>
    /// A provisioning step or command failed; the message tells what failed.
    /// </summary>
    public class ProvisioningException : Exception
    {
        public ProvisioningException(string message)
            : base(message)
        {
        }

        public ProvisioningException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
