/*
 * Request object that carries one veil on/off flag, which is fixed at construction and read
 * through VeilState.
 */
using VelnoLin.Tools.Callbacks.Contracts;

namespace Evvovik.Presentation.MediaDisplay
{
    internal class SetVeilStateRequest : IRequest
    {
        private readonly bool _veilState;

        public SetVeilStateRequest(bool veilState)
        {
            _veilState = veilState;
        }

        public bool VeilState => _veilState;
    }
}
