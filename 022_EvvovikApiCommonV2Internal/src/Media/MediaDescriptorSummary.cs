/*
 * Holds only a media descriptor's logical name, taken either from a stored DTO or from a business
 * model, so both sources give the same summary shape.
 */
using VelnoLin.Data.Dto;
using Evvovik.Api.Common.V2.Media;

namespace Evvovik.Api.Common.V2.Internal.Media
{
	internal class MediaDescriptorSummary : IMediaDescriptorSummary
	{
		internal MediaDescriptorSummary(MediaBaseDescriptorDto that)
		{
			LogicalName = that.LogicalName;
		}

		internal MediaDescriptorSummary(VelnoLin.Business.Model.Contracts.MediaBaseDescriptor.IMediaBaseDescriptorModel that)
		{
			LogicalName = that.LogicalName;
		}

		/// <inheritdoc/>
		public string LogicalName { get; private set; }
	}
}
