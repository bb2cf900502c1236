using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.Hierarchical;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryTypes.Types;
using VelnoLin.Business.MediaManagement.Contracts.Viewset;
using VelnoLin.Tools.Extensions.Media;

namespace VelnoLin.Business.MediaManagement.MediaBase.MediaSummaryExtensions.MediaSummaryContainer
{
    /// <summary>
    /// Arranges media summaries in the trees they were stored in (a node under the node it was made
    /// from) and groups the nodes of a tree into the containers that are opened together.
    /// <para>
    /// Rule, by the descriptor category of each node:
    /// a scan has no container of its own (its images and volumes carry it), except a viewset scan;
    /// a volume is a volume container (with surface when a surface hangs below it);
    /// a surface is a surface container;
    /// a raster image below a volume or a surface is a projection of it, below another raster image
    /// it is computed from that image, else it is an original image (of its scan, if any);
    /// an extension is anchored at the node above it; a CAD/CAM case is a case container;
    /// any other medium is a container of its own.
    /// A container holds the summaries from its tree's root down to its own node.
    /// </para>
    /// </summary>
    public class MediaSummaryContainerBuilder : IMediaSummaryContainerBuilder
    {
        private const string CadCamLogicalNamePrefix = "CADCAM.";

        /// <summary>
        /// The containers of the set; unless <paramref name="includeIncomplete"/>, media still being
        /// stored are left out.
        /// </summary>
        public IEnumerable<IMediaSummaryContainer> BuildContainer(IMediaSummarySet mediaSummarySet, bool includeIncomplete = false)
        {
            if (mediaSummarySet == null) throw new ArgumentNullException(nameof(mediaSummarySet));

            var summarySet = includeIncomplete ? mediaSummarySet : mediaSummarySet.OnlyStateComplete();
            return BuildTypedTree(summarySet).SelectMany(BuildContainer).ToList();
        }

        public IEnumerable<IMediaSummaryContainer> BuildContainer(IEnumerable<IMediaSummary> mediaSummaries, bool includeIncomplete = false)
        {
            if (mediaSummaries == null) throw new ArgumentNullException(nameof(mediaSummaries));

            return BuildContainer(new MediaSummarySet(mediaSummaries), includeIncomplete);
        }

        /// <summary>
        /// The containers of one tree, parents before children; they share the tree as context.
        /// </summary>
        public IEnumerable<IMediaSummaryContainer> BuildContainer(IRootTreeNode<TypedMediaSummary> rootTreeNode)
        {
            if (rootTreeNode == null) throw new ArgumentNullException(nameof(rootTreeNode));

            var context = new MediaSummaryContainerContext(rootTreeNode);
            var containers = new List<IMediaSummaryContainer>();
            var containersByNode = new Dictionary<ITreeNode<TypedMediaSummary>, IMediaSummaryContainer>();

            foreach (var node in SelfAndDescendants(rootTreeNode))
            {
                var container = TryCreateContainer(node, context, containersByNode);
                if (container == null)
                {
                    continue;
                }

                containersByNode[node] = container;
                containers.Add(container);
            }

            return containers;
        }

        public IEnumerable<IRootTreeNode<TypedMediaSummary>> BuildTypedTree(IMediaSummarySet mediaSummarySet)
        {
            return BuildNodes(mediaSummarySet).Select(root => ToTyped(root, null)).ToList();
        }

        public IEnumerable<IRootTreeNode<IMediaSummary>> BuildTree(IMediaSummarySet mediaSummarySet)
        {
            return BuildNodes(mediaSummarySet).ToList();
        }

