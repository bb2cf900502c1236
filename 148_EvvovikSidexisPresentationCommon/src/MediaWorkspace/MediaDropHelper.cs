/*
 * Decides whether a drag carrying media under the "ImageData" format may be dropped and, if so,
 * hands the dragged media to a handler supplied by the caller. The payload may be summary
 * containers or base models. Base models are converted through the injected helper, and models it
 * returns null for are left out. CanExecute and Execute repeat the same extraction, and both
 * refuse if any item is outsourced. Execute then runs the handler as a task.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Tools.Tasks;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Threading.Tasks;

namespace Evvovik.Sidexis.Presentation.Common.MediaWorkspace
{
    public class MediaDropHelper
    {
        private readonly IMediaBaseModelToSummaryHelper _baseModelToSummaryHelper;

        #region Constructor

        public MediaDropHelper(IMediaBaseModelToSummaryHelper baseModelToSummaryHelper)
        {
            _baseModelToSummaryHelper = baseModelToSummaryHelper;
        }

        #endregion

        public bool ContainedDataIsCompatible(DragEventArgs args)
        {
            // This only checks the payload type and ignores the outsourced flag, so true here does
            // not mean CanExecute will accept the drop.
            return args.Data.GetData("ImageData") is IEnumerable<IMediaSummaryContainer> || args.Data.GetData("ImageData") is IEnumerable<IMediaBaseModel>;
        }

        public bool CanExecute(DragEventArgs args, Func<IEnumerable<IMediaSummaryContainer>, bool> canExecuteHandler)
        {
            if (!args.Data.GetDataPresent("ImageData"))
                return false;

            var dragData = args.Data.GetData("ImageData") as IEnumerable<IMediaSummaryContainer>;
            if (dragData == null)
            {
                var mediaBaseModels = args.Data.GetData("ImageData") as IEnumerable<IMediaBaseModel>;
                if (mediaBaseModels == null)
                    return false;

                // This query is lazy and unmatched models are skipped, so three models with one
                // the helper can't match give two containers.
                dragData = mediaBaseModels.Select(mediaBaseModel => _baseModelToSummaryHelper.GetMediaContainerForRepresentative(mediaBaseModel)).Where(s => s != null);
            }

            // Building the list once runs the helper a single time per model, and lets the
            // outsourced check and the handler see the same items. An empty list passes the check
            // and reaches the handler.
            var dragDataList = dragData.ToList();
            if (dragDataList.Any(mediaSummaryContainer => mediaSummaryContainer.Info.IsOutsourced))
                return false;

            return canExecuteHandler(dragDataList);
        }

        public void Execute(DragEventArgs args, Action<IEnumerable<IMediaSummaryContainer>> dropOkHandler)
        {
            if (!args.Data.GetDataPresent("ImageData"))
                return;

            var dragData = args.Data.GetData("ImageData") as IEnumerable<IMediaSummaryContainer>;
            if (dragData == null)
            {
                var mediaBaseModels = args.Data.GetData("ImageData") as IEnumerable<IMediaBaseModel>;
                if (mediaBaseModels == null)
                    return;

                dragData = mediaBaseModels.Select(mediaBaseModel => _baseModelToSummaryHelper.GetMediaContainerForRepresentative(mediaBaseModel)).Where(s => s != null);
            }

            var dropDataList = dragData.ToList();
            if (dropDataList.Any(mediaSummaryContainer => mediaSummaryContainer.Info.IsOutsourced))
                return;

            // The returned task is not awaited, so Execute returns without waiting for the
            // handler, and exceptions from the handler stay in the task instead of reaching the
            // caller.
            Task.Factory.StartNew(
                () =>
                    {
                        dropOkHandler(dropDataList);
                    }, 
                    System.Threading.CancellationToken.None,
                    TaskCreationOptions.None,
                    CustomTaskSchedulers.BelowNormalPriorityScheduler);
        }
    }
}
