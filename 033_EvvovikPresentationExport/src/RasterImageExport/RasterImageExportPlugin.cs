/*
 * Adapts raster export to the shell's export plugin contract. Resource texts and a packed icon
 * describe it, while starting and cancelling are delegated to the raster export model. It counts
 * as available only while at least one exportable image view exists.
 */
using System;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.Export;
using VelnoLin.Shell.Contracts.Export;
using IExportPlugin = VelnoLin.Shell.Contracts.Export.IExportPlugin;
using VelnoLin.Tools.Types;
using Evvovik.Export.Resources.Properties;
using Evvovik.Presentation.Export.RasterImageExport.Contracts;

namespace Evvovik.Presentation.Export.RasterImageExport
{
    public class RasterImageExportPlugin : NotifyPropertyChangedBase, IExportPlugin
    {
        private readonly IRasterImageExportModel _rasterImageExportModel;
        private readonly IExportableImageViewProvider _exportableImageViewProvider;

        public RasterImageExportPlugin(IRasterImageExportModel rasterImageExportModel, IExportableImageViewProvider exportableImageViewProvider)
        {
            _exportableImageViewProvider = exportableImageViewProvider;
            _rasterImageExportModel = rasterImageExportModel;
        }

        public string Name
        {
            get { return Resources.RasterImageExportName; }
        }

        public string Heading
        {
            get { return Resources.RasterImageExportHeading; }
        }

        public string Description
        {
            get { return Resources.RasterImageExportDescription; }
        }

        public Uri ExportIcon
        {
            get { return new Uri("pack://application:,,,/Evvovik.Sidexis.Common.Resources;component/Resources/Big/Icon_2DExportb.png"); }
        }

        public string ToolTip
        {
            get { return null; }
        }

        public bool IsEnabled
        {
            // Evaluated on each read but never observed, so bound UI sees changes only when
            // Refresh raises the notification.
            get { return _exportableImageViewProvider.ExportableImageViewInfo.Any(); }
        }

        public void ShowExport()
        {
            _rasterImageExportModel.ShowExport();
        }

        public void Refresh()
        {
            RaisePropertyChanged(() => IsEnabled);
        }

        public void CancelExport()
        {
            // Passing false ends the session without navigating back to the export view.
            _rasterImageExportModel.CancelExport(false);
        }
    }
}
