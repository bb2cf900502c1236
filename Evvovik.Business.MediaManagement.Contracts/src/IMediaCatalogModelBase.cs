using System;
using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;

namespace Evvovik.Business.MediaManagement.Contracts
{
    /// <summary>
    /// A list of the current patient's media summaries that follows media changes, and showing
    /// chosen media in a workspace.
    /// </summary>
    public interface IMediaCatalogModelBase : IDisposable
    {
        /// <summary>Raised after <see cref="MediaSummaryList"/> was replaced.</summary>
        event Action MediaSummaryListChanged;

        int MediaSummaryListCount { get; }

        IMediaSummarySet MediaSummaryList { get; }

        void DisplayMedia(IEnumerable<IMediaSummaryContainer> media);

        bool CanDisplayMedia();

        /// <summary>Reloads the list now if it is out of date.</summary>
        void TryUpdateItems();
    }
}
