using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using VelnoLin.Tools;
using Evvovik.PatientManagement.Internal;
namespace Evvovik.PatientManagement.View
{
  /// <summary>
  /// Logical interaction for GenderImagePresenter.xaml
  /// </summary>
  public partial class GenderImagePresenter : UserControl
  {
    /// <summary>
    /// Gender Property
    /// </summary>
    public static readonly DependencyProperty GenderProperty = DependencyProperty.Register("Gender", typeof(Sex?), typeof(GenderImagePresenter), new FrameworkPropertyMetadata(default(Sex), OnGenderPropertyChanged));

    /// <summary>
    /// The default image is the large picture for default(Sex), matching the default of Gender, so
    /// the control shows a picture before any change callback runs.
    /// </summary>
    private static readonly DependencyPropertyKey GenderImagePropertyKey = DependencyProperty.RegisterReadOnly("GenderImage", typeof(ImageSource), typeof(GenderImagePresenter), new PropertyMetadata(PatientDummyImageHelper.GetDummyImage(default(Sex))));

    /// <summary>
    /// GenderImage Property
    /// </summary>
    public static readonly DependencyProperty GenderImageProperty = GenderImagePropertyKey.DependencyProperty;

    /// <summary>
    /// UseSmallImage Property
    /// </summary>
    public static readonly DependencyProperty UseSmallImageProperty = DependencyProperty.Register("UseSmallImage", typeof(bool), typeof(GenderImagePresenter), new FrameworkPropertyMetadata(false, OnUseSmallImagePropertyChanged));

    /// <summary>
    /// ImageAutomationId Property
    /// </summary>
    public static readonly DependencyProperty ImageAutomationIdProperty = DependencyProperty.Register("ImageAutomationId", typeof(string), typeof(GenderImagePresenter), new PropertyMetadata(null));

    /// <summary>
    /// Class constructor
    /// </summary>
    public GenderImagePresenter()
    {
      InitializeComponent();
    }

    /// <summary>
    /// Gets or sets the gender.
    /// </summary>
    /// <value>The gender.</value>
    public Sex? Gender
    {
      get { return (Sex?)GetValue(GenderProperty); }
      set { SetValue(GenderProperty, value); }
    }

    /// <summary>
    /// Gets the gender image (readonly).
    /// </summary>
    /// <value>The gender image.</value>
    public ImageSource GenderImage
    {
      get { return (ImageSource)GetValue(GenderImageProperty); }
      private set { SetValue(GenderImagePropertyKey, value); }
    }

    /// <summary>
    /// Indicates whether the small version of the male or female icons are to be
    /// used.
    /// </summary>
    public bool UseSmallImage
    {
      get { return (bool)GetValue(UseSmallImageProperty); }
      set { SetValue(UseSmallImageProperty, value); }
    }

    /// <summary>
    /// Identifier of the image element for UI automation
    /// </summary>
    public string ImageAutomationId
    {
      get { return (string)this.GetValue(ImageAutomationIdProperty); }
      set { this.SetValue(ImageAutomationIdProperty, value); }
    }

    /// <summary>
    /// Called when [gender property changed].
    /// </summary>
    /// <param name="dependencyObject">The presenter whose property changed.</param>
    /// <param name="args">The <see cref="System.Windows.DependencyPropertyChangedEventArgs">RoutedPropertyChangedEventArgs</see> instance containing the event data.</param>
    public static void OnGenderPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args)
    {
      // The cast holds because this callback is registered only in this type's metadata.
      GenderImagePresenter presenter = (GenderImagePresenter)dependencyObject;
      presenter.SetGenderImage();
    }

    /// <summary>
    /// Called when [toggled useSmallImage].
    /// </summary>
    /// <param name="dependencyObject">The presenter whose property changed.</param>
    /// <param name="args">The <see cref="System.Windows.DependencyPropertyChangedEventArgs">RoutedPropertyChangedEventArgs</see> instance containing the event data.</param>
    public static void OnUseSmallImagePropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args)
    {
      // Switching size alone must refresh the picture, because the gender callback does not fire
      // when only UseSmallImage changes.
      GenderImagePresenter presenter = (GenderImagePresenter)dependencyObject;
      presenter.SetGenderImage();
    }

    /// <summary>
    /// Sets the gender image.
    /// </summary>
    private void SetGenderImage()
    {
      // Gender is nullable, but its metadata default is a non-null default(Sex), so it is null
      // only when set to null explicitly.
      Sex? gender = Gender;
      if (!gender.HasValue)
      {
        // A null gender leaves the current image in place instead of clearing it, so the control
        // never shows an empty picture after it has shown one.
        return;
      }

      // UseSmallImage and Gender are read together here, so changing either one leads to the same
      // pick: small or large picture for the current gender.
      if (UseSmallImage)
      {
        GenderImage = PatientDummyImageHelper.GetSmallDummyImage(gender.GetValueOrDefault());
      }
      else
      {
        GenderImage = PatientDummyImageHelper.GetDummyImage(gender.GetValueOrDefault());
      }
    }
  }
}
