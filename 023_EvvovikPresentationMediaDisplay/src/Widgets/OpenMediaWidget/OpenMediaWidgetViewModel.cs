/*
 * Exposes an OpenMediaViewModel together with widget metadata: the widget's id, a category with a
 * localized name, a large presentation size and an enabled flag.
 */
using System.ComponentModel;
using VelnoLin.Presentation.Common;
using VelnoLin.Presentation.Controls.OpenMedia;
using VelnoLin.Shell.Widgets;
using VelnoLin.Shell.Widgets.Contracts;
using VelnoLin.Tools.Localization;
using Evvovik.Business.MediaDisplay.Widgets;
using Evvovik.MediaDisplay.Resources.Properties;

namespace Evvovik.Presentation.MediaDisplay.Widgets.OpenMediaWidget
{
	public class OpenMediaWidgetViewModel : ViewModelBase, IWidgetViewModel
	{
		private readonly Business.MediaDisplay.Widgets.OpenMediaWidget _widget;

		public OpenMediaWidgetViewModel(Business.MediaDisplay.Widgets.OpenMediaWidget widget, OpenMediaViewModel openMediaViewModel)
		{
			Id = widget.Id;

			_widget = widget;

			// This is set to true at construction and nothing in this class changes it afterwards.
			IsEnabled = true;

			// The category is created directly with a localized display name, not through a
			// category factory.
			Category = new WidgetCategoryViewModel { DisplayName = Resources.ViewIn };
			PresentationSize = WidgetPresentationSize.Large;

			OpenMediaViewModel = openMediaViewModel;
		}

		public IWidgetModel Model => _widget;

		public bool IsEnabled { get; private set; }

		public WidgetCategoryViewModel Category { get; private set; }

		public WidgetPresentationSize PresentationSize { get; private set; }

		public string Id { get; private set; }

		public string Group { get; private set; }

		public bool HighLightWhenDisabled { get; private set; }

		/// <summary>
		/// Holds the view model produced earlier in the factory chain for this widget.
		/// </summary>
		public OpenMediaViewModel OpenMediaViewModel { get; private set; }
	}
}
