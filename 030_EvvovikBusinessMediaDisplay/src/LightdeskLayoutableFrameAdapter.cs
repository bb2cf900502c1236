/*
 * Applies frame arrangement requests to a light desk workspace by installing a layout template
 * from a factory and turning on automatic layout requests. Each Try method casts the workspace
 * first and does nothing for any other type, so callers may check IsLayoutableFrameHost beforehand
 * or call anyway and get a no-op. The factories are invoked once per arrangement call.
 */
namespace Evvovik.Business.MediaDisplay
{
	#region Using

	using System;

	using Contracts;

	using VelnoLin.Business.MediaManagement.Contracts.MediaSession;

	using Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace;

	#endregion

	public class LightdeskLayoutableFrameAdapter : ILayoutableFrameAdapter
	{
		#region Fields

		/// <summary>
		/// Shared by the side-by-side and tooth-state arrangements, which therefore set the same
		/// kind of layout.
		/// </summary>
		private readonly Func<IZoneLayoutTemplate> _zoneLayoutTemplateFactory;

		/// <summary>
		/// Used only for the overlapped arrangement.
		/// </summary>
		private readonly Func<IStackLayoutTemplate> _stackLayoutTemplateFactory;
		#endregion

		#region Construction

		public LightdeskLayoutableFrameAdapter(Func<IZoneLayoutTemplate> zoneLayoutTemplateFactory, Func<IStackLayoutTemplate> stackLayoutTemplateFactory)
		{
			_zoneLayoutTemplateFactory = zoneLayoutTemplateFactory;
			_stackLayoutTemplateFactory = stackLayoutTemplateFactory;
		}
		#endregion

		#region Methods

		public bool IsLayoutableFrameHost(IMediaWorkspaceBase workspace)
		{
			return workspace is ILightDeskWorkspaceModel;
		}

		public void TryArrangeFramesSideBySide(IMediaWorkspaceBase workspace)
		{
			var lightDeskWorkspaceModel = workspace as ILightDeskWorkspaceModel;

			if (lightDeskWorkspaceModel != null)
			{
				lightDeskWorkspaceModel.SetLayout(_zoneLayoutTemplateFactory.Invoke());

				// The layout is set first; automatic layout requests are only ever switched on
				// here, never off.
				if (lightDeskWorkspaceModel.AutoRequestLayout == false)
					lightDeskWorkspaceModel.AutoRequestLayout = true;
			}
		}

		public void TryArrangeFramesByToothState(IMediaWorkspaceBase workspace)
		{
			var lightDeskWorkspaceModel = workspace as ILightDeskWorkspaceModel;

			if (lightDeskWorkspaceModel != null)
			{
				lightDeskWorkspaceModel.SetLayout(_zoneLayoutTemplateFactory.Invoke());

				if (lightDeskWorkspaceModel.AutoRequestLayout == false)
					lightDeskWorkspaceModel.AutoRequestLayout = true;
			}
		}

		public void TryArrangeFramesOverlapped(IMediaWorkspaceBase workspace)
		{
			var lightDeskWorkspaceModel = workspace as ILightDeskWorkspaceModel;

			if (lightDeskWorkspaceModel != null)
			{
				lightDeskWorkspaceModel.SetLayout(_stackLayoutTemplateFactory.Invoke());

				if (lightDeskWorkspaceModel.AutoRequestLayout == false)
					lightDeskWorkspaceModel.AutoRequestLayout = true;
			}
		}
		#endregion
	}
}
