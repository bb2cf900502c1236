namespace Evvovik.Api.Common.V1
{
    /// <summary>
    /// Adds or overrides service registrations of the first API version at run time.
    /// </summary>
    public interface IRuntimeServiceRegistrar : Evvovik.Api.Common.V2.IRuntimeServiceRegistrar
    {
    }
}
