/*
 * Builds a 3D perspective frame from a CAD/CAM case and ends an editing session by reporting
 * either cancellation or a result through a processing token. The constructor creates the frame,
 * attaches STL editor interaction and removes an orientation selector annotation if one is
 * present. Apply gathers the mesh settings from the mesh view models and takes the transformation
 * from the meshes case annotation. Cancel and Apply both run OnShutDown before signalling the
 * token.
 */
using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Business.MediaManagement.Contracts.CadCam;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Interaction;
using VelnoLin.Tools.Callbacks;
using Evvovik.CadCamEditor.ViewModels;
using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Evvovik.CadCamEditor.Models
{
    public class CadCamEditorModel
    {
        private readonly ProcessingToken<ICadCamEditorResult> _processingToken;
        private readonly IMediaFrameVol3DModel _cadCamCase3DModel;

        public CadCamEditorModel(ISidexisMediaFrameFactory sidexisMediaFrameFactory, ICadCamCaseModel cadCamCaseModel, ProcessingToken<ICadCamEditorResult> processingToken)
        {
            _processingToken = processingToken;
            // The "as" cast yields null when the factory's frame is not an IMediaFrameVol3DModel;
            // the following steps use ?. so construction still succeeds, leaving CadCamCase3DModel
            // null.
            _cadCamCase3DModel = sidexisMediaFrameFactory.CreateFrame(cadCamCaseModel, MFTypes.Perspective3D) as IMediaFrameVol3DModel;
            CadCamCase3DModel?.SetInteraction(new STLEditorInteraction());
            // Only the first matching annotation is removed.
            var orientationSelector = CadCamCase3DModel?.Annotations.FirstOrDefault(annotation => annotation is IOrientationSelector3DAnnotationModel); 
            if (orientationSelector != null)
                CadCamCase3DModel?.RemoveAnnotation(orientationSelector);
        }
        public IMediaFrameVol3DModel CadCamCase3DModel => _cadCamCase3DModel;

        public void Cancel()
        {
            OnShutDown();
            _processingToken.OnCancellation();
        }

        internal void Apply(ObservableCollection<SingleMeshViewModel> meshes, IMeshesCaseAnnotationModel meshesCase)
        {
            List<ICadCamMeshSetting> meshSettings = new List<ICadCamMeshSetting>();
            // Set to true when any mesh asks for flipped normals, e.g. meshes with false, true,
            // false give true; an empty collection gives false and an empty settings list.
            bool flipNormals = false;
            foreach (var mesh in meshes) 
            {
                if (mesh.FlipNormals)
                    flipNormals = true;
                // Each view model is stored directly as its own ICadCamMeshSetting, in collection
                // order.
                meshSettings.Add(mesh);
            }
            var result = new CadCamEditorResult
            {
                MeshSettings = meshSettings,
                MeshTransformation = meshesCase.MeshesTransformation,
                FlipNormals = flipNormals
            };
            OnShutDown();
            _processingToken.OnSuccess(result);
        }

        private void OnShutDown()
        {

        }
    }
}
