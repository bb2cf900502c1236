/*
 * Carries one boolean veil state as an IRequest; the value is fixed at construction and only read
 * back afterwards.
 */
using VelnoLin.Tools.Callbacks.Contracts;

namespace Evvovik.MediaDisplay
{
    internal class SetVeilStateRequest : IRequest
    {
        private readonly bool _veilState;
        public SetVeilStateRequest(bool veilState)
        {
            this._veilState = veilState;
        }

        public bool VeilState
        {
            get
            {
                return this._veilState;
            }
        }
    }
}
