using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Presentation.Common;
using VelnoLin.Presentation.Common.Contracts.ContextMenu;
using VelnoLin.Presentation.Model.Contracts.MediaFrame;
using VelnoLin.Presentation.Model.Interaction;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;
using VelnoLin.Tools.Types;

namespace VelnoLin.Presentation.Model.MediaFrame.Base
{
    /// <summary>
    /// The base of every media frame view model. It shows one <see cref="IMediaFrameModel"/>: the
    /// frame's place, size, zoom, panning and grayscale are the model's, read and written through,
    /// and every change of them on the model is raised as a change of the view model's property of
    /// the same name. The title is the view model's own (workspaces fill it). Interactors (mouse
    /// handling) are kept in the order of their priority.
    /// <para>
    /// Subclasses attach to the model in <see cref="OnModelChangedAttachListener"/>, which runs each
    /// time another model is set; what they attach there is detached when the model changes again.
    /// </para>
    /// </summary>
    public abstract class MediaFrameViewModelBase : ViewModelBase<IMediaFrameModel>, IMediaFrameViewModel
    {
        private static readonly RangeWithDefault<double> NoModelRange = RangeWithDefault.Of(0.0, 0.0, 0.0);

        private readonly INotifyPropertyChangedTalkThroughListener _modelListener;
        private readonly INotifyPropertyChangedListener _mediaRootListener;
        private readonly List<IInteractor> _interactors = new List<IInteractor>();
        private string _title;

        protected MediaFrameViewModelBase(ILoggerService loggerService,
            INotifyPropertyChangedTalkThroughListener notifyPropertyChangedTalkThroughListener,
            INotifyPropertyChangedListener mediaRootPropertyChangedListener)
        {
            if (loggerService == null)
                throw new ArgumentNullException(nameof(loggerService));

            Logger = loggerService.GetLogger(GetType());
            _modelListener = notifyPropertyChangedTalkThroughListener ?? throw new ArgumentNullException(nameof(notifyPropertyChangedTalkThroughListener));
            _mediaRootListener = mediaRootPropertyChangedListener ?? throw new ArgumentNullException(nameof(mediaRootPropertyChangedListener));
            ContextMenuConfig = new ContextMenuConfig();
        }

        protected ILogger Logger { get; }

        public string Title
        {
            get { return _title; }
            set { CompareSetRaiseProperty(ref _title, value); }
        }

        #region Forwarded to the model

        public double X
        {
            get { return Model?.X ?? 0.0; }
            set { SetOnModel(model => model.X = value); }
        }

        public double Y
        {
            get { return Model?.Y ?? 0.0; }
            set { SetOnModel(model => model.Y = value); }
        }

        public double Width
        {
            get { return Model?.Width ?? 0.0; }
            set { SetOnModel(model => model.Width = value); }
        }

        public double Height
        {
            get { return Model?.Height ?? 0.0; }
            set { SetOnModel(model => model.Height = value); }
        }

        /// <summary>The model's zoom (1 while there is no model); set within the model's zoom range.</summary>
        public double Zoom
        {
            get { return Model?.Zoom ?? 1.0; }
            set { SetOnModel(model => model.Zoom = value); }
        }

        public Vector Panning
        {
            get { return Model?.Panning ?? new Vector(); }
            set { SetOnModel(model => model.Panning = value); }
        }

        public double Brightness
        {
            get { return Model?.Brightness ?? 0.0; }
            set { SetOnModel(model => model.Brightness = value); }
        }

        public double Contrast
        {
            get { return Model?.Contrast ?? 0.0; }
            set { SetOnModel(model => model.Contrast = value); }
        }

        public RangeWithDefault<double> BrightnessRange => Model?.BrightnessRange ?? NoModelRange;

        public RangeWithDefault<double> ContrastRange => Model?.ContrastRange ?? NoModelRange;

        public IEnumerable<IAnnotationModel> Annotations => Model?.Annotations ?? Enumerable.Empty<IAnnotationModel>();

        /// <summary>The model's focus point; none while there is no model or the frame has none.</summary>
        public IOwsFocusPoint FocusPoint => Model?.FocusPoint;

        /// <summary>Writes through to the model; without a model the value is dropped.</summary>
        private void SetOnModel(Action<IMediaFrameModel> set)
        {
            var model = Model;
            if (model != null)
                set(model);
        }

        #endregion

        public ContextMenuConfig ContextMenuConfig { get; }

        /// <summary>Shows the annotations anew (they may name the anatomic regions).</summary>
        public virtual void OnAnatomicRegionsChanged()
        {
            RaisePropertyChanged(nameof(Annotations));
        }

        #region Interactors

        /// <summary>The interactors of the frame, lowest priority value first.</summary>
        public IReadOnlyList<IInteractor> Interactors => _interactors.ToList();

