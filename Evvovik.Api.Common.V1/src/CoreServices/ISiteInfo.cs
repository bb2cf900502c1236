namespace Evvovik.Api.Common.V1.CoreServices
{
    /// <summary>
    /// The site as add-ons of the first API version see it.
    /// </summary>
    public interface ISiteInfo : Evvovik.Api.Common.V2.CoreServices.ISiteInfo
    {
    }
}
