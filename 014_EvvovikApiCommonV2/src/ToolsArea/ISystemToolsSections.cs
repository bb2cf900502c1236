/*
 * Exposes the Guid key of the exposure tools section as a read-only property.
 */
using System;

namespace Evvovik.Api.Common.V2.ToolsArea
{
    public interface ISystemToolsSections
    {
        Guid ExposureToolsSectionKey
        {
            get;
        }
    }
}
