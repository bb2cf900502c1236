/*
 * Declares a presenter control whose whole state is two dependency properties: a Task that
 * produces MediaCollectionData and a boolean ShowMediaCollection flag. The class has no logic
 * beyond InitializeComponent.
 */
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Evvovik.PatientManagement.Data;

namespace Evvovik.PatientManagement.View
{
    public partial class MediaCollectionPresenter : UserControl
    {
        /// <summary>
        /// Defaults to null, so no task is held until one is assigned; the property holds the Task
        /// itself, not its result.
        /// </summary>
        public static readonly DependencyProperty MediaCollectionDataTaskProperty = DependencyProperty.Register(nameof(MediaCollectionDataTask), typeof(Task<MediaCollectionData>), typeof(MediaCollectionPresenter), new PropertyMetadata(null));
        public Task<MediaCollectionData> MediaCollectionDataTask
        {
            get => (Task<MediaCollectionData>)GetValue(MediaCollectionDataTaskProperty);
            set => SetValue(MediaCollectionDataTaskProperty, value);
        }

        public static readonly DependencyProperty ShowMediaCollectionProperty = DependencyProperty.Register(nameof(ShowMediaCollection), typeof(bool), typeof(MediaCollectionPresenter), new PropertyMetadata(default(bool)));
        public bool ShowMediaCollection
        {
            get => (bool) GetValue(ShowMediaCollectionProperty);
            set => SetValue(ShowMediaCollectionProperty, value);
        }

        public MediaCollectionPresenter()
        {
            InitializeComponent();
        }
    }
}
