/*
 * Drives the CadCam editor screen. It holds the mesh view models, the current selection, the
 * normal-flip and grid state, and the subset of meshes accepted for import. ModelChanged always
 * detaches the old model first. That swaps in disabled commands and unhooks mesh handlers. It then
 * attaches the new model with working Apply, Cancel, Reset and ResetRotation commands. Changes
 * reported by the subscribed mesh go to OnMeshPropertyChanged, which updates the import list or
 * the numbering of unlabeled meshes. It then reruns CheckForValidCadCamCase, which sets
 * WarningText and IsReadyForAccept.
 */
using VelnoLin.Business;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.CadCam;
using VelnoLin.Business.MediaManagement.Contracts.MediaAspects;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Presentation.Common;
using VelnoLin.Presentation.Model.Contracts;
using VelnoLin.Presentation.Model.Contracts.MediaFrame;
using VelnoLin.Presentation.Model.Contracts.PrioritizedItems;
using VelnoLin.Presentation.Model.Interaction;
using VelnoLin.Tools.Commands;
using VelnoLin.Tools.Commands.Contracts;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions;
using Evvovik.CadCamEditor.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Evvovik.CadCamEditor.Properties;

namespace Evvovik.CadCamEditor.ViewModels
{
    /// <summary>
    /// CadCam editor view model.
    /// Based on <see cref="VelnoLin.Presentation.Common.ViewModelBase{TModel}"/>.
    /// </summary>
    public partial class CadCamEditorViewModel : ViewModelBase<CadCamEditorModel>
    {
        /// <summary>
        /// Raised only by the Reset command, with EventArgs.Empty; this class does nothing else on
        /// reset.
        /// </summary>
        public event EventHandler<EventArgs> ResetDone;

        public bool IsEditorInImportMode { get; }

        public string EditorTitle
        {
            get { return _editorTitle; }
        }

        private readonly string _editorTitle;
        private readonly string _warningNoAcceptedMeshes;
        private readonly string _warningLabelNotSetText;
        private readonly string _warningMultipleLabelSetText;
        private readonly bool _originalFlipState;

        //
        // MediaFrameVol3DModel viewmodel
        //
        private IMediaFrameViewModelFactory _mediaFrameViewModelFactory;
        /// <summary>
        /// Backing field for CadCamCase3DViewmodel, filled by Create3DViews and read by OnAccept
        /// and OnResetRotation.
        /// </summary>
        private IMediaFrameVol3DViewModel _cadCamCase3DViewmodel;

        private int _otherCounter;

        private bool _flipNormals;
        private bool _isGridVisible;
        private bool _readyForAccept;
        private string _warningText;

        //
        // Selected, Visible and Not Visible Meshes
        //
        private SingleMeshViewModel _selectedMesh;

        /// <summary>
        /// Raises PropertyChanged on every set, even when the value is unchanged.
        /// </summary>
        public bool IsGridVisible
        {
            get { return _isGridVisible; }

            set
            {
                _isGridVisible = value;
                RaisePropertyChanged(nameof(IsGridVisible));

                return;
            }
        }

        public double ToolBarMinWidth
        {
            get { return _toolBarMinWidth; }
        }
        private readonly double _toolBarMinWidth;

        public double ToolBarMaxWidth
        {
            get { return _toolBarMaxWidth; }
        }
        private readonly double _toolBarMaxWidth;

        /// <summary>
        /// All meshes shown in the editor; InitializeMeshColoring, FlipNormals, label numbering and
        /// OnAccept all iterate it.
        /// </summary>
        public ObservableCollection<SingleMeshViewModel> MeshAnnotationList
        {
            get { return _meshAnnotationList; }
        }
        private readonly ObservableCollection<SingleMeshViewModel> _meshAnnotationList;

        /// <summary>
        /// Meshes whose AcceptForImport is true, kept free of duplicates by OnMeshPropertyChanged;
        /// CheckForValidCadCamCase validates this list, not MeshAnnotationList.
        /// </summary>
        public List<SingleMeshViewModel> MeshesToImport
        {
            get { return _meshesToImport; }
        }
        private readonly List<SingleMeshViewModel> _meshesToImport;

