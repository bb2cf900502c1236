/*
 * Turns command-line arguments into media ids, keeps only ids of media that exist, and resolves
 * them through the media manager to guids and through the summary gateway to a summary set. The
 * container builder wraps that set in media summary containers, which are packed into a display
 * payload. The payload goes to the open-patient-and-show-media workflow, which runs only if it
 * reports that it can execute.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;

namespace Evvovik.Presentation.MediaManagement
{
  internal class CommandLineInterpreter
  {
    private readonly IMediaManager _mediaManager;
    private readonly IMediaSummaryGateway _mediaSummaryGateway;
    private readonly IMediaSummaryContainerBuilder _mediaSummaryContainerBuilder;
    private readonly OpenPatientAndShowMediaWorkflow _openPatientAndShowMediaWorkflow;

    public CommandLineInterpreter(IMediaManager mediaManager, IMediaSummaryGateway mediaSummaryGateway, IMediaSummaryContainerBuilder mediaSummaryContainerBuilder, OpenPatientAndShowMediaWorkflow openPatientAndShowMediaWorkflow)
    {
      _openPatientAndShowMediaWorkflow = openPatientAndShowMediaWorkflow;
      _mediaSummaryContainerBuilder = mediaSummaryContainerBuilder;
      _mediaSummaryGateway = mediaSummaryGateway;
      _mediaManager = mediaManager;
    }

    public void Execute(List<string> commandLineParts)
    {
      // With no arguments there is nothing to resolve, so the method returns without touching any
      // service.
      if (commandLineParts.Count < 1)
        return;

      // Each argument goes through int.Parse, so one non-numeric argument throws a FormatException
      // before any filtering. Ids of media that do not exist are dropped silently; for "12 99",
      // where medium 99 is unknown, only 12 is kept.
      var mediaKeys = commandLineParts.Select(int.Parse).Where(mediaId => _mediaManager.DoesMediumExist(mediaId)).ToList();

      if (mediaKeys.Any())
      {
        var guids = _mediaManager.GetGuidsByKeys(mediaKeys);
        var mediaSummarySet = _mediaSummaryGateway.GetSummarySet(guids);
        var mediaSummaryContainers = _mediaSummaryContainerBuilder.BuildContainer(mediaSummarySet, true).ToList();
        var displayMediaPayload = new Evvovik.Sidexis.Business.Common.Contracts.Workflow.DisplayMediaPayload(mediaSummaryContainers);

        // The workflow is only started after it accepts the payload.
        if (_openPatientAndShowMediaWorkflow.CanExecute(displayMediaPayload))
          _openPatientAndShowMediaWorkflow.Execute(displayMediaPayload);
      }
    }
  }
}
