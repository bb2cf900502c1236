/*
 * Builds the entries of a context submenu that switches a media frame to another view type.
 * CreateItems wraps the caller's execute and canExecute delegates in a private builder, which
 * makes one item per view type and fills its text, tooltip, icon and brush from extension methods
 * on that type. Items carry a category key built from an index, which groups planar slices (1), 3D
 * and panorama (2) and the cephalometric views (3). The frontal ceph type is looked up through the
 * configuration on each call to CreateItems.
 */
using System;
using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Presentation.Common.Contracts.ContextMenu;
using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;
using Evvovik.Sidexis.Business.Common.MediaFrame;
using Evvovik.Sidexis.Common.Resources.Properties;

namespace Evvovik.Sidexis.Presentation.Common.MediaWorkspace;

public class ChangeViewContextMenuHelper
{
    private readonly MFTypeConfiguration _mfTypeConfiguration;

    /// <summary>
    /// Creates a new instance of <see cref="ChangeViewContextMenuHelper"/>.
    /// Some simple helper to create the context menu items to change the MF view.
    /// </summary>
    public ChangeViewContextMenuHelper(MFTypeConfiguration mfTypeConfiguration)
    {
        _mfTypeConfiguration = mfTypeConfiguration;
    }

    /// <summary>
    /// Creates the needed <see cref="ContextMenuItem"/> for the sub context menu to change the view.
    /// </summary>
    public IEnumerable<ContextMenuItem> CreateItems(Action<MFType> execute, Func<MFType, bool> canExecute)
    {
        // One builder serves all nine items, so every item shares the same pair of delegates.
        MFContextItemBuilder builder = new MFContextItemBuilder(execute, canExecute);

        return new[]
        {
            builder.CreateMenuItem(MFTypes.PlanarSliceAxial, 1),
            builder.CreateMenuItem(MFTypes.PlanarSliceSagittal, 1),
            builder.CreateMenuItem(MFTypes.PlanarSliceCoronal, 1),
            builder.CreateMenuItem(MFTypes.PlanarSliceTSA, 1),
            builder.CreateMenuItem(MFTypes.PlanarSliceLSA, 1),
            builder.CreateMenuItem(MFTypes.Perspective3D, 2),
            builder.CreateMenuItem(MFTypes.Panorama, 2),
            builder.CreateMenuItem(DetermineCephType(), 3),
            builder.CreateMenuItem(MFTypes.PlanarCephLateral, 3)
        };
    }

    private MFType DetermineCephType()
    {
        MFType type = null;
        // Asks the configuration for the frontal ceph type that fits a volume container; the
        // boolean result is not checked, so the menu uses whatever the call writes to type.
        _mfTypeConfiguration.TryDetermineMFType<IVolumeContainer>(MFTypes.PlanarCephFrontal, out type);

        return type;
    }


    private class MFContextItemBuilder
    {
        private readonly Action<MFType> _execute;
        private readonly Func<MFType, bool> _canExecute;

        public MFContextItemBuilder(Action<MFType> execute, Func<MFType, bool> canExecute)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public ContextMenuItem CreateMenuItem(MFType type, int categoryIndex)
        {
            // The view type is the command parameter, and both lambdas cast it back to MFType, so
            // running or checking an item hands that same type to the caller's delegates.
            ContextMenuItem item = new ContextMenuItem(null, param => _execute((MFType)param), param => _canExecute((MFType)param), type);
            item.Text = type.ToTextResource();
            item.Tooltip = string.Format(MFTypeResources.ContextMenu_Tooltip_ChangeProjection, type.ToTextResource());
            item.IconResourceKey = type.ToIconUri();
            item.IconBrushResourceKey = type.ToIconBrushResourceKey();
            // For example, categoryIndex 2 gives "changeView2", which Perspective3D and Panorama
            // share.
            item.CategoryKey = "changeView" + categoryIndex;

            return item;
        }
    }
}
