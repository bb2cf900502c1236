/*
 * Flattens one quality check, its standard, and its device and hardware set details into a single
 * object. The only constructor takes every value by position and copies each into a public
 * settable property. Callers must keep the declared argument order: several neighbouring
 * parameters share a type (three plain Guids, several strings), so a swap still compiles.
 */
using System;
using System.Collections.Generic;

namespace VelnoLin.Api.DeviceService.V3.Types;

public sealed class QualityCheckSummary
{
	public QualityCheckSummary(Guid guid, DateTime creationDate, string description, IEnumerable<Guid> mediaGuids, bool isDeleted, int? interval, QualityCheckStandard standard, Guid? acceptanceTestGuid, Guid deviceGuid, Guid hardwareSetGuid, string hardwareSetName, string deviceLocation, string deviceName, string? comment, int? hardwareSetType)
	{
		Guid = guid;
		CreationDate = creationDate;
		Description = description;
		MediaGuids = mediaGuids;
		IsDeleted = isDeleted;
		Interval = interval;
		Standard = standard;
		AcceptanceTestGuid = acceptanceTestGuid;
		DeviceGuid = deviceGuid;
		HardwareSetGuid = hardwareSetGuid;
		HardwareSetName = hardwareSetName;
		DeviceLocation = deviceLocation;
		DeviceName = deviceName;
		Comment = comment;
		HardwareSetType = hardwareSetType;
	}

	public Guid Guid { get; set; }

	public DateTime CreationDate { get; set; }

	public string Description { get; set; }

	/// <summary>
	/// Keeps the very enumerable passed in, so a lazy sequence runs again on each enumeration.
	/// </summary>
	public IEnumerable<Guid> MediaGuids { get; set; }

	public bool IsDeleted { get; set; }

	public int? Interval { get; set; }

	public QualityCheckStandard Standard { get; set; }

	public Guid? AcceptanceTestGuid { get; set; }

	public Guid DeviceGuid { get; set; }

	public Guid HardwareSetGuid { get; set; }

	public string HardwareSetName { get; set; }

	public string DeviceLocation { get; set; }

	public string DeviceName { get; set; }

	public string? Comment { get; set; }

	public int? HardwareSetType { get; set; }
}
