/*
 * A scan summary that adds a nullable order Guid to the common media summary fields.
 */
using Evvovik.Api.Common.V2.Media;
using System;
using System.Collections.Generic;

namespace Evvovik.Api.Common.V2.Internal.Media
{
	internal class ScanMediaSummary : MediaSummary, IScanMediaSummary
	{
		internal ScanMediaSummary(Guid guid, string name, bool isInitial, DateTime acquisitionOrImportTimeStamp, string descriptorLogicalName, IEnumerable<string> anatomicRegions, Guid patientGuid, Guid? orderGuid) : base(guid, name, isInitial, acquisitionOrImportTimeStamp, descriptorLogicalName, anatomicRegions, patientGuid)
		{
			OrderGuid = orderGuid;
		}

		/// <summary>
		/// Null whenever the constructor received no order Guid; nothing here fills it in later.
		/// </summary>
		public Guid? OrderGuid { get; private set; }
	}
}
