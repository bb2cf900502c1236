/*
 * Keeps the light desk's element view models in step with its model. It refreshes frame view
 * models from the model's items, matches an element to a model by reference identity, and moves a
 * maximized frame out of the item list into its own host.
 */
#region Using

using System;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.Model.Contracts;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;
using VelnoLin.Tools.Types;
using Evvovik.MediaDisplay.Contracts;
using Evvovik.MediaDisplay.Model;
using Evvovik.Sidexis.Business.Common.Contracts.MediaDisplay;
using Evvovik.Sidexis.Presentation.Common.MediaWorkspace;

#endregion

namespace Evvovik.MediaDisplay;

public partial class LightDeskWorkspaceViewModel : DynamicMediaWorkspaceViewModelBase<ILightDeskWorkspaceModel>
  , IDataTarget<IMediaSummaryContainer>
{
        #region Methods

    private void synchronize_media_model_collection(ILightDeskWorkspaceModel model)
    {
        _mediaFrameViewModelCollectionSynchronizer.Synchronize(model.GetItems());
    }

    private bool is_model(ILightDeskElementViewModel viewModel
      , IIdentifyable? model)
    {
        // A null model never matches any element.
        if (model is null)
        {
            return false;
        }

        if (viewModel is ILightDeskMediaFrameViewModel media_frame_view_model)
        {
            // Identity is by reference, not equality; a frame that fails this still goes on to the
            // placeholder check below.
            if (ReferenceEquals(media_frame_view_model.InnerViewModel.Model, model))
            {
                return true;
            }
        }

        if (viewModel is PlaceholderViewModel placeholder_view_model)
        {
            return ReferenceEquals(placeholder_view_model.Model, model);
        }

        return false;
    }

    private void unmaximize_media_frame_models(IMediaFrameModel? maximizedModel)
    {
        // With a null argument, this matches frames whose inner view model or model is null.
        ILightDeskMediaFrameViewModel[] items_for_removal = Items.OfType<ILightDeskMediaFrameViewModel>()
            .Where(item => ReferenceEquals(item?.InnerViewModel?.Model, maximizedModel))
            .ToArray();

        // Detaches the listener before the frames leave Items.
        Array.ForEach(items_for_removal, item => _propertyListener.Detach(item.InnerViewModel));

        // Except also drops duplicates, so Items [A, B, A, M], with M wrapping the model, becomes
        // [A, B].
        ILightDeskElementViewModel?[] view_models = Items.Except(items_for_removal).ToArray();

        ReassignItems(view_models);

        // With null, frames are removed but the existing host is left unchanged.
        if (maximizedModel is not null)
        {
            MaximizedMediaFrameHost = new MediaWorkspaceMaximizedMediaFrameHost(this, maximizedModel);
        }
    }

    #endregion
}
