/*
 * Mutable holder for a standard's Guid, name and deleted flag; the empty constructor leaves Name
 * null until it is set.
 */
using System;

namespace VelnoLin.Api.DeviceService.V3.Types;

public sealed class QualityCheckStandard
{
	public QualityCheckStandard()
	{
	}

	public QualityCheckStandard(Guid guid, string name, bool isDeleted)
	{
		Guid = guid;
		Name = name;
		IsDeleted = isDeleted;
	}

	public Guid Guid { get; set; }

	public string Name { get; set; }

	public bool IsDeleted { get; set; }
}
