namespace Evvovik.Api.Common.V1.Shell
{
    /// <summary>
    /// Locks user input and asks the user for add-ons of the first API version.
    /// </summary>
    public interface IUserInputController : Evvovik.Api.Common.V2.Shell.IUserInputController
    {
    }
}
