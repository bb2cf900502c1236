namespace Evvovik.Business.MediaRelocation.Server
{
    public class FindHiddenDataResponseData
    {
        /// <summary>
        /// This class provides a structure to handle the display messages. Depending on the
        /// searched data it will display a certain message.
        /// </summary>
        #region Fields

        private bool _boolResult;

        #endregion

        /// <summary>
        /// All flags start false and BoolResult true, so an empty search reads as success with
        /// nothing found.
        /// </summary>
        public FindHiddenDataResponseData()
        {
            _boolResult = true;
            VolumeFound = false;
            DetailVolumeFound = false;
            FacescanFound = false;
        }

        /// <summary>
        /// This property shows or hides a 3D volume in the display messages.
        /// </summary>
        public bool VolumeFound { get; set; }

        /// <summary>
        /// This property shows or hides a detail volume in the display messages.
        /// </summary>
        public bool DetailVolumeFound { get; set; }

        /// <summary>
        /// This property shows or hides a facescan in the display messages.
        /// </summary>
        public bool FacescanFound { get; set; }

        /// <summary>
        /// Response result boolean. Logical remains [AND] the result. Value can only
        /// be set to take over "false".
        /// </summary>
        public bool BoolResult
        {
            get => _boolResult;

            // The AND only works if every step assigns its outcome here rather than replacing the
            // object.
            set
            {
                // Only a change from true to false is stored; assigning true after a false is
                // ignored and the result stays false.
                if (_boolResult && !value)
                {
                    _boolResult = false;
                }
            }
        }
    }
}
