/*
 * Immutable summary of one media item for the public API. The internal constructor means only this
 * assembly creates instances. The raster-image and scan summaries extend it by passing the same
 * values through to this constructor.
 */
using System;
using VelnoLin.Data.Dto;
using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using Evvovik.Api.Common.V2.Media;
using VelnoLin.Business.MediaManagement.Contracts;
using IMediaSummary = Evvovik.Api.Common.V2.Media.IMediaSummary;

namespace Evvovik.Api.Common.V2.Internal.Media
{
	public class MediaSummary : IMediaSummary
	{
		internal MediaSummary(Guid guid, string name, bool isInitial, DateTime acquisitionOrImportTimeStamp, string descriptorLogicalName, IEnumerable<string> anatomicRegions, Guid patientGuid)
		{
			Guid = guid;
			Name = name;
            AcquisitionOrImportTimeStamp = acquisitionOrImportTimeStamp;
            DescriptorLogicalName = descriptorLogicalName;
			// The sequence is stored as it was passed in, so a deferred sequence is enumerated
			// again each time a caller reads AnatomicRegions.
			AnatomicRegions = anatomicRegions;
			PatientGuid = patientGuid;
			IsInitial = isInitial;
		}

		#region IMediaSummary implementation

		public Guid Guid { get; private set; }

		public string Name { get; private set; }

		public bool IsInitial { get; private set; }

		public string DescriptorLogicalName { get; private set; }

		public IEnumerable<string> AnatomicRegions { get; private set; }

		public Guid PatientGuid { get; private set; }

        public DateTime AcquisitionOrImportTimeStamp { get; private set; }

        #endregion
    }
}
