using System;
using VelnoLin.Data.Dto;
using VelnoLin.Tools.Extensions.Events;

namespace VelnoLin.Business.FindingManagement.Contracts.FindingEvents
{
    /// <summary>
    /// Names the finding an event is about, with its stored record if the publisher has it.
    /// </summary>
    public class FindingEventArgument : EventArgs
    {
        public FindingEventArgument(Guid findingGuid, FindingDto findingDto = null)
        {
            FindingGuid = findingGuid;
            FindingDto = findingDto;
        }

        public Guid FindingGuid { get; }

        /// <summary>
        /// The stored record of the finding, or null.
        /// </summary>
        public FindingDto FindingDto { get; }
    }

    public class FindingCreatedEventArgument : FindingEventArgument
    {
        public FindingCreatedEventArgument(Guid findingGuid, FindingDto findingDto = null)
            : base(findingGuid, findingDto)
        {
        }
    }

    public class FindingDeletedEventArgument : FindingEventArgument
    {
        public FindingDeletedEventArgument(Guid findingGuid, FindingDto findingDto = null)
            : base(findingGuid, findingDto)
        {
        }
    }

    /// <summary>
    /// Published when a finding was created.
    /// </summary>
    public class FindingCreatedEvent : OwsCompositePresentationEvent<FindingCreatedEventArgument>
    {
    }

    /// <summary>
    /// Published when a finding was deleted.
    /// </summary>
    public class FindingDeletedEvent : OwsCompositePresentationEvent<FindingDeletedEventArgument>
    {
    }
}
