/*
 * View model for a command widget that lets the user switch a media frame to another type through
 * a context menu. Every action and query is forwarded to the model only when it is a
 * ChangeMediaFrameTypeWidget. A property-change listener on that model's ShowSelectableFrameTypes
 * drives IsChangingViewMenuOpen. Changing that flag refreshes the widget command, which also
 * re-raises Icon so the button follows the current change type.
 */
using System.Collections.Generic;
using System.Windows.Input;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Presentation.Common.Contracts.ContextMenu;
using VelnoLin.Shell.Widgets.ButtonWidget;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged;
using Evvovik.MediaDisplay.Resources;
using Evvovik.Sidexis.Business.Common.Contracts.MediaDisplay;
using Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace;
using Evvovik.Sidexis.Presentation.Common;

namespace Evvovik.MediaDisplay.Widgets.ChangeMediaFrameTypeWidget
{
	using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;

	public partial class ChangeMediaFrameTypeWidgetViewModel : CommandWidgetViewModel<IMediaWorkspaceModel>
	{
		#region Properties

		public IEnumerable<ContextMenuItem> ContextMenuItems { get; private set; }

		/// <summary>
		/// The icon URI comes from the model's current change type, with string.Empty passed as the
		/// fallback value.
		/// </summary>
		public override string Icon => (Model as ChangeMediaFrameTypeWidget).GetValueOrDefault(i => i.CurrentMediaFrameChangeType.ToIconUri(), string.Empty);

		public bool IsChangingViewMenuOpen
		{
			get { return _isChangingViewMenuOpen; }
			private set
			{
				// UpdateWidgetCommand is handed to the setter so the command state and Icon
				// refresh together with the menu state.
				this.CompareSetRaiseProperty(ref _isChangingViewMenuOpen, value, UpdateWidgetCommand, () => IsChangingViewMenuOpen);
			}
		}

		public ICommand ChangeMediaViewCommand
		{
			get => _mChangeMediaViewCommand;
			private set => _mChangeMediaViewCommand = value;
		}

		#endregion

		#region Public Methods and Operators

		protected override void UpdateWidgetCommand()
		{
			base.UpdateWidgetCommand();
			// Raised after the base refresh so the icon tracks CurrentMediaFrameChangeType
			// whenever the command is updated.
			RaisePropertyChanged(() => Icon);
		}

		#endregion

		#region Methods

		protected override void Dispose(bool isDisposing)
		{
			base.Dispose(isDisposing);

			// Detaching stops ShowContextMenu from running on later property changes of the model.
			DetachEvents();
		}


		private void AttachEvents()
		{
			// The cast yields null when the model is of another type.
			_notifyPropertyChangedListener.Attach(Model as ChangeMediaFrameTypeWidget, i => i.ShowSelectableFrameTypes, ShowContextMenu);
		}

		private void DetachEvents()
		{
			_notifyPropertyChangedListener.Detach(Model as ChangeMediaFrameTypeWidget);
		}

		private void ShowContextMenu()
		{
			// Copies the model's ShowSelectableFrameTypes into the menu-open flag.
			IsChangingViewMenuOpen = Model.InvokeIfTypeIs<ChangeMediaFrameTypeWidget, bool>(i => i.ShowSelectableFrameTypes);
		}

		private void ChangeMediaView(MFType logicalType)
		{
			Model.InvokeIfTypeIs<ChangeMediaFrameTypeWidget>(i => i.ChangeMediaView(logicalType));
		}
		private bool CanChangeView(MFType logicalType)
		{

			return Model.InvokeIfTypeIs<ChangeMediaFrameTypeWidget, bool>(i => i.CanChangeView(logicalType));
		}

		private IDynamicMediaWorkspaceBase getWorkspace()
		{
			// Null when the model is not a ChangeMediaFrameTypeWidget or its Context is not an
			// IDynamicMediaWorkspaceBase.
			return (Model as ChangeMediaFrameTypeWidget)?.Context as IDynamicMediaWorkspaceBase;
		}
		#endregion

	}
}
