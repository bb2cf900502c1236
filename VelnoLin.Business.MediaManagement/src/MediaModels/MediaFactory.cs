using System;
using VelnoLin.Business.MediaManagement.Contracts.LoadSave;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.MediaBase;
using VelnoLin.Business.Model.Contracts.ExternalMetadata;
using VelnoLin.Business.Model.Contracts.Locking;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Data.Dto;
using VelnoLin.Data.FindingManagement.Contracts;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Rendering;

namespace VelnoLin.Business.MediaManagement.MediaModels
{
    /// <summary>
    /// Makes new, empty media models for a descriptor. A model type registered in the container for the
    /// descriptor's logical name (as <see cref="IMediaBaseModel"/>, e.g. by an extension) is resolved
    /// from there; else the model is chosen by <see cref="MediaModelKinds"/> from the descriptor's
    /// category (when the descriptor manager knows the descriptor) or from the model type asked for.
    /// The new model's record names the descriptor.
    /// </summary>
    public class MediaFactory : IMediaFactory
    {
        private readonly IOwsContainer _container;

        public MediaFactory(IOwsContainer container)
        {
            _container = container ?? throw new ArgumentNullException(nameof(container));
        }

        public T CreateMediaModel<T>(string descriptorLogicalName) where T : class, IMediaBaseModel
        {
            // The logical name is the registration key in the container, so a blank one is
            // rejected before any lookup.
            if (string.IsNullOrWhiteSpace(descriptorLogicalName))
            {
                throw new ArgumentException("A media model is made for a descriptor's logical name.", nameof(descriptorLogicalName));
            }

            IMediaBaseModel model;
            // A model registered under the logical name wins over the kind the category or the
            // model type would choose.
            if (_container.IsTypeRegistered(typeof(IMediaBaseModel), descriptorLogicalName))
            {
                model = (IMediaBaseModel)_container.Resolve(typeof(IMediaBaseModel), descriptorLogicalName);
            }
            else
            {
                // The descriptor may be unknown; the kind then comes from the model type asked for
                // alone.
                var descriptor = _container.Resolve<IMediaBaseDescriptorManager>().TryGetByLogicalName(descriptorLogicalName);
                // Choose gives null when neither the category nor the type names a kind; the
                // message shows the category, or "not known".
                var kind = MediaModelKinds.Choose(descriptor?.Category, MediaModelKinds.ForModelType(typeof(T)))
                           ?? throw new ArgumentException($"No media model is known for the descriptor '{descriptorLogicalName}' ({(descriptor == null ? "not known" : descriptor.Category.ToString())}).", nameof(descriptorLogicalName));
                model = Create(kind);
            }

            // Only a model without a descriptor gets one, so a model from the container that
            // already names its descriptor keeps it.
            if (model is MediaBaseModel mediaBaseModel && mediaBaseModel.MediaBase.Descriptor == null)
            {
                mediaBaseModel.SetDescriptor(new MediaBaseDescriptorDto { LogicalName = descriptorLogicalName });
            }

            // A model of another type throws here, naming both types, rather than returning null.
            return model as T
                   ?? throw new InvalidCastException($"The media model made for the descriptor '{descriptorLogicalName}' is a '{model.GetType().FullName}', not a '{typeof(T).FullName}'.");
        }

        private IMediaBaseModel Create(MediaModelKind kind)
        {
            // Every kind takes the same nine services, so they are resolved once before the
            // switch.
            var container = _container;
            var locker = _container.Resolve<ILocker>();
            var loggerService = _container.Resolve<ILoggerService>();
            var loaderSaverLocator = _container.Resolve<ILoaderSaverLocator>();
            var orderManager = _container.Resolve<IOrderManager>();
            // This service may be null; the models are then made without it.
            var descriptorFactory = TryResolve<IMediaBaseDescriptorFactoryInternal>();
            var namespaceRepository = _container.Resolve<INamespaceRepository>();
            var renderService = _container.Resolve<IRenderService>();
            var findingDataService = _container.Resolve<IFindingDataService>();

            switch (kind)
            {
                case MediaModelKind.Scan:
                    return new ScanModel(container, locker, loggerService, loaderSaverLocator, orderManager, descriptorFactory, namespaceRepository, renderService, findingDataService);
                case MediaModelKind.RasterImage:
                    return new RasterImageModel(container, locker, loggerService, loaderSaverLocator, orderManager, descriptorFactory, namespaceRepository, renderService, findingDataService);
                case MediaModelKind.Volume:
                    return new VolumeModel(container, locker, loggerService, loaderSaverLocator, orderManager, descriptorFactory, namespaceRepository, renderService, findingDataService);
                case MediaModelKind.Mesh:
                    return new MeshModel(container, locker, loggerService, loaderSaverLocator, orderManager, descriptorFactory, namespaceRepository, renderService, findingDataService);
                case MediaModelKind.Surface:
                    return new SurfaceModel(container, locker, loggerService, loaderSaverLocator, orderManager, descriptorFactory, namespaceRepository, renderService, findingDataService);
                case MediaModelKind.Extension:
                    return new ExtensionMediaModel(container, locker, loggerService, loaderSaverLocator, orderManager, descriptorFactory, namespaceRepository, renderService, findingDataService);
                case MediaModelKind.TextureSequence:
                    return new TextureSequenceModel(container, locker, loggerService, loaderSaverLocator, orderManager, descriptorFactory, namespaceRepository, renderService, findingDataService);
                case MediaModelKind.CadCamCase:
                    return new CadCamCaseModel(container, locker, loggerService, loaderSaverLocator, orderManager, descriptorFactory, namespaceRepository, renderService, findingDataService);
                // A kind added to MediaModelKind without a case here throws at run time.
                default:
                    throw new ArgumentOutOfRangeException(nameof(kind), kind, "No media model of that kind is known.");
            }
        }

        /// <summary>The service when it is registered (the descriptor factory is registered by no part yet).</summary>
        private TService TryResolve<TService>() where TService : class
        {
            // Checking first keeps an unregistered service a null instead of a failed resolve.
            return _container.IsTypeRegistered<TService>() ? _container.Resolve<TService>() : null;
        }
    }
}
