using System;
using System.Collections.Generic;

namespace Evvovik.Api.Common.V2.Finding
{
    /// <summary>
    /// The <see cref="IFindingGateway"/> allows to retrieve finding data.
    /// </summary>
    public interface IFindingGateway
    {
        /// <summary>
        /// Retrieves the findings for the passed media guid.
        /// </summary>
        /// <param name="mediaGuid">The guid of the media.</param>
        /// <returns>A collection of findings.</returns>
        IEnumerable<Finding> GetFindingsForMediaGuid(Guid mediaGuid);
    }
}
