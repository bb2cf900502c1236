namespace Evvovik.Sidexis.Business.Common.Contracts.Configuration.WebApi
{
    using VelnoLin.Tools.Extensions.WebApi;

    /// <summary>
    /// An interface for custom application services (for multiple use).
    /// Please do not implement this interface in your own host config implementation
    /// or your config will be initialized as a custom application service host!
    /// </summary>
    public interface IAppServicesWebApiHostConfiguration : IWebApiHostConfiguration
    {
        /// <summary>
        /// Implementing this interface makes a config be treated as a custom application service
        /// host.
        /// </summary>
        HostingSecurityStageType ApiSecurityStageType { get; set; }
        bool AuthenticateByClientCertificate { get; set; }
        int DefaultApiVersion { get; set; }
        bool EnableSignalRStub { get; set; }
    }
}
