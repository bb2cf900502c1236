using System;
using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Tools.Types;

namespace VelnoLin.Business.MediaManagement.Annotations
{
    /// <summary>
    /// The base of the annotation models a frame shows: an identity and whether the annotation
    /// is hidden.
    /// </summary>
    public abstract class AnnotationModelBase : NotifyPropertyChangedBase, IAnnotationModel
    {
        private bool _isHidden;
        private bool _isSelected;

        protected AnnotationModelBase()
        {
            Guid = Guid.NewGuid();
        }

        /// <summary>The identity; settable so that well-known annotations keep a fixed one.</summary>
        public Guid Guid { get; set; }

        public bool IsHidden
        {
            get { return _isHidden; }
            set { CompareSetRaiseProperty(ref _isHidden, value); }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set { CompareSetRaiseProperty(ref _isSelected, value); }
        }

        /// <summary>
        /// A shallow copy with a new identity and without the original's subscribers; subclasses
        /// holding mutable state of their own copy it in an override.
        /// </summary>
        public virtual IAnnotationModel Copy()
        {
            var copy = (AnnotationModelBase)MemberwiseClone();
            copy.Guid = Guid.NewGuid();
            copy.ClearPropertyChangedSubscribers();
            return copy;
        }

        public override string ToString() => $"{GetType().Name} ({Guid}){(IsHidden ? " hidden" : string.Empty)}";
    }
}
