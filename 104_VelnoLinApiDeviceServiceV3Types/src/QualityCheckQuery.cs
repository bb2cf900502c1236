/*
 * Carries optional filter, paging and sort settings for a quality check query; nullable members
 * let any criterion stay unset.
 */
using System;

namespace VelnoLin.Api.DeviceService.V3.Types
{
	public sealed class QualityCheckQuery
	{
		public Guid? DeviceGuid { get; set; }
		public Guid? HardwareSetGuid { get; set; }
		public DateTime? StartDate { get; set; }
		public DateTime? EndDate { get; set; }
		public int? Interval { get; set; }
		public int? PageSize { get; set; }
		public int? PageOffset { get; set; }
		public SortDescription SortDescription { get; set; }
		public Guid? StandardGuid { get; set; }
		public QualityCheckType? QualityCheckType { get; set; }
		/// <summary>
		/// This is the only non-nullable setting, so it is false when left unset.
		/// </summary>
		public bool IncludeDeleted { get; set; }
	}
	public enum QualityCheckType
	{
		Acceptance = 0,
		Constancy = 1
	}
}
