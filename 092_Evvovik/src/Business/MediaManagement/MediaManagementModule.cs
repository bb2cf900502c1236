/*
 * Declares the MediaManagement module to the module framework, marked as depending on
 * Business.Sidexis3GApp with load order 5. Its three hooks handle the module's types in sequence:
 * pre-initialization registers the models, view models, layout manager and command-line
 * interpreter, and initialization registers the two gallery visibility controllers and the model.
 * Post-initialization then resolves what was registered, so those objects are built at startup,
 * and binds the "/m" command-line switch to the interpreter.
 */
using System;
using VelnoLin.Tools.Extensions.Container;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Modularity;
using VelnoLin.Tools.Extensions.Modularity.Contracts;
using Evvovik.Presentation.MediaManagement;
using Evvovik.Sidexis.Business.Common.Contracts.CommandLine;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;

namespace Evvovik.Business.MediaManagement;

[OwsModule(
    ModuleName = "MediaManagement",
    DependsOn = new[] { "Business.Sidexis3GApp" },
    IsLegacy = false,
    LoadOrder = 5)]
public class MediaManagementModule : OwsModuleBase
{
    #region Initialization

    public override void OnPreInitialization(IOwsContainer container)
    {
        // The model is registered against the workflow-step context interface here, so workflow
        // code asking for IMediaSelectionWorkflowStepContext receives a MediaManagementModel; it
        // is registered again under its own type in OnInitialization.
        container.RegisterSingletonInstance<IMediaSelectionWorkflowStepContext, MediaManagementModel>();
        container.RegisterSingletonInstance<MediaGalleryModel>();
        container.RegisterSingletonInstance<MediaManagementLayoutManager>();
        container.Register<MediaGalleryViewModel>();
        container.Register<SessionGalleryViewModel>();
        container.RegisterSingletonInstance<MediaManagementViewModel>();
        container.Register<CommandLineInterpreter>();
    }

    // Pack URI pointing at the XAML resource dictionary inside this module's own assembly.
    public override Uri ModuleResourceDictionaryUri =>
        new("pack://application:,,,/Evvovik.MediaManagementModule;component/Resources/ModuleResourceDictionary.xaml");

    public override void OnInitialization(IOwsContainer container)
    {
        container.RegisterSingletonInstance<MediaGalleryVisibilityController>();
        container.RegisterSingletonInstance<SessionGalleryVisibilityController>();
        container.RegisterSingletonInstance<MediaManagementModel>();
    }

    public override void OnPostInitialization(IOwsContainer container)
    {
        // The resolved instances are discarded; resolving only forces the controllers and the
        // model to be constructed now, which relies on the registrations made in the two earlier
        // phases.
        container.Resolve<MediaGalleryVisibilityController>();
        container.Resolve<SessionGalleryVisibilityController>();
        container.Resolve<MediaManagementModel>();
        // The interpreter is resolved once and its Execute method is handed over as the callback,
        // so every "/m" invocation is dispatched to that single instance.
        container.Resolve<ICommandLineHandler>().RegisterCommand("/m", container.Resolve<CommandLineInterpreter>().Execute);
    }

    #endregion Initialization

}
