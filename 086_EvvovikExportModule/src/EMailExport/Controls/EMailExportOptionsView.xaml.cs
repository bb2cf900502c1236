/*
 * Defines the dockable options view for e-mail export, which takes its title from resources, stays
 * visible in fullscreen mode and offers no preview.
 */
namespace Evvovik.ExportModule.EMailExport.Controls;

using System;
using System.Windows.Controls;

using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Shell.Layout;
using VelnoLin.Tools.Exceptions;

using VelnoLin.Business.Model.Contracts.Configuration;

using Evvovik.Export.Resources.Properties;

/// <summary>
///     Interaction logic for EMailExportOptionsView.xaml
/// </summary>
[ViewSortHint("10")]
public partial class EMailExportOptionsView : DockAbleView
{
    private readonly IOwsCategorizedConfiguration _categorizedConfiguration;

    /// <summary>
    /// Gives the base view its configuration through the private field instead of storing one
    /// itself.
    /// </summary>
    protected override IOwsCategorizedConfiguration CategorizedConfiguration => _categorizedConfiguration;

    public override bool RemainVisibleInFullscreenMode => true;

    public override string ViewTitle => Resources.Config_OptionsViewTitle;

    /// <summary>
    /// Reading this property always throws, so callers must not request a preview for this view.
    /// </summary>
    public override Uri PreviewUri => throw new OwsNotSupportedException("PreviewUri is not supported");
}
