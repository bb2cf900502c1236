/*
 * Refreshes the light desk's viewset containers, registers four versioned metadata maps for
 * persisting the model, and sets static layout defaults. The static constructor assigns the
 * defaults first and then registers the maps in version order 1 to 4. During a refresh, each
 * container's viewset is expanded, swapped in, announced, stored on the container, and then its
 * children are re-added in their Order sequence. The remaining members are small helpers for media
 * lookup, memory-cost estimation and command handlers.
 */
namespace Evvovik.MediaDisplay.Model
{
	#region Using Directives

		using System;
		using System.Collections.Generic;
		using System.Linq;
		using System.Windows;
		using VelnoLin.Business.MediaManagement.Contracts.Interaction;
		using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
		using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions;
		using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
		using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
		using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
		using VelnoLin.Business.MediaManagement.Contracts.Viewset;
		using VelnoLin.Data.Dto;
		using VelnoLin.Tools.Extensions;
		using VelnoLin.Tools.Extensions.Memory;
		using VelnoLin.Tools.Extensions.Progress;
		using VelnoLin.Tools.TypeMapping;
		using VelnoLin.Tools.Types;
		using Evvovik.Sidexis.Business.Common.Contracts.Export;
		using Evvovik.Sidexis.Business.Common.Contracts.LightDesk;
		using Evvovik.Sidexis.Business.Common.Contracts.MediaDisplay;
		using Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace;
		using Evvovik.Sidexis.Business.Common.Contracts.Services;
		using Evvovik.Sidexis.Business.Common.Export;
		using Evvovik.Sidexis.Business.Common.MediaWorkspace;

	#endregion Using Directives

	#region Worker Class

	/// <summary>
	/// Contains implementation of media model of the lightdesk visualization.<br/>
	/// For further information see Model documentation in LightDeskWorkspaceModel.txt
	/// </summary>
	public partial class LightDeskWorkspaceModel : DynamicMediaWorkspaceBase, ILightDeskWorkspaceModel, ILightDeskWorkspacePublicModel, ISidexisMediaWorkspaceModel
	{
		/// <summary>
		/// Each container's viewset is expanded by its model Guid. When the expansion is null, a
		/// warning is logged and only that container is skipped, so the other containers still
		/// update.
		/// </summary>
		private void UpdateViewsetContainerRelatedData(IEnumerable<TreeNode<LightDeskMediaData>> viewsetContainers)
		{
			foreach (var viewsetContainer in viewsetContainers)
			{
				var expansion = TryExpandViewset(viewsetContainer.Data.Model.Guid);

				if (expansion == null)
				{
					Logger.Warn("The viewset data to be updated is invalid.");
					continue;
				}

				// The value returned by the swap is passed to UpdateOnViewsetChange, so the swap
				// must run before the change handling.
				var delelted = PerformSwapUpdate(viewsetContainer, expansion);

				UpdateOnViewsetChange(viewsetContainer, expansion, delelted);

				// Overwrites the stored viewset so that later readers of AdditionalData see the
				// newly expanded one.
				viewsetContainer.Data.AdditionalData[LightDeskWorkspaceModelSupporter.KeyAdditionalDataViewset] = expansion.Viewset;

				// ToList takes a snapshot before Clear; a lazy query would read the children after
				// they had been removed. OrderBy is stable, so children with Order 3, 1, 2 are
				// re-added as 1, 2, 3, and ties keep their previous relative order.
				var realOrder = viewsetContainer.Children.OrderBy(c => c.Data.Order).ToList();
				viewsetContainer.Clear();

				foreach (var child in realOrder)
				{
					viewsetContainer.Add(child);
				}
			}
		}

		#region MetaMapping

		/// <summary>Define map V1 for <see cref="LightDeskWorkspaceModel" />.</summary>
		private static void DefineMapV1()
		{
			// Version 1 maps only AutoRequestLayout, read through ProtectedAutoRequestLayout. Its
			// final action sets AutoRequestLayout to false on the instance. Only this version
			// passes true as the third argument.
			MetaDataMapper.DefineMap<LightDeskWorkspaceModel>(1, "Evvovik.Business.MediaDisplay.LightDeskWorkspaceModel", true)
			   .Prop(instance => instance.ProtectedAutoRequestLayout, "AutoRequestLayout")
				.Action(marshal: null, setMember: (target, instance) => instance.AutoRequestLayout = false);
		}

