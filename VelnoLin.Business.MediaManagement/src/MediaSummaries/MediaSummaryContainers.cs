using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.Hierarchical;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryTypes.Types;

namespace VelnoLin.Business.MediaManagement.MediaBase.MediaSummaryExtensions.MediaSummaryContainer
{
    /// <summary>
    /// The typed summary tree a set of containers was built from.
    /// </summary>
    public sealed class MediaSummaryContainerContext : IMediaSummaryContainerContext
    {
        public MediaSummaryContainerContext(IRootTreeNode<TypedMediaSummary> contextRoot)
        {
            // Every set of containers needs its tree, so a null root is rejected.
            ContextRoot = contextRoot ?? throw new ArgumentNullException(nameof(contextRoot));
        }

        public IRootTreeNode<TypedMediaSummary> ContextRoot { get; }
    }

    /// <summary>
    /// A container of a medium that is opened on its own: its summary, and the summaries of the nodes
    /// it is opened with (the nodes above it in its tree, then itself).
    /// </summary>
    public class MediaSummaryContainerBase : IMediaSummaryContainer
    {
        private readonly IReadOnlyList<IMediaSummary> _containingSummaries;

        public MediaSummaryContainerBase(IMediaSummary info, IEnumerable<IMediaSummary> containingSummaries, IMediaSummaryContainerContext containerContext)
        {
            Info = info ?? throw new ArgumentNullException(nameof(info));
            // Without a list, the container is opened with itself alone; the list is copied, so
            // later changes to the source do not reach it.
            _containingSummaries = (containingSummaries ?? new[] { info }).ToList();
            // May be null.
            ContainerContext = containerContext;
        }

        public IMediaSummary Info { get; }

        public IMediaSummaryContainerContext ContainerContext { get; }

        /// <summary>
        /// The stored list itself, typed so callers cannot add to it.
        /// </summary>
        public IEnumerable<IMediaSummary> GetContainingSummaries() => _containingSummaries;

        public override string ToString() => $"{GetType().Name} {Info}";
    }

    public class ViewsetContainer : MediaSummaryContainerBase, IViewsetContainer
    {
        public ViewsetContainer(IMediaSummary info, IEnumerable<IMediaSummary> containingSummaries, IMediaSummaryContainerContext containerContext)
            : base(info, containingSummaries, containerContext)
        {
        }
    }

    public class VolumeContainer : MediaSummaryContainerBase, IVolumeContainer
    {
        public VolumeContainer(IMediaSummary info, IEnumerable<IMediaSummary> containingSummaries, IMediaSummaryContainerContext containerContext)
            : base(info, containingSummaries, containerContext)
        {
        }
    }

    /// <summary>
    /// Also a VolumeContainer, so code looking for volume containers finds this one too.
    /// </summary>
    public class VolumeWithSurfaceContainer : VolumeContainer, IVolumeWithSurfaceContainer
    {
        public VolumeWithSurfaceContainer(IMediaSummary info, IEnumerable<IMediaSummary> containingSummaries, IMediaSummaryContainerContext containerContext)
            : base(info, containingSummaries, containerContext)
        {
        }
    }

    public class SurfaceContainer : MediaSummaryContainerBase, ISurfaceContainer
    {
        public SurfaceContainer(IMediaSummary info, IEnumerable<IMediaSummary> containingSummaries, IMediaSummaryContainerContext containerContext)
            : base(info, containingSummaries, containerContext)
        {
        }
    }

    public class ProjectionContainer : MediaSummaryContainerBase, IProjectionContainer
    {
        public ProjectionContainer(IMediaSummary info, IEnumerable<IMediaSummary> containingSummaries, IMediaSummaryContainerContext containerContext, IMediaSummaryContainer parentLink)
            : base(info, containingSummaries, containerContext)
        {
            // May be null.
            ParentLink = parentLink;
        }

        public IMediaSummaryContainer ParentLink { get; }
    }

    /// <summary>
    /// The container of a raster image; its scan is the nearest scan above it, if any.
    /// </summary>
    public abstract class RasterImageContainer : MediaSummaryContainerBase, IRasterImageContainer
    {
        private readonly IMediaSummary _scan;

        protected RasterImageContainer(IMediaSummary info, IEnumerable<IMediaSummary> containingSummaries, IMediaSummaryContainerContext containerContext, IMediaSummary scan)
            : base(info, containingSummaries, containerContext)
        {
            // Null when no scan is above the image.
            _scan = scan;
        }

        public IMediaSummary RasterImage => Info;

        public IMediaSummary TryGetScan() => _scan;
    }

    public class OriginalRasterImageContainer : RasterImageContainer, IOriginalRasterImageContainer
    {
        /// <summary>
        /// Filled only by the ComputedRasterImageContainer constructor.
        /// </summary>
        private readonly List<IComputedRasterImageContainer> _projections = new List<IComputedRasterImageContainer>();

        public OriginalRasterImageContainer(IMediaSummary info, IEnumerable<IMediaSummary> containingSummaries, IMediaSummaryContainerContext containerContext, IMediaSummary scan)
            : base(info, containingSummaries, containerContext, scan)
        {
        }

        public IReadOnlyCollection<IComputedRasterImageContainer> Projections => _projections;

        internal void AddProjection(IComputedRasterImageContainer projection) => _projections.Add(projection);
    }

    public class ComputedRasterImageContainer : RasterImageContainer, IComputedRasterImageContainer
    {
        /// <summary>
        /// <paramref name="parent"/> is the container of the raster image this one is computed from (an original or
        /// another computed image); the original is the first original above it, which lists this container.
        /// </summary>
        public ComputedRasterImageContainer(IMediaSummary info, IEnumerable<IMediaSummary> containingSummaries, IMediaSummaryContainerContext containerContext, IMediaSummary scan,
                                            IRasterImageContainer parent = null)
            : base(info, containingSummaries, containerContext, scan)
        {
            // A computed image made from another computed one takes that one's original, so a
            // chain of them ends at the same original; no parent gives no original.
            OriginalRasterImage = parent as IOriginalRasterImageContainer ?? (parent as IComputedRasterImageContainer)?.OriginalRasterImage;
            (OriginalRasterImage as OriginalRasterImageContainer)?.AddProjection(this);
        }

        public IOriginalRasterImageContainer OriginalRasterImage { get; }
    }

    public class ExtensionContainer : MediaSummaryContainerBase, IExtensionContainer
    {
        public ExtensionContainer(IMediaSummary info, IEnumerable<IMediaSummary> containingSummaries, IMediaSummaryContainerContext containerContext, IMediaSummary anchor)
            : base(info, containingSummaries, containerContext)
        {
            // May be null.
            Anchor = anchor;
        }

        public IMediaSummary Anchor { get; }

        public IMediaSummary MediaSummary => Info;
    }

    public class CadCamCaseContainer : MediaSummaryContainerBase, ICadCamCaseContainer
    {
        public CadCamCaseContainer(IMediaSummary info, IEnumerable<IMediaSummary> containingSummaries, IMediaSummaryContainerContext containerContext)
            : base(info, containingSummaries, containerContext)
        {
        }

        public IMediaSummary CadCamCase => Info;
    }
}
