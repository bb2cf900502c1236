/*
 * Presents an OpenMediaWidget and its OpenMediaViewModel as a widget view model. The constructor
 * copies the widget's Id, marks it enabled, sets a medium presentation size and names its category
 * from the ViewIn resource. Disposing it also disposes the inner open-media view model.
 */
using VelnoLin.Presentation.Common;
using VelnoLin.Presentation.Controls.OpenMedia;
using VelnoLin.Shell.Widgets.Contracts;
using Evvovik.MediaDisplay.Resources.Properties;

namespace Evvovik.MediaDisplay.Widgets.OpenMediaWidget
{
    public class OpenMediaWidgetViewModel : ViewModelBase, IWidgetViewModel
    {
        private readonly OpenMediaWidget _widget;

        public OpenMediaWidgetViewModel(OpenMediaWidget widget, OpenMediaViewModel openMediaViewModel)
        {
            _widget = widget;
            Id = widget.Id;

            IsEnabled = true;
            Category = new WidgetCategoryViewModel() {DisplayName = Evvovik.MediaDisplay.Resources.Properties.Resources.ViewIn};
            PresentationSize = WidgetPresentationSize.Medium;
            OpenMediaViewModel = openMediaViewModel;
        }

        public IWidgetModel Model => _widget;
        public bool IsEnabled { get; private set; }
        public WidgetCategoryViewModel Category { get; private set; }
        public WidgetPresentationSize PresentationSize { get; private set; }
        public string Id { get; private set; }
        /// <summary>
        /// Group and HighLightWhenDisabled are never assigned here, so they stay null and false.
        /// </summary>
        public string Group { get; private set; }
        public bool HighLightWhenDisabled { get; private set; }

        public OpenMediaViewModel OpenMediaViewModel { get; private set; }

        protected override void Dispose(bool isDisposing)
        {
            // The inner view model is disposed only when isDisposing is true, and base disposal
            // runs in either case.
            if (isDisposing)
            {
                OpenMediaViewModel.Dispose();
            }

            base.Dispose(isDisposing);
        }
    }
}
