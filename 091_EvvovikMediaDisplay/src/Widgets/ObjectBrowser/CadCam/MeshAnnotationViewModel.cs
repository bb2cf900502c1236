/*
 * Presents one CAD/CAM mesh in the object browser as a bindable entry, with most properties read
 * from and written straight to the wrapped mesh model. The model's change events are translated
 * into this class's own property names. Colour changes take two steps: PickedColor holds a staged
 * colour locally, and only ConfirmColorCommand writes it to the mesh. The constructor also renames
 * the mesh from its type and from a number taken from its existing name. Selecting the entry also
 * focuses the mesh and runs the callback passed in.
 */
using System;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Media;
using VelnoLin.Business.MediaManagement.Contracts.CadCam;
using VelnoLin.Presentation.Common;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Tools.Extensions;
using StringExtensions = VelnoLin.Tools.Extensions.StringExtensions;

namespace Evvovik.MediaDisplay.Widgets.ObjectBrowser.CadCam
{
    public class MeshAnnotationViewModel : ViewModelBase
    {
        #region Private Variables

        private readonly IMeshAnnotationModel _cadCamMesh;
        private readonly Action _meshSelected;
        private readonly Brush _typeIcon;
        private Color _pickedColor;
        /// <summary>
        /// These localized mesh type names are loaded once by the static constructor and shared by
        /// all instances.
        /// </summary>
        private static readonly string _unspecifiedText;
        private static readonly string _lowerJawText;
        private static readonly string _upperJawText;
        private static readonly string _buccalText;
        private static readonly string _otherText;

        #endregion

        #region Ctor

        /// <summary>
        /// initializes static members of the <see cref="MeshAnnotationViewModel"/> class.
        /// </summary>
        static MeshAnnotationViewModel()
        {
            _unspecifiedText = Sidexis.Common.Resources.Properties.Resources.MeshDescriptor_Unspecified_Text;
            _lowerJawText = Sidexis.Common.Resources.Properties.Resources.MeshDescriptor_LowerJaw_Text;
            _upperJawText = Sidexis.Common.Resources.Properties.Resources.MeshDescriptor_UpperJaw_Text;
            _buccalText = Sidexis.Common.Resources.Properties.Resources.MeshDescriptor_Buccal_Text;
            _otherText = Sidexis.Common.Resources.Properties.Resources.MeshDescriptor_Other_Text;
        }

        /// <summary>
        /// meshSelected runs each time the entry is selected (the object browser deselects the other
        /// meshes with it).
        /// </summary>
        public MeshAnnotationViewModel(IMeshAnnotationModel cadCamMesh, Action meshSelected)
        {
            _cadCamMesh = cadCamMesh;
            _meshSelected = meshSelected;

            // Confirming turns off the mesh texture and writes the staged colour to the mesh
            // through the Color setter.
            ConfirmColorCommand = new OwsUICommand(o => OnPickedColorChanged());
            BringIntoFocusCommand = new OwsUICommand(OnBringIntoFocus);
            // Reset only stages the default colour in PickedColor; the mesh keeps its colour until
            // the user confirms.
            ResetColorCommand = new OwsUICommand(o => OnResetColor());

            _typeIcon = Application.Current?.TryFindResource("UIControls_IconCadCam") as Brush;
            // The picker starts from the mesh's current colour.
            _pickedColor = _cadCamMesh.MeshColor;

            // This runs before the subscription below, so the rename done here is not relayed by
            // OnMeshAnnotationChanged.
            GenerateAnnotationNameFromDescriptor();
            _cadCamMesh.PropertyChanged += OnMeshAnnotationChanged;
        }

        #endregion

        private void OnBringIntoFocus(object actionParameter)
        {
            // Goes through the IsSelected setter, so focusing the entry also selects and focuses
            // the mesh and runs the selection callback.
            IsSelected = true;
        }

        private void OnPickedColorChanged()
        {
            _cadCamMesh.UseTexture = false;
            Color = PickedColor;
        }

        private void OnResetColor()
        {
            var color = _cadCamMesh.DefaultMeshColor;

            // All four channels, including alpha, are copied from the default colour.
            PickedColor = Color.FromArgb(color.A, color.R, color.G, color.B);
        }

