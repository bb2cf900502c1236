using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using VelnoLin.Shell.Widgets.Contracts;
using VelnoLin.Shell.Widgets.Contracts.Toolbar;
using VelnoLin.Shell.Widgets.Extensions;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Types;

namespace VelnoLin.Shell.Widgets.Toolbar
{
    /// <summary>
    /// Shows a toolbar model: builds a view for each of its widgets with the view factory of the
    /// widget's registration, keeps the views while the widgets stay and orders them with the
    /// registered widget order rule.
    /// </summary>
    public class ToolbarViewModel : NotifyPropertyChangedBase, IToolbarViewModel
    {
        /// <summary>
        /// Looked up once. It is closed over each registration's ContextType below, because a
        /// widget's context type is known only at run time.
        /// </summary>
        private static readonly MethodInfo CreateViewMethod =
            typeof(ToolbarViewModel).GetMethod(nameof(CreateView), BindingFlags.NonPublic | BindingFlags.Static);

        private readonly IToolbarModel _model;
        private readonly IOwsContainer _container;
        private readonly WidgetCatalog _catalog;
        private readonly Dictionary<IWidgetModel, IWidgetView> _views = new Dictionary<IWidgetModel, IWidgetView>();
        private List<IWidgetView> _widgetViews = new List<IWidgetView>();

        public ToolbarViewModel(IToolbarModel model, IOwsContainer container)
        {
            _model = model ?? throw new ArgumentNullException(nameof(model));
            _container = container;
            _catalog = container.GetWidgetCatalog();
            // A model that doesn't notify is read only here, and its views never change
            // afterwards.
            if (_model is INotifyPropertyChanged notifying)
            {
                notifying.PropertyChanged += OnModelPropertyChanged;
            }

            UpdateWidgetViews();
        }

        public string Name => _model.Name;

        public bool IsVisible => _model.IsVisible;

        public IEnumerable<IWidgetView> WidgetViews => _widgetViews;

        private void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(IToolbarModel.Widgets):
                    UpdateWidgetViews();
                    break;
                case nameof(IToolbarModel.Name):
                    RaisePropertyChanged(nameof(Name));
                    break;
                case nameof(IToolbarModel.IsVisible):
                    RaisePropertyChanged(nameof(IsVisible));
                    break;
            }
        }

        private void UpdateWidgetViews()
        {
            var widgets = _model.Widgets.ToList();
            // Views of widgets gone from the model are dropped, so a widget that comes back later
            // gets a new view.
            foreach (var dropped in _views.Keys.Except(widgets).ToList())
            {
                _views.Remove(dropped);
            }

            var views = new List<IWidgetView>();
            foreach (var widget in widgets)
            {
                // Views are cached per widget instance, so a widget that stays keeps the same view
                // across updates.
                if (!_views.TryGetValue(widget, out var view))
                {
                    var registration = _catalog.GetRegistration(widget);
                    // A widget the catalog didn't hand out has no registration and gets no view.
                    // Nothing is cached for it, so it is looked up again on every update.
                    if (registration == null)
                    {
                        continue;
                    }

                    var factory = _container.CreateViewFactory(registration);
                    // The cast inside CreateView fails if the widget doesn't implement
                    // IWidgetModel of the registration's context type. Errors from Invoke arrive
                    // wrapped in a TargetInvocationException.
                    view = (IWidgetView)CreateViewMethod.MakeGenericMethod(registration.ContextType).Invoke(null, new object[] { factory, widget });
                    _views.Add(widget, view);
                }

                // A null view from the factory is cached too, so the factory isn't asked again
                // while that widget stays.
                if (view != null)
                {
                    views.Add(view);
                }
            }

            // The shell's order rule, when one is registered, decides the order of the views.
            if (_container.IsTypeRegistered<IWidgetOrderRule>())
            {
                // The rule is resolved again on every update, so a rule registered later applies
                // from the next change on.
                views = _container.Resolve<IWidgetOrderRule>().OrderWidgets(views).ToList();
            }

            // The list is replaced rather than changed, so an enumeration of WidgetViews already
            // under way keeps seeing the old list.
            _widgetViews = views;
            RaisePropertyChanged(nameof(WidgetViews));
        }

        private static IWidgetView CreateView<TContext>(IWidgetViewFactory factory, IWidgetModel widget)
        {
            return factory.Create((IWidgetModel<TContext>)widget);
        }
    }
}
