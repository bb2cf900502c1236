using System.Collections.Generic;

namespace Evvovik.Sidexis.SlidaCore.Findigs
{
    /// <summary>
    /// Helpfull class to store the information about the finding
    /// </summary>
    public class FindingInfo
    {
        #region Public Properties

        /// <summary>
        /// Gets or sets the classic regions for the finding
        /// </summary>
        public IEnumerable<string> ClassicRegions { get; set; }

        /// <summary>
        /// Gets or sets the description
        /// </summary>
        public string Description { get; set; }
        #endregion
    }
}
