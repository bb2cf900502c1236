/*
 * Pairs a patient's identifier with one media summary, so each selected erasure candidate carries
 * the patient it belongs to.
 */
using System;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;

namespace Evvovik.QrEraseMarker
{
	internal class ErasureDataset
	{
		public Guid PatientGuid { get; private set; }
		public IMediaSummary MediaSummary { get; private set; }

		public ErasureDataset(Guid patientGuid, IMediaSummary mediaSummary)
		{
			PatientGuid = patientGuid;
			MediaSummary = mediaSummary;
		}
	}
}
