/*
 * Holds an app's exams and properties as two lists, each created empty by the constructor.
 */
using System.Collections.Generic;

namespace Evvovik.MediaStorage.ExternalLegacyMetadata
{
    public class LegacyMetadataApp
    {
        private List<LegacyMetadataExam> _exams;
        private List<LegacyMetadataProperty> _properties;

        /// <summary>
        /// Constructor
        /// Initialises member variables
        /// </summary>
        public LegacyMetadataApp()
        {
            // Both lists start empty so callers can add items without a null check; the public
            // setters below can still replace either list, including with null.
            Exams = new List<LegacyMetadataExam>();
            Properties = new List<LegacyMetadataProperty>();
        }

        /// <summary>
        /// List of exams
        /// </summary>
        public List<LegacyMetadataExam> Exams
        {
            get { return _exams; }
            set { _exams = value; }
        }

        /// <summary>
        /// List of properties
        /// </summary>
        public List<LegacyMetadataProperty> Properties
        {
            get { return _properties; }
            set { _properties = value; }
        }
    }
}
