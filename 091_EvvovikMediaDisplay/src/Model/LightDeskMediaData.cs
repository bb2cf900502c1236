/*
 * Holds one light desk item: a media model, an optional placeholder, a layout constraint, a frame
 * and a free-form dictionary of extra values. The item counts as a viewset when its model is an
 * IScanModel, and as a placeholder whenever a placeholder is set.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Tools;
using Evvovik.Sidexis.Business.Common.Contracts.MediaDisplay;
using System;
using System.Collections.Generic;

namespace Evvovik.MediaDisplay.Model
{

	public partial class LightDeskMediaData : IIdentifyable
	{
		/// <summary>
		/// Generated once per instance and read-only, so two items with equal contents still have
		/// distinct identities.
		/// </summary>
		public Guid Guid { get; } = Guid.NewGuid();

		private IMediaBaseModel model;
		public IMediaBaseModel Model
		{
			get => model;
			set => model = value;
		}

		private IPlaceholderModel placeholder;
		public IPlaceholderModel Placeholder
		{
			get => placeholder;
			set => placeholder = value;
		}

		private LayoutConstraint constraint;
		public LayoutConstraint Constraint
		{
			get => constraint;
			set => constraint = value;
		}

		private IMediaFrameModel frame;
		public IMediaFrameModel Frame
		{
			get => frame;
			set => frame = value;
		}

		private readonly IDictionary<string, object> additionalData = new Dictionary<string, object>();
		public IDictionary<string, object> AdditionalData => additionalData;

		public bool RepresentsViewset()
		{
			// A null Model yields false.
			return Model is IScanModel;
		}
		public bool RepresentsPlaceholder()
		{
			return Placeholder != null;
		}
	}
}
