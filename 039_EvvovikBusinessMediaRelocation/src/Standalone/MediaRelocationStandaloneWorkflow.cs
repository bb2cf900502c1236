/*
 * Provides media relocation for the standalone role. A module registered only for that role binds
 * IMediaRelocationWorkflow to a workflow that relocates nothing. It rejects any outsourced media
 * and otherwise hands the input back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.Hierarchical;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryTypes.Types;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Modularity;
using VelnoLin.Tools.Extensions.Modularity.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.MediaRelocation;

// ReSharper disable once CheckNamespace
// ReSharper restore CheckNamespace
namespace Evvovik.Business.MediaRelocation.Standalone
{
    /// <summary>
    /// IncludeInRoles limits this registration to the standalone role, so other roles bind the
    /// workflow elsewhere.
    /// </summary>
    [OwsModule(ModuleName = "Business.MediaRelocation.Standalone", IncludeInRoles = "Standalone")]
    public class MediaRelocationModule : OwsModuleBase
    {
        public override void OnPreInitialization(IOwsContainer container)
        {
            container.RegisterSingletonInstance<IMediaRelocationWorkflow, MediaRelocationStandaloneWorkflow>();
        }
    }

    public class MediaRelocationStandaloneWorkflow : IMediaRelocationWorkflow
    {
        public IReadOnlyCollection<IMediaSummaryContainer> TryMakeMediaAccessible(IReadOnlyCollection<IMediaSummaryContainer> media, IReadOnlyCollection<IRootTreeNode<TypedMediaSummary>> allOutsourcedRoots)
        {
            // A single outsourced item fails the whole call, so nothing is returned partially;
            // allOutsourcedRoots is never consulted.
            if (media.Any(mediaSummaryContainer => mediaSummaryContainer.Info.IsOutsourced))
                throw new Exception("Outsourced media cannot be accessed in standalone mode.");

            // With no outsourced items, including an empty collection, the same collection
            // instance is returned unchanged.
            return media;
        }
    }
}
