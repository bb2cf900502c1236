/*
 * Exposes the U and V rotation angles of a slice projection frame for binding. Each angle is read
 * from the model's Rotation, and a write stores SetU or SetV's result back into Rotation. Both
 * angles share one range, which exists only when the model also implements ISidexisMediaFrameSlice
 * and is otherwise null. Whether each rotation control is shown is decided once, in the
 * constructor, from CapabilityConfiguration checks on the workspace and the frame. Refresh then
 * re-raises the angles and ranges so bound views follow changes in the model.
 */
#region Usings

using System.Windows;
using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Tools.Extensions.Threading.Contracts;
using VelnoLin.Tools.Types;

#endregion

namespace Evvovik.MediaDisplay.Widgets.ObjectBrowser.MediaFrames
{
    public class ObjectBrowserMediaFrameVolSliceProjectionViewModel : ObjectBrowserMediaFrameViewModel
    {
        #region Construction and Initialization

        public ObjectBrowserMediaFrameVolSliceProjectionViewModel(IMediaFrameVolSliceProjection mediaFrameModel,
                                                                  IMediaWorkspaceModel currentMediaWorkspace,
                                                                  IUIDispatcherContext uiDispatcher) : base(mediaFrameModel, currentMediaWorkspace,
                                                                                                            uiDispatcher)
        {
            _mediaFrameModel = mediaFrameModel;
            // Visibility is fixed here at construction. The private setters raise no notification,
            // so a later change in what the frame can do is not shown.
            RotationUVisibility = CapabilityConfiguration.CanRotateByU(currentMediaWorkspace, mediaFrameModel)
                ? Visibility.Visible
                : Visibility.Collapsed;
            RotationVVisibility = CapabilityConfiguration.CanRotateByV(currentMediaWorkspace, mediaFrameModel)
                ? Visibility.Visible
                : Visibility.Collapsed;
        }

        #endregion

        #region Properties and Indexers

        public double RotationAngleU
        {
            get { return _mediaFrameModel.Rotation.U; }
            // SetU's result is assigned back to Rotation, so the change reaches the model through
            // its Rotation setter.
            set { _mediaFrameModel.Rotation = _mediaFrameModel.Rotation.SetU(value); }
        }

        public RangeWithDefault<double> RotationAngleURange
        {
            // Returns null when the model is not an ISidexisMediaFrameSlice. The V range below
            // gives the same object.
            get { return (_mediaFrameModel as ISidexisMediaFrameSlice)?.RotationAngleRange; }
        }

        public Visibility RotationUVisibility
        {
            get { return _rotationUVisibility; }

            // This is set only from the constructor.
            private set
            {
                _rotationUVisibility = value;
            }
        }

        public double RotationAngleV
        {
            get { return _mediaFrameModel.Rotation.V; }
            set { _mediaFrameModel.Rotation = _mediaFrameModel.Rotation.SetV(value); }
        }

        public RangeWithDefault<double> RotationAngleVRange
        {
            get { return (_mediaFrameModel as ISidexisMediaFrameSlice)?.RotationAngleRange; }
        }

        public Visibility RotationVVisibility
        {
            get { return _rotationVVisibility; }

            private set
            {
                _rotationVVisibility = value;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// The angles and ranges are raised on every refresh, whatever property changed; the two
        /// visibilities are not.
        /// </summary>
        protected override void Refresh(string propertyName)
        {
            base.Refresh(propertyName);
            RaisePropertyChanged(() => RotationAngleU);
            RaisePropertyChanged(() => RotationAngleURange);
            RaisePropertyChanged(() => RotationAngleV);
            RaisePropertyChanged(() => RotationAngleVRange);
        }

        #endregion

        #region Data

        private readonly IMediaFrameVolSliceProjection _mediaFrameModel;
        private Visibility _rotationUVisibility;
        private Visibility _rotationVVisibility;

        #endregion
    }
}
