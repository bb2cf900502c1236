/*
 * Exposes the bone value shift and mesh opacity of a 3D volume frame for binding. Reads and writes
 * go straight to the model, and each control is hidden when the volume or mesh it acts on is null.
 * Refresh adds change notifications for both values to the base refresh, so bound views read them
 * again from the model.
 */
#region Usings

using System.Windows;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Tools.Extensions.Threading.Contracts;
using VelnoLin.Tools.Types;

#endregion

namespace Evvovik.MediaDisplay.Widgets.ObjectBrowser.MediaFrames
{
    public class ObjectBrowserMediaFrameVol3DViewModel : ObjectBrowserMediaFrameViewModel
    {
        #region Construction and Initialization

        public ObjectBrowserMediaFrameVol3DViewModel(IMediaFrameVol3DModel mediaFrameModel, IMediaWorkspaceModel currentMediaWorkspace,
                                                     IUIDispatcherContext uiDispatcher) : base(mediaFrameModel, currentMediaWorkspace, uiDispatcher)
        {
            // Keeps the model typed as the 3D interface so its specific members can be reached
            // without a cast.
            _mediaFrameModel = mediaFrameModel;
        }

        #endregion

        #region Properties and Indexers

        public double BoneValueShift
        {
            get { return _mediaFrameModel.BoneValueShift; }
            // The setter only writes to the model; this class raises the change notification for
            // BoneValueShift only in Refresh.
            set { _mediaFrameModel.BoneValueShift = value; }
        }

        public RangeWithDefault<double> BoneValueShiftRange
        {
            get { return _mediaFrameModel.BoneValueShiftRange; }
        }

        public Visibility BoneValueShiftVisibility
        {
            // Collapsed rather than Hidden, so a frame without a volume gives the bone shift
            // control no layout space.
            get { return _mediaFrameModel.Volume == null ? Visibility.Collapsed : Visibility.Visible; }
        }

        public double Opacity
        {
            get { return _mediaFrameModel.MeshOpacity; }
            set { _mediaFrameModel.MeshOpacity = value; }
        }

        public RangeWithDefault<double> OpacityRange
        {
            get { return _mediaFrameModel.MeshOpacityRange; }
        }

        public Visibility OpacityVisibility
        {
            // Follows the same rule as BoneValueShiftVisibility, but tests the mesh: no mesh means
            // no opacity control.
            get { return _mediaFrameModel.Mesh == null ? Visibility.Collapsed : Visibility.Visible; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// The notifications for Opacity and BoneValueShift are raised whatever propertyName is
        /// passed in.
        /// </summary>
        protected override void Refresh(string propertyName)
        {
            base.Refresh(propertyName);

            RaisePropertyChanged(() => Opacity);
            RaisePropertyChanged(() => BoneValueShift);
        }

        #endregion

        #region Data

        private readonly IMediaFrameVol3DModel _mediaFrameModel;

        #endregion
    }
}
