/*
 * Wraps one media workspace model with an icon, so that it can be shown as an entry in a
 * navigation list. Its title is read from the model. It also holds the view's closing state:
 * whether close is enabled, the tooltip for when it is not, and a single-workspace flag.
 */
using System;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Presentation.Common;
using VelnoLin.Tools.Extensions;
using Evvovik.Presentation.MediaDisplay.Contracts;

namespace Evvovik.Presentation.MediaWorkspaceNavigation
{
	public class MediaWorkspaceNavigationItemViewModel : ViewModelBase, IMediaWorkspaceNavigationItemViewModel
	{
		private string _disabledToolTip;
		/// <summary>
		/// Both flags start true, so a new item is closable until a caller sets otherwise.
		/// </summary>
		private bool _isCloseEnabled = true;
		private bool _hasExaminationSingleWorkspace = true;

		public MediaWorkspaceNavigationItemViewModel(IMediaWorkspaceModel mediaWorkspaceModel, Uri icon)
		{
			Icon = icon;
			Model = mediaWorkspaceModel;
		}

		public Uri Icon { get; }

		/// <summary>
		/// Title is not stored; each read goes back to Model through GetValueOrDefault, so it
		/// reflects the model at the moment of access.
		/// </summary>
		public string Title => Model.GetValueOrDefault(i => i.Title);

		public bool IsCloseEnabled
		{
			get { return _isCloseEnabled; }
			set { CompareSetRaiseProperty(ref _isCloseEnabled, value, () => IsCloseEnabled); }
		}

		public bool HasExaminationSingleWorkspace
		{
			get { return _hasExaminationSingleWorkspace; }
			set { CompareSetRaiseProperty(ref _hasExaminationSingleWorkspace, value, () => HasExaminationSingleWorkspace); }
		}

		public string CloseWorkspaceDisabledToolTip
		{
			get { return _disabledToolTip; }
			set { CompareSetRaiseProperty(ref _disabledToolTip, value, () => CloseWorkspaceDisabledToolTip); }
		}

		public IMediaWorkspaceModel Model { get; }
	}
}
