// Stands in for TriggerAction, TriggerAction<T>, TargetedTriggerAction and TargetedTriggerAction<T>
// of the Blend SDK's System.Windows.Interactivity: an action run by a trigger, optionally aimed at a
// target object other than the element it is attached to.
using System.Globalization;
using System.Windows.Media.Animation;

namespace System.Windows.Interactivity
{
    public abstract class TriggerAction : Animatable, IAttachedObject
    {
        public static readonly DependencyProperty IsEnabledProperty = DependencyProperty.Register(
            "IsEnabled", typeof(bool), typeof(TriggerAction), new FrameworkPropertyMetadata(true));

        private readonly Type _associatedType;
        private DependencyObject _associatedObject;

        internal TriggerAction(Type associatedType)
        {
            _associatedType = associatedType;
        }

        public bool IsEnabled
        {
            get => (bool)GetValue(IsEnabledProperty);
            set => SetValue(IsEnabledProperty, value);
        }

        protected DependencyObject AssociatedObject
        {
            get
            {
                ReadPreamble();
                return _associatedObject;
            }
        }

        protected virtual Type AssociatedObjectTypeConstraint => _associatedType;

        DependencyObject IAttachedObject.AssociatedObject => AssociatedObject;

        internal void CallInvoke(object parameter)
        {
            if (IsEnabled)
            {
                Invoke(parameter);
            }
        }

        protected abstract void Invoke(object parameter);

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }

        public void Attach(DependencyObject dependencyObject)
        {
            if (dependencyObject == _associatedObject)
            {
                return;
            }

            if (_associatedObject != null)
            {
                throw new InvalidOperationException("The action is already attached to another element.");
            }

            if (dependencyObject != null && !AssociatedObjectTypeConstraint.IsInstanceOfType(dependencyObject))
            {
                throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture,
                    "{0} can only be attached to a {1}, not to a {2}.", GetType().Name, AssociatedObjectTypeConstraint.Name, dependencyObject.GetType().Name));
            }

            WritePreamble();
            _associatedObject = dependencyObject;
            WritePostscript();
            OnAttached();
        }

        public void Detach()
        {
            OnDetaching();
            WritePreamble();
            _associatedObject = null;
            WritePostscript();
        }

        protected override Freezable CreateInstanceCore()
        {
            return (Freezable)Activator.CreateInstance(GetType());
        }
    }

    public abstract class TriggerAction<T> : TriggerAction where T : DependencyObject
    {
        protected TriggerAction()
            : base(typeof(T))
        {
        }

        protected new T AssociatedObject => (T)base.AssociatedObject;
    }

    /// <summary>
    /// This stub has no TargetName, so the target is TargetObject or the element; the Blend SDK
    /// class can also find the target by element name and report changes through OnTargetChanged.
    /// </summary>
    public abstract class TargetedTriggerAction : TriggerAction
    {
        public static readonly DependencyProperty TargetObjectProperty = DependencyProperty.Register(
            "TargetObject", typeof(object), typeof(TargetedTriggerAction), new FrameworkPropertyMetadata(null));

        private readonly Type _targetTypeConstraint;

        internal TargetedTriggerAction(Type targetTypeConstraint)
            : base(typeof(DependencyObject))
        {
            _targetTypeConstraint = targetTypeConstraint;
        }

        public object TargetObject
        {
            get => GetValue(TargetObjectProperty);
            set => SetValue(TargetObjectProperty, value);
        }

        /// <summary>
        /// The object the action works on: <see cref="TargetObject"/> when set, else the element the
        /// action is attached to.
        /// </summary>
        protected object Target
        {
            get
            {
                var target = TargetObject ?? AssociatedObject;
                if (target != null && !_targetTypeConstraint.IsInstanceOfType(target))
                {
                    throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture,
                        "{0} cannot work on a {1}; it needs a {2}.", GetType().Name, target.GetType().Name, _targetTypeConstraint.Name));
                }

                return target;
            }
        }

        protected Type TargetTypeConstraint => _targetTypeConstraint;
    }

    public abstract class TargetedTriggerAction<T> : TargetedTriggerAction where T : class
    {
        protected TargetedTriggerAction()
            : base(typeof(T))
        {
        }

        protected new T Target => (T)base.Target;
    }
}
