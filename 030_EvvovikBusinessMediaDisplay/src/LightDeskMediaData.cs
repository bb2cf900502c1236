namespace Evvovik.Business.MediaDisplay
{
	#region Using

	using System;
	using System.Collections.Generic;

	using Evvovik.Sidexis.Business.Common.Contracts.MediaDisplay;

	using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
	using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
	using VelnoLin.Tools;
	#endregion

	/// <summary>
	/// Holds one image or placeholder shown on the light desk. Model and Placeholder are separate
	/// properties, so an instance can carry either one or both.
	/// </summary>
	public class LightDeskMediaData : IIdentifyable
	{
		#region Construction

		public LightDeskMediaData()
		{
			// Created in the constructor and exposed without a setter, so callers can add entries
			// but never replace or null the dictionary.
			AdditionalData = new Dictionary<string, object>();
		}
		#endregion

		#region Methods

		/// <summary>
		/// Returns true, if this MediaData-instance represents a viewset (that means the model property is of type <see cref="IScanModel"/>).
		/// </summary>
		/// <returns>True if the data instance carries viewset data.</returns>
		public Boolean RepresentsViewset()
		{
			return Model is IScanModel;
		}

		/// <summary>
		/// Returns true, if this MediaData-instance represents a placeholder (that means the Placeholder property is set).
		/// </summary>
		/// <returns>True if the data instance carries placeholder data.</returns>
		public Boolean RepresentsPlaceholder()
		{
			return Placeholder != null;
		}
		#endregion

		#region Properties

		/// <summary>
		/// Assigned once per instance and never changed, so two instances never share an identity,
		/// even when their content is equal.
		/// </summary>
		public Guid Guid { get; } = Guid.NewGuid();

		public IMediaBaseModel Model { get; set; }

		public IPlaceholderModel Placeholder { get; set; }

		public LayoutConstraint Constraint { get; set; }

		public IMediaFrameModel Frame { get; set; }

		public IDictionary<String, Object> AdditionalData { get; }
		#endregion
	}
}
