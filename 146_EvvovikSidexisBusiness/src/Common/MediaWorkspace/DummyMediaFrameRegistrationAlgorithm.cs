/*
 * Supplies a frame registration algorithm that never registers: CanRegister reports false, so a
 * caller that checks it before starting never reaches the throwing StartRegistration.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace;

namespace Evvovik.Sidexis.Business.Common.MediaWorkspace
{
    /// <summary>
    /// Der <see cref="IMediaFrameRegistrationAlgorithm"/>-Standardmechanismus. Dieser führt keine Registrierung durch.
    /// </summary>
    public class DummyMediaFrameRegistrationAlgorithm : IMediaFrameRegistrationAlgorithm
    {
        /// <summary>
        /// Returns false without enumerating the frames, for any sequence including an empty one.
        /// </summary>
        public bool CanRegister(IEnumerable<IMediaFrameModel> framesToRegister) {
            return false;
        }

        /// <summary>
        /// Throws at once, so no task is returned and the cancellation source is never used.
        /// </summary>
        public Task<MediaFrameRegistrationResult> StartRegistration(IEnumerable<IMediaFrameModel> framesToRegister, CancellationTokenSource cancelSource) {
            throw new System.NotImplementedException();
        }
    }
}
