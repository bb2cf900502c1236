using System;
using Evvovik.Business.MediaManagement.Contracts;
using VelnoLin.Presentation.Common.Contracts;

namespace Evvovik.Presentation.MediaManagement.Contracts
{
    /// <summary>A view model that shows the media list of a catalog model in a timeline.</summary>
    public interface IMediaCatalogViewModelBase<TModel> : IViewModel<TModel>
        where TModel : class, IMediaCatalogModelBase
    {
        /// <summary>Raised when the views have to drop their current selection.</summary>
        event EventHandler ResetSelectionRequired;
    }
}
