/*
 * Declares a check on a set of frames and an asynchronous registration that returns a Task of
 * MediaFrameRegistrationResult; it takes the CancellationTokenSource itself, not a token.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace
{
    public interface IMediaFrameRegistrationAlgorithm
    {
        bool CanRegister(IEnumerable<IMediaFrameModel> framesToRegister);

        Task<MediaFrameRegistrationResult> StartRegistration(IEnumerable<IMediaFrameModel> framesToRegister, CancellationTokenSource cancelSource);
    }
}
