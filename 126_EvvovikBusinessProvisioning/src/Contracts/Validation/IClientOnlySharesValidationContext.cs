/*
 * Inputs for client share validation: the shares to check, a timeout in milliseconds, and the
 * mandatory files involved.
 */
using System.Collections.Generic;

namespace Evvovik.Business.Provisioning.Contracts.Validation
{
    public interface IClientOnlySharesValidationContext
    {
        IEnumerable<ShareValidationInfo> InvolvedShares { get; }

        int ShareCheckTimeOutInMs { get; }
         
        IEnumerable<string> InvolvedMandatoryFiles { get; }
    }
}
