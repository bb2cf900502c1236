using Evvovik.Sidexis.Business.Common.Contracts.Security;

namespace Evvovik.Sidexis.Security.NetworkDevices
{
    /// <summary>
    /// Defines a request wrapper, that is used to authenticate a client.
    /// </summary>
    public class HighlySecuredNetworkDeviceAuthenticationRequest
    {
        /// <summary>
        /// The array is stored and returned as the same reference with no copy or validation, so a
        /// caller that changes its bytes afterward changes the request. It may be null.
        /// </summary>
        private byte[] _intermediateCertificates;

        /// <summary>
        /// <para>
        /// Gets or sets a list of PKCS #7 formatted X.509v3 <c>IntermediateCertificates</c>.
        /// </para>
        /// <para>
        /// See https://docs.microsoft.com/en-us/windows/win32/seccertenroll/about-x509v3-certificates and
        /// http://tools.ietf.org/html/rfc5652 for more information.
        /// </para>
        /// </summary>
        public byte[] IntermediateCertificates
        {
            get => _intermediateCertificates;
            set => _intermediateCertificates = value;
        }

        /// <summary>
        /// An unset reason stays at the enum's default value, so a caller that never assigns it
        /// still sends that value.
        /// </summary>
        private DeviceAuthenticationReason _reason;

        /// <summary>
        /// Identifies the reason of an authentication attempt.
        /// </summary>
        public DeviceAuthenticationReason Reason
        {
            get => _reason;
            set => _reason = value;
        }
    }
}
