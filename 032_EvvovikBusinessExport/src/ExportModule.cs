/*
 * Registers the two export workers and the MAPI mail service with the container during
 * pre-initialization. At startup, it resolves the workflow and command managers and uses a
 * ShortcutsHandler to register the keyboard command that moves to the output phase.
 */
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Modularity;
using VelnoLin.Tools.Extensions.Modularity.Contracts;
using VelnoLin.Tools.Messaging.Email;
using VelnoLin.Tools.Messaging.Email.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Export;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;

namespace Evvovik.Business.Export
{
    [OwsModule(ModuleName = "Business.Export", IsLegacy = false, LoadOrder = 100000)]
    public class ExportModule : OwsModuleBase
    {
        public override void OnPreInitialization(IOwsContainer container)
        {
            // Registered in pre-initialization so the workers and their mail service dependency
            // can be resolved by later startup code.
            container.Register<IRasterImageExportWorker, RasterImageExportWorker>();
            container.Register<IEMailExportWorker, EMailExportWorker>();
            container.Register<IMapiEmailService, MapiEmailService>();
        }

        public override void OnPostInitialization(IOwsContainer container)
        {

        }

        public override void OnStartUp(IOwsContainer container)
        {
            var workflowManager = container.Resolve<IWorkflowManager>();
            var commandManager = container.Resolve<VelnoLin.Tools.Extensions.Commands.Contracts.IOwsCommandManager>();

            // The handler is a local here and is not kept, so nothing in this module unregisters
            // the shortcut afterwards.
            var shortcutsHandler = new ShortcutsHandler(workflowManager, commandManager);
            shortcutsHandler.RegisterShortcuts();
        }
    }
}
