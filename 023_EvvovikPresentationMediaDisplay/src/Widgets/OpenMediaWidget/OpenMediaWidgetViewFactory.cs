/*
 * Builds open-media widget views by chaining injected factories. The widget is wrapped in an
 * adapter, and the adapter feeds an open-media model. That model feeds its view model, which is
 * wrapped together with the widget in an OpenMediaWidgetViewModel and finally passed to the view
 * factory.
 */
using System;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Presentation.Controls.Contracts.OpenMedia;
using VelnoLin.Presentation.Controls.OpenMedia;
using VelnoLin.Shell.Widgets.Contracts;
using Evvovik.Business.MediaDisplay.Widgets;

namespace Evvovik.Presentation.MediaDisplay.Widgets.OpenMediaWidget
{
	public class OpenMediaWidgetViewFactory : IWidgetViewFactory
	{
		private readonly Func<Business.MediaDisplay.Widgets.OpenMediaWidget, OpenMediaWidgetView> _viewFactory;

		public OpenMediaWidgetViewFactory(Func<OpenMediaWidgetViewModel, OpenMediaWidgetView> viewFactory,
			Func<IOpenMediaModelAdapter, OpenMediaModel> openMediaModelFactory,
			Func<IOpenMediaModel, OpenMediaViewModel> openMediaViewModelFactory,
			Func<Business.MediaDisplay.Widgets.OpenMediaWidget, OpenMediaModelToWidgetAdapter> adapterFactory)
		{
			// The chain is captured once in a delegate, and each Create call runs it again. Every
			// widget therefore gets a new adapter, model, view model and view, with nothing
			// cached. The order is fixed because each step consumes the previous result.
			_viewFactory = widget =>
			{
				var adapter = adapterFactory(widget);
				var model = openMediaModelFactory(adapter);
				var viewModel = openMediaViewModelFactory(model);

				var widgetViewModel = new OpenMediaWidgetViewModel(widget, viewModel);
				return viewFactory(widgetViewModel);
			};
		}

		public Type WidgetCreationType => typeof(Business.MediaDisplay.Widgets.OpenMediaWidget);

		public IWidgetView Create<TContext>(IWidgetModel<TContext> widgetModel)
		{
			// Any model that is not an OpenMediaWidget or one of its subclasses casts to null
			// here.
			var widget = widgetModel as Business.MediaDisplay.Widgets.OpenMediaWidget;

			// widget == null in case of wrong usage of factory => widgetModel != OpenMediaWidget
			Assertion.NotNull(widget, () => widget);

			return _viewFactory(widget);
		}
	}
}
