using System;
using Evvovik.Sidexis.Business.Common.Contracts.ConfirmMessage;
using Evvovik.Api.Common.V1.Shell;
using VelnoLin.Shell.Contracts.Dialog;

namespace Evvovik.Api.Common.V1.Internal.Shell
{
    /// <summary>
    /// The first API version's user input controller: the second version's.
    /// </summary>
    internal class UserInputController : V2.Internal.Shell.UserInputController, IUserInputController
    {
        /// <summary>
        /// Takes factories rather than instances and forwards them unchanged; the third is the
        /// shell's IUserInputController, not this API's.
        /// </summary>
        public UserInputController(
            Func<IConfirmMessageController> owsConfirmMessageControllerFactory,
            Func<IDialogService> owsDialogServiceFactory,
            Func<VelnoLin.Shell.Contracts.UserInput.IUserInputController> owsUserInputControllerFactory)
            : base(owsConfirmMessageControllerFactory, owsDialogServiceFactory, owsUserInputControllerFactory)
        {
        }
    }
}
