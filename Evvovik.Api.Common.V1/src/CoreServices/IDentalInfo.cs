namespace Evvovik.Api.Common.V1.CoreServices
{
    /// <summary>
    /// The dental notation as add-ons of the first API version see it.
    /// </summary>
    public interface IDentalInfo : Evvovik.Api.Common.V2.CoreServices.IDentalInfo
    {
    }
}