        /// <summary>
        /// Only raises PropertyChanged when the value actually changes.
        /// </summary>
        public bool IsReadyForAccept
        {
            get
            {
                return _readyForAccept;
            }
            set
            {
                if (_readyForAccept == value)
                {
                    return;
                }

                _readyForAccept = value;
                RaisePropertyChanged(nameof(IsReadyForAccept));
            }
        }

        public string WarningText
        {
            get
            {
                return _warningText;
            }
            set
            {
                _warningText = value;
                RaisePropertyChanged(nameof(WarningText));
            }
        }

        /// <summary>
        /// Only the selected mesh has OnMeshPropertyChanged attached, so changes on other meshes do
        /// not reach the validation here.
        /// </summary>
        public SingleMeshViewModel SelectedMesh
        {
            get { return _selectedMesh; }

            set
            {
                // Check if at all ok to change the selected mesh
                if (value == _selectedMesh) return;

                // The old selection is un-highlighted and unsubscribed before the field changes,
                // so it never stays attached twice.
                if (null != _selectedMesh)
                {
                    _selectedMesh.HighlightMesh(false);
                    _selectedMesh.MeshPropertyChanged -= OnMeshPropertyChanged;
                    _selectedMesh.IsSelected = false;
                }

                _selectedMesh = value;

                // Assigning null clears the selection without subscribing anything.
                if (null != _selectedMesh)
                {
                    _selectedMesh.IsSelected = true;
                    _selectedMesh.MeshPropertyChanged += OnMeshPropertyChanged;
                    _selectedMesh.HighlightMesh(true);
                }

                RaisePropertyChanged(nameof(SelectedMesh));
            }
        }

        /// <summary>
        /// Setting a new value pushes it into every mesh in MeshAnnotationList before notifying; an
        /// equal value returns early and touches no mesh.
        /// </summary>
        public bool FlipNormals
        {
            get { return _flipNormals; }
            set
            {
                if (value == _flipNormals)
                    return;

                _flipNormals = value;

                //update all meshes with the new FlipNormals value
                foreach (var item in MeshAnnotationList)
                    item.FlipNormals = _flipNormals;

                RaisePropertyChanged(nameof(FlipNormals));
            }
        }

        //
        // The "real" CadCamCase view model and the surrounding frame (containing the interactors)
        //
        public IMediaFrameVol3DViewModel CadCamCase3DViewmodel
        {
            get { return _cadCamCase3DViewmodel; }
            // CompareSetRaiseProperty receives the property as an expression so the name comes
            // from it.
            set { CompareSetRaiseProperty(ref _cadCamCase3DViewmodel, value, () => CadCamCase3DViewmodel); }
        }

        /// <summary>
        /// The command properties have private setters; AttachModel and DetachModel replace the
        /// command objects instead of toggling them.
        /// </summary>
        public IOwsCommand Apply
        {
            get { return _applyDataCommand; }
            private set { _applyDataCommand = value; }
        }

        public IOwsCommand Cancel
        {
            get { return _cancelCommand; }
            private set { _cancelCommand = value; }
        }

        public IOwsCommand Reset
        {
            get { return _resetCommand; }
            private set { _resetCommand = value; }
        }

        public IOwsCommand ResetRotation
        {
            get { return _rotationResetDataCommand; }
            private set { _rotationResetDataCommand = value; }
        }

        private IOwsCommand _applyDataCommand;
        private IOwsCommand _cancelCommand;
        private IOwsCommand _resetCommand;
        private IOwsCommand _rotationResetDataCommand;

        /// <summary>
        /// Requires at least one mesh: indexing an empty ObservableCollection at 0 throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public void InitializeMeshColoring()
        {
            //Setup frame for all meshes
            foreach (var item in MeshAnnotationList)
            {
                item.ActivateColoring();
                item.HighlightMesh(false);
            }

            // By default, the first mesh is selected,
            // enable frame rendering for the first mesh
            SelectedMesh = MeshAnnotationList[0];
            // Highlighting again after the SelectedMesh assignment covers the case where the first
            // mesh was already selected, since the setter then returns early.
            SelectedMesh.HighlightMesh(true);
        }

