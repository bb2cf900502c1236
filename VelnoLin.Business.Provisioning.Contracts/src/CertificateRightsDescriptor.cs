using System;
using System.Security.AccessControl;
using VelnoLin.Infrastructure.Core;

namespace VelnoLin.Business.Provisioning.Contracts
{
    /// <summary>
    /// The rights an account gets on the private key of an installed certificate.
    /// </summary>
    public class CertificateRightsDescriptor
    {
        public CertificateRightsDescriptor(WindowsAccountDescriptor windowsAccountDescriptor, CryptoKeyRights cryptoKeyRights)
        {
            WindowsAccountDescriptor = windowsAccountDescriptor ?? throw new ArgumentNullException(nameof(windowsAccountDescriptor));
            CryptoKeyRights = cryptoKeyRights;
        }

        public WindowsAccountDescriptor WindowsAccountDescriptor { get; }

        public CryptoKeyRights CryptoKeyRights { get; }
    }
}