        private void GenerateAnnotationNameFromDescriptor()
        {
            // Generate the Annotation Name from the Annotation Descriptor
            string text;

            // 1. Extract the number from OrginalName if we already have number append it otherwise set 0
            var num = Regex.Match(_cadCamMesh.Name, "\\d+").Value;
            // Takes the first run of digits anywhere in the name; for "Scan 12 v3" that is 12. A
            // name with no digits gives 0, and a digit run too large for int makes int.Parse throw
            // an OverflowException.
            var number = StringExtensions.IsNotNullOrEmpty(num) ? int.Parse(num) : 0;

            // 2. Assemble the new name with Mesh Type + Number
            switch (_cadCamMesh.ModelType)
            {
                case CadCamMeshDescriptor.Unspecified:
                    text = _unspecifiedText;
                    break;

                case CadCamMeshDescriptor.UpperJaw:
                    text = _upperJawText;
                    break;

                case CadCamMeshDescriptor.LowerJaw:
                    text = _lowerJawText;
                    break;

                case CadCamMeshDescriptor.Buccal:
                    text = _buccalText;
                    break;

                case CadCamMeshDescriptor.Other:
                    text = _otherText;
                    break;

                default:
                    // Any descriptor value other than these five throws, so the constructor fails.
                    throw new ArgumentOutOfRangeException();
            }

            // 3. Append Number
            if (number > 0)
                text += number;

            // 4. Set the Name property
            _cadCamMesh.Name = text;
        }

        private void OnMeshAnnotationChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            // Maps model property names to this class's names; both Color and MeshColor refresh
            // Color, and any other name is ignored.
            switch (propertyChangedEventArgs.PropertyName)
            {
                case "CurrentValue":
                    RaisePropertyChanged(nameof(CurrentValue));
                    break;
                case "Color":
                    RaisePropertyChanged(nameof(Color));
                    break;
                case "Name":
                    RaisePropertyChanged(nameof(Name));
                    break;
                case "MeshColor":
                    RaisePropertyChanged(nameof(Color));
                    break;
                case "IsVisible":
                    RaisePropertyChanged(nameof(IsVisible));
                    break;
                case "IsSelected":
                    RaisePropertyChanged(nameof(IsSelected));
                    // DetailsViewVisibility is derived from IsSelected, so it is raised along with
                    // it.
                    RaisePropertyChanged(() => DetailsViewVisibility);
                    break;
            }
        }

        #region Properties
        public bool IsVisible
        {
            get
            {
                return _cadCamMesh.IsVisible;
            }
            set
            {
                _cadCamMesh.IsVisible = value;
            }
        }
        public Brush TypeIcon => _typeIcon;

        public string CurrentValue { get; }

        public string Name
        {
            get
            {
                return _cadCamMesh.Name;
            }
            set
            {
                _cadCamMesh.Name = value;
                RaisePropertyChanged(nameof(Name));
            }
        }

        public Color Color
        {
            get
            {
                return _cadCamMesh.MeshColor;
            }
            set
            {
                _cadCamMesh.MeshColor = value;
                RaisePropertyChanged(nameof(Color));
            }
        }

        /// <summary>
        /// Held only in this view model until ConfirmColorCommand copies it into the mesh.
        /// </summary>
        public Color PickedColor
        {
            get
            {
                return _pickedColor;
            }
            set
            {
                _pickedColor = value;
                RaisePropertyChanged(nameof(PickedColor));
            }
        }

        public IOwsUICommand ConfirmColorCommand { get; }

        public IOwsUICommand BringIntoFocusCommand { get; }

        public IOwsUICommand ResetColorCommand { get; }

        public bool HasDetailsContent => true;

        /// <summary>
        /// Collapsed rather than hidden, so the details area takes no space while the entry is not
        /// selected.
        /// </summary>
        public Visibility DetailsViewVisibility => IsSelected ? Visibility.Visible : Visibility.Collapsed;

        public bool IsSelected
        {
            get => _cadCamMesh.IsSelected;
            set
            {
                _cadCamMesh.IsSelected = value;
                // Selection and focus are written together, so deselecting also clears focus.
                _cadCamMesh.IsFocused = value;

                // The callback runs only on selection, not on deselection; in the browser it
                // deselects the other meshes.
                if (value)
                    _meshSelected();

                RaisePropertyChanged(nameof(IsSelected));
                RaisePropertyChanged(() => DetailsViewVisibility);
            }
        }
        #endregion
    }
}
