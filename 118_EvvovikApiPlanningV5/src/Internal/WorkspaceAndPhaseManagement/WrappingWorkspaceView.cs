namespace Evvovik.Api.Planning.V5.Internal.WorkspaceAndPhaseManagement;

using System.Windows.Controls;
using VelnoLin.Presentation.Common.Contracts;

/// <summary>
/// This control is a content control for the <see cref="WrappingWorkspaceViewModel"/>.
/// </summary>
internal class WrappingWorkspaceView : ContentControl, IView<WrappingWorkspaceViewModel>
{
    /// <summary>
    /// Initializes a new instance of the <see cref="WrappingWorkspaceView"/> class.
    /// </summary>
    public WrappingWorkspaceView()
    {
    }

    /// <summary>
    /// Gets or sets the view model.
    /// </summary>
    /// <value>
    /// The view model.
    /// </value>
    public WrappingWorkspaceViewModel ViewModel
    {
        // Returns null when the data context is unset or holds an object of another type, because
        // the "as" cast does not throw.
        get => this.DataContext as WrappingWorkspaceViewModel;
        // Setting the view model replaces the data context, so bindings in the content re-evaluate
        // against the new instance.
        set => this.DataContext = value;
    }
}
