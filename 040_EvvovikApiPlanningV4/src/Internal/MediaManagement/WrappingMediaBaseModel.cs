/*
 * A MediaBaseModel that also implements IExtensionMediaModel. Its constructor passes every
 * dependency straight to the base model. It adds an untyped Payload object and an Import method
 * that stamps a Guid, file type and file extension onto the model and stores the payload.
 * IsAllowedToUpdateData is fixed at true.
 */
namespace Evvovik.Api.Planning.V4.Internal.MediaManagement
{
    using System;
    using VelnoLin.Business.MediaManagement.Contracts.LoadSave;
    using VelnoLin.Business.MediaManagement.MediaBase;
    using VelnoLin.Business.Model.Contracts.ExternalMetadata;
    using VelnoLin.Business.Model.Contracts.Locking;
    using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
    using VelnoLin.Business.OrderManagement.Contracts;
    using VelnoLin.Data.Dto.Base;
    using VelnoLin.Data.FindingManagement.Contracts;
    using VelnoLin.Tools.Extensions.Container.Contracts;
    using VelnoLin.Fundamentals.Logging.Contracts;
    using VelnoLin.Tools.Extensions.Rendering;

    #region Class: WrappingMediaBaseModel

    /// <summary>
    /// This class can be used to decouple an existing SIDEXIS media base model from its repositories and managers,
    /// so it can be modified freely, eg. to add properties or functionalities that were not originally intended.
    /// </summary>
    internal class WrappingMediaBaseModel : MediaBaseModel, VelnoLin.Business.MediaManagement.Contracts.MediaBase.IExtensionMediaModel
    {
        #region Constructors

        public WrappingMediaBaseModel(IOwsContainer container, ILocker locker, ILoggerService loggerService, ILoaderSaverLocator loaderSaverLocator,
            IOrderManager orderManagementFacade, IMediaBaseDescriptorFactoryInternal mediaBaseDescriptorFactoryInternal, INamespaceRepository namespaceRepository,
            IRenderService renderService, IFindingDataService findingDataService)
            : base(container, locker, loggerService, loaderSaverLocator, orderManagementFacade, mediaBaseDescriptorFactoryInternal,
                namespaceRepository, renderService, findingDataService)
        {
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Holds any object, so readers must cast it to whatever type was passed to Import.
        /// </summary>
        public object Payload { get; set; }

        #endregion

        #region Protected Properties

        /// <summary>
        /// A constant, so every check of this property sees true.
        /// </summary>
        protected bool IsAllowedToUpdateData => true;

        #endregion

        #region Public Methods

        /// <summary>
        /// MediaBase is cast to DtoStandardBase to set the Guid. If it is of another type, the cast
        /// throws before FileType, DataFileExtension or Payload are assigned, so the model stays
        /// unchanged.
        /// </summary>
        public void Import(Guid guid, string fileFormatClass, string fileExtension, object payload)
        {
            ((DtoStandardBase)MediaBase).Guid = guid;
            FileType = fileFormatClass;
            DataFileExtension = fileExtension;

            Payload = payload;
        }

        #endregion
    }

    #endregion
}
