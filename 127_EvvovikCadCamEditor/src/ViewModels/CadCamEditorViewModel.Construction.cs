using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.CadCam;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Presentation.Model.Contracts.MediaFrame;
using Evvovik.CadCamEditor.Models;
using Evvovik.CadCamEditor.Properties;

namespace Evvovik.CadCamEditor.ViewModels
{
    public partial class CadCamEditorViewModel
    {
        /// <summary>
        /// Shows the meshes of the editor model's 3D frame, one view model each (all accepted for
        /// import at first), makes the frame's view model and checks whether the case can be
        /// accepted as it is.
        /// </summary>
        public CadCamEditorViewModel(CadCamEditorModel model, IMediaFrameViewModelFactory mediaFrameViewModelFactory, ICadCamCaseModel cadCamCaseModel,
            bool isEditorInImportMode)
        {
            if (model == null)
                throw new ArgumentNullException(nameof(model));

            _mediaFrameViewModelFactory = mediaFrameViewModelFactory ?? throw new ArgumentNullException(nameof(mediaFrameViewModelFactory));
            IsEditorInImportMode = isEditorInImportMode;

            _editorTitle = isEditorInImportMode ? Resources.EditorTitle_Import : Resources.EditorTitle_Lightdesk;
            _warningNoAcceptedMeshes = Resources.ValidationWarning_NoAcceptedMeshes;
            _warningLabelNotSetText = Resources.ValidationWarning_LabelsNotSet;
            _warningMultipleLabelSetText = Resources.ValidationWarning_LabelDuplicates;

            var meshes = model.CadCamCase3DModel?.CadCamMeshList ?? (IReadOnlyList<IMeshAnnotationModel>)new IMeshAnnotationModel[0];
            _meshAnnotationList = new ObservableCollection<SingleMeshViewModel>(meshes.Select(mesh => new SingleMeshViewModel(mesh)));
            _meshesToImport = _meshAnnotationList.Where(mesh => mesh.AcceptForImport).ToList();

            // A reset of the rotation also takes the normals back to how the case came in.
            _originalFlipState = _meshAnnotationList.Any(mesh => mesh.FlipNormals);
            _flipNormals = _originalFlipState;

            Model = model;
            Create3DViews();
            CheckForValidCadCamCase();
        }
    }
}
