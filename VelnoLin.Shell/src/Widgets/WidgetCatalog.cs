using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using VelnoLin.Shell.Widgets.Contracts;

namespace VelnoLin.Shell.Widgets
{
    /// <summary>
    /// Keeps the widget registrations of the modules and hands out widgets for a context. Each
    /// caller (told apart by its filter) gets its own widget per registration, kept for later calls.
    /// </summary>
    public class WidgetCatalog : IWidgetCatalog
    {
        /// <summary>
        /// Closed over each registration's ContextType in Get, because the context type is known
        /// only at run time.
        /// </summary>
        private static readonly MethodInfo AssignContextMethod =
            typeof(WidgetCatalog).GetMethod(nameof(AssignContext), BindingFlags.NonPublic | BindingFlags.Static);

        private readonly object _sync = new object();
        private readonly Func<WidgetRegistration, IWidgetModel> _widgetFactory;
        private readonly List<WidgetRegistration> _registrations = new List<WidgetRegistration>();
        /// <summary>
        /// The key is the registration plus the filter delegate. Delegates compare by target and
        /// method, so a filter rebuilt as a new closure on each call gets a new widget each time. A
        /// null filter is a key of its own.
        /// </summary>
        private readonly Dictionary<Tuple<WidgetRegistration, Delegate>, IWidgetModel> _widgets = new Dictionary<Tuple<WidgetRegistration, Delegate>, IWidgetModel>();
        /// <summary>
        /// Reverse map for GetRegistration. Entries are only ever added.
        /// </summary>
        private readonly Dictionary<IWidgetModel, WidgetRegistration> _registrationOfWidget = new Dictionary<IWidgetModel, WidgetRegistration>();

        /// <param name="widgetFactory">Builds a widget for a registration.</param>
        public WidgetCatalog(Func<WidgetRegistration, IWidgetModel> widgetFactory)
        {
            _widgetFactory = widgetFactory ?? throw new ArgumentNullException(nameof(widgetFactory));
        }

        /// <summary>
        /// Raised after a registration was added.
        /// </summary>
        public event Action<WidgetRegistration> RegistrationAdded;

        public IReadOnlyList<WidgetRegistration> Registrations
        {
            get
            {
                lock (_sync)
                {
                    // A copy, so callers enumerate outside the lock.
                    return _registrations.ToList();
                }
            }
        }

        public void Add(WidgetRegistration registration)
        {
            if (registration == null)
            {
                throw new ArgumentNullException(nameof(registration));
            }

            // ContextType must be set, because Get and the toolbar view model close generic
            // methods over it.
            if (registration.ContextType == null)
            {
                throw new ArgumentException($"{registration.WidgetType} is no widget model.", nameof(registration));
            }

            lock (_sync)
            {
                // The same registration added twice is listed twice, and Get then returns its
                // widget twice.
                _registrations.Add(registration);
            }

            // Raised after the lock is released, so handlers run without holding it.
            RegistrationAdded?.Invoke(registration);
        }

        /// <summary>
        /// The registrations whose categories pass the filter.
        /// </summary>
        public IEnumerable<WidgetRegistration> GetRegistrations(Func<IEnumerable<IRegistrationCategory>, bool> registrationCategoryFilter)
        {
            // A null filter lets every registration through.
            return Registrations.Where(registration => registrationCategoryFilter == null || registrationCategoryFilter(registration.RegistrationCategories));
        }

        /// <summary>
        /// The registration a widget handed out by this catalog was built for, or null.
        /// </summary>
        public WidgetRegistration GetRegistration(IWidgetModel widget)
        {
            lock (_sync)
            {
                return widget != null && _registrationOfWidget.TryGetValue(widget, out var registration) ? registration : null;
            }
        }

        public IEnumerable<IWidgetModel> Get<TContext>(TContext context, Func<IEnumerable<IRegistrationCategory>, bool> registrationCategoryFilter)
        {
            var result = new List<IWidgetModel>();
            // A null context gets an empty list, and no widget is built.
            if (context == null)
            {
                return result;
            }

            foreach (var registration in GetRegistrations(registrationCategoryFilter))
            {
                var contextType = registration.ContextType;
                // Matches derived types and implemented interfaces of the context type, not only
                // the exact type.
                if (!contextType.IsInstanceOfType(context))
                {
                    continue;
                }

                // The widget is built and cached even if it turns out not ready, so later calls
                // reuse it.
                var widget = GetWidget(registration, registrationCategoryFilter);
                // Errors from the context setter or IsReadyForContext arrive wrapped in a
                // TargetInvocationException.
                var isReady = (bool)AssignContextMethod.MakeGenericMethod(contextType).Invoke(null, new object[] { widget, context });
                if (isReady)
                {
                    result.Add(widget);
                }
            }

            return result;
        }

        private IWidgetModel GetWidget(WidgetRegistration registration, Delegate filter)
        {
            var key = Tuple.Create(registration, filter);
            lock (_sync)
            {
                if (!_widgets.TryGetValue(key, out var widget))
                {
                    // The factory runs inside the lock. A null result throws, and nothing is
                    // cached for the key.
                    widget = _widgetFactory(registration) ?? throw new InvalidOperationException($"No widget was built for {registration.WidgetType}.");
                    _widgets.Add(key, widget);
                    // The indexer is used instead of Add, so an instance the factory returns for
                    // two keys maps to the later registration.
                    _registrationOfWidget[widget] = registration;
                }

                return widget;
            }
        }

        /// <summary>
        /// Sets the context and asks whether the widget is ready for it; a widget that is not ready
        /// gets no context.
        /// </summary>
        private static bool AssignContext<TWidgetContext>(IWidgetModel widget, object context)
        {
            var typedWidget = (IWidgetModel<TWidgetContext>)widget;
            var typedContext = (TWidgetContext)context;
            // The context is set before the question is asked, so the widget can use it in
            // IsReadyForContext. If not ready, it is reset to default, so widgets left out of the
            // result hold no context.
            typedWidget.Context = typedContext;
            if (typedWidget.IsReadyForContext(typedContext))
            {
                return true;
            }

            typedWidget.Context = default(TWidgetContext);
            return false;
        }
    }
}
