using System.Windows;
using System.Windows.Markup;
using System.Windows.Media.Media3D;
using Evvovik.Sidexis.Presentation.Common.MediaTimeline.TimelineView;

namespace Evvovik.Sidexis.Presentation.Common.MediaTimeline;

/// <summary>
/// Provides the basic implementation of an image presenter control.
/// </summary>
[ContentProperty(nameof(Model))]
public class ImagePresenterControlBase : TranslatableUIElement3D
{
    #region Model

    /// <summary>
    /// The property for the <see cref="Model"/> property.
    /// </summary>
    public static readonly DependencyProperty ModelProperty = DependencyProperty.Register(
        nameof(Model),
        typeof(Model3D),
        typeof(ImagePresenterControlBase),
        new PropertyMetadata(default(Model3D)));

    /// <summary>
    /// Sets or gets the actual presented model of the control.
    /// </summary>
    public Model3D Model
    {
        get => (Model3D)GetValue(ModelProperty);
        set => SetValue(ModelProperty, value);
    }
    #endregion

    #region protected methods

    /// <inheritdoc />
    protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
    {
        // Calling the base first keeps the standard property-change handling of the 3D element for
        // every property.
        base.OnPropertyChanged(e);
        // Changes to any other property only go through the base handling.
        if (e.Property == ModelProperty)
        {
            // Copying Model into Visual3DModel is what makes the element render the new model, so
            // every change, including a reset to null, replaces the shown visual.
            Visual3DModel = Model;
        }
    }

    #endregion

}
