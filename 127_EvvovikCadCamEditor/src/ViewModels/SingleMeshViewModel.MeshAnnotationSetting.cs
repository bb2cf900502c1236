/*
 * Adapts one mesh annotation model for the import editor. Visibility, selection, normal flipping,
 * colors and name are written through to the model, while title, mesh type, import flag and
 * validity are kept here. Setting CadCamModelType renames the mesh from the matching ModelTypes
 * label, revalidates, and raises MeshPropertyChanged with the old type. Setting AcceptForImport
 * shows or hides the mesh, revalidates and notifies listeners. CheckIsValid drives both IsValid
 * and the INotifyDataErrorInfo errors stored under the key "CadCamMeshDescriptor".
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Media;
using VelnoLin.Business.MediaManagement.Contracts.CadCam;
using VelnoLin.Presentation.Common;
using Evvovik.CadCamEditor.Models;
using Evvovik.Sidexis.Common.Resources.Properties;

namespace Evvovik.CadCamEditor.ViewModels
{
    /// <summary>
    /// View model for a single mesh
    /// </summary>
    public class SingleMeshViewModel : ViewModelBase, ICadCamMeshSetting, INotifyDataErrorInfo
    {
        #region Fields

        /// <summary>
        /// Read once when the type is initialized and shared by all instances; these texts become
        /// the MeshLabelText of ModelTypes and so the names assigned by CadCamModelType and
        /// OtherNumber.
        /// </summary>
        private static readonly string _lowerJawText = Resources.MeshDescriptor_LowerJaw_Text;
        private static readonly string _upperJawText = Resources.MeshDescriptor_UpperJaw_Text;
        private static readonly string _buccalText = Resources.MeshDescriptor_Buccal_Text;
        private static readonly string _otherText = Resources.MeshDescriptor_Other_Text;

        private readonly IMeshAnnotationModel _meshAnnotationModel;
        private Color _highlightColor;
        private Color _grayColor;
        /// <summary>
        /// Numbering index used by OtherNumber to build names; it starts at 0 and is only changed
        /// through that property.
        /// </summary>
        private int _otherCounter;
        private string _title;
        private string _name;
        private bool _isValid;

        #endregion

        public SingleMeshViewModel(IMeshAnnotationModel meshAnnotationModel)
        {
            _meshAnnotationModel = meshAnnotationModel;

            // Fill all specified types
            _title = meshAnnotationModel.Description;
            // The backing field is set instead of the CadCamModelType setter, so construction
            // neither renames the mesh, validates, nor raises MeshPropertyChanged.
            _cadCamMeshDescriptor = meshAnnotationModel.ModelType;
            // A null model name becomes empty so the Name setter's _name.Equals call has an
            // instance to run on.
            _name = meshAnnotationModel.Name ?? string.Empty;
            // Initial validity checks only the type; this agrees with CheckIsValid because
            // AcceptForImport starts true. The error dictionary still starts empty, so HasErrors
            // stays false until CheckIsValid runs.
            _isValid = meshAnnotationModel.ModelType != CadCamMeshDescriptor.Undefined;

            // Colors applied by HighlightMesh: this one at full opacity when highlighted, the gray
            // one at half opacity otherwise.
            _highlightColor = Color.FromRgb(206, 197, 130);
            _grayColor = Color.FromRgb(136, 127, 60);
            _otherCounter = 0;
            _errors = new Dictionary<string, List<string>>();

            ObservableCollection<ComboBoxItemMeshDescriptor> modelTypes = new ObservableCollection<ComboBoxItemMeshDescriptor>
            {
                // Add other modelTypes here as they are needed
                new ComboBoxItemMeshDescriptor() {MeshDescriptor = CadCamMeshDescriptor.LowerJaw, MeshLabelText = _lowerJawText},
                new ComboBoxItemMeshDescriptor() {MeshDescriptor = CadCamMeshDescriptor.UpperJaw, MeshLabelText = _upperJawText},
                new ComboBoxItemMeshDescriptor() {MeshDescriptor = CadCamMeshDescriptor.Buccal, MeshLabelText = _buccalText},
                new ComboBoxItemMeshDescriptor() {MeshDescriptor = CadCamMeshDescriptor.Other, MeshLabelText = _otherText}
            };

            // Goes through the write-through setter, so the model's selection flag is cleared and
            // PropertyChanged is raised during construction.
            IsSelected = false;
            // Set on the field so construction does not change visibility, revalidate or raise
            // ACCEPT_FOR_IMPORT.
            _acceptForImport = true;

            ModelTypes = modelTypes;
        }

        /// <summary>
        /// previousLabel carries the old type for LABEL_CHANGE; VALIDITY_CHANGE and
        /// ACCEPT_FOR_IMPORT pass Undefined.
        /// </summary>
        public delegate void MeshPropertySyncHandler(SingleMeshViewModel sender, MeshChangeType changeType, CadCamMeshDescriptor previousLabel);

        #region Events

        public event MeshPropertySyncHandler MeshPropertyChanged;

        #endregion

        public bool IsVisible
        {
            get { return _meshAnnotationModel.IsVisible; }
            set
            {
                // The model is only written when the value differs, but IsVisible is raised on
                // every set, so bindings refresh even on a repeat value.
                if (_meshAnnotationModel.IsVisible != value)
                {
                    _meshAnnotationModel.IsVisible = value;
                }

                RaisePropertyChanged("IsVisible");
            }
        }

        public ObservableCollection<ComboBoxItemMeshDescriptor> ModelTypes { get; }

        public string Title
        {
            get { return _title; }
            set
            {
                // Same-value assignments are ignored; the title is kept locally and never written
                // to the model.
                if (_title.Equals(value))
                {
                    return;
                }

                this._title = value;

                RaisePropertyChanged("Title");
            }
        }

        public string Name
        {
            get { return _name; }
            set
            {
                if (_name.Equals(value))
                {
                    return;
                }

                // The model is renamed before the local copy and the PropertyChanged event.
                _meshAnnotationModel.Name = value;
                this._name = value;

                RaisePropertyChanged("Name");
            }
        }

        public bool IsValid
        {
            get { return _isValid; }
            // Only CheckIsValid assigns this. A change notifies bindings first and then
            // MeshPropertyChanged listeners, which have no previous label to receive.
            private set
            {
                if (_isValid == value)
                {
                    return;
                }

                _isValid = value;
                RaisePropertyChanged("IsValid");

                // Update everything related to Select All / Validity etc
                RaiseMeshPropertyChanged(MeshChangeType.VALIDITY_CHANGE, CadCamMeshDescriptor.Undefined);
            }
        }

        public bool IsSelected
        {
            get { return _meshAnnotationModel.IsSelected; }
            set
            {
                // No equality check, so every assignment rewrites the model and raises IsSelected.
                _meshAnnotationModel.IsSelected = value;
                RaisePropertyChanged("IsSelected");
            }
        }

        public bool FlipNormals
        {
            get { return _meshAnnotationModel.FlipNormal; }
            set
            {
                // Both model flags are kept equal; no change notification is raised here.
                _meshAnnotationModel.FlipNormal = value;
                _meshAnnotationModel.SwapVertexOrdering = value;
            }
        }

        public int OtherNumber
        {
            get { return _otherCounter; }
            set
            {
                // The name is rebuilt from the current type's label. For example, with the Other
                // label, 0 or 1 gives just the label and 3 gives the label followed by "3". A type
                // absent from ModelTypes gives an empty label, so the name is only the digits.
                _otherCounter = value;
                var label = GetLabelStringForDescriptor(CadCamModelType);

                // Only append numbers to the model name for the second and further meshes
                if (_otherCounter <= 1)
                {
                    Name = label;
                    return;
                }

                Name = label + _otherCounter;
            }
        }

        #region Methods

        /// <summary>
        /// This method raises the event for the MeshPropertyChanged delegate
        /// </summary>
        /// <param name="changeType"></param>
        /// <param name="previousLabel"></param>
        public void RaiseMeshPropertyChanged(MeshChangeType changeType, CadCamMeshDescriptor previousLabel)
        {
            // Copying the delegate first means a handler removed between the null check and the
            // call cannot cause a null invocation.
            MeshPropertySyncHandler handler = MeshPropertyChanged;
            if (handler == null)
            {
                return;
            }

            handler(this, changeType, previousLabel);
        }

        public void HighlightMesh(bool highlight)
        {
            if (highlight)
            {
                _meshAnnotationModel.MeshColor = _highlightColor;
                _meshAnnotationModel.Opacity = 1.0D;
                // Highlighting forces the mesh visible; un-highlighting only dims it and leaves
                // visibility unchanged.
                IsVisible = true;
            }
            else
            {
                _meshAnnotationModel.MeshColor = _grayColor;
                _meshAnnotationModel.Opacity = 0.5D;
            }
        }

        public void ActivateColoring()
        {
            // Turns off texturing on the model; the colors set by HighlightMesh are assigned
            // separately.
            _meshAnnotationModel.UseTexture = false;
        }

        /// <summary>
        /// This method calculates the isValid state based on the current input
        /// </summary>
        private void CheckIsValid()
        {
            // Rejected meshes become invalid without touching the error dictionary, so an earlier
            // type error stays listed.
            if (!AcceptForImport)
            {
                IsValid = false;
                return;
            }
            if (CadCamModelType == CadCamMeshDescriptor.Undefined)
            {
                AddError("CadCamMeshDescriptor", "Please specify a model Type!");
                IsValid = false;
                return;
            }

            RemoveError("CadCamMeshDescriptor");
            // Reaching this line means the type is not Undefined, so this always assigns true.
            IsValid = _cadCamMeshDescriptor != CadCamMeshDescriptor.Undefined;
        }

        private string GetLabelStringForDescriptor(CadCamMeshDescriptor descriptor)
        {
            // Returns an empty string when no entry matches, for example for Undefined.
            return ModelTypes.FirstOrDefault(meshDescriptor => meshDescriptor.MeshDescriptor == descriptor)?.MeshLabelText ?? String.Empty;
        }

        /// <summary>
        /// The identity comes from the model's MeshModel Guid, not from this view model.
        /// </summary>
        public Guid Id => _meshAnnotationModel.MeshModel.Guid;

        #endregion

        #region Additional properties

        private CadCamMeshDescriptor _cadCamMeshDescriptor;
        public CadCamMeshDescriptor CadCamModelType
        {
            get { return _cadCamMeshDescriptor; }
            set
            {
                if (value == _cadCamMeshDescriptor)
                {
                    return;
                }

                // The old type is captured before the overwrite so it can be reported as
                // previousLabel.
                var annotationModelType = _cadCamMeshDescriptor;
                _cadCamMeshDescriptor = value;
                var label = GetLabelStringForDescriptor(CadCamModelType);
                // Any numbered name from OtherNumber is replaced by the plain label, so numbering
                // has to be reapplied after a type change.
                Name = label;
                RaisePropertyChanged("CadCamModelType");
                // Validation runs before LABEL_CHANGE, so listeners see the new name and validity.
                // A VALIDITY_CHANGE raised here arrives before the label event.
                CheckIsValid();

                RaiseMeshPropertyChanged(MeshChangeType.LABEL_CHANGE, annotationModelType);
            }
        }

        private bool _acceptForImport;
        public bool AcceptForImport {
            get { return _acceptForImport; }
            set
            {
                if (value == _acceptForImport)
                {
                    return;
                }

                _acceptForImport = value;
                RaisePropertyChanged("AcceptForImport");

                // Rejecting a mesh hides it and accepting shows it again, through the
                // write-through IsVisible setter.
                IsVisible = _acceptForImport;

                CheckIsValid();

                // Raised after revalidation, so handlers read the updated IsValid.
                RaiseMeshPropertyChanged(MeshChangeType.ACCEPT_FOR_IMPORT, CadCamMeshDescriptor.Undefined);
            }
        }

        #endregion

        #region Validation logic

        /// <summary>
        /// The errors Dictionary holds RuleErrors for validation behaviour
        /// </summary>
        private Dictionary<string, List<string>> _errors;

        /// <summary>
        /// Gets the errors for a property
        /// </summary>
        /// <param name="propertyName">The name of the property to validate</param>
        /// <returns>Returns a list of validation errors that has occured for the given property</returns>
        public IEnumerable GetErrors(string propertyName)
        {
            if (_errors.ContainsKey(propertyName))
            {
                // The live list is returned; properties with no entry yield null.
                return _errors[propertyName];
            }

            return null;
        }

        /// <summary>
        /// True while any property key is present; CheckIsValid adds or removes only one key.
        /// </summary>
        public bool HasErrors => _errors.Count > 0;

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        public void NotifyErrorsChanged(string propertyName)
        {
            var handler = ErrorsChanged;
            handler?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Adds a validation error to the error collection 
        /// </summary>
        /// <param name="propertyName">The name of the property the error belongs to</param>
        /// <param name="error">The error description</param>
        public void AddError(string propertyName, string error)
        {
            // add the error
            _errors[propertyName] = new List<string>() { error };
            // Any earlier errors for the property are replaced by this single message rather than
            // appended to.
            NotifyErrorsChanged(propertyName);
        }

        /// <summary>
        /// Removes error(s) from the list based on a given propertyname
        /// </summary>
        /// <param name="propertyName">The name of the property to remove all errors for</param>
        public void RemoveError(string propertyName)
        {
            // remove the error from the error dictionary
            if (_errors.ContainsKey(propertyName))
            {
                _errors.Remove(propertyName);
            }

            // ErrorsChanged is raised even when nothing was removed, so each valid check in
            // CheckIsValid notifies bindings.
            NotifyErrorsChanged(propertyName);
        }

        #endregion
    }
}
