namespace Evvovik.Api.Common.V1
{
    /// <summary>
    /// Resolves services for an add-on of the first API version while it is wired and activated.
    /// </summary>
    public interface IServiceLocator : Evvovik.Api.Common.V2.IServiceLocator
    {
    }
}
