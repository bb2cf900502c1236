/*
 * View-model contract that offers two commands: register now, and cancel registration.
 */
namespace Evvovik.Presentation.Sidexis3GApp.Contracts.Registration
{
    using VelnoLin.Presentation.Common.Contracts;

    public interface IRegistrationViewModel
    {
        IOwsUICommand RegisterNowCommand { get; }
        IOwsUICommand RegisterCancelCommand { get; }
    }
}
