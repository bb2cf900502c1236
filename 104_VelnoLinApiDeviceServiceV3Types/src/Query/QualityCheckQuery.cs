/*
 * Holds quality-check query criteria; nullable members stay null until set, so an absent criterion
 * differs from zero or default.
 */
using System;

namespace VelnoLin.Api.DeviceService.V3.Types.Query;

public sealed class QualityCheckQuery
{
	public Guid? DeviceGuid{ get; set; }


	public Guid? HardwareSetGuid{ get; set; }


	public DateTime? StartDate{ get; set; }


	public DateTime? EndDate{ get; set; }


	public int? Interval{ get; set; }


	public int? PageSize{ get; set; }


	public int? PageOffset{ get; set; }


	public SortDescription SortDescription{ get; set; }


	public Guid? StandardGuid{ get; set; }


	public QualityCheckType? QualityCheckType{ get; set; }


	/// <summary>
	/// Plain bool, so it is false unless set.
	/// </summary>
	public bool IncludeDeleted{ get; set; }

}
