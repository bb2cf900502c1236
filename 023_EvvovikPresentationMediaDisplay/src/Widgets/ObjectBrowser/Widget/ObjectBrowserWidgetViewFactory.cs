/*
 * Creates object browser views for ObjectBrowserWidget models by passing the model to the injected
 * ViewCachingStrategy, which returns the view for the current context instead of the factory
 * constructing one itself.
 */
using System;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Shell.Widgets.Contracts;
using Evvovik.Business.MediaDisplay.Widgets;

namespace Evvovik.Presentation.MediaDisplay.Widgets.ObjectBrowser.Widget
{
	public class ObjectBrowserWidgetViewFactory : IWidgetViewFactory
	{
		private readonly ViewCachingStrategy _viewCachingStrategy;

		public ObjectBrowserWidgetViewFactory(ViewCachingStrategy viewCachingStrategy)
		{
			_viewCachingStrategy = viewCachingStrategy;
		}

		/// <summary>
		/// Declares the model type this factory serves. Because Create uses an as-cast, subclasses
		/// of ObjectBrowserWidget are accepted as well.
		/// </summary>
		public Type WidgetCreationType => typeof(ObjectBrowserWidget);

		public IWidgetView Create<TContext>(IWidgetModel<TContext> widgetModel)
		{
			var objectBrowserWidgetModel = widgetModel as ObjectBrowserWidget;

			// objectBrowserWidgetModel == null in case of wrong usage of factory => widgetModel != ObjectBrowserWidget
			Assertion.NotNull(objectBrowserWidgetModel, () => objectBrowserWidgetModel);

			return _viewCachingStrategy.GetViewForCurrentContext(objectBrowserWidgetModel);
		}
	}
}
