/*
 * Lets callers lock user input by obtaining a shell input controller from a factory and returning
 * that controller's lock object unchanged. The caller holds the returned IDisposable.
 */
using VelnoLin.Shell.Contracts.UserInput;
using Evvovik.Api.Planning.V5.Runtime.Other;
using System;

namespace Evvovik.Api.Planning.V5.Internal.Other
{
    internal class UserInputController : Evvovik.Api.Planning.V5.Runtime.Other.IUserInputController
    {
        private readonly Func<VelnoLin.Shell.Contracts.UserInput.IUserInputController> _owsUserInputControllerFactory;

        public UserInputController(Func<VelnoLin.Shell.Contracts.UserInput.IUserInputController> owsUserInputControllerFactory)
        {
            _owsUserInputControllerFactory = owsUserInputControllerFactory;
        }

        /// <inheritdoc />
        public IDisposable Lock()
        {
            // The factory runs on every call, so each lock goes to whatever controller the factory
            // supplies at that moment.
            var owsUserInputController = _owsUserInputControllerFactory();
            var lockObject = owsUserInputController.Lock(null, false, false);

            return lockObject;
        }

    }
}
