using System;
using System.Runtime.CompilerServices;
using VelnoLin.Business.Model.Contracts.Configuration;

namespace Evvovik.Business.MediaCompare
{
    /// <summary>
    /// Represents the media compare config file
    /// </summary>
    [Serializable]
    public class MediaCompareConfiguration : IVersionableConfiguration
    {
        /// <summary>
        /// Gets the value of the file type identifier
        /// </summary>
        /// <value>
        /// The type of the configuration.
        /// </value>
        public string TypeIdentifier
        {
            // Uses nameof so the identifier follows the class name; renaming the class changes the
            // stored type identifier and can stop existing configuration files from matching.
            get { return nameof(MediaCompareConfiguration); }
        }

        /// <summary>
        /// Gets or sets the count of selected media of type non volume
        /// </summary>
        /// <value>
        /// The count of selected media of type non volume.
        /// </value>
        public int MaxNonVolumeItemsCount { get; set; }

        /// <summary>
        /// Gets or sets the count of selected media of type volume
        /// </summary>
        /// <value>
        /// The count of selected media of type volume.
        /// </value>
        public int MaxVolumeItemsCount { get; set; }
    }
}
