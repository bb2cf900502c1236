/*
 * Identifies one eraser by Guid and Title; RawDataCategories has no initializer, so it stays null
 * until assigned.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Evvovik.Sidexis.Services.Common.Contracts
{
	[DataContract]
	public class EraserDatagram
	{
		[DataMember]
		public Guid Guid { get; set; }

		[DataMember]
		public string Title { get; set; }

		[DataMember]
		public List<RawDataCategoryDatagram> RawDataCategories { get; set; }
	}
}
