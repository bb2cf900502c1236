/*
 * Builds the view for the change-media-frame-type widget. Create derives a display name from the
 * model's runtime type and checks that the model is a ChangeMediaFrameTypeWidget. It then wraps
 * the model in a view model, together with a new property-changed listener and the injected
 * visualization info and context-menu helper. WidgetCreationType reports which model type this
 * factory serves.
 */
namespace Evvovik.MediaDisplay.Widgets.ChangeMediaFrameTypeWidget
{
    using VelnoLin.Infrastructure.Core.Assertions;
    using VelnoLin.Shell.Widgets.Contracts;
    using VelnoLin.Shell.Widgets.Contracts.ButtonWidget;
    using Evvovik.Sidexis.Presentation.Common.MediaWorkspace;
    using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;
    using System;

    public class ChangeMediaFrameTypeWidgetViewFactory : IWidgetViewFactory
    {
        private readonly CommandWidgetVisualizationInfo _visualizationInfo;
        private readonly ChangeViewContextMenuHelper _changeViewContextMenuHelper;
        private readonly INotifyPropertyChangedListenerFactory _notifyPropertyChangedListenerFactory;

        public ChangeMediaFrameTypeWidgetViewFactory(INotifyPropertyChangedListenerFactory notifyPropertyChangedListenerFactory, CommandWidgetVisualizationInfo visualizationInfo,
            ChangeViewContextMenuHelper changeViewContextMenuHelper)
        {
            _notifyPropertyChangedListenerFactory = notifyPropertyChangedListenerFactory;
            _visualizationInfo = visualizationInfo;
            _changeViewContextMenuHelper = changeViewContextMenuHelper;
        }

        public Type WidgetCreationType
        {
            get { return typeof(ChangeMediaFrameTypeWidget); }
        }

        public IWidgetView Create<TContext>(IWidgetModel<TContext> widgetModel)
        {
            try
            {
                var s = widgetModel.GetType().ToString();
                // Keeps only the text after the last dot of the full type name, so
                // "A.B.ChangeMediaFrameTypeWidget" gives "ChangeMediaFrameTypeWidget". With no
                // dot, LastIndexOf returns -1 and the whole name is kept. The injected
                // visualization info is changed before it is handed to the view model.
                _visualizationInfo.Name = s.Substring(s.LastIndexOf('.') + 1);
                return new ChangeMediaFrameTypeWidgetView()
                {
                    ViewModel =
                        new ChangeMediaFrameTypeWidgetViewModel(_notifyPropertyChangedListenerFactory.Create(),
                            GetWidgetModel(widgetModel), _visualizationInfo, _changeViewContextMenuHelper)
                    { }
                };
            }
            catch (Exception e)
            {
                // Writes the exception to the console, then rethrows it unchanged so callers still
                // see the failure.
                Console.WriteLine(e);
                throw;
            }
        }

        private static ChangeMediaFrameTypeWidget GetWidgetModel<TContext>(IWidgetModel<TContext> widgetModel)
        {
            // A model of any other type gives null here, which the assertion rejects, so Create
            // fails for models this factory does not serve.
            var specifiedWidgetModel = widgetModel as ChangeMediaFrameTypeWidget;
            Assertion.NotNull(specifiedWidgetModel, () => specifiedWidgetModel);
            return specifiedWidgetModel;
        }
    }
}
