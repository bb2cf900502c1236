/*
 * Identifies a timeline item in automation status by its optional attached-data Guid.
 */
using System;

namespace Evvovik.MediaManagement.Automation.Contracts
{
    internal sealed class MediaItemDto
    {
        public Guid? Guid { get; set; }
    }
}
