/*
 * Exposes an optional installation date and a settable registration-hint flag.
 */
namespace Evvovik.Business.Sidexis3GApp.Contracts.Registration
{
    using System;

    public interface IRegistrationModel
    {
        DateTime? InstallationDate { get; }
        bool ShowRegistrationHint { get; set; }
    }
}
