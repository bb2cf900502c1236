using System;

namespace Evvovik.Business.MediaRelocation.Server
{
    public class EmendResponseData
    {
        #region Fields

        private bool _boolResult;

        #endregion

        /// <summary>
        /// Starts true so the first false reported by any step sticks; ScanWithoutVolume stays null
        /// until a scan is known.
        /// </summary>
        public EmendResponseData()
        {
            _boolResult = true;
            ScanWithoutVolume = null;
        }

        #region Parameterized Constructor

        /// <summary>
        /// Constructor for the response data with set parameter. Creates
        /// an instance of the class <see cref="EmendResponseData"/> with the
        /// parameter. 
        /// </summary>
        /// <param name="scansWithoutVolume">ID of the scan without a flat-bed volume.</param>
        /// <param name="boolResult">Response result boolean.</param>
        public EmendResponseData(Guid scansWithoutVolume, bool boolResult)
        {
            _boolResult = true;
            ScanWithoutVolume = scansWithoutVolume;
            // Goes through the setter, which can only lower the initial true, so a false argument
            // gives false and true keeps true.
            BoolResult = boolResult;
        }

        #endregion

        /// <summary>
        /// ID of the scan without a flat-bed volume.
        /// </summary>
        public Guid? ScanWithoutVolume { get; set; }

        /// <summary>
        /// Response result boolean. Logical remains [AND] the result. Value can only
        /// be set to take over "false".
        /// </summary>
        public bool BoolResult
        {
            get => _boolResult;

            set
            {
                // Once false it never returns to true: setting true, false, true leaves false,
                // giving a running AND of every result.
                if (_boolResult && !value)
                {
                    _boolResult = false;
                }
            }
        }
    }
}
