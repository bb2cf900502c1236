using System;
using VelnoLin.Data.Dto;
using VelnoLin.Tools.Extensions.Events;

namespace VelnoLin.Business.FindingManagement.Contracts.FindingEvents
{
    /// <summary>
    /// Carries the guid of the changed finding. The finding's data is optional and may be null.
    /// </summary>
    public class FindingModifiedEventArgument : FindingEventArgument
    {
        public FindingModifiedEventArgument(Guid findingGuid, FindingDto findingDto = null)
            : base(findingGuid, findingDto)
        {
        }
    }

    /// <summary>
    /// Published when a stored finding was changed.
    /// </summary>
    public class FindingModifiedEvent : OwsCompositePresentationEvent<FindingModifiedEventArgument>
    {
    }
}
