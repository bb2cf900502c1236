using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Presentation.Model.Contracts.MediaFrame;
using VelnoLin.Tools.Extensions.Media.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.MediaManagement;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;

namespace Evvovik.Sidexis.Presentation.Common.MediaWorkspace
{
    public abstract partial class DynamicMediaWorkspaceViewModelBase<TModel>
        where TModel : class, ISidexisMediaWorkspaceModel
    {
        /// <summary>
        /// Every volume frame the factory creates from now on gets a "change view" submenu, and
        /// every raster image frame a rotate-and-mirror submenu.
        /// </summary>
        protected DynamicMediaWorkspaceViewModelBase(DynamicMediaWorkspaceViewModelBaseDIArgs args)
            : base(args.BaseArgs)
        {
            changeViewContextMenuHelper = args.ChangeViewContextMenuHelper;
            manipulationManager = args.ManipulationManager;

            // Only frames created after this registration get the menus. The callback is chosen by
            // the interface type of the created frame view model.
            MediaFrameViewModelFactory.RegisterOnCreated<IMediaFrameViewModelVolProjection>(CreateChangeFrameTypeMenu);
            MediaFrameViewModelFactory.RegisterOnCreated<IMediaFrameRasterImageViewModel>(CreateRotationAndMirroringMenu);
        }

        /// <summary>
        /// Hands the rotation to the manager together with the frame's own rotate action and
        /// check; a frame that shows no raster image reaches the manager with null delegates.
        /// </summary>
        protected static void RotateFrame(IMediaFrameManipulationManager manipulationManager, IMediaFrameRasterImageViewModel frame, double degrees)
        {
            // The cast gives null when the frame is null or its model is not a raster image model.
            // The manager is still called then, with a null model and null delegates.
            var frameModel = frame?.Model as IMediaFrameRasterImageModel;
            // The rotation goes through the manager, not straight to the model; with a null
            // manager the call does nothing.
            manipulationManager?.RotateFrame(frameModel,
                frameModel != null ? new System.Action<double>(frameModel.RotateByAngle) : null,
                frameModel != null ? new System.Func<double, bool>(frameModel.CanRotateByAngle) : null,
                degrees);
        }

        protected static bool CanRotateFrame(IMediaFrameManipulationManager manipulationManager, IMediaFrameRasterImageViewModel frame, double degrees)
        {
            var frameModel = frame?.Model as IMediaFrameRasterImageModel;
            // Without a manager rotation is never possible; with one, the manager decides, even
            // for a null model.
            return manipulationManager != null && manipulationManager.CanRotateFrame(frameModel,
                frameModel != null ? new System.Func<double, bool>(frameModel.CanRotateByAngle) : null,
                degrees);
        }

        /// <summary>
        /// Same pattern as RotateFrame: null model and delegates when the frame holds no raster
        /// image model, and no call without a manager.
        /// </summary>
        private static void MirrorFrame(IMediaFrameManipulationManager manipulationManager, IMediaFrameRasterImageViewModel frame, AxisAligned2DMirroring mirroring)
        {
            var frameModel = frame?.Model as IMediaFrameRasterImageModel;
            manipulationManager?.MirrorFrame(frameModel,
                frameModel != null ? new System.Action<AxisAligned2DMirroring>(frameModel.Mirror) : null,
                frameModel != null ? new System.Func<AxisAligned2DMirroring, bool>(frameModel.CanMirror) : null,
                mirroring);
        }

        /// <summary>
        /// False without a manager; otherwise the manager decides, even for a null model.
        /// </summary>
        private static bool CanMirrorFrame(IMediaFrameManipulationManager manipulationManager, IMediaFrameRasterImageViewModel frame, AxisAligned2DMirroring mirroring)
        {
            var frameModel = frame?.Model as IMediaFrameRasterImageModel;
            return manipulationManager != null && manipulationManager.CanMirrorFrame(frameModel,
                frameModel != null ? new System.Func<AxisAligned2DMirroring, bool>(frameModel.CanMirror) : null,
                mirroring);
        }
    }
}
