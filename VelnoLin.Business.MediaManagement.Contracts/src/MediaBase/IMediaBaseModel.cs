using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Media.Imaging;
using VelnoLin.Business.MediaManagement.Contracts.Acquisition;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Data.Dto.Media;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Memory;
using VelnoLin.Tools.Extensions.Mixins;
using VelnoLin.Tools.Types;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase
{
    /// <summary>
    /// A media node (scan, image, volume, ...) in a patient's media tree.
    /// </summary>
    public interface IMediaBaseModel : IIdentifyable, INotifyPropertyChanged, IDisposable, IMixinHost
    {
        int Id { get; }

        string Name { get; set; }

        DateTime CreationTimeStamp { get; set; }

        IMediaBaseDescriptorModel MediaDescriptor { get; }

        IMediaBaseModelRoot RootNode { get; }

        IMediaBaseModel ParentNode { get; }

        IEnumerable<IMediaBaseModel> ChildNodes { get; }

        IOrderModel Order { get; }

        /// <summary>
        /// Of the region members, only ClassicRegions has a setter; UpdateAnatomicRegions takes the
        /// regions as a single string.
        /// </summary>
        string CustomRegion { get; }

        ClassicRegionCollection ClassicRegions { get; set; }

        string EffectiveRegion { get; }

        string EffectiveTakeType { get; }

        /// <summary>
        /// CustomDap can be set, and cleared with null; EffectiveDap has no setter.
        /// IsAllowedToSetCustomDap tells whether setting CustomDap is permitted.
        /// </summary>
        double? CustomDap { get; set; }

        double? EffectiveDap { get; }

        bool IsAllowedToSetCustomDap { get; }

        IAcquisitionInfo AcquisitionInfo { get; }

        IAcquisitionInfoSource AcquisitionInfoSource { get; }

        ulong CalculatedMemorySize { get; }

        string FilePath { get; }

        string FileType { get; }

        string DefaultFileType { get; }

        string ImportHash { get; }

        bool HasFinding { get; }

        bool IsDeleted { get; }

        bool IsHidden { get; }

        MediaState State { get; }

        bool IsInitial { get; set; }

        /// <summary>
        /// True when the medium was imported again (a file already imported before); null when unknown.
        /// </summary>
        bool? IsReimport { get; set; }

        /// <summary>
        /// Has a setter besides Load, so the flag can change without Load being called.
        /// </summary>
        bool IsLoaded { get; set; }

        bool IsOutsourced { get; }

        bool IsDisposed { get; }

        bool? WasCreatedOnSite { get; }

        BitmapSource PreviewImage { get; set; }

        string Vendor { get; set; }

        void Update();

        /// <summary>
        /// The memory loading this medium (with its data) costs.
        /// </summary>
        IEnumerable<MemCostToken> CalcLoadMemCost();

        /// <summary>
        /// CalcLoadMemCost reports what this call costs, so memory can be weighed before calling
        /// it.
        /// </summary>
        void Load();

        /// <summary>
        /// Pin has a matching Unpin; pair each call with one.
        /// </summary>
        void Pin();

        void Unpin();

        void AddChild(IMediaBaseModel child);

        void CreateOrRefreshPreviewImage();

        void CreateSnapshotIfNecessary();

        void ReplacePreviewImage(BitmapSource replacementImage);

        void RefreshFindingRelatedData();

        void RefreshMediaBaseMetadata();

        void RefreshMetadata();

        void UpdateOnFindingCreatedOrModified();

        void SharpenDescriptorIfPossible();

        void UpdateAnatomicRegions(string updatedAnatomicRegions);
    }
}
