using System.Windows;
using System.Windows.Controls;

namespace Evvovik.ImportModule;

/// <summary>
/// Provides a simple banner to display warning messages in the UI layer.
/// </summary>
public sealed partial class Warning : UserControl
{
    /// <summary>
    /// State keeping for the dependency property <see cref="WarningText"/>.
    /// </summary>
    public static readonly DependencyProperty WarningTextProperty =
        DependencyProperty.Register("WarningText", typeof(string), typeof(Warning), new PropertyMetadata());

    /// <inheritdoc />
    public Warning()
    {
        // Loads the XAML, which binds the text block to WarningText through the element named
        // root; before this call the banner shows nothing.
        InitializeComponent();
    }

    /// <summary>
    /// The warning text to display in the UI.
    /// </summary>
    public string WarningText
    {
        // Reads through the dependency property so values set by bindings, styles or SetValue are
        // all returned.
        get { return (string)GetValue(WarningTextProperty); }
        set { SetValue(WarningTextProperty, value); }
    }
}
