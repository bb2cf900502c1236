using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using VelnoLin.Shell.Contracts.Help;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Tools.Context;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Events.Contracts;

namespace VelnoLin.Shell.Layout
{
    /// <summary>
    /// Keeps the registered views in registration order and hands out those of a region (context
    /// category; a view with combined categories belongs to each of them). The region hosts of the
    /// shell learn about every change through its events. Views in the workspace regions fill the
    /// main content: the one shown last is the current workspace.
    /// </summary>
    public class LayoutManager : ILayoutManager
    {
        /// <summary>
        /// The regions whose views are workspaces when no other set is given: the views that fill the main content
        /// (the home view and home screen, the patient screen, media selection, media compare, the 3D workspace, the print
        /// preview, the CAD/CAM editor, the export screens). The media workspace navigation is a panel beside them.
        /// </summary>
        public static readonly IReadOnlyCollection<ContextCategory> DefaultWorkspaceCategories = new[]
        {
            ContextCategory.Workspace,
            ContextCategory.Workspace2D,
            ContextCategory.Workspace3D,
            ContextCategory.MediaCompareWorkspace,
            ContextCategory.GlobalWorkspace,
            ContextCategory.SettingsWorkspace,
            ContextCategory.LayoutRegionMainContent,
            ContextCategory.HomeScreen,
            ContextCategory.Model,
            ContextCategory.Diagnostic1200,
            ContextCategory.Processing,
            ContextCategory.Editor,
            ContextCategory.ControlPanelContent,
            ContextCategory.DataAndPreview,
            ContextCategory.LightDesk,
            ContextCategory.Patient,
            ContextCategory.WorkspacePatientManagement,
            ContextCategory.Imaging,
            ContextCategory.Workflow,
            ContextCategory.Medium
        };

        private readonly object _sync = new object();
        private readonly IOwsContainer _container;
        private readonly IOwsEventAggregator _eventAggregator;
        private readonly IHelpManager _helpManager;
        private readonly ContextCategory _workspaceCategories;
        private readonly List<LayoutableView> _registrationOrder = new List<LayoutableView>();

        /// <summary>
        /// Workspace views, the one shown last at the end.
        /// </summary>
        private readonly List<LayoutableView> _workspaceHistory = new List<LayoutableView>();

        /// <param name="container">Builds view models and views in <see cref="CreateLayoutableView{TView,TViewModel,TModel}"/>.</param>
        /// <param name="eventAggregator">Receives the layout events; may be null.</param>
        /// <param name="helpManager">Given to the views this manager creates; may be null.</param>
        /// <param name="workspaceCategories">The workspace regions; null for <see cref="DefaultWorkspaceCategories"/>.</param>
        public LayoutManager(IOwsContainer container, IOwsEventAggregator eventAggregator, IHelpManager helpManager = null,
            IEnumerable<ContextCategory> workspaceCategories = null)
        {
            _container = container;
            _eventAggregator = eventAggregator;
            _helpManager = helpManager;
            _workspaceCategories = (workspaceCategories ?? DefaultWorkspaceCategories).Aggregate(ContextCategory.None, (all, category) => all | category);
        }

        /// <summary>
        /// Raised after a view is registered, for the host of its region.
        /// </summary>
        public event Action<LayoutableView> ViewRegistered;

        /// <summary>
        /// Raised after a view is unregistered, for the host of its region.
        /// </summary>
        public event Action<LayoutableView> ViewUnregistered;

        /// <summary>
        /// Raised when a registered view is to be brought to the front of its region.
        /// </summary>
        public event Action<LayoutableView> ViewShowRequested;

        /// <summary>
        /// Raised with the new current workspace (or null) whenever it changes.
        /// </summary>
        public event Action<LayoutableView> CurrentWorkspaceChanged;

        public LayoutableView CurrentWorkspace
        {
            get
            {
                lock (_sync)
                {
                    return _workspaceHistory.LastOrDefault();
                }
            }
        }

        /// <summary>
        /// Whether views of the category are workspaces.
        /// </summary>
        public bool IsWorkspaceCategory(ContextCategory category)
        {
            return category != null && category.Overlaps(_workspaceCategories);
        }

        /// <summary>
        /// A view registered already is brought to the front of its region again (callers register a cached view
        /// each time it is to be shown).
        /// </summary>
        public void RegisterView(LayoutableView layoutableView)
        {
            if (!TryRegisterView(layoutableView))
            {
                ShowView(layoutableView);
            }
        }

        public bool TryRegisterView(LayoutableView layoutableView)
        {
            if (layoutableView == null)
            {
                throw new ArgumentNullException(nameof(layoutableView));
            }

            LayoutableView oldWorkspace;
            LayoutableView newWorkspace;
            lock (_sync)
            {
                if (_registrationOrder.Contains(layoutableView))
                {
                    return false;
                }

                oldWorkspace = _workspaceHistory.LastOrDefault();
                _registrationOrder.Add(layoutableView);
                if (IsWorkspaceCategory(layoutableView.ContextCategory))
                {
                    _workspaceHistory.Add(layoutableView);
                }

                newWorkspace = _workspaceHistory.LastOrDefault();
            }

            (layoutableView.View as IRegistrationAware)?.OnRegistered();
            ViewRegistered?.Invoke(layoutableView);
            _eventAggregator?.GetEvent<LayoutEvents.ViewRegisteredEvent>().Publish(layoutableView);
            OnWorkspaceChanged(oldWorkspace, newWorkspace);
            return true;
        }

