/*
 * Treats each command-line part as a numeric medium key and displays the matching existing media
 * through the open-patient-and-show-media workflow. The keys are parsed and then filtered to those
 * the media manager reports as existing. The remaining keys are mapped to GUIDs, loaded as a
 * summary set and wrapped into summary containers to form the display payload. The workflow runs
 * only when its CanExecute accepts that payload.
 */
using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;
using System.Linq;
namespace Evvovik.Presentation.MediaManagement;

internal class CommandLineInterpreter
{
    private readonly IMediaManager _mediaManager;
    private readonly IMediaSummaryGateway _mediaSummaryGateway;
    private readonly IMediaSummaryContainerBuilder _mediaSummaryContainerBuilder;
    private readonly OpenPatientAndShowMediaWorkflow _openPatientAndShowMediaWorkflow;

    public CommandLineInterpreter(IMediaManager mediaManager, IMediaSummaryGateway mediaSummaryGateway,
        IMediaSummaryContainerBuilder mediaSummaryContainerBuilder, OpenPatientAndShowMediaWorkflow openPatientAndShowMediaWorkflow)
    {
        _mediaManager = mediaManager;
        _mediaSummaryGateway = mediaSummaryGateway;
        _mediaSummaryContainerBuilder = mediaSummaryContainerBuilder;
        _openPatientAndShowMediaWorkflow = openPatientAndShowMediaWorkflow;
    }

    public void Execute(List<string> commandLineParts)
    {
        // An empty argument list does nothing.
        if (commandLineParts.Count < 1)
        {
            return;
        }

        // int.Parse throws FormatException on a non-numeric part, which ends the call, while keys
        // of media that do not exist are silently dropped. Example: with parts "12" and "99" where
        // only medium 12 exists, the list is [12].
        var mediaIds = commandLineParts
            .Select(int.Parse)
            .Where(mediaId => _mediaManager.DoesMediumExist(mediaId))
            .ToList();

        // If none of the keys exist, nothing is loaded or shown.
        if (mediaIds.Any())
        {
            var mediaGuids = _mediaManager.GetGuidsByKeys(mediaIds);
            var mediaSummarySet = _mediaSummaryGateway.GetSummarySet(mediaGuids);

            var mediaSummaryContainers = _mediaSummaryContainerBuilder.BuildContainer(mediaSummarySet, true);

            var displayMediaPayload = new DisplayMediaPayload(mediaSummaryContainers.ToList(), null);
            // If CanExecute rejects the payload, the request ends here and nothing is reported
            // back.
            if (_openPatientAndShowMediaWorkflow.CanExecute(displayMediaPayload))
            {
                _openPatientAndShowMediaWorkflow.Execute(displayMediaPayload);
            }
        }
    }

}
