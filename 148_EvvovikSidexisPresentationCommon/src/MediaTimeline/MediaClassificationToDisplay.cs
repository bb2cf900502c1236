/*
 * Pairs a display name with the list of media classifications it stands for; both are plain
 * settable properties, with no validation or change notification.
 */
using System.Collections.Generic;
using VelnoLin.Tools.Extensions.Media;

namespace Evvovik.Sidexis.Presentation.Common.MediaTimeline
{
    public class MediaClassificationToDisplay
    {
        private string m_LocalizedName;

        public string LocalizedName
        {
            get { return m_LocalizedName; }
            set
            {
                m_LocalizedName = value;
            }
        }

        private List<MediaClassification> m_MappedMediaClassifications;

        public List<MediaClassification> MappedMediaClassifications
        {
            get { return m_MappedMediaClassifications; }
            set
            {
                m_MappedMediaClassifications = value;
            }
        }
	
        /// <summary>
        /// Returns null until LocalizedName is set, so the object appears by its name wherever its
        /// string form is shown.
        /// </summary>
        public override string ToString()
        {
            return LocalizedName;
        }
    }
}