        /// <summary>
        /// Adds the interactor <paramref name="interactorFactory"/> makes for this frame; a factory
        /// that makes none adds nothing. Interactors of equal priority keep the order they came in.
        /// </summary>
        public virtual void AddInteractor(Func<IMediaFrameViewModel, IInteractor> interactorFactory)
        {
            if (interactorFactory == null)
                throw new ArgumentNullException(nameof(interactorFactory));

            var interactor = interactorFactory(this);
            if (interactor == null || _interactors.Contains(interactor))
                return;

            var priority = PriorityOf(interactor);
            var index = _interactors.FindIndex(existing => PriorityOf(existing) > priority);
            if (index < 0)
                _interactors.Add(interactor);
            else
                _interactors.Insert(index, interactor);

            (interactor as InteractorBase)?.OnAdded(this);
            RaisePropertyChanged(nameof(Interactors));
        }

        /// <summary>Removes <paramref name="interactor"/>; returns whether the frame had it.</summary>
        public virtual bool RemoveInteractor(IInteractor interactor)
        {
            if (interactor == null || !_interactors.Remove(interactor))
                return false;

            (interactor as InteractorBase)?.OnRemoved(this);
            RaisePropertyChanged(nameof(Interactors));
            return true;
        }

        /// <summary>Removes every interactor of type <paramref name="interactorType"/> (or derived from it).</summary>
        public void RemoveInteractors(Type interactorType)
        {
            foreach (var interactor in _interactors.Where(interactorType.IsInstanceOfType).ToList())
                RemoveInteractor(interactor);
        }

        /// <summary>True when the frame has an interactor of type <paramref name="interactorType"/> (or derived from it).</summary>
        public bool HasInteractor(Type interactorType)
        {
            return interactorType != null && _interactors.Any(interactorType.IsInstanceOfType);
        }

        /// <summary>
        /// Hands a mouse wheel turn at <paramref name="position"/> (frame pixels) to the interactors in
        /// priority order until one handles it.
        /// </summary>
        public bool HandleMouseWheel(Point position, int delta)
        {
            return _interactors.OfType<InteractorBase>().ToList().Any(interactor => interactor.OnMouseWheel(position, delta));
        }

        /// <summary>As <see cref="HandleMouseWheel"/>, for a press of the left mouse button.</summary>
        public bool HandleMouseLeftButtonDown(Point position, int clickCount)
        {
            return _interactors.OfType<InteractorBase>().ToList().Any(interactor => interactor.OnMouseLeftButtonDown(position, clickCount));
        }

        private static double PriorityOf(IInteractor interactor)
        {
            return (interactor as InteractorBase)?.Priority?.Value ?? double.MaxValue;
        }

        #endregion

        #region Model

        protected override void ModelChanged(IMediaFrameModel oldModel, IMediaFrameModel newModel)
        {
            base.ModelChanged(oldModel, newModel);

            _modelListener.Detach();
            _mediaRootListener.Detach();

            if (newModel != null)
            {
                _modelListener
                    .AttachPassThrough(newModel, model => model.X, this)
                    .AttachPassThrough(newModel, model => model.Y, this)
                    .AttachPassThrough(newModel, model => model.Width, this)
                    .AttachPassThrough(newModel, model => model.Height, this)
                    .AttachPassThrough(newModel, model => model.Zoom, this)
                    .AttachPassThrough(newModel, model => model.Panning, this)
                    .AttachPassThrough(newModel, model => model.Brightness, this)
                    .AttachPassThrough(newModel, model => model.Contrast, this)
                    .AttachPassThrough(newModel, model => model.Annotations, this)
                    .AttachPassThrough(newModel, model => model.FocusPoint, this);
                _mediaRootListener.Attach(newModel, model => model.MediaRoot, OnMediaRootChanged);

                OnModelChangedAttachListener(_modelListener);
                OnMediaRootChanged();
            }

            // Everything read through the model may differ now.
            RaisePropertyChanged(string.Empty);
        }

        /// <summary>
        /// Called after another (non-null) model was set: subclasses attach to it here and call base.
        /// The attachments end when the model changes again.
        /// </summary>
        protected virtual void OnModelChangedAttachListener(INotifyPropertyChangedTalkThroughListenerAttachOnly listener)
        {
        }

        /// <summary>Called when the model shows other media (and after another model was set).</summary>
        protected virtual void OnMediaRootChanged()
        {
        }

        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing)
            {
                _modelListener.Dispose();
                _mediaRootListener.Dispose();
                foreach (var interactor in _interactors.OfType<InteractorBase>().ToList())
                    interactor.OnRemoved(this);
                _interactors.Clear();
            }

            base.Dispose(isDisposing);
        }

        #endregion

        public override string ToString() => $"{GetType().Name} '{Title}' of {Model}";
    }
}
