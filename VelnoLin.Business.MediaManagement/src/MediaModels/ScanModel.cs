using System.Linq;
using System.Windows.Media.Imaging;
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
    /// A scan: the root of the images, volumes or surfaces taken in one acquisition. It holds no data
    /// of its own; its preview is made from the media below it and is marked dirty when they change
    /// (e.g. the images of a viewset), until it is made again.
    /// </summary>
    public class ScanModel : MediaBaseModel, IScanModel
    {
        private bool _isPreviewDirty;

        public ScanModel(IOwsContainer container, ILocker locker, ILoggerService loggerService, ILoaderSaverLocator loaderSaverLocator,
            IOrderManager orderManagementFacade, IMediaBaseDescriptorFactoryInternal mediaBaseDescriptorFactoryInternal, INamespaceRepository namespaceRepository,
            IRenderService renderService, IFindingDataService findingDataService)
            : base(container, locker, loggerService, loaderSaverLocator, orderManagementFacade, mediaBaseDescriptorFactoryInternal, namespaceRepository, renderService, findingDataService)
        {
        }

        public BitmapSource Preview
        {
            get => PreviewImage;
            set
            {
                PreviewImage = value;
                IsPreviewDirty = false;
                OnPropertyChanged();
            }
        }

        public bool IsPreviewDirty
        {
            get => _isPreviewDirty;
            private set
            {
                if (_isPreviewDirty == value)
                {
                    return;
                }

                _isPreviewDirty = value;
                OnPropertyChanged();
            }
        }

        /// <summary>Marks the preview as no longer showing the scan's media; it is made again by <see cref="RenderPreview"/>.</summary>
        public void InvalidatePreviewImage()
        {
            IsPreviewDirty = true;
        }

        /// <summary>Reads the stored record again; a scan with media but no stored preview needs one.</summary>
        public void RefreshPreviewState()
        {
            RefreshMediaBaseMetadata();
            if (string.IsNullOrEmpty(MediaBase.PreviewFilePath) && ChildNodes.Any())
            {
                IsPreviewDirty = true;
            }
        }

        /// <summary>Makes the preview again from the media below the scan and stores it.</summary>
        public void RenderPreview()
        {
            var preview = CreatePreviewImage();
            if (preview == null)
            {
                return;
            }

            PreviewImage = preview;
            IsPreviewDirty = false;
            if (Id > 0 && IsAllowedToUpdateData)
            {
                Update();
            }

            OnPropertyChanged(nameof(Preview));
        }

        /// <summary>The preview of the first medium below the scan that has one.</summary>
        protected override BitmapSource CreatePreviewImage()
        {
            return this.GetAllChildrenModels()
                .Select(child => child.PreviewImage)
                .FirstOrDefault(preview => preview != null);
        }
    }
}
