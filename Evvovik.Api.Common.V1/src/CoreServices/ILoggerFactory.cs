namespace Evvovik.Api.Common.V1.CoreServices
{
    /// <summary>
    /// Hands add-ons of the first API version their loggers; the second version's factory serves it.
    /// </summary>
    public interface ILoggerFactory : Evvovik.Api.Common.V2.CoreServices.ILoggerFactory
    {
    }
}
