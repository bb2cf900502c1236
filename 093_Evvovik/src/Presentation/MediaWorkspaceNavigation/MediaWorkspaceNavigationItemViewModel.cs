/*
 * Wraps one media workspace model with an icon and the UI state for its navigation entry. The
 * title is read through from the model, while the close, examination and tooltip flags are held
 * here and raise change notifications through CompareSetRaiseProperty when set.
 */
using System;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Presentation.Common;

namespace Evvovik.Presentation.MediaWorkspaceNavigation
{
    public class MediaWorkspaceNavigationItemViewModel : ViewModelBase
    {
        private bool _isCloseEnabled;
        private string _disabledToolTip;
        private bool _hasExaminationSingleWorkspace;
        private readonly Uri _icon;
        private readonly IMediaWorkspaceModel _model;

        public MediaWorkspaceNavigationItemViewModel(IMediaWorkspaceModel mediaWorkspaceModel, Uri icon)
        {
            // Both flags start true, so an item can be closed until a caller disables it; the
            // tooltip starts null.
            _isCloseEnabled = true;
            _hasExaminationSingleWorkspace = true;
            _model = mediaWorkspaceModel;
            _icon = icon;
        }

        public Uri Icon => _icon;

        /// <summary>
        /// Read from the model on each access, so it is null without a model and raises no change
        /// notification of its own.
        /// </summary>
        public string Title => Model?.Title;

        public bool IsCloseEnabled
        {
            get => _isCloseEnabled;
            set => CompareSetRaiseProperty(ref _isCloseEnabled, value, () => IsCloseEnabled);
        }

        public bool HasExaminationSingleWorkspace
        {
            get => _hasExaminationSingleWorkspace;
            set => CompareSetRaiseProperty(ref _hasExaminationSingleWorkspace, value, () => HasExaminationSingleWorkspace);
        }

        public string CloseWorkspaceDisabledToolTip
        {
            get => _disabledToolTip;
            set => CompareSetRaiseProperty(ref _disabledToolTip, value, () => CloseWorkspaceDisabledToolTip);
        }

        public IMediaWorkspaceModel Model => _model;
    }
}