        /// <summary>
        /// De-allocate everything to ensure the memory is freed up again
        /// </summary>
        public void OnShutdown()
        {
            // Removes the handler from every mesh, not just the selected one, so no mesh keeps a
            // reference back to this view model.
            MeshAnnotationList.ForEach(meshAnnotation =>
            {
                meshAnnotation.MeshPropertyChanged -= OnMeshPropertyChanged;
            });

            // De-allocate the model
            Model = null;
        }

        /// <summary>
        /// Detaching before attaching means the commands end up as the new model's, or stay
        /// disabled when newModel is null.
        /// </summary>
        protected override void ModelChanged(CadCamEditorModel oldModel, CadCamEditorModel newModel)
        {
            base.ModelChanged(oldModel, newModel);

            DetachModel(oldModel);

            AttachModel(newModel);
        }

        /// <summary>
        /// We can only accept for import if everything relevant has been set
        /// </summary>
        private void CheckForValidCadCamCase()
        {
            // An empty import list is rejected first, with the no-accepted-meshes warning.
            if (!MeshesToImport.Any())
            {
                WarningText = _warningNoAcceptedMeshes;
                IsReadyForAccept = false;
                return;
            }

            // Meshes whose ObjectId is in MeshifierConstants.ValidIdList; their count is compared
            // with the full list further down.
            var tmpListLabel = MeshesToImport.FindAll(item => item.IsValid);

            // check for labels multiple times set
            for (var i = 0; i < tmpListLabel.Count; i++)
            {
                var modelType = MeshesToImport[i].CadCamModelType;

                // meshes without a label are not checked for duplicates
                if (modelType == CadCamMeshDescriptor.NoLabel) continue;

                // Each label is compared against the later entries only, so each pair is examined
                // once; the first repeat stops the check with the multiple-label warning.
                for (var j = i + 1; j < MeshesToImport.Count; j++)
                {
                    if (MeshesToImport[j].CadCamModelType != modelType) continue;
                    WarningText = _warningMultipleLabelSetText;
                    IsReadyForAccept = false;
                    return;
                }
            }

            //next -> check that all meshes to import are valid
            if (MeshesToImport.Count > tmpListLabel.Count)
            {
                WarningText = _warningLabelNotSetText;
                IsReadyForAccept = false;
                return;
            }

            // WarningText is left as it was when the case becomes acceptable.
            IsReadyForAccept = true;
        }

        private void OnMeshPropertyChanged(SingleMeshViewModel sender, MeshChangeType changeType, CadCamMeshDescriptor previousLabel)
        {
            // VALIDITY_CHANGE updates no list here but still reaches the validation call below.
            switch (changeType)
            {
                case MeshChangeType.VALIDITY_CHANGE:
                    break;
                case MeshChangeType.LABEL_CHANGE:
                {
                    // number all meshes without a label consecutively
                    var otherNumber = 0;
                    // Example: labels [NoLabel, some label, NoLabel] give OtherNumber 1 and 2 to
                    // the first and third meshes; labeled meshes keep their earlier OtherNumber.
                    foreach (var item in MeshAnnotationList)
                    {
                        if (item.CadCamModelType != CadCamMeshDescriptor.NoLabel) continue;
                        otherNumber++;
                        item.OtherNumber = otherNumber;
                    }
                    break;
                }
                case MeshChangeType.ACCEPT_FOR_IMPORT:
                    // If the mesh is not accepted for import, remove it from the list of meshes to import
                    // otherwise add it to the list of meshes to import
                    if (sender.AcceptForImport)
                    {
                        // The Contains check keeps a mesh that reports acceptance twice from being
                        // listed twice.
                        if (!MeshesToImport.Contains(sender))
                        {
                            MeshesToImport.Add(sender);
                        }
                    }
                    else
                    {
                        MeshesToImport.Remove(sender);
                    }
                    break;
            }

            // Runs for every change type, so warning and accept state always reflect the list
            // after the update.
            CheckForValidCadCamCase();
        }

