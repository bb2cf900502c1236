/*
 * Adapts the platform user input controller to this API's interface; each Lock call resolves the
 * controller through the factory again and returns the disposable lock it gives.
 */
using System;
using Evvovik.Api.Planning.V4.Runtime.Other;
using OwsUserInputController = VelnoLin.Shell.Contracts.UserInput.IUserInputController;

namespace Evvovik.Api.Planning.V4.Internal.Other
{
    internal class UserInputController : IUserInputController
    {
        private readonly Func<OwsUserInputController> _owsUserInputControllerFactory;

        public UserInputController(Func<OwsUserInputController> owsUserInputControllerFactory)
        {
            _owsUserInputControllerFactory = owsUserInputControllerFactory;
        }

        public IDisposable Lock() => _owsUserInputControllerFactory().Lock(null, false, false);
    }
}
