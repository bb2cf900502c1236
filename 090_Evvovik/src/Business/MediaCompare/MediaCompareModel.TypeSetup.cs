/*
 * Holds setup and lookup helpers for a media comparison workspace. The static constructor
 * registers the type with the generic mapper under version 1 and sets the auto-adjustment ranges.
 * A focus-synchronization flag decides whether panning, zoom, brightness, contrast, gamma, focus
 * point and rotation stay linked across frames. Both visible-element methods reinitialize zoom and
 * panning over a snapshot of the current frames and leave VisibleElementsChanged as a no-op.
 */
namespace Evvovik.Business.MediaCompare
{
   using System;
   using System.Linq;
   using System.Windows;
   using System.Windows.Media.Media3D;
   
   using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;
   using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
   using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions;
   using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
   using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
   using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
   using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
   using VelnoLin.Business.MediaManagement.MediaFrame.Base;
   using VelnoLin.Business.MediaManagement.MediaSession;
   using VelnoLin.Fundamentals.Logging.Contracts;
   using VelnoLin.Shell.Contracts.Layout;
   using VelnoLin.Tools.Extensions;
   using VelnoLin.Tools.TypeMapping;
   using VelnoLin.Tools.Types;
   
   using Evvovik.Business.MediaCompare.Contracts;
   using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;
   using Evvovik.Sidexis.Business.Common.MediaWorkspace;
   using Evvovik.MediaCompare.Resources.Properties;
   using Evvovik.Sidexis.Business.Common.Contracts.Help;
   
   /// <summary>
   /// Represents a media workspace containing two or more images.
   /// </summary>
   public partial class MediaCompareModel : Evvovik.Sidexis.Business.Common.MediaWorkspace.DynamicMediaWorkspaceBase,
      IViewFocusStateProvider
   {
      private void UpdateUserSelectableSynchronization()
      {
         // When synchronization is being switched on, each frame's focus point ROI position is
         // stored before the synchronizers are updated below.
         if (_isFocusSynchronized)
         {
            foreach (var mediaFrameModel in MediaFrames)
            {
               StoreFocusPointRoiPos(mediaFrameModel);
            }
         }

         // Each property gets the negated flag as its pause argument across the three
         // synchronizers, so they are all paused or all resumed together.
         _frameZoomPanningSynchronizer.PauseSyncProperty(x => x.Panning, !_isFocusSynchronized);
         _frameZoomPanningSynchronizer.PauseSyncProperty(x => x.Zoom, !_isFocusSynchronized);
         _frameSynchronizer.PauseSyncProperty(x => x.Brightness, !_isFocusSynchronized);
         _frameSynchronizer.PauseSyncProperty(x => x.Contrast, !_isFocusSynchronized);
         _frameSynchronizer.PauseSyncProperty(x => x.Gamma, !_isFocusSynchronized);
         _frameSynchronizer.PauseSyncProperty(x => x.FocusPoint, !_isFocusSynchronized);
         _frame3DSynchronizer.PauseSyncProperty(x => x.Rotation, !_isFocusSynchronized);
      }

      /// <summary>
      /// Runs once, before the type is first used, so the map and the ranges are in place for every
      /// instance.
      /// </summary>
      static MediaCompareModel()
      {
         DefineMapV1();
         // Orientation is limited to -45 to 45 and translation to -100 to 100.
         _autoAdjustmentValidOrientationRange = Range.Of<double>(-45d, 45d);
         _autoAdjustmentValidTranslationRange = Range.Of<double>(-100d, 100d);
      }

      private static void DefineMapV1()
      {
         Meta.GenericMapper.DefineMap<MediaCompareModel>(1, "Evvovik.Business.MediaCompare.MediaCompareModel", true);
      }

      private IMediaBaseModel GetMediaBaseModel(IMediaSummaryContainer mediaSummaryContainer)
      {
         // Finds the base model by the container's GUID, so mediaSummaryContainer and its
         // ContainerInfo must not be null.
         return MediaManager.GetMediaModel<IMediaBaseModel>(mediaSummaryContainer.ContainerInfo.ContainerGuid);
      }

      private IMediaSummaryContainer GetSummaryContainer(IMediaFrameModel frame)
      {
         return _mediaBaseModelToSummaryHelper.FindMediaContainer(frame.MediaRoot);
      }

      private void SubscribeVisibleElements()
      {
         // ToList takes a snapshot of the frames as they are at the time of the call.
         InitializeZoomAndPanning(MediaFramesInternal.ToList());
         // Replaces any earlier handler with an empty delegate, so later calls do nothing and need
         // no null check.
         VisibleElementsChanged = () => { };
      }

      private VisualizationCategory GetVisualizationCategory(IMediaFrameModel mediaFrameModel)
      {
         return CategorizeType(mediaFrameModel.GetMFType());
      }

      private void ResetVisibleElements()
      {
         // Performs the same steps as SubscribeVisibleElements.
         InitializeZoomAndPanning(MediaFramesInternal.ToList());
         VisibleElementsChanged = () => { };
      }
   }
}
