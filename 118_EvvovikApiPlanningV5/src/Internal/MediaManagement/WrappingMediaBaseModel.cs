/*
 * Turns the media base model into a general-purpose model that carries any object as its data.
 * Import fills it in one step: it records the file format class and extension in the base
 * properties FileType and DataFileExtension and stores the object as Payload. Updates to the data
 * are allowed without condition.
 */
using VelnoLin.Business.MediaManagement.Contracts.LoadSave;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.MediaBase;
using VelnoLin.Business.Model.Contracts.ExternalMetadata;
using VelnoLin.Business.Model.Contracts.Locking;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Data.FindingManagement.Contracts;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Rendering;

#nullable enable

namespace Evvovik.Api.Planning.V5.Internal.MediaManagement
{
    /// <summary>
    /// Do not use this class elsewhere than in Evvovik.Api.Planning!
    /// </summary>
    internal class WrappingMediaBaseModel : MediaBaseModel, IExtensionMediaModel
    {
        /// <summary>
        /// All dependencies go straight to MediaBaseModel; this type adds no state of its own
        /// beyond Payload.
        /// </summary>
        public WrappingMediaBaseModel(IOwsContainer container, ILocker locker, ILoggerService loggerService, ILoaderSaverLocator loaderSaverLocator, IOrderManager orderManagementFacade, IMediaBaseDescriptorFactoryInternal mediaBaseDescriptorFactoryInternal, INamespaceRepository namespaceRepository, IRenderService renderService, IFindingDataService findingDataService)
            : base(container, locker, loggerService, loaderSaverLocator, orderManagementFacade, mediaBaseDescriptorFactoryInternal, namespaceRepository, renderService, findingDataService)
        {
        }

        /// <summary>
        /// Get/set the data that is connected to this model.
        /// </summary>
        public object? Payload { get; set; }

        /// <summary>
        /// In this implementation, updating data is always allowed.
        /// </summary>
        protected override bool IsAllowedToUpdateData => true;

        /// <summary>
        /// Each call overwrites the earlier format, extension and payload together, with no checks
        /// on any of them. Payload can also be replaced by itself through its public setter, which
        /// leaves FileType and DataFileExtension unchanged.
        /// </summary>
        public void Import(string fileFormatClass, string fileExtension, object payload)
        {
            this.FileType = fileFormatClass;
            this.DataFileExtension = fileExtension;
            this.Payload = payload;
        }
    }
}
