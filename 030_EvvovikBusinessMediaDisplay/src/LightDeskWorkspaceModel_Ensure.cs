/*
 * Turns media summaries into models and places their frames, tree nodes and layout constraints
 * into the light desk workspace. LoadModels filters the summaries, checks that they can be added
 * and that memory suffices, and resolves each model by guid. PerformAdd wraps the viewset-based
 * PerformAddFrames between the external PreAdd and PostAdd hooks and an acquisition check. The
 * tree-based overloads add nodes to RepresentationTree first, add the frames, then prune nodes
 * whose frames were rejected and sync LayoutConstraints from the remaining nodes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions;
using Evvovik.Sidexis.Business.Common.Contracts.MediaDisplay;
using Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace;

namespace Evvovik.Business.MediaDisplay
{
	/// <summary>
	///     The light desk data allows to display data with various imaging
	///     modalities, annotate, compare, measure and so on.
	/// </summary>
	public partial class LightDeskWorkspaceModel
	{
		private IDictionary<int, IMediaBaseModel> LoadModels(IDictionary<int, IMediaSummaryContainer> media)
		{
			// Drops entries whose summary or Info is null, whose guid is empty, or which are
			// viewset containers. The integer keys are kept, so later lookups by leaf key still
			// line up.
			var notViewSetMedia = media
				.Where(summary => summary.Value?.Info != null
					&& Guid.Empty != summary.Value.Info.Guid
					&& !(summary.Value is IViewsetContainer))
				.ToDictionary(summary => summary.Key, summary => summary.Value);
			// Both checks run before any model is loaded, so a failure leaves the workspace
			// untouched.
			if (!CanAdd(notViewSetMedia.Values))
			{
				throw new OwsInvalidDataException($@"The provided data cannot be added to the workspace ({LogicalTypeName}): {string.Join(", ", notViewSetMedia)}");
			}
			if (!IsEnoughMemoryAvailableToOpenMedia(notViewSetMedia.Values))
			{
				throw new OwsInsufficientMemoryException($@"Not enough memory available to add media to the workspace ({LogicalTypeName}): {string.Join(", ", notViewSetMedia)}");
			}
			// Each kept key maps to the model the media manager returns for that summary's guid.
			return notViewSetMedia.ToDictionary(summary => summary.Key, summary => MediaManager.GetMediaModel<IMediaBaseModel>(summary.Value.Info.Guid));
		}
		private IEnumerable<LayoutConstraint> PerformAdd(ExpandedViewset expandedViewset, IDictionary<int, TreeNode<LightDeskMediaData>> leaves, IDictionary<int, IMediaBaseModel> models, IDictionary<int, Rect> positioningData)
		{
			IMediaWorkspaceInstanceExternalDependency externalDependency = InstanceExternalDependency;
			// PreAdd sees every model, while PostAdd at the end receives only the frames that were
			// actually added (Item1).
			externalDependency?.PreAdd(models.Values);
			var processed = PerformAddFrames(expandedViewset, leaves, models, positioningData);
			MediaCheck.CheckAcquisitionWasInterrupted(models.Values.ToList());
			externalDependency?.PostAdd(processed.Item1);
			return processed.Item2;
		}
		private IList<IMediaFrameModel> PerformAddFrames(IEnumerable<TreeNode<LightDeskMediaData>> treeNodes, ICollection<IMediaFrameModel> framesToAdd
			, IEnumerable<ExpandedViewset> viewsetContents, Point anchor, bool centeredAnchor, bool setProperties, bool enforceLayout)
		{
			foreach (var treeNode in treeNodes)
			{
				// Nodes go into the tree before DoAdd runs, and the removal step below takes out
				// those whose frame was not accepted.
				RepresentationTree.Add(treeNode);
			}
			var addedFrames = DoAdd(framesToAdd
				, viewsetContents.Aggregate(new List<IPlaceholderModel>(), (placeholders, viewsetContent) =>
				{
					placeholders.AddRange(viewsetContent.Placeholders.Values);
					return placeholders;
				})
				, anchor, centeredAnchor, setProperties, enforceLayout);
			// Only nodes whose frame was offered in framesToAdd but missing from addedFrames are
			// pruned.
			RemoveTreeNodes(new List<TreeNode<LightDeskMediaData>> { RepresentationTree }
				, treeNode => framesToAdd.Where(frame => !addedFrames.Contains(frame))
					.Contains(treeNode.Data?.Frame));
			RemoveOrphanedConstraints();
			// Re-registers the constraint of every remaining node, skipping ones already in
			// LayoutConstraints so none are listed twice.
			RepresentationTree.Traverse<object, object>((treeNode, input, output) =>
			{
				var constraint = treeNode.Data?.Constraint;
				if (constraint != null && !LayoutConstraints.Contains(constraint))
				{
					LayoutConstraints.Add(constraint);
				}
			}, null, null);
			PerformRequestLayout(false);
			return addedFrames;
		}
		private IList<IMediaFrameModel> PerformAddFrames(ICollection<TreeNode<LightDeskMediaData>> treeNodes, ICollection<IMediaFrameModel> predefinedFrames
			, Point anchor, bool centeredAnchor, bool setProperties, bool enforceLayout)
		{
			IList<ExpandedViewset> viewsetContents = null;
			// With no predefined frames, CreateFrames builds them and outputs the viewsets;
			// otherwise viewsetContents stays null and an empty list is passed on.
			var frames = predefinedFrames ?? CreateFrames(treeNodes, out viewsetContents);
			return PerformAddFrames(treeNodes, frames, viewsetContents ?? new List<ExpandedViewset>(), anchor
				, centeredAnchor, setProperties, enforceLayout);
		}
		private Tuple<IList<IMediaFrameModel>, IEnumerable<LayoutConstraint>> PerformAddFrames(ExpandedViewset expandedViewset, IDictionary<int, TreeNode<LightDeskMediaData>> leaves, IDictionary<int, IMediaBaseModel> models, IDictionary<int, Rect> positioningData)
		{
			var frameData = new Dictionary<int, IMediaFrameModel>();
			var constraintData = new Dictionary<int, LayoutConstraint>();
			var frames = CreateFrames(models.Values);
			// Matches frames to viewset constraints by media root guid, but keys the new
			// constraint by the frame's own guid. For example, a frame with root guid A and frame
			// guid F, plus a constraint for item A, yield a LayoutConstraint for F with that
			// bounding box.
			var constraints = frames.Join(expandedViewset.MediaConstraints
				, frame => frame.MediaRoot.Guid, constraint => constraint.Value.ItemGuid
				, (frame, constraint) => new LayoutConstraint(frame.Guid, constraint.Value.BoundingBox)).ToList();
			foreach (var leaf in leaves)
			{
				// Each leaf key must exist in models, and SingleOrDefault throws if two frames
				// share a media root guid.
				leaf.Value.Data.Model = models[leaf.Key];
				frameData.Add(leaf.Key, frames.SingleOrDefault(frame => frame.MediaRoot.Guid == leaf.Value.Data.Model.Guid));
				leaf.Value.Data.Frame = frameData[leaf.Key];
				constraintData.Add(leaf.Key, constraints.SingleOrDefault(constraint => constraint.ItemGuid == leaf.Value.Data.Frame.Guid));
				leaf.Value.Data.Constraint = constraintData[leaf.Key];
			}
			var autoRequestLayout = AutoRequestLayout;
			var visibleSize = VisibleSize;
			foreach (var frame in frameData)
			{
				// positioningData needs an entry for every leaf key, because each frame takes its
				// position and size from it.
				var bounds = positioningData[frame.Key];
				frame.Value.X = bounds.X;
				frame.Value.Y = bounds.Y;
				frame.Value.Width = bounds.Width;
				frame.Value.Height = bounds.Height;
			}
			var addedFrames = DoPublishedAdd(frameData.Values, new List<IPlaceholderModel>()
				, new Size(visibleSize.Width, visibleSize.Height)
				, default(Point), false, autoRequestLayout, true, false);
			var notAddedFrames = frameData
				.Where(frame => !addedFrames.Contains(frame.Value))
				.ToDictionary(frame => frame.Key, frame => frame.Value);
			RemoveTreeNodes(new List<TreeNode<LightDeskMediaData>> { RepresentationTree }
				, treeNode => notAddedFrames.Values
					.Contains(treeNode.Data?.Frame));
			// Dropping the constraints of rejected frames keeps the returned constraints in step
			// with the returned frames.
			foreach (var frame in notAddedFrames)
			{
				constraintData.Remove(frame.Key);
			}
			return new Tuple<IList<IMediaFrameModel>, IEnumerable<LayoutConstraint>>(addedFrames, constraintData.Values);
		}
	}
}