        /// <summary>
        /// The roots of the trees of the set, in the order the set holds them. A node whose parent is
        /// not in the set (or that cannot tell its parent) is a root.
        /// </summary>
        private static IEnumerable<MediaSummaryTreeNode<IMediaSummary>> BuildNodes(IMediaSummarySet mediaSummarySet)
        {
            if (mediaSummarySet == null) throw new ArgumentNullException(nameof(mediaSummarySet));

            var summaries = mediaSummarySet.Summaries ?? new IMediaSummary[0];
            var summariesByGuid = new Dictionary<Guid, IMediaSummary>();
            foreach (var summary in summaries.Where(summary => summary != null && !summariesByGuid.ContainsKey(summary.Guid)))
            {
                summariesByGuid.Add(summary.Guid, summary);
            }

            var nodes = new Dictionary<Guid, MediaSummaryTreeNode<IMediaSummary>>();
            var roots = new List<MediaSummaryTreeNode<IMediaSummary>>();

            MediaSummaryTreeNode<IMediaSummary> GetOrCreate(IMediaSummary summary, HashSet<Guid> onPath)
            {
                if (nodes.TryGetValue(summary.Guid, out var existing))
                {
                    return existing;
                }

                MediaSummaryTreeNode<IMediaSummary> parentNode = null;
                var parentGuid = (summary as MediaSummary)?.ParentGuid;
                onPath.Add(summary.Guid);

                // A parent chain that leads back to a node already on the way down is cut there: that
                // node becomes a root.
                if (parentGuid.HasValue && summariesByGuid.TryGetValue(parentGuid.Value, out var parent) && !onPath.Contains(parent.Guid))
                {
                    parentNode = GetOrCreate(parent, onPath);
                }

                var node = new MediaSummaryTreeNode<IMediaSummary>(summary, parentNode);
                nodes.Add(summary.Guid, node);
                if (parentNode == null)
                {
                    roots.Add(node);
                }

                return node;
            }

            foreach (var summary in summariesByGuid.Values)
            {
                GetOrCreate(summary, new HashSet<Guid>());
            }

            // Roots in the order of the set.
            return roots.OrderBy(root => IndexOf(summaries, root.MediaSummary)).ToList();
        }

        private static int IndexOf(IReadOnlyList<IMediaSummary> summaries, IMediaSummary summary)
        {
            for (var index = 0; index < summaries.Count; index++)
            {
                if (ReferenceEquals(summaries[index], summary))
                {
                    return index;
                }
            }

            return summaries.Count;
        }

        private static MediaSummaryTreeNode<TypedMediaSummary> ToTyped(MediaSummaryTreeNode<IMediaSummary> node, MediaSummaryTreeNode<TypedMediaSummary> typedParent)
        {
            var typedNode = new MediaSummaryTreeNode<TypedMediaSummary>(ToTypedSummary(node), typedParent);
            foreach (var child in node.ChildNodes)
            {
                ToTyped(child, typedNode);
            }

            return typedNode;
        }

        /// <summary>
        /// Volumes, raster images and 2D X-ray scans (X-ray scans without volume) get their own type.
        /// </summary>
        private static TypedMediaSummary ToTypedSummary(MediaSummaryTreeNode<IMediaSummary> node)
        {
            var summary = node.MediaSummary;
            switch (GetCategory(summary))
            {
                case MediaCategory.Volume:
                    return new VolumeMediaSummary(summary);
                case MediaCategory.RasterImage:
                    return new RasterImageMediaSummary(summary);
                case MediaCategory.Scan when summary.IsXRay && node.ChildNodes.All(child => GetCategory(child.MediaSummary) != MediaCategory.Volume):
                    return new XRay2DScanMediaSummary(summary);
                default:
                    return new TypedMediaSummary(summary);
            }
        }

