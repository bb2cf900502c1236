/*
 * Settings for one Web API host: name, Uri, certificate identifier and whether Swagger is enabled.
 */
namespace Evvovik.Sidexis.Business.Common.Contracts.Configuration.WebApi
{
    using System;

    public interface IWebApiHostConfiguration
    {
        string Name { get; set; }
        Uri Uri { get; set; }
        string CertificateIdentifier { get; set; }
        bool EnableSwagger { get; set; }
    }
}
