/*
 * Describes one configured workspace type to the media session framework. Its admission checks
 * convert the candidate media to API containers through the MediaContainerFactory and leave the
 * decision to the WorkspaceTypeConfiguration. GetInstance creates a fresh workspace by calling the
 * injected factory with that same configuration. The prototype holds no per-instance state, so one
 * prototype can hand out any number of workspaces.
 */
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Tools.Extensions.Memory;
using VelnoLin.Tools.Extensions.Mixins;
using Evvovik.Api.Common.V2.Internal.Media;
using Evvovik.Api.Common.V2.MediaWorkspace;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Evvovik.Api.Common.V2.Internal.MediaWorkspace
{
	internal class PrototypeWorkspaceModel : IMediaWorkspacePrototype
	{
		private readonly Func<WorkspaceTypeConfiguration, WrappingWorkspaceModel> _workspaceFactory;
		private readonly WorkspaceTypeConfiguration _workspaceConfiguration;
		private readonly MediaContainerFactory _mediaContainerFactory;

		public PrototypeWorkspaceModel(Func<WorkspaceTypeConfiguration, WrappingWorkspaceModel> workspaceFactory, WorkspaceTypeConfiguration workspaceConfiguration, MediaContainerFactory mediaContainerFactory)
		{
			_workspaceFactory = workspaceFactory;
			_workspaceConfiguration = workspaceConfiguration;
			_mediaContainerFactory = mediaContainerFactory;

			LogicalTypeName = workspaceConfiguration.LogicalTypeName;
			// Every prototype built by this class reports this same category name, whatever its
			// workspace type.
			LogicalCategoryName = "Evvovik.Api.Common.V2.Internal";
			MixinContainer = new MixinContainer(this);
		}

		#region IMediaWorkspacePrototype implementation

		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

		public string LogicalTypeName { get; }

		public string LogicalCategoryName { get; }

		public MixinContainer MixinContainer { get; }

		public bool CanAdd(AddFramesContext addFramesContext)
		{
			// Each frame is converted through its MediaRoot model, so the helper resolves a
			// representative container for each frame. ToList materialises the whole list before
			// the configuration sees it.
			return _workspaceConfiguration.CanAddMedia(addFramesContext.Frames.Select(mediaFrameModel => _mediaContainerFactory.ToApi(mediaFrameModel.MediaRoot)).ToList());
		}

		public bool CanAdd(IEnumerable<VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types.IMediaSummaryContainer> media)
		{
			// This overload causes one media-manager load per container, because the factory
			// fetches each container's model by its Guid.
			return _workspaceConfiguration.CanAddMedia(media.Select(mediaSummaryContainer => _mediaContainerFactory.ToApi(mediaSummaryContainer)).ToList());
		}

		public IEnumerable<MemCostToken> CalcAddMemCost(IEnumerable<VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types.IMediaSummaryContainer> media)
		{
			return new MemCostToken[] { };
		}

		public IMediaWorkspaceModelInternal GetInstance()
		{
			// Each call returns a new instance. WorkspaceFactory casts the result to
			// WrappingWorkspaceModel.
			return _workspaceFactory(_workspaceConfiguration);
		}

		#endregion
	}
}
