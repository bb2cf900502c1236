namespace Evvovik.Api.Common.V1.CoreServices
{
    /// <summary>
    /// The cultures as add-ons of the first API version see them.
    /// </summary>
    public interface ILanguageInfo : Evvovik.Api.Common.V2.CoreServices.ILanguageInfo
    {
    }
}
