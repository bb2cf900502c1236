using System;
using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.CadCam;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Presentation.Model.Contracts.IDataTypes;
using VelnoLin.Presentation.Model.Contracts.MediaFrame;
using VelnoLin.Presentation.Model.MediaFrame.Base;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;

namespace VelnoLin.Presentation.Model.MediaFrame
{
    /// <summary>
    /// The view model of a frame that renders a volume in 3D, with the CAD/CAM meshes of its case.
    /// The meshes are handed to the renderer through an <see cref="IMeshModelAdapter"/>, made on
    /// first use and kept up to date with the model's mesh annotations.
    /// </summary>
    public class MediaFrameVol3DViewModel : MediaFrameVolProjectionViewModelBase, IMediaFrameVol3DViewModel
    {
        private static readonly IReadOnlyList<IMeshAnnotationModel> NoMeshes = new IMeshAnnotationModel[0];

        private readonly Func<IMeshModelAdapter> _meshModelAdapterFactory;
        private IMeshModelAdapter _meshModelAdapter;

        public MediaFrameVol3DViewModel(Func<IVolumeModelAdapter> volumeModelAdapterFactory, Func<IMeshModelAdapter> meshModelAdapterFactory,
            ILoggerService loggerService, INotifyPropertyChangedTalkThroughListener notifyPropertyChangedTalkThroughListener,
            INotifyPropertyChangedListener mediaRootPropertyChangedListener)
            : base(volumeModelAdapterFactory, loggerService, notifyPropertyChangedTalkThroughListener, mediaRootPropertyChangedListener)
        {
            _meshModelAdapterFactory = meshModelAdapterFactory ?? throw new ArgumentNullException(nameof(meshModelAdapterFactory));
        }

        /// <summary>The 3D frame shown; null when the model is no 3D frame.</summary>
        public new IMediaFrameVol3DModel Model
        {
            get { return base.Model as IMediaFrameVol3DModel; }
            set { base.Model = value; }
        }

        /// <summary>The CAD/CAM case (all its meshes) shown on the volume; none while there is none.</summary>
        public IMeshesCaseAnnotationModel CadCamMeshesCase => Model?.CadCamMeshesCase;

        /// <summary>The CAD/CAM meshes shown on the volume.</summary>
        public IReadOnlyList<IMeshAnnotationModel> CadCamMeshList => Model?.CadCamMeshList ?? NoMeshes;

        /// <summary>The adapter that hands the shown meshes to the renderer (made on first use).</summary>
        public IMeshModelAdapter MeshModelAdapter
        {
            get
            {
                if (_meshModelAdapter == null)
                {
                    _meshModelAdapter = _meshModelAdapterFactory();
                    if (_meshModelAdapter != null)
                        _meshModelAdapter.Meshes = CadCamMeshList;
                }

                return _meshModelAdapter;
            }
        }

        protected override void OnModelChangedAttachListener(INotifyPropertyChangedTalkThroughListenerAttachOnly listener)
        {
            base.OnModelChangedAttachListener(listener);
            listener.Attach(base.Model, model => model.Annotations, OnMeshesChanged);
            OnMeshesChanged();
        }

        private void OnMeshesChanged()
        {
            if (_meshModelAdapter != null)
                _meshModelAdapter.Meshes = CadCamMeshList;

            RaisePropertyChanged(nameof(CadCamMeshesCase));
            RaisePropertyChanged(nameof(CadCamMeshList));
        }
    }
}