        private void Create3DViews()
        {
            // The model's 3D case is cast to IMediaFrameModel; a model of another type makes this
            // cast throw InvalidCastException.
            var mediaFrameViewModel = _mediaFrameViewModelFactory.CreateViewModel((IMediaFrameModel)Model.CadCamCase3DModel);

            // The null is cast to Func<IMediaFrameModel, Rect> so it has a type in this call.
            mediaFrameViewModel.AddInteractor(item => new InteractorZoom(new PriorityInfo(0.1337), item, (Func<IMediaFrameModel, Rect>)null));

            var mediaFrameVol3DViewModel = mediaFrameViewModel as IMediaFrameVol3DViewModel;

            // Only a frame view model implementing IMediaFrameVol3DViewModel is usable; any other
            // result aborts with OwsInvalidArgumentException before the property is set.
            if (mediaFrameVol3DViewModel == null)
                throw new OwsInvalidArgumentException("Create3DViews: MediaFrameViewModel for the CadCamCase MediaFrameVol3DModel is not of type MEdiaFrameVol3DViewModel!");

            CadCamCase3DViewmodel = mediaFrameVol3DViewModel;
        }

        private bool CanExecuteAlways(object param) => true;

        /// <summary>
        /// Attaches the model and creates the commands.
        /// </summary>
        /// <param name="model">The model to attach.</param>
        private void AttachModel(CadCamEditorModel model)
        {
            // A null model leaves the disabled commands installed by DetachModel.
            if (model == null)
                return;

            //
            // Init : allocate all required stuff
            //
            Apply = new OwsCommand(_ => OnAccept(model), CanExecuteAlways);
            // Apply and Cancel capture this model instance in their lambdas, so they act on the
            // model attached at this time.
            Cancel = new OwsCommand(_ => OnCancel(model), CanExecuteAlways);
            Reset = new OwsCommand(OnResetDone, CanExecuteAlways);
            ResetRotation = new OwsCommand(OnResetRotation, CanExecuteAlways);
        }

        /// <summary>
        /// Cancels on the model, then disables the commands and releases the mesh handlers through
        /// DetachModel.
        /// </summary>
        private void OnCancel(CadCamEditorModel model)
        {
            model.Cancel();
            DetachModel(model);
        }

        private void OnAccept(CadCamEditorModel model)
        {
            // Passes every mesh in MeshAnnotationList, not only the accepted ones, plus the 3D
            // case cast to IMeshesCaseAnnotationModel; the cast throws InvalidCastException if it
            // is another type.
            model.Apply(MeshAnnotationList, (IMeshesCaseAnnotationModel)CadCamCase3DViewmodel.CadCamMeshesCase);
            DetachModel(model);
        }

        private void OnResetDone(object parameterEventArgs)
        {
            ResetDone?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The commands are replaced with no-ops whose CanExecute is false, so bound controls
        /// disable even when model is null.
        /// </summary>
        private void DetachModel(CadCamEditorModel model)
        {
            Apply = new OwsCommand(x => { }, x => false);
            Cancel = new OwsCommand(x => { }, x => false);
            Reset = new OwsCommand(x => { }, x => false);
            ResetRotation = new OwsCommand(x => { }, x => false);

            // OnShutdown runs only for a real model, so detaching null skips handler removal and
            // the Model reset.
            if (model == null)
                return;

            OnShutdown();
        }

        /// <summary>
        /// The rotation request is set to true and straight back to false, so each run produces a
        /// new change to true and leaves the flag false afterwards.
        /// </summary>
        private void OnResetRotation(object param)
        {
            ((IMeshesCaseAnnotationModel)CadCamCase3DViewmodel.CadCamMeshesCase).ResetRotationRequest = true;
            ((IMeshesCaseAnnotationModel)CadCamCase3DViewmodel.CadCamMeshesCase).ResetRotationRequest = false;

            // Restoring FlipNormals goes through its setter, which updates every mesh when the
            // value differs.
            FlipNormals = _originalFlipState;
        }
    }
}
