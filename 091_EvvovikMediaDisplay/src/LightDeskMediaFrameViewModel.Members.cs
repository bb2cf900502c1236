namespace Evvovik.MediaDisplay
{
    public partial class LightDeskMediaFrameViewModel
    {
        private bool _isInGhostMode;

        /// <summary>True while the frame is dragged over a placeholder that previews it.</summary>
        public bool IsInGhostMode
        {
            get => _isInGhostMode;
            set => CompareSetRaiseProperty(ref _isInGhostMode, value);
        }
    }
}
