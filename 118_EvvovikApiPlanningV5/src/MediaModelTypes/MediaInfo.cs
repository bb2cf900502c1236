using System;
using System.Collections.Generic;

namespace Evvovik.Api.Planning.V5.MediaModelTypes
{
    /// <summary>
    /// Common immutable data of every media record; the constructor is protected internal, so only
    /// subclasses or this assembly create instances.
    /// </summary>
    public abstract class MediaInfo
    {
        private readonly Guid _guid;
        private readonly string _name;
        private readonly string _descriptorLogicalName;
        /// <summary>
        /// The sequence is kept as given, not copied; a lazy enumerable is re-evaluated on each
        /// enumeration of AnatomicRegions.
        /// </summary>
        private readonly IEnumerable<string> _anatomicRegions;
        private readonly Guid _patientGuid;
        /// <summary>
        /// Holds either the acquisition time or the import time; the type does not record which of
        /// the two it is.
        /// </summary>
        private readonly DateTime _acquisitionOrImportTimeStamp;

        protected internal MediaInfo(Guid guid, string name,
                                    DateTime acquisitionOrImportTimeStamp, string descriptorLogicalName,
                                    IEnumerable<string> anatomicRegions, Guid patientGuid)
        {
            _guid = guid;
            _name = name;
            _acquisitionOrImportTimeStamp = acquisitionOrImportTimeStamp;
            _descriptorLogicalName = descriptorLogicalName;
            _anatomicRegions = anatomicRegions;
            _patientGuid = patientGuid;
        }

        /// <summary>
        /// Gets the media's unique identifier.
        /// </summary>
        /// <value>The unique identifier.</value>
        public Guid Guid { get { return _guid; } }
        /// <summary>
        /// Gets the name of the Media.
        /// </summary>
        /// <value>The media's name.</value>
        public string Name { get { return _name; } }
        /// <summary>
        /// Gets the media's descriptor logical name.
        /// </summary>
        /// <value>The descriptor.</value>
        public string DescriptorLogicalName { get { return _descriptorLogicalName; } }
        /// <summary>
        /// Gets the anatomic region of the Media.
        /// </summary>
        /// <value>The anatomic region.</value>
        public IEnumerable<string> AnatomicRegions { get { return _anatomicRegions; } }
        /// <summary>
        /// Gets the unique identifier of the patient.
        /// </summary>
        /// <value>The patient GUID.</value>
        public Guid PatientGuid { get { return _patientGuid; } }
        /// <summary>
        /// Gets the acquisition Time of the Media.
        /// </summary>
        /// <value>The acquisition time.</value>
        public DateTime AcquisitionOrImportTimeStamp { get { return _acquisitionOrImportTimeStamp; } }
    }
}
