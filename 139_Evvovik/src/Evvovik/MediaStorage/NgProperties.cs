namespace Evvovik.MediaStorage
{
    /// <summary>
    ///     Data container for Ng-Properties.
    /// </summary>
    public class NgProperties
    {
        /// <summary>
        /// Fields hold the raw strings as read; values from image XML have had their line breaks
        /// decoded, TIFF values are kept as stored in the data attribute.
        /// </summary>
        private string m_ngDevicePluginData;
        private string m_ngDoseValues;
        private string m_ngPostProcessing;
        private string m_ngResponsible;
        private string m_ngTypeVerbose;
        private string m_ngRequestReason;
        private string m_ngRequestID;
        private string m_ngPregnant;

        /// <summary>
        /// Gets or sets Ng-Device Plugin Data.
        /// </summary>
        public string NgDevicePluginData
        {
            get => m_ngDevicePluginData;
            set { m_ngDevicePluginData = value; }
        }

        /// <summary>
        /// Gets or sets Ng-Dose Values.
        /// </summary>
        public string NgDoseValues
        {
            get => m_ngDoseValues;
            set { m_ngDoseValues = value; }
        }

        /// <summary>
        /// Gets or sets Ng-Post-Processing.
        /// </summary>
        public string NgPostProcessing
        {
            set { m_ngPostProcessing = value; }
            get => m_ngPostProcessing;
        }

        /// <summary>
        /// Gets or sets Ng-Responsible.
        /// </summary>
        public string NgResponsible
        {
            // Filled from the Artist TIFF tag when the extension carries no NGResponsible entry.
            get => m_ngResponsible;
            set { m_ngResponsible = value; }
        }
        
        /// <summary>
        /// Gets or sets Ng-TypeVerbose
        /// </summary>
        public string NgTypeVerbose
        {
            get => m_ngTypeVerbose;
            set => m_ngTypeVerbose = value;
        }

        /// <summary>
        /// Gets or sets Ng-RequestReason
        /// </summary>
        public string NgRequestReason
        {
            get => m_ngRequestReason;
            set => m_ngRequestReason = value;
        }

        /// <summary>
        /// Gets or sets Ng-RequestID
        /// </summary>
        public string NgRequestID
        {
            get => m_ngRequestID;
            set => m_ngRequestID = value;
        }

        /// <summary>
        /// Gets or sets Ng-Pregnant
        /// </summary>
        public string NgPregnant
        {
            get => m_ngPregnant;
            set => m_ngPregnant = value;
        }
    }
}