        private static IMediaSummaryContainer TryCreateContainer(ITreeNode<TypedMediaSummary> node, IMediaSummaryContainerContext context,
                                                                 IDictionary<ITreeNode<TypedMediaSummary>, IMediaSummaryContainer> containersByNode)
        {
            var summary = node.MediaSummary?.Summary;
            if (summary == null)
            {
                return null;
            }

            var path = PathFromRoot(node).Select(pathNode => pathNode.MediaSummary.Summary).ToList();
            var parent = node.Parent;
            var parentSummary = parent?.MediaSummary?.Summary;
            var logicalName = summary.MediaDescriptor?.LogicalName ?? string.Empty;

            if (logicalName.StartsWith(CadCamLogicalNamePrefix, StringComparison.OrdinalIgnoreCase))
            {
                return new CadCamCaseContainer(summary, path, context);
            }

            switch (GetCategory(summary))
            {
                case MediaCategory.Scan:
                    return ViewsetHandlingSupporter.IsViewsetLogicalName(logicalName)
                               ? new ViewsetContainer(summary, path, context)
                               : null;

                case MediaCategory.Volume:
                    var surfaces = Children(node).Where(child => GetCategory(child.MediaSummary?.Summary) == MediaCategory.Surface)
                                                 .Select(child => child.MediaSummary.Summary)
                                                 .ToList();
                    return surfaces.Any()
                               ? new VolumeWithSurfaceContainer(summary, path.Concat(surfaces), context)
                               : new VolumeContainer(summary, path, context);

                case MediaCategory.Surface:
                    return new SurfaceContainer(summary, path, context);

                case MediaCategory.RasterImage:
                    switch (GetCategory(parentSummary))
                    {
                        case MediaCategory.Volume:
                            return new ProjectionContainer(summary, path, context, TryGetContainer(parent, containersByNode));
                        case MediaCategory.Surface:
                            // A projection of a surface belongs to the volume the surface is registered to.
                            var surfaceLink = TryGetContainer(parent.Parent, containersByNode) as IVolumeWithSurfaceContainer
                                              ?? TryGetContainer(parent, containersByNode);
                            return new ProjectionContainer(summary, path, context, surfaceLink);
                        case MediaCategory.RasterImage:
                            return new ComputedRasterImageContainer(summary, path, context, TryGetNearestScan(node),
                                                                    TryGetContainer(parent, containersByNode) as IRasterImageContainer);
                        default:
                            return new OriginalRasterImageContainer(summary, path, context, TryGetNearestScan(node));
                    }

                case MediaCategory.Extension:
                    return new ExtensionContainer(summary, path, context, parentSummary);

                default:
                    return new MediaSummaryContainerBase(summary, path, context);
            }
        }

        private static IMediaSummaryContainer TryGetContainer(ITreeNode<TypedMediaSummary> node, IDictionary<ITreeNode<TypedMediaSummary>, IMediaSummaryContainer> containersByNode)
        {
            return node != null && containersByNode.TryGetValue(node, out var container) ? container : null;
        }

        private static IMediaSummary TryGetNearestScan(ITreeNode<TypedMediaSummary> node)
        {
            for (var ancestor = node.Parent; ancestor != null; ancestor = ancestor.Parent)
            {
                var summary = ancestor.MediaSummary?.Summary;
                if (GetCategory(summary) == MediaCategory.Scan)
                {
                    return summary;
                }
            }

            return null;
        }

        private static MediaCategory? GetCategory(IMediaSummary summary)
        {
            return summary?.MediaDescriptor?.Category;
        }

        private static IEnumerable<ITreeNode<TypedMediaSummary>> Children(ITreeNode<TypedMediaSummary> node)
        {
            return node.Children ?? Enumerable.Empty<ITreeNode<TypedMediaSummary>>();
        }

        private static IEnumerable<ITreeNode<TypedMediaSummary>> SelfAndDescendants(ITreeNode<TypedMediaSummary> node)
        {
            yield return node;

            foreach (var child in Children(node))
            {
                foreach (var descendant in SelfAndDescendants(child))
                {
                    yield return descendant;
                }
            }
        }

        private static IEnumerable<ITreeNode<TypedMediaSummary>> PathFromRoot(ITreeNode<TypedMediaSummary> node)
        {
            var path = new List<ITreeNode<TypedMediaSummary>>();
            for (var current = node; current != null; current = current.Parent)
            {
                path.Insert(0, current);
            }

            return path;
        }
    }
}
