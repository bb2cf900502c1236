using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;

namespace Evvovik.Presentation.Imaging3D.Layouts
{
    internal partial class EndoLayoutViewModel
    {
        private bool _isRelayingRotationFinished;

        /// <summary>
        /// When one slice finishes a rotation gesture (its IsRotationFinished turns true), the other
        /// two slices finish theirs too, so all three commit the rotation they followed. The
        /// finishes this relay causes are not relayed again.
        /// </summary>
        private void SynchronizeEndoRotationFinishedSignals(ISidexisMediaFrameSlice axial, ISidexisMediaFrameSlice coronal, ISidexisMediaFrameSlice sagittal)
        {
            _notifyPropertyChangedListener.Attach(axial, () => axial.IsRotationFinished, () => RelayRotationFinished(axial, coronal, sagittal));
            _notifyPropertyChangedListener.Attach(coronal, () => coronal.IsRotationFinished, () => RelayRotationFinished(coronal, axial, sagittal));
            _notifyPropertyChangedListener.Attach(sagittal, () => sagittal.IsRotationFinished, () => RelayRotationFinished(sagittal, axial, coronal));
        }

        private void RelayRotationFinished(ISidexisMediaFrameSlice finished, params ISidexisMediaFrameSlice[] others)
        {
            if (!finished.IsRotationFinished || _isRelayingRotationFinished)
                return;

            _isRelayingRotationFinished = true;
            try
            {
                foreach (var slice in others)
                    slice.SliceRotationFinished();
            }
            finally
            {
                _isRelayingRotationFinished = false;
            }
        }
    }
}
