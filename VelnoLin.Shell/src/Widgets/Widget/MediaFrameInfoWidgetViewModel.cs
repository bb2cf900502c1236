using System;
using System.ComponentModel;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Shell.Widgets.Contracts;
using VelnoLin.Tools.Types;

namespace VelnoLin.Shell.Widgets.Widget
{
    /// <summary>
    /// View model of the media frame info widget: the title of the frame that is the widget's context, kept up to
    /// date while the context or the frame's title changes.
    /// </summary>
    public class MediaFrameInfoWidgetViewModel<TContext> : NotifyPropertyChangedBase, IWidgetViewModel
    {
        private readonly WidgetVisualizationInfo _visualizationInfo;
        private IMediaFrameModel _frame;

        public MediaFrameInfoWidgetViewModel(IWidgetModel<TContext> widgetModel, WidgetVisualizationInfo visualizationInfo)
        {
            Model = widgetModel ?? throw new ArgumentNullException(nameof(widgetModel));
            // A missing visualization info is replaced by a default one, so Category and
            // PresentationSize never hit a null here.
            _visualizationInfo = visualizationInfo ?? new WidgetVisualizationInfo();
            if (Model is INotifyPropertyChanged notifying)
            {
                notifying.PropertyChanged += HandleModelPropertyChanged;
            }

            // A context that isn't an IMediaFrameModel counts as no frame, and Title is then
            // empty.
            SetFrame(Model.Context as IMediaFrameModel);
        }

        public IWidgetModel<TContext> Model { get; }

        public string Id => Model.Id;

        public WidgetCategoryViewModel Category => _visualizationInfo.Category;

        public WidgetPresentationSize PresentationSize => _visualizationInfo.PresentationSize;

        /// <summary>
        /// The title of the frame shown; empty without a frame.
        /// </summary>
        public string Title => _frame?.Title ?? string.Empty;

        private void HandleModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A null or empty property name means all properties changed, so the context is read
            // again too.
            if (string.IsNullOrEmpty(e?.PropertyName) || e.PropertyName == nameof(IWidgetModel<TContext>.Context))
            {
                SetFrame(Model.Context as IMediaFrameModel);
            }
        }

        private void SetFrame(IMediaFrameModel frame)
        {
            // The old frame is unsubscribed first, so it no longer raises Title here. Setting the
            // same frame again still leaves exactly one handler.
            if (_frame != null)
            {
                _frame.PropertyChanged -= HandleFramePropertyChanged;
            }

            _frame = frame;
            if (_frame != null)
            {
                _frame.PropertyChanged += HandleFramePropertyChanged;
            }

            // Raised even when the frame is unchanged, so bound views always read Title again.
            RaisePropertyChanged(nameof(Title));
        }

        private void HandleFramePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(e?.PropertyName) || e.PropertyName == nameof(IMediaFrameModel.Title))
            {
                RaisePropertyChanged(nameof(Title));
            }
        }
    }
}
