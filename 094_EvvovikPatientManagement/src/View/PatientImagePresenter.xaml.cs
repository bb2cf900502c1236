/*
 * Holds the inputs of a patient image control as dependency properties, so markup can bind, style
 * or animate them: a pending image task, a pending gender task, two show switches, a small-image
 * switch and an automation identifier. Each CLR property only reads or writes its registered
 * dependency property. The constructor loads the control's markup, and the code-behind holds no
 * display logic of its own.
 */
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using VelnoLin.Tools;

namespace Evvovik.PatientManagement.View
{
    /// <summary>
    /// Interaction logic for PatientImagePresenter.xaml
    /// </summary>
    public partial class PatientImagePresenter : UserControl
    {
        public PatientImagePresenter()
        {
            InitializeComponent();
        }

        /// <summary>
        /// With a null default, no image task exists until one is bound or set, so readers of
        /// PatientImageTask must expect null as well as an unfinished task.
        /// </summary>
        public static readonly DependencyProperty PatientImageTaskProperty = DependencyProperty.Register(
            nameof(PatientImageTask),
            typeof(Task<ImageSource>),
            typeof(PatientImagePresenter),
            new(null));

        /// <summary>
        /// Defaults to an already-completed task holding Sex.NotKnown, so an unset GenderTask is
        /// never null; every instance shares this one task object, which is harmless because a
        /// finished task cannot change.
        /// </summary>
        public static readonly DependencyProperty GenderTaskProperty = DependencyProperty.Register(
            nameof(GenderTask),
            typeof(Task<Sex>),
            typeof(PatientImagePresenter),
            new PropertyMetadata(Task.FromResult(Sex.NotKnown)));

        /// <summary>
        /// Both show switches default to true, and UseSmallImage defaults to false.
        /// </summary>
        public static readonly DependencyProperty ShowPatientImageProperty = DependencyProperty.Register(
            nameof(ShowPatientImage),
            typeof(bool),
            typeof(PatientImagePresenter),
            new(true));

        public static readonly DependencyProperty ShowGenderProperty = DependencyProperty.Register(
            nameof(ShowGender),
            typeof(bool),
            typeof(PatientImagePresenter),
            new(true));

        public static readonly DependencyProperty UseSmallImageProperty = DependencyProperty.Register(
            nameof(UseSmallImage),
            typeof(bool),
            typeof(PatientImagePresenter),
            new(false));

        public static readonly DependencyProperty ImageAutomationIdProperty = DependencyProperty.Register(
            nameof(ImageAutomationId),
            typeof(string),
            typeof(PatientImagePresenter),
            new(null));

        public Task<ImageSource> PatientImageTask
        {
            // The cast does not fail, because the registration limits stored values to
            // Task<ImageSource>; a stored null casts to null.
            get => (Task<ImageSource>)GetValue(PatientImageTaskProperty);
            set => SetValue(PatientImageTaskProperty, value);
        }

        public Task<Sex> GenderTask
        {
            get => (Task<Sex>)GetValue(GenderTaskProperty);
            set => SetValue(GenderTaskProperty, value);
        }

        public bool ShowPatientImage
        {
            get => (bool)GetValue(ShowPatientImageProperty);
            set => SetValue(ShowPatientImageProperty, value);
        }

        public bool ShowGender
        {
            get => (bool)GetValue(ShowGenderProperty);
            set => SetValue(ShowGenderProperty, value);
        }

        public bool UseSmallImage
        {
            get => (bool)GetValue(UseSmallImageProperty);
            set => SetValue(UseSmallImageProperty, value);
        }

        public string ImageAutomationId
        {
            get => (string)GetValue(ImageAutomationIdProperty);
            set => SetValue(ImageAutomationIdProperty, value);
        }
    }
}
