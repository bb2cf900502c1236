namespace Evvovik.Api.Common.V1.Runtime
{
    /// <summary>
    /// Adds probing paths for add-ons of the first API version.
    /// </summary>
    public interface IRuntimeRegistrar : Evvovik.Api.Common.V2.Runtime.IRuntimeRegistrar
    {
    }
}
