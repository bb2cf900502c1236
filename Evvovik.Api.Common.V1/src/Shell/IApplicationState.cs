namespace Evvovik.Api.Common.V1.Shell
{
    /// <summary>
    /// The application's state as add-ons of the first API version see it.
    /// </summary>
    public interface IApplicationState : Evvovik.Api.Common.V2.Shell.IApplicationState
    {
    }
}
