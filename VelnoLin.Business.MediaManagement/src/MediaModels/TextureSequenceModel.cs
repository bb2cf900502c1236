using System;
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
    /// A texture medium (the colour of a CAD/CAM surface, the photo of a face scan), read and written
    /// as "XG.Texture" by the bitmap loader and saver.
    /// </summary>
    public class TextureSequenceModel : MediaBaseModel, ITextureSequenceModel
    {
        private Texture _texture;

        public TextureSequenceModel(IOwsContainer container, ILocker locker, ILoggerService loggerService, ILoaderSaverLocator loaderSaverLocator,
            IOrderManager orderManagementFacade, IMediaBaseDescriptorFactoryInternal mediaBaseDescriptorFactoryInternal, INamespaceRepository namespaceRepository,
            IRenderService renderService, IFindingDataService findingDataService)
            : base(container, locker, loggerService, loaderSaverLocator, orderManagementFacade, mediaBaseDescriptorFactoryInternal, namespaceRepository, renderService, findingDataService)
        {
        }

        public override string DefaultFileType => "XG.Texture";

        public Texture Texture
        {
            get
            {
                Load();
                return _texture;
            }
        }

        public int BitsPerPixel => Texture?.BitsPerPixel ?? 0;

        public override ulong CalculatedMemorySize => (ulong)(_texture?.Pixel?.LongLength ?? 0);

        /// <summary>Takes the texture (imported, or read by the loader) in place of the current one.</summary>
        public void Import(Texture texture)
        {
            _texture = texture ?? throw new ArgumentNullException(nameof(texture));
            MarkDataChanged();
            OnPropertyChanged(nameof(Texture));
        }

        protected override void UnloadData()
        {
            _texture = null;
        }
    }
}
