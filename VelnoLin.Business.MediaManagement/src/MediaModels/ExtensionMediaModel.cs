using VelnoLin.Business.MediaManagement.Contracts.LoadSave;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.Model.Contracts.ExternalMetadata;
using VelnoLin.Business.Model.Contracts.Locking;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Data.FindingManagement.Contracts;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Rendering;

namespace VelnoLin.Business.MediaManagement.MediaBase
{
    /// <summary>
    /// A medium attached as extension to another medium (e.g. a plan or a document); its data are read
    /// and written by the loader and saver of its file type.
    /// </summary>
    public class ExtensionMediaModel : MediaBaseModel, IExtensionMediaModel
    {
        public ExtensionMediaModel(IOwsContainer container, ILocker locker, ILoggerService loggerService, ILoaderSaverLocator loaderSaverLocator,
            IOrderManager orderManagementFacade, IMediaBaseDescriptorFactoryInternal mediaBaseDescriptorFactoryInternal, INamespaceRepository namespaceRepository,
            IRenderService renderService, IFindingDataService findingDataService)
            : base(container, locker, loggerService, loaderSaverLocator, orderManagementFacade, mediaBaseDescriptorFactoryInternal, namespaceRepository, renderService, findingDataService)
        {
        }
    }
}
