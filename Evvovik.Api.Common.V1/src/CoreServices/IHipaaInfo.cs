namespace Evvovik.Api.Common.V1.CoreServices
{
    /// <summary>
    /// The HIPAA display rules as add-ons of the first API version see them.
    /// </summary>
    public interface IHipaaInfo : Evvovik.Api.Common.V2.CoreServices.IHipaaInfo
    {
    }
}
