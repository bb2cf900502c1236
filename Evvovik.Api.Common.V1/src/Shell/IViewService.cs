namespace Evvovik.Api.Common.V1.Shell
{
    /// <summary>
    /// Shows views of add-ons of the first API version in the shell.
    /// </summary>
    public interface IViewService : Evvovik.Api.Common.V2.Shell.IViewService
    {
    }
}
