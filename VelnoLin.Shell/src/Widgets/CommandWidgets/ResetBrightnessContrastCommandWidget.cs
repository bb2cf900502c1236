using System.ComponentModel;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Shell.Widgets.Contracts;
using VelnoLin.Tools.Extensions;

namespace VelnoLin.Shell.Widgets.CommandWidgets
{
    /// <summary>
    /// Sets the brightness and contrast of the current frame back to the defaults of their ranges. It can run while
    /// either of them differs from its default.
    /// </summary>
    public class ResetBrightnessContrastCommandWidget : CommandWidgetModelBase<IMediaFrameModel>
    {
        public ResetBrightnessContrastCommandWidget(WidgetCategoryModel category)
            : base(OwsWidgetIds.ResetBrightnessContrast, category)
        {
        }

        protected override bool CanExecuteCommand()
        {
            return !Context.Brightness.AlmostEqual(Context.BrightnessRange.DefaultValue)
                   || !Context.Contrast.AlmostEqual(Context.ContrastRange.DefaultValue);
        }

        protected override void ExecuteCommand()
        {
            Context.Brightness = Context.BrightnessRange.DefaultValue;
            Context.Contrast = Context.ContrastRange.DefaultValue;
        }

        protected override void ContextChanged(IMediaFrameModel oldValue, IMediaFrameModel newValue)
        {
            base.ContextChanged(oldValue, newValue);

            if (oldValue != null)
            {
                oldValue.PropertyChanged -= HandleFramePropertyChanged;
            }

            if (newValue != null)
            {
                newValue.PropertyChanged += HandleFramePropertyChanged;
            }
        }

        private void HandleFramePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Brightness and contrast change while the user adjusts the frame, which decides whether a reset can run.
            if (string.IsNullOrEmpty(e?.PropertyName)
                || e.PropertyName == nameof(IMediaFrameModel.Brightness)
                || e.PropertyName == nameof(IMediaFrameModel.Contrast))
            {
                UpdateWidgetCommand?.Invoke();
            }
        }
    }
}
