/*
 * Bundles what is needed to show one expanded viewset: its id, DTO, scan model, region of
 * interest, and int-keyed maps of media and placeholders with their layout constraints. The
 * constructor checks every input, then copies the four maps, so later changes to the caller's
 * dictionaries do not reach this object, which exposes them read-only.
 */
namespace Evvovik.Business.MediaDisplay
{
	#region Using

	using System;
	using System.Collections.Generic;
	using System.Windows;

	using Evvovik.Sidexis.Business.Common.Contracts.MediaDisplay;

	using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
	using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
	using VelnoLin.Data.Dto.Viewsets;
	using Rect = System.Windows.Rect;
	using VelnoLin.Infrastructure.Core.Assertions;
	#endregion

	public class ExpandedViewset
	{
		public ExpandedViewset(Guid viewsetGuid, ViewsetDto viewsetDto, IScanModel scanModel, Rect roi, IDictionary<Int32, IMediaSummaryContainer> media, IDictionary<Int32, LayoutConstraint> mediaConstraints,
			IDictionary<Int32, IPlaceholderModel> placeholders, IDictionary<Int32, LayoutConstraint> placeholderConstraints)
		{
			Assertion.IsTrue(viewsetGuid != Guid.Empty, nameof(viewsetGuid));
			Assertion.NotNull(viewsetDto, () => viewsetDto);
			Assertion.NotNull(scanModel, () => scanModel);
			// Only the special Rect.Empty value fails here; a rectangle of zero width and height
			// at some point is not equal to it and passes.
			Assertion.IsTrue(roi != Rect.Empty, nameof(roi));
			Assertion.NotNull(media, () => media);
			Assertion.NotNull(mediaConstraints, () => mediaConstraints);
			Assertion.NotNull(placeholders, () => placeholders);
			Assertion.NotNull(placeholderConstraints, () => placeholderConstraints);

			ViewsetGuid = viewsetGuid;
			Viewset = viewsetDto;
			ScanModel = scanModel;
			Roi = roi;
			// These are shallow copies: the dictionaries are new, but the containers, constraints
			// and placeholder models inside are the caller's instances.
			Media = new Dictionary<Int32, IMediaSummaryContainer>(media);
			MediaConstraints = new Dictionary<Int32, LayoutConstraint>(mediaConstraints);
			Placeholders = new Dictionary<Int32, IPlaceholderModel>(placeholders);
			PlaceholderConstraints = new Dictionary<Int32, LayoutConstraint>(placeholderConstraints);
		}

		public Guid ViewsetGuid { get; }
		public IScanModel ScanModel { get; }
		public Rect Roi { get; }
		public ViewsetDto Viewset { get; }
		public IReadOnlyDictionary<Int32, IMediaSummaryContainer> Media { get; }
		public IReadOnlyDictionary<Int32, LayoutConstraint> MediaConstraints { get; }
		public IReadOnlyDictionary<Int32, IPlaceholderModel> Placeholders { get; }
		public IReadOnlyDictionary<Int32, LayoutConstraint> PlaceholderConstraints { get; }
	}
}
