using System;
using System.Windows.Media;
using VelnoLin.Business.MediaManagement.Contracts.CadCam;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;

namespace VelnoLin.Business.MediaManagement.Annotations
{
    /// <summary>
    /// One mesh of a CAD/CAM case in a 3D frame: how it is drawn (visibility, colour or texture,
    /// opacity, flipped normals), while its name and what it shows are those of the mesh medium.
    /// </summary>
    public class MeshAnnotationModel : AnnotationModelBase, IMeshAnnotationModel
    {
        private Color _meshColor = Colors.White;
        private bool _flipNormal;
        private bool _swapVertexOrdering;
        private double _opacity = 1.0;
        private bool _useTexture = true;
        private bool _isFocused;

        public MeshAnnotationModel(IMeshModel meshModel)
        {
            MeshModel = meshModel ?? throw new ArgumentNullException(nameof(meshModel));
        }

        public IMeshModel MeshModel { get; }

        public string Name
        {
            get { return MeshModel.Name; }
            set
            {
                if (MeshModel.Name == value)
                    return;

                MeshModel.Name = value;
                RaisePropertyChanged(nameof(Name));
                RaisePropertyChanged(nameof(Description));
            }
        }

        /// <summary>The text the mesh is listed under: its name, else what it shows.</summary>
        public string Description => string.IsNullOrEmpty(MeshModel.Name) ? MeshModel.MeshDescriptor.ToString() : MeshModel.Name;

        public bool IsVisible
        {
            get { return !IsHidden; }
            set
            {
                if (IsHidden == !value)
                    return;

                IsHidden = !value;
                RaisePropertyChanged(nameof(IsVisible));
            }
        }

        /// <summary>The colour the mesh is loaded with (white); resetting the colour returns to it.</summary>
        public Color DefaultMeshColor => Colors.White;

        public bool IsFocused
        {
            get { return _isFocused; }
            set { CompareSetRaiseProperty(ref _isFocused, value); }
        }

        public Color MeshColor
        {
            get { return _meshColor; }
            set { CompareSetRaiseProperty(ref _meshColor, value); }
        }

        public CadCamMeshDescriptor ModelType
        {
            get { return MeshModel.MeshDescriptor; }
            set
            {
                if (MeshModel.MeshDescriptor == value)
                    return;

                MeshModel.MeshDescriptor = value;
                RaisePropertyChanged(nameof(ModelType));
            }
        }

        public bool FlipNormal
        {
            get { return _flipNormal; }
            set { CompareSetRaiseProperty(ref _flipNormal, value); }
        }

        public bool SwapVertexOrdering
        {
            get { return _swapVertexOrdering; }
            set { CompareSetRaiseProperty(ref _swapVertexOrdering, value); }
        }

        public double Opacity
        {
            get { return _opacity; }
            set { CompareSetRaiseProperty(ref _opacity, value); }
        }

        public bool UseTexture
        {
            get { return _useTexture; }
            set { CompareSetRaiseProperty(ref _useTexture, value); }
        }
    }
}
