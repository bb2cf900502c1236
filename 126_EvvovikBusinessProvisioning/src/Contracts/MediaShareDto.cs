/*
 * Serializable share description holding a UNC path, a local path and the share name as plain
 * strings.
 */
using VelnoLin.Business.Provisioning.Contracts;
using System;


namespace Evvovik.Business.Provisioning.Contracts
{
	[Serializable]
	public class MediaShareDto
	{
		public string UncPath { get; set; }

		public string LocalPath { get; set; }

		public string ShareName { get; set; }
	}
}
