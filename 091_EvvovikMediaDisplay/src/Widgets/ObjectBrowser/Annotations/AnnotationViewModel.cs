/*
 * Wraps an annotation model for an object browser list and exposes its visibility, color,
 * selection and commands as bindable properties. Selection lives on the model: the IsSelected
 * setter writes it directly, and a handler on the model's PropertyChanged relays selection changes
 * made on the model itself. Color editing takes two steps: a picker writes PickedColor, and
 * ConfirmColorCommand copies that value into the model. Derived classes supply the icon, the
 * current value text and whether there are details to show.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Business.MediaManagement.Contracts.MediaAspects;
using VelnoLin.Presentation.Common;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Presentation.Model;

namespace Evvovik.MediaDisplay.Widgets.ObjectBrowser.Annotations
{
    public abstract class AnnotationViewModel : ViewModelBase
    {
        #region Fields

        private readonly IWidgetAnnotationModel _annotation;

        private readonly Action _annotationSelected;

        private readonly IOwsUICommand _removeCommand;

        private readonly IOwsUICommand _bringIntoFocusCommand;

        private readonly IOwsUICommand _confirmColorCommand;

        private Color _color;

        #endregion

        #region Constructor

        /// <summary>
        /// The annotation must implement INotifyPropertyChanged for the subscription below and
        /// IContainsColor for the Color property, or those casts throw InvalidCastException.
        /// </summary>
        protected AnnotationViewModel(IWidgetAnnotationModel annotation, Action removeAnnotation, Action annotationSelected)
        {
            _annotation = annotation;
            _annotationSelected = annotationSelected;

            _confirmColorCommand = new OwsUICommand(OnPickedColorChanged);
            // The command ignores its parameter and only calls the owner's callback, so the owner
            // does the actual removal.
            _removeCommand = new OwsUICommand(o => removeAnnotation());
            // Bringing into focus is done by selecting, and the IsSelected setter also sets
            // IsFocused.
            _bringIntoFocusCommand = new OwsUICommand(o => IsSelected = true);

            ((INotifyPropertyChanged)_annotation).PropertyChanged += AnnotationOnPropertyChanged;
        }
        #endregion

        #region Properties

        public abstract Brush TypeIcon { get; }

        public bool IsVisible
        {
            get
            {
                return !_annotation.IsHidden;
            }

            set
            {
                _annotation.IsHidden = !value;
            }
        }

        public Color Color
        {
            get
            {
                return ((IContainsColor)_annotation).Color;
            }

            // Writes through to the model and raises Color so bound swatches refresh.
            protected set
            {
                ((IContainsColor)_annotation).Color = value;
                RaisePropertyChanged(nameof(Color));
            }
        }

        /// <summary>
        /// Holds the picker's pending choice without raising a change, and the model is untouched
        /// until ConfirmColorCommand runs.
        /// </summary>
        public Color PickedColor
        {
            get
            {
                return _color;
            }
            set
            {
                _color = value;
            }
        }

        public IOwsUICommand ConfirmColorCommand
        {
            get
            {
                return _confirmColorCommand;
            }
        }

        public IOwsUICommand RemoveCommand
        {
            get
            {
                return _removeCommand;
            }
        }

        public IOwsUICommand BringIntoFocusCommand
        {
            get
            {
                return _bringIntoFocusCommand;
            }
        }

        public abstract string CurrentValue
        {
            get;
        }

        /// <summary>
        /// Only a selected annotation shows its details panel, and an unselected one collapses it.
        /// </summary>
        public Visibility DetailsViewVisibility
        {
            get
            {
                if (!IsSelected)
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }
        }

        public bool IsSelected
        {
            get
            {
                return _annotation.IsSelected;
            }

            // Selected and focused are always set together, and the callback runs only on true, so
            // deselecting refreshes bindings without calling it.
            set
            {
                _annotation.IsSelected = value;
                _annotation.IsFocused = value;

                if (value)
                {
                    _annotationSelected();
                }

                RaisePropertyChanged(nameof(IsSelected));
                RaisePropertyChanged(nameof(DetailsViewVisibility));
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Virtual so subclasses can extend what happens when a color is confirmed.
        /// </summary>
        protected virtual void OnPickedColorChanged(object objectParam)
        {
            Color = PickedColor;
        }

        private void AnnotationOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            // Only changes to the model's IsSelected are relayed, and any other property name
            // returns early.
            if (!propertyChangedEventArgs.PropertyName.Equals("IsSelected"))
            {
                return;
            }

            // The callback runs only if the model now reports itself selected.
            if (IsSelected)
            {
                _annotationSelected();
            }

            // DetailsViewVisibility depends on IsSelected, so its change is raised on this path too.
            RaisePropertyChanged(nameof(IsSelected));
            RaisePropertyChanged(nameof(DetailsViewVisibility));
        }
        #endregion

        public abstract bool HasDetailsContent
        {
            get;
        }
    }
}
