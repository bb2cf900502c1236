using System;

namespace Evvovik.Api.Planning.V4.Runtime.Other
{
    /// <summary>
    /// Lets an extension block the user's input to the program.
    /// </summary>
    public interface IUserInputController
    {
        /// <summary>
        /// Blocks user input until the returned object is disposed.
        /// </summary>
        IDisposable Lock();
    }
}
