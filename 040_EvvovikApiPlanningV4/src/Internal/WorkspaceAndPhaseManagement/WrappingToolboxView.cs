namespace Evvovik.Api.Planning.V4.Internal.WorkspaceAndPhaseManagement;

using System;
using System.Windows;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Shell.Layout;

internal class WrappingToolboxView : DockAbleView, IView<WrappingToolboxViewModel>
{
    private readonly IOwsCategorizedConfiguration _categorizedConfiguration;
    private string _viewTitle;

    public WrappingToolboxView(IOwsCategorizedConfiguration categorizedConfiguration)
    {
        _categorizedConfiguration = categorizedConfiguration;
    }

    public WrappingToolboxViewModel ViewModel
    {
        // Returns null when the DataContext is unset or holds another type.
        get => this.DataContext as WrappingToolboxViewModel;
        set => this.DataContext = value;
    }

    public override bool RemainVisibleInFullscreenMode => true;

    /// <summary>
    /// Reading this property always throws, so callers must not ask this view for a preview image.
    /// </summary>
    public override Uri PreviewUri => throw new NotSupportedException("PreviewUri is not supported");

    public override string ViewTitle => _viewTitle;

    protected override IOwsCategorizedConfiguration CategorizedConfiguration => _categorizedConfiguration;

    public void SetTitle(string title)
    {
        _viewTitle = title;
        // Raising the change after storing the field lets bound layout read the new title; without
        // it the host keeps showing the old one.
        NotifyPropertyChanged(nameof(ViewTitle));
    }
}
