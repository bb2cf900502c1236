/*
 * Holds an integer order paired with an annotation view model. Both properties simply read and
 * write backing fields, with no validation and no change notification.
 */
using Evvovik.MediaDisplay.Widgets.ObjectBrowser.Annotations;

namespace Evvovik.MediaDisplay.Widgets.ObjectBrowser.MediaFrames
{
    internal class OrderViewModelPair
    {
        public int Order {
            get { return _order; }
            set { _order = value; }
        }

        public AnnotationViewModel ViewModel {
            get { return _viewModel; }
            set { _viewModel = value; }
        }

        private int _order;
        private AnnotationViewModel _viewModel;
    }
}
