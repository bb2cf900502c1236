using System.Linq;
using System.Windows.Input;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Shell.Widgets.Contracts.ButtonWidget;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;
using Evvovik.Sidexis.Presentation.Common.MediaWorkspace;

namespace Evvovik.MediaDisplay.Widgets.ChangeMediaFrameTypeWidget
{
	/// <summary>
	/// Fields and construction of the view model (the rest is in ChangeMediaFrameTypeWidgetViewModel.cs).
	/// </summary>
	public partial class ChangeMediaFrameTypeWidgetViewModel
	{
		private readonly INotifyPropertyChangedListener _notifyPropertyChangedListener;
		private bool _isChangingViewMenuOpen;
		private ICommand _mChangeMediaViewCommand;

		/// <summary>
		/// Builds the frame type menu from <paramref name="changeViewContextMenuHelper"/>, wired to the widget model,
		/// and starts following the model's ShowSelectableFrameTypes to open and close the menu.
		/// </summary>
		public ChangeMediaFrameTypeWidgetViewModel(INotifyPropertyChangedListener notifyPropertyChangedListener, ChangeMediaFrameTypeWidget widgetModel,
			CommandWidgetVisualizationInfo visualizationInfo, ChangeViewContextMenuHelper changeViewContextMenuHelper)
			: base(widgetModel, visualizationInfo)
		{
			_notifyPropertyChangedListener = notifyPropertyChangedListener;
			ChangeMediaViewCommand = new OwsUICommand<MFType>(ChangeMediaView, CanChangeView);
			ContextMenuItems = changeViewContextMenuHelper.CreateItems(ChangeMediaView, CanChangeView).ToArray();

			AttachEvents();
		}
	}
}
