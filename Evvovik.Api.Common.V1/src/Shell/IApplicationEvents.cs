namespace Evvovik.Api.Common.V1.Shell
{
    /// <summary>
    /// The application's events as add-ons of the first API version see them.
    /// </summary>
    public interface IApplicationEvents : Evvovik.Api.Common.V2.Shell.IApplicationEvents
    {
    }
}
