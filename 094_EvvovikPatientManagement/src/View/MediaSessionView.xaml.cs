/*
 * Code-behind for a media session view. It has two dependency properties: a task that yields the
 * session view model, and a show flag that defaults to true. It also holds one default image
 * shared by every instance. On hover, the cursor shows whether the session under the pointer can
 * be restored.
 */
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using VelnoLin.Presentation.Controls;
using VelnoLin.Tools.Extensions;
using Evvovik.PatientManagement.ViewModel;

namespace Evvovik.PatientManagement.View
{
    public partial class MediaSessionView
    {
        /// <summary>
        /// The default is null, so no task is set until one is bound or assigned.
        /// </summary>
        public static readonly DependencyProperty MediaSessionViewModelTaskProperty = DependencyProperty.Register(nameof(MediaSessionViewModelTask), typeof(Task<MediaSessionViewModel>), typeof(MediaSessionView), new PropertyMetadata(null));

        public static readonly DependencyProperty ShowMediaSessionProperty = DependencyProperty.Register(nameof(ShowMediaSession), typeof(bool), typeof(MediaSessionView), new PropertyMetadata(true));

        /// <summary>
        /// This loads once when the type initializes, from a pack URI in a resource assembly. If
        /// the load throws, type initialization fails and no view can be created.
        /// </summary>
        public static readonly ImageSource DefaultImage =
            ImageHelper.LoadFromUri(new System.Uri("pack://application:,,,/Evvovik.Sidexis.Common.Resources;component/Resources/Big/DefaultImage.png", System.UriKind.Absolute));

        static MediaSessionView()
        {
            // Freezing makes the image read-only and usable across threads, so all views can share
            // this one instance.
            DefaultImage.Freeze();
        }

        public MediaSessionView()
        {
            InitializeComponent();
        }

        public Task<MediaSessionViewModel> MediaSessionViewModelTask
        {
            get => (Task<MediaSessionViewModel>)GetValue(MediaSessionViewModelTaskProperty);
            set => SetValue(MediaSessionViewModelTaskProperty, value);
        }

        public bool ShowMediaSession
        {
            get => (bool)GetValue(ShowMediaSessionProperty);
            set => SetValue(ShowMediaSessionProperty, value);
        }

        private void OnMouseEnter(object sender, MouseEventArgs eventArgs)
        {
            FrameworkElement element = (FrameworkElement)sender;

            // This reads the sender's DataContext rather than the view's own, because inside a
            // template the two can differ.
            MediaSessionViewModel sessionViewModel = (MediaSessionViewModel)element.DataContext;

            // A null view model or a false answer gives the No cursor. Only an explicit true gives
            // Hand.
            element.Cursor = sessionViewModel?.CanRestoreSession(null) == true ? Cursors.Hand : Cursors.No;
            element.ForceCursor = true;
        }

        private void OnMouseLeave(object sender, MouseEventArgs eventArgs)
        {
            FrameworkElement element = (FrameworkElement)sender;
            element.ForceCursor = false;
        }
    }
}
