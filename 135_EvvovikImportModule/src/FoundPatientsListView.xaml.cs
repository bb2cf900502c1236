using System.Windows.Controls;
using Evvovik.PatientManagement;

namespace Evvovik.ImportModule;

/// <summary>
/// Provides a view on an <see cref="IPatientEntry"/> list.
/// </summary>
public sealed partial class FoundPatientsListView : UserControl
{
    /// <summary>
    /// Initializes a new <see cref="FoundPatientsListView"/>.
    /// </summary>
    public FoundPatientsListView()
    {
        // Builds the tree declared in the XAML, including the PART_Info rectangle.
        InitializeComponent();
    }
}
