namespace Evvovik.Api.Common.V1.CoreServices
{
    /// <summary>
    /// Tells add-ons of the first API version of locks taken over by another client.
    /// </summary>
    public interface ILockManager : Evvovik.Api.Common.V2.CoreServices.ILockManager
    {
    }
}
