/*
 * Lets callers ask whether modules are initialized and observe module-loading changes.
 */
using System;

namespace Evvovik.Presentation.MediaManagement
{
    public interface IMediaManagementPresentationModule
    {
        bool AreModulesInitialized { get; }
        event EventHandler<ModulesLoadedChangedEventArgs> AreModulesLoadedChanged;
    }
}
