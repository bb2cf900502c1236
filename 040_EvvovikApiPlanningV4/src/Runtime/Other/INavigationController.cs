namespace Evvovik.Api.Planning.V4.Runtime.Other
{
    /// <summary>
    /// Lets an extension move the program to another phase.
    /// </summary>
    public interface INavigationController
    {
        /// <summary>
        /// Whether the output phase can be opened now.
        /// </summary>
        bool CanOpenOutputPhase { get; }

        /// <summary>
        /// Opens the output phase; false when it can't be opened now.
        /// </summary>
        bool OpenOutputPhase();
    }
}
