/*
 * Declares a factory that builds media frame models from media base models, volume models and
 * raster image models. Most frame kinds come as a triple: a CanCreate check, a CalcMemCost method
 * that returns MemCostToken values, and a Create method. Raster image frames have no check, and
 * the panorama inspector and Copy have neither a check nor a cost method. The checks take summary
 * or volume containers, while cost and create take the models themselves. Overloads with MFType or
 * MFTypePlanar select the frame type.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;
using VelnoLin.Tools.Extensions.Memory;
using System.Collections.Generic;

namespace Evvovik.Sidexis.Business.Common.Contracts.MediaFrame
{
    public interface ISidexisMediaFrameFactory
    {
        bool CanCreateFrame(IMediaSummaryContainer mediaSummaryContainer);

        /// <summary>
        /// The cost is computed on an IMediaBaseModel, while the check above takes a summary
        /// container, so a caller needs the model itself before costing.
        /// </summary>
        IEnumerable<MemCostToken> CalcMemCostCreateFrame(IMediaBaseModel model);

        IMediaFrameModel CreateFrame(IMediaBaseModel model);

        bool CanCreateFrame(IMediaSummaryContainer mediaSummaryContainer, MFType type);

        bool CanCreateFrame(IMediaBaseModel model, MFType type);

        IEnumerable<MemCostToken> CalcMemCostCreateFrame(IMediaBaseModel model, MFType type);

        IMediaFrameModel CreateFrame(IMediaBaseModel model, MFType type);

        IEnumerable<MemCostToken> CalcMemCostCreateRasterImageFrame(IRasterImageModel model);

        IMediaFrameRasterImageModel CreateRasterImageFrame(IRasterImageModel model);

        bool CanCreatePerspective3DFrame(IVolumeContainer volumeContainer);

        IEnumerable<MemCostToken> CalcMemCostCreatePerspective3DFrame(IVolumeModel model);

        IMediaFrameVol3DModel CreatePerspective3DFrame(IVolumeModel model);

        bool CanCreatePlanarFrame(IVolumeContainer volumeContainer, MFTypePlanar type);

        IEnumerable<MemCostToken> CalcMemCostCreatePlanarFrame(IVolumeModel model, MFTypePlanar type);

        IMediaFrameVolSliceProjection CreatePlanarFrame(IVolumeModel model, MFTypePlanar type);

        bool CanCreatePanoramaFrame(IVolumeContainer volumeContainer);

        bool CanCreateSidexisMediaFrameSlice(IVolumeContainer volumeContainer, MFTypePlanar type);

        IEnumerable<MemCostToken> CalcMemCostCreateSidexisMediaFrameSlice(IVolumeModel model, MFTypePlanar type);

        IEnumerable<MemCostToken> CalcMemCostCreatePanoramaFrame(IVolumeModel model);

        IMediaFrameVolPanoramaModel CreatePanoramaFrame(IVolumeModel model);

        IMediaFramePanoramaInspectorModel CreatePanoramaInspector(IVolumeModel model);

        ISidexisMediaFrameSlice CreateSidexisMediaFrameSlice(IVolumeModel model, MFTypePlanar type);

        /// <summary>
        /// Success is reported only as a bool, so callers must check the result.
        /// </summary>
        bool TryChangeMediaFrameType(IMediaFrameModel model, MFType targetType);

        IMediaFrameModel Copy(IMediaFrameModel source);

        /// <summary>
        /// Triggers the addition of default annotations, e.g. sidexis specific slider annotations.
        /// </summary>
        /// <param name="frame">The frame to check for annotations of its needed annotations.</param>
        void AddDefaultAnnotations(IMediaFrameModel frame);
    }
}
