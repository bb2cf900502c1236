namespace Evvovik.MediaDisplay
{
    public partial class LightDeskMediaFrameViewModel
    {
        private bool _isInGhostMode;

        /// <summary>The frame model shown by the inner view model; null while there is none.</summary>
        public VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base.IMediaFrameModel Model => InnerViewModel?.Model;

        /// <summary>True while the frame is dragged over a placeholder that previews it.</summary>
        public bool IsInGhostMode
        {
            get => _isInGhostMode;
            set => CompareSetRaiseProperty(ref _isInGhostMode, value);
        }
    }
}
