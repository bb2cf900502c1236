using System;
using VelnoLin.Tools.Exceptions;

namespace Evvovik.Sidexis.Business.Common.Contracts.Workflow
{
    /// <summary>
    /// Inout Payload for the <see ref="HomeViewWorkflowStep"/>
    /// </summary>
    public class HomePayload
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HomePayload"/> class.
        /// </summary>
        public HomePayload(Guid orderGuid)
        {
            // An empty Guid is rejected, so every HomePayload refers to a real order id.
            if (orderGuid == Guid.Empty)
            {
                throw new OwsInvalidOperationException("The order guid must not be empty. Use an overload without HomePayload instead.");
            }
            OrderGuid = orderGuid;
        }

        /// <summary>
        /// The order Guid.
        /// </summary>
        public Guid OrderGuid { get; private set; }
    }
}
