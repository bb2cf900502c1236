using System.Collections.Generic;
using System.ComponentModel;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Tools.Extensions.Memory;
using VelnoLin.Tools.Extensions.Mixins;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaSession
{
    /// <summary>
    /// What workspaces and workspace prototypes share: their logical type and category.
    /// </summary>
    public interface IMediaWorkspaceBase : INotifyPropertyChanged, IMixinHost
    {
        string LogicalTypeName { get; }

        string LogicalCategoryName { get; }

        /// <summary>
        /// The memory adding media costs; empty when the media cannot be added.
        /// </summary>
        IEnumerable<MemCostToken> CalcAddMemCost(IEnumerable<IMediaSummaryContainer> media);
    }
}
