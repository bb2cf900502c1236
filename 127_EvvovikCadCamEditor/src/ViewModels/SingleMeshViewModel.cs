using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.CadCam;
using VelnoLin.Tools.Commands.Contracts;
using VelnoLin.Tools.Types;
using Color = System.Windows.Media.Color;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Commands;
using Evvovik.CadCamEditor.Properties;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace Evvovik.CadCamEditor.ViewModels
{
    /// <summary>
    /// MeshAnnotation view model.
    /// Based on IMeshAnnotationModel, <see cref="NotifyPropertyChangedBase"/> and <see cref="IColoringEnabledTriangleMeshModel"/>.
    /// </summary>
    public partial class SingleMeshViewModel : NotifyPropertyChangedBase, IMeshAnnotationModel, IColoringEnabledTriangleMeshModel
    {
        //
        // If any value has been changed, simply notify the frontend that e.g. color,
        // coloring center or radius etc. has changed
        //
        public delegate void MeshPropertySyncHandler(SingleMeshViewModel sender, MeshChangeType changeType, CadCamMeshDescriptor previousLabel);
        /// <summary>
        /// The third argument carries the previous label.
        /// </summary>
        public event MeshPropertySyncHandler MeshPropertyChanged;

        public bool IsEditorInImportMode { get; }
        public List<CadCamMeshDescriptor> AvailableModelTypes { get; }

        public double ToolBarMaxWidth => _toolBarMaxWidth;

        public SingleMeshViewModel(ObservableCollection<CadCamMeshDescriptor> availableMeshTypes)
        {
            IsEditorInImportMode = false;
            AvailableModelTypes = new List<CadCamMeshDescriptor>(availableMeshTypes);
        }

        public SingleMeshViewModel(ITriangleMeshModelGeometry geometryModel, ObservableCollection<CadCamMeshDescriptor> availableMeshTypes)
            : this(availableMeshTypes)
        {
            _geometryModel = geometryModel;
        }

        #region Private Member

        /// <summary>
        /// Never assigned here, so ToolBarMaxWidth stays 0 unless it is set elsewhere in the
        /// partial class.
        /// </summary>
        private double _toolBarMaxWidth;

        private bool _normalFlag;
        //
        // Call to syncronize its changes
        //
        private void RaisePropertyChangedEvent(CadCamMeshDescriptor oldModelType = CadCamMeshDescriptor.Unknown)
        {
            MeshPropertyChanged?.Invoke(this, Dirty(), oldModelType);
        }

        private MeshChangeType Dirty()
        {
            // When validity differs from the import flag, the change is reported as a validity
            // change. This means a label change is never reported as LABEL_CHANGE, and the
            // unlabeled numbering in the editor is not triggered by it.
            if (_isValid != AcceptForImport)
            {
                return MeshChangeType.VALIDITY_CHANGE;
            }

            return MeshChangeType.ACCEPT_FOR_IMPORT;
        }

        #endregion

        #region AIXINeedle Properties

        public bool IsMandatory
        {
            // Throws when the mesh was built with the constructor that takes no geometry, because
            // GeometryModel would then have nothing behind it.
            get { return GeometryModel.IsMandatory; }
            set
            {
                GeometryModel.IsMandatory = value;
                RaisePropertyChanged(nameof(IsMandatory));
            }
        }

        //
        // Tooth number as specified in ModelManager. 
        // Convention is as follows:
        // Mesh: the number of the tooth that mesh is associated with is written into the ObjectId
        // Jaw: -1
        // Background: 0 (should not occur here)
        //
        public int ObjectId
        {
            get { return GeometryModel.ObjectId; }
        }

        public int OtherNumber
        {
            get { return _otherNumber; }
            set
            {
                // OnSyncModelInfo(null) pushes the change to the model without changing the
                // selection state.
                _otherNumber = value; RaisePropertyChanged(nameof(OtherNumber));
                OnSyncModelInfo(null);
            }
        }
        private int _otherNumber;

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value; RaisePropertyChanged(nameof(IsSelected));
                OnSyncModelInfo(IsSelected);
            }
        }
        private bool _isSelected;

        // The color from which the gradient is rendered, in hue angles [0, 360[ degrees
        public double ColorHue
        {
            get { return _colorHue; }
            set { _colorHue = value; RaisePropertyChanged(nameof(ColorHue)); }
        }
        private double _colorHue = Defaults.MeshAnnotationColorHue;

        // The degree to which the triangle is "knubbelig" shallow (0.0) or deeply knobbly (1.0)
        // This scales [-1.0, 1.0] to [min, max]
        public double ColorFade
        {
            get
            {
                return _colorFade;
            }
            set
            {
                // Values outside [0, 1] are silently ignored rather than clamped. For example, 1.5
                // leaves the old value in place.
                if ((value != _colorFade) && (value >= 0) && (value <= 1.0))
                {
                    _colorFade = value;
                    RaisePropertyChanged(nameof(ColorFade));
                }
            }
        }
        private double _colorFade = Defaults.MeshAnnotationColorFade;

        // The center at which the rendering is done
        public Point3D ColoringCenter
        {
            get
            {
                return _coloringCenter;
            }

            set
            {
                _coloringCenter = value;
                RaisePropertyChanged(nameof(ColoringCenter));
            }
        }
        private Point3D _coloringCenter = Defaults.MeshAnnotationColoringCenter;

        // The radius around the coloring center at which the rendering is done.
        public double ColoringRadius
        {
            get
            {
                return _coloringRadius;
            }

            set
            {
                _coloringRadius = value;
                RaisePropertyChanged(nameof(ColoringRadius));
            }
        }
        private double _coloringRadius = Defaults.MeshAnnotationColoringRadius;

        // The highlighted triangles color 
        public Color HighlightTriangleColor
        {
            get
            {
                return Defaults.MeshAnnotationTriangleHighlightColor;
            }

            // The setter is empty, so the color always comes from Defaults whatever is assigned.
            set { }
        }

        public bool FlipNormals
        {
            get
            {
                return _normalFlag;
            }

            set
            {
                // The FlipNormals setter does not raise MeshPropertyChanged, so flipping never
                // triggers import validation.
                _normalFlag = value;
                RaisePropertyChanged(nameof(FlipNormals));
            }
        }

        #endregion

        #region CadCam Property

        public CadCamMeshDescriptor CadCamModelType
        {
            get
            {
                return _cadCamModelType;
            }

            set
            {
                var previousModelType = _cadCamModelType;
                _cadCamModelType = value;
                // The mesh event is raised before the WPF notification, so editor validation runs
                // before bindings refresh.
                RaisePropertyChangedEvent(previousModelType);
                RaisePropertyChanged(nameof(CadCamModelType));
            }
        }
        private CadCamMeshDescriptor _cadCamModelType;

        public bool IsValid
        {
            get
            {
                // Validity depends only on ObjectId, not on the label, so assigning a label cannot
                // make a mesh valid.
                return MeshifierConstants.ValidIdList.Contains(ObjectId);
            }
        }

        /// <summary>True if a mesh should be imported in any case, false otherwise</summary>
        /// <remarks>Added to control whether or not a mesh should be imported. This control might be
        /// relevant for certain systems (classic3, primescan)</remarks>
        public bool AcceptForImport
        {
            get { return _acceptForImport; }

            set
            {
                _acceptForImport = value;
                // The default Unknown is passed as the previous label because an import change
                // carries no label.
                RaisePropertyChangedEvent();
                RaisePropertyChanged(nameof(AcceptForImport));
            }
        }
        private bool _acceptForImport;

        /// <summary>True if a mesh was modified concerning its validity (i.e. !IsValid) and its accept for import status (acceptForImport)</summary>
        /// <remarks>Introduced to be able to distinguish between logical and physical modifications of the
        /// mesh status information. This is relevant for particular systems (classic3, primescan)</remarks>
        public bool Set
        {
            get
            {
                return _set;
            }

            set
            {
                _set = value;
                RaisePropertyChangedEvent();
                RaisePropertyChanged(nameof(Set));
            }
        }
        private bool _set;

        #endregion

        #region Commands

        public IOwsCommand SelectCommand
        {
            get { return _selectCommand; }
            private set { _selectCommand = value; }
        }

        private IOwsCommand _selectCommand;


        #endregion

        #region coloring support

        private readonly ITriangleMeshModelGeometry _geometryModel;
        /// <summary>
        /// Throws when no geometry model was supplied.
        /// </summary>
        public Vector3D Normal => _geometryModel.CenterNormal;
        public OwsMeshData Mesh => _geometryModel.MeshData;
        #endregion

        #region IColoringEnabledTriangleMeshModel
        public void ActivateColoring()
        {
            // Gives every mesh a fixed fade of 0.3 whenever coloring is activated, overwriting any
            // earlier value.
            ColorFade = 0.3;
        }
        #endregion

        #region HighlightMesh

        /// <summary>
        /// Does nothing, so the highlight calls in the editor have no visual effect unless handled
        /// elsewhere.
        /// </summary>
        public void HighlightMesh(bool hightlight)
        {
        }

        #endregion
    }
}
