/*
 * Abstract base for the metadata every media kind shares: identity, name, descriptor name,
 * anatomic regions, owning patient and a timestamp. The constructor sets these values once, and
 * they are read-only afterwards.
 */
using System;
using System.Collections.Generic;

namespace Evvovik.Api.Planning.V4.MediaModelTypes
{
    public abstract class MediaInfo
    {
        protected internal MediaInfo(Guid guid, string name, DateTime acquisitionOrImportTimeStamp,
            string descriptorLogicalName, IEnumerable<string> anatomicRegions, Guid patientGuid)
        {
            Guid = guid;
            Name = name;
            AcquisitionOrImportTimeStamp = acquisitionOrImportTimeStamp;
            DescriptorLogicalName = descriptorLogicalName;
            // The sequence is stored by reference, not copied, so later changes to the caller's
            // collection show through.
            AnatomicRegions = anatomicRegions;
            PatientGuid = patientGuid;
        }

        public Guid Guid { get; private set; }

        public string Name { get; private set; }

        public string DescriptorLogicalName { get; private set; }

        public IEnumerable<string> AnatomicRegions { get; private set; }

        public Guid PatientGuid { get; private set; }

        public DateTime AcquisitionOrImportTimeStamp { get; private set; }
    }
}
