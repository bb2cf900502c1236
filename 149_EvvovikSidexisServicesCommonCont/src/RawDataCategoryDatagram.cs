/*
 * One category of raw data, identified by Guid, with an enabled flag and a period counted in whole
 * days.
 */
using System;
using System.Runtime.Serialization;

namespace Evvovik.Sidexis.Services.Common.Contracts
{
	[DataContract]
	public class RawDataCategoryDatagram
	{
		[DataMember]
		public Guid Guid { get; set; }

		[DataMember]
		public string Title { get; set; }

		[DataMember]
		public bool IsEnabled { get; set; }

		[DataMember]
		public int EffectivePeriodInDays { get; set; }
	}
}
