/*
 * Registers the import services with the container and, during initialisation, resolves the
 * MediaImportListener so it is created at startup.
 */
namespace Evvovik.Business.Import
{
    using Contracts;
    using Evvovik.Sidexis.Business.Common.Contracts.MediaManagement;
    using Evvovik.Sidexis.Business.Common.Contracts.Import;
    using VelnoLin.Tools.Extensions.Container.Contracts;
    using VelnoLin.Tools.Extensions.Modularity;
    using VelnoLin.Tools.Extensions.Modularity.Contracts;
    using IImportWorker = Evvovik.Sidexis.Business.Common.Contracts.Import.IImportWorker;

    /// <summary>
    /// LoadOrder and DependsOn control when this module is set up relative to others; it is
    /// declared to depend on GrayScaleEditorModule.
    /// </summary>
    [OwsModule(ModuleName = "Business.Import",
               IsLegacy = false,
               LoadOrder = 100000,
               DependsOn = new[] { "GrayScaleEditorModule"})]
    public class ImportModule : OwsModuleBase
    {
        #region Public Methods and Operators

        public override void OnPreInitialization(IOwsContainer container)
        {
            // These three use plain Register, unlike the singleton registrations that follow.
            container.Register<HighLevelImporter>();
            container.Register<IMediaImportItemProcessor, MediaImportItemProcessor>();
            container.Register<IDuplicateChecker, DuplicateChecker>();
            container.RegisterSingletonInstance<MediaImportListener>();
            container.RegisterSingletonInstance<ModelImportFactories>();
            container.RegisterSingletonInstance<ImportContractsChecker>();
            // ImportWorker is registered as a singleton against both IImportWorker and
            // IImportWorkerInternal.
            container.RegisterAndResolveSingletonInstance(typeof(ImportWorker), typeof(IImportWorker), typeof(IImportWorkerInternal));
        }

        public override void OnInitialization(IOwsContainer container)
        {
            // Resolving here rather than on first use creates the listener during initialisation;
            // the returned instance is not kept because the container holds it.
            container.Resolve<MediaImportListener>(); // <-- this will be the one and only instance of MediaImportListener because it is registered as singleton
        }

        #endregion
    }
}