		/// <summary>Define map V2 for <see cref="LightDeskWorkspaceModel" />.</summary>
		private static void DefineMapV2()
		{
			// Version 2 adds the Placeholders and LayoutConstraints lists to the version 1
			// content.
			MetaDataMapper.DefineMap<LightDeskWorkspaceModel>(2, "Evvovik.Business.MediaDisplay.LightDeskWorkspaceModel", false)
			   .Prop(instance => instance.ProtectedAutoRequestLayout, "AutoRequestLayout")
				.List(instance => instance.Placeholders)
				.List(instance => instance.LayoutConstraints)
				.Action(marshal: null, setMember: (target, instance) => instance.AutoRequestLayout = false);
		}

		/// <summary>Define map V3 for <see cref="LightDeskWorkspaceModel" />.</summary>
		private static void DefineMapV3()
		{
			// Version 3 adds ViewsetInfo to the version 2 content.
			MetaDataMapper.DefineMap<LightDeskWorkspaceModel>(3, "Evvovik.Business.MediaDisplay.LightDeskWorkspaceModel", false)
			   .Prop(instance => instance.ProtectedAutoRequestLayout, "AutoRequestLayout")
				.Prop(instance => instance.ViewsetInfo)
				.List(instance => instance.Placeholders)
				.List(instance => instance.LayoutConstraints)
				.Action(marshal: null, setMember: (target, instance) => instance.AutoRequestLayout = false);
		}

		/// <summary>Define map V4 for <see cref="LightDeskWorkspaceModel" />.</summary>
		private static void DefineMapV4()
		{
			// Version 4 adds a Marshal/ProvideInstance action from
			// LightDeskWorkspaceModelSupporter, placed before the AutoRequestLayout reset that
			// every version ends with.
			MetaDataMapper.DefineMap<LightDeskWorkspaceModel>(4, "Evvovik.Business.MediaDisplay.LightDeskWorkspaceModel", false)
			   .Prop(instance => instance.ProtectedAutoRequestLayout, "AutoRequestLayout")
				.Prop(instance => instance.ViewsetInfo)
				.List(instance => instance.Placeholders)
				.List(instance => instance.LayoutConstraints)
				.Action(marshal: LightDeskWorkspaceModelSupporter.Marshal, setMember: (target, instance) => LightDeskWorkspaceModelSupporter.ProvideInstance(target, instance))
				.Action(marshal: null, setMember: (target, instance) => instance.AutoRequestLayout = false);
		}

		#endregion MetaMapping

		#region Static Constructor

		static LightDeskWorkspaceModel()
		{
			LayoutMargin = 0d;
			LayoutSpacing = 0d;
			MaximumColumnCount = 3;
			MinimumFrameWidth = 20d;
			MinimumFrameHeight = 20d;
			MaximumRowCount = 120000;
			AspectRatioTolerance = 600d;
			ZoomFactorStep = 800d;
			// The width comes from ZoomFactorStep, which is 800 at this point, so ZoomFactorStep
			// must be assigned before this line.
			DefaultFrameSize = new System.Windows.Size(ZoomFactorStep, DefaultVisibleHeight);
			MaximumFrameCount = 1;

			// Maps are registered only after the layout defaults are set.
			DefineMapV1();
			DefineMapV2();
			DefineMapV3();
			DefineMapV4();
		}

		#endregion Static Constructor

		#region Methods

		/// <summary>Notify about changes.</summary>
		private void NotifyPlaceholders()
		{
			NotifyPropertiesChanged(nameof(Placeholders));
		}

		/// <summary>
		/// Looks up the media model by the summary's Guid, so item and its MediaSummary must not be
		/// null.
		/// </summary>
		private IMediaBaseModel GetMediaBaseModel(IMediaSummaryContainer item) => MediaManager.GetMediaModel<IMediaBaseModel>(item.MediaSummary.Guid);

		/// <summary>
		/// Asks MediaFrameFactory for the memory-cost tokens of creating a frame for the given
		/// media model.
		/// </summary>
		private IEnumerable<MemCostToken> GetFrameMemCost(IMediaBaseModel item) => MediaFrameFactory.CalcMemCostCreateFrame(item);

		/// <summary>
		/// Ignores its argument, maximizes with a null frame, and always returns null.
		/// </summary>
		private object ExecuteMaximizeFrame(object data)
		{
			PerformMaximizeFrame(null);
			return null;
		}

		/// <summary>
		/// Ignores its argument, turns automatic layout requests off, and always returns false.
		/// </summary>
		private object ExecuteAutoChangeLayout(object data)
		{
			AutoRequestLayout = false;
			return false;
		}

		#endregion Methods
	}

	#endregion Worker Class
}