        public void UnregisterView(LayoutableView layoutableView)
        {
            if (!TryUnregisterView(layoutableView))
            {
                throw new InvalidOperationException($"The view {layoutableView} is not registered.");
            }
        }

        public bool TryUnregisterView(LayoutableView layoutableView)
        {
            if (layoutableView == null)
            {
                return false;
            }

            LayoutableView oldWorkspace;
            LayoutableView newWorkspace;
            lock (_sync)
            {
                if (!_registrationOrder.Remove(layoutableView))
                {
                    return false;
                }

                oldWorkspace = _workspaceHistory.LastOrDefault();
                _workspaceHistory.Remove(layoutableView);
                newWorkspace = _workspaceHistory.LastOrDefault();
            }

            (layoutableView.View as IRegistrationAware)?.OnUnregistered(true);
            ViewUnregistered?.Invoke(layoutableView);
            OnWorkspaceChanged(oldWorkspace, newWorkspace);
            return true;
        }

        public void ShowView(LayoutableView layoutableView)
        {
            if (layoutableView == null)
            {
                throw new ArgumentNullException(nameof(layoutableView));
            }

            if (TryRegisterView(layoutableView))
            {
                // Registering a workspace makes it current already.
                ViewShowRequested?.Invoke(layoutableView);
                return;
            }

            LayoutableView oldWorkspace;
            LayoutableView newWorkspace;
            lock (_sync)
            {
                oldWorkspace = _workspaceHistory.LastOrDefault();
                if (_workspaceHistory.Remove(layoutableView))
                {
                    _workspaceHistory.Add(layoutableView);
                }

                newWorkspace = _workspaceHistory.LastOrDefault();
            }

            ViewShowRequested?.Invoke(layoutableView);
            OnWorkspaceChanged(oldWorkspace, newWorkspace);
        }

        public IEnumerable<LayoutableView> GetRegisteredViews()
        {
            lock (_sync)
            {
                return _registrationOrder.ToList();
            }
        }

        public IEnumerable<LayoutableView> GetRegisteredViewsByCategory(ContextCategory category)
        {
            lock (_sync)
            {
                return _registrationOrder.Where(view => view.ContextCategory.Overlaps(category)).ToList();
            }
        }

        public LayoutableView GetRegisteredViewById(string id)
        {
            lock (_sync)
            {
                return _registrationOrder.FirstOrDefault(view => view.Id == id);
            }
        }

        /// <summary>
        /// The model is registered in the container as the instance of <typeparamref name="TModel"/>,
        /// so the view model built next gets it in its constructor (or its Model property). The view gets the view model
        /// through its ViewModel property, or its DataContext when it has none.
        /// </summary>
        public LayoutableView CreateLayoutableView<TView, TViewModel, TModel>(ContextCategory category, TModel model, string description = null)
        {
            if (model != null)
            {
                _container.RegisterSingletonInstance<TModel>(model);
            }

            var viewModel = _container.Resolve<TViewModel>();
            AttachModel(viewModel, model);
            var view = _container.Resolve<TView>();
            AttachViewModel(view, viewModel);
            return new LayoutableView(view, category, _helpManager, description);
        }

        /// <summary>
        /// Sets the view model's public Model property when it is writable, takes the model and does
        /// not hold it yet (view models that take the model as a property rather than in their
        /// constructor). False when nothing was set.
        /// </summary>
        internal static bool AttachModel(object viewModel, object model)
        {
            if (viewModel == null || model == null)
            {
                return false;
            }

            var property = viewModel.GetType().GetProperty("Model", BindingFlags.Public | BindingFlags.Instance);
            if (property == null || !property.CanWrite || property.GetSetMethod() == null || !property.PropertyType.IsInstanceOfType(model))
            {
                return false;
            }

            if (property.CanRead && property.GetGetMethod() != null && ReferenceEquals(property.GetValue(viewModel), model))
            {
                return false;
            }

            property.SetValue(viewModel, model);
            return true;
        }

        /// <summary>
        /// Sets the view's ViewModel property when it takes the view model, else its DataContext.
        /// False when the view has neither.
        /// </summary>
        internal static bool AttachViewModel(object view, object viewModel)
        {
            if (view == null || viewModel == null)
            {
                return false;
            }

            foreach (var propertyName in new[] { "ViewModel", "DataContext" })
            {
                var property = view.GetType().GetProperty(propertyName, BindingFlags.Public | BindingFlags.Instance);
                if (property != null && property.CanWrite && property.PropertyType.IsInstanceOfType(viewModel))
                {
                    property.SetValue(view, viewModel);
                    return true;
                }
            }

            return false;
        }

        private void OnWorkspaceChanged(LayoutableView oldWorkspace, LayoutableView newWorkspace)
        {
            if (ReferenceEquals(oldWorkspace, newWorkspace))
            {
                return;
            }

            CurrentWorkspaceChanged?.Invoke(newWorkspace);
            _eventAggregator?.GetEvent<LayoutEvents.WorkspaceChangedEvent>().Publish(newWorkspace);
        }
    }
}
