// Stands in for TriggerBase and EventTrigger of the Blend SDK's System.Windows.Interactivity: a
// trigger attached to an element that runs its actions; EventTrigger runs them when the element
// raises the event named by EventName.
using System.Globalization;
using System.Reflection;
using System.Windows.Media.Animation;

namespace System.Windows.Interactivity
{
    public abstract class TriggerBase : Animatable, IAttachedObject
    {
        private readonly TriggerActionCollection _actions = new TriggerActionCollection();
        private DependencyObject _associatedObject;

        internal TriggerBase()
        {
        }

        public TriggerActionCollection Actions => _actions;

        protected DependencyObject AssociatedObject
        {
            get
            {
                ReadPreamble();
                return _associatedObject;
            }
        }

        DependencyObject IAttachedObject.AssociatedObject => AssociatedObject;

        /// <summary>
        /// Unlike the Blend SDK, this stub raises no PreviewInvoke first, so nothing can cancel the
        /// run.
        /// </summary>
        protected void InvokeActions(object parameter)
        {
            foreach (var action in _actions)
            {
                action.CallInvoke(parameter);
            }
        }

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }

        /// <summary>
        /// Any element is accepted here; the Blend SDK trigger checks it against its associated
        /// type constraint.
        /// </summary>
        public void Attach(DependencyObject dependencyObject)
        {
            if (dependencyObject == _associatedObject)
            {
                return;
            }

            if (_associatedObject != null)
            {
                throw new InvalidOperationException("The trigger is already attached to another element.");
            }

            WritePreamble();
            _associatedObject = dependencyObject;
            WritePostscript();
            _actions.Attach(dependencyObject);
            OnAttached();
        }

        public void Detach()
        {
            OnDetaching();
            WritePreamble();
            _associatedObject = null;
            WritePostscript();
            _actions.Detach();
        }
    }

    public class EventTrigger : TriggerBase
    {

        private object _source;
        private EventInfo _event;
        private Delegate _handler;

        public string EventName { get; set; } = "Loaded";

        protected override void OnAttached()
        {
            base.OnAttached();
            RegisterEvent(AssociatedObject);
        }

        protected override void OnDetaching()
        {
            UnregisterEvent();
            base.OnDetaching();
        }

        protected virtual void OnEvent(EventArgs eventArgs)
        {
            InvokeActions(eventArgs);
        }

        private void RegisterEvent(object source)
        {
            if (source == null || string.IsNullOrEmpty(EventName))
            {
                return;
            }

            var eventInfo = source.GetType().GetEvent(EventName);
            if (eventInfo == null)
            {
                throw new ArgumentException(string.Format(CultureInfo.CurrentCulture,
                    "{0} has no event named {1}.", source.GetType().Name, EventName));
            }

            // The handler takes (object, EventArgs), which binds to any event whose delegate has a
            // sender and an EventArgs-derived argument.
            _handler = Delegate.CreateDelegate(eventInfo.EventHandlerType, this, typeof(EventTrigger).GetMethod(nameof(HandleEvent), BindingFlags.Instance | BindingFlags.NonPublic));
            eventInfo.AddEventHandler(source, _handler);
            _source = source;
            _event = eventInfo;
        }

        private void UnregisterEvent()
        {
            if (_source != null && _event != null && _handler != null)
            {
                _event.RemoveEventHandler(_source, _handler);
            }

            _source = null;
            _event = null;
            _handler = null;
        }

        private void HandleEvent(object sender, EventArgs eventArgs)
        {
            OnEvent(eventArgs);
        }

        protected override Freezable CreateInstanceCore()
        {
            return new EventTrigger();
        }
    }
}
