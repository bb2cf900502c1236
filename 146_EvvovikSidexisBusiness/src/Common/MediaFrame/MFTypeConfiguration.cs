/*
 * Maps a media object, or a summary-container type, to a concrete MFType, optionally limited by a
 * requested MFType, and decides whether a frontal ceph frame must be switched between its AP and
 * PA variants. Every public lookup reduces its input to a System.Type (the runtime type of an
 * instance, or the generic argument) and forwards to one of two private matchers. Each matcher is
 * a first-match-wins chain of interface checks combined with a check on the requested type. The
 * presentation configuration loaded once in the constructor is the only shared state. It decides
 * the AP/PA choice both in the matchers and in RequiresTypeConversion.
 */
using System;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.Model.Contracts.Configuration;
using Evvovik.Sidexis.Business.Common.Configuration;
using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;

namespace Evvovik.Sidexis.Business.Common.MediaFrame {
    public class MFTypeConfiguration {
        /// <summary>
        /// Never null after construction, so the CephProjectionType reads below need no null guard.
        /// </summary>
        private readonly PresentationConfiguration _presentationConfiguration;

        /// <summary>
        /// The configuration is resolved once and kept, so later changes to it are not seen by this
        /// instance.
        /// </summary>
        public MFTypeConfiguration(IOwsCategorizedConfiguration owsCategorizedConfiguration) {
            // Lookup order is station-specific, then global, then a default instance; the first
            // non-null result wins.
            _presentationConfiguration = owsCategorizedConfiguration.LoadStationSpecificConfigurationFor<PresentationConfiguration>() ??
                                         owsCategorizedConfiguration.LoadGlobalConfigurationFor<PresentationConfiguration>() ?? new PresentationConfiguration();
        }

        /// <summary>
        /// Passes MFTypes.Any as the requested type, so whatever type it stands for acts as the
        /// filter in the matcher's chain.
        /// </summary>
        public bool TryDetermineMFType(IMediaSummaryContainer mediaSummaryContainer, out MFType type) {
            return TryDetermineMFType(mediaSummaryContainer, MFTypes.Any, out type);
        }

        public bool TryDetermineMFType(IMediaBaseModel baseModel, out MFType type) {
            return TryDetermineMFType(baseModel, MFTypes.Any, out type);
        }

        /// <summary>
        /// Uses the runtime type of the instance, so a null container throws NullReferenceException
        /// before any matching happens.
        /// </summary>
        public bool TryDetermineMFType(IMediaSummaryContainer mediaSummaryContainer, MFType type, out MFType specificType) {
            return TryDetermineMFTypeBySummaryContainerType(mediaSummaryContainer.GetType(), type, out specificType);
        }

        /// <summary>
        /// Uses the runtime type of the model, so a model class implementing several model
        /// interfaces is checked against all of them in the matcher's order.
        /// </summary>
        public bool TryDetermineMFType(IMediaBaseModel baseModel, MFType type, out MFType specificType) {
            return TryDetermineMFTypeByMediaBaseModelType(baseModel.GetType(), type, out specificType);
        }

        /// <summary>
        /// Matches on the static type argument without needing an instance, so an interface type
        /// argument is accepted and tested by IsAssignableFrom just like a class.
        /// </summary>
        public bool TryDetermineMFType<TMediaSummaryContainerModel>(MFType type, out MFType specificType)
            where TMediaSummaryContainerModel : IMediaSummaryContainer {
            return TryDetermineMFTypeBySummaryContainerType(typeof(TMediaSummaryContainerModel), type, out specificType);
        }

        /// <summary>
        /// Returns true only when a frontal ceph frame disagrees with the configured projection.
        /// targetType is then the configured variant; otherwise it stays null.
        /// </summary>
        public bool RequiresTypeConversion(MFType type, out MFType targetType) {
            targetType = null;
            switch (type) {
                // The type pattern also matches subclasses of MFTypePlanarCephFrontalPA. The when
                // guard compares against the configuration loaded in the constructor.
                case MFTypePlanarCephFrontalPA _ when _presentationConfiguration.CephProjectionType == CephProjectionType.AP:
                    targetType = MFTypes.PlanarCephFrontalAP;
                    return true;
                case MFTypePlanarCephFrontalAP _ when _presentationConfiguration.CephProjectionType == CephProjectionType.PA:
                    targetType = MFTypes.PlanarCephFrontalPA;
                    return true;
                // Covers every other frame type, including frontal frames that already match the
                // configured projection and a null type.
                default:
                    return false;
            }
        }

        /// <summary>
        /// The cases are tested top to bottom and the first true guard decides. The order of the
        /// volume cases therefore sets the priority when the requested type's class fits several
        /// candidates.
        /// </summary>
        private bool TryDetermineMFTypeByMediaBaseModelType(Type modelType, MFType type, out MFType specificType) {
            // Assigning null inside the switch expression clears the out parameter for every path.
            // Because the discard patterns always match, each case works like one branch of an
            // if/else chain.
            switch (specificType = null) {
                // The filter passes when the requested type's runtime class is MFTypeRasterImage
                // or a base of it. Because of the short circuit, type.GetType() runs only for
                // models that implement the interface, so a null type throws only then.
                case var _ when typeof(IRasterImageModel).IsAssignableFrom(modelType) && type.GetType().IsAssignableFrom(typeof(MFTypeRasterImage)):
                    specificType = MFTypes.RasterImage;
                    return true;
                // A raster model whose requested type does not fit stops here with false. Without
                // this stop it could fall into the later surface, CAD/CAM or volume cases if its
                // class also implemented one of those interfaces.
                case var _ when typeof(IRasterImageModel).IsAssignableFrom(modelType):
                    return false;
                case var _ when typeof(ISurfaceModel).IsAssignableFrom(modelType) && type.GetType().IsAssignableFrom(typeof(MFTypePerspective3D)):
                    specificType = MFTypes.Perspective3D;
                    return true;
                // Same early stop for surface models, so they never reach the CAD/CAM or volume
                // groups.
                case var _ when typeof(ISurfaceModel).IsAssignableFrom(modelType):
                    return false;
                case var _ when typeof(ICadCamCaseModel).IsAssignableFrom(modelType) && type.GetType().IsAssignableFrom(typeof(MFTypePerspective3D)):
                    specificType = MFTypes.Perspective3D;
                    return true;
                // Same early stop for CAD/CAM models. After this point only volume models can
                // still produce a result.
                case var _ when typeof(ICadCamCaseModel).IsAssignableFrom(modelType):
                    return false;
                // Volume models have no early stop. They try Perspective3D first, then panorama,
                // slices and ceph views, and fall to the default if none fits.
                case var _ when typeof(IVolumeModel).IsAssignableFrom(modelType) && type.GetType().IsAssignableFrom(typeof(MFTypePerspective3D)):
                    specificType = MFTypes.Perspective3D;
                    return true;
                case var _ when typeof(IVolumeModel).IsAssignableFrom(modelType) && type.GetType().IsAssignableFrom(typeof(MFTypePanorama)):
                    specificType = MFTypes.Panorama;
                    return true;
                case var _ when typeof(IVolumeModel).IsAssignableFrom(modelType) && type.GetType().IsAssignableFrom(typeof(MFTypePlanarSliceSagittalFromRight)):
                    specificType = MFTypes.PlanarSliceSagittalFromRight;
                    return true;
                case var _ when typeof(IVolumeModel).IsAssignableFrom(modelType) && type.GetType().IsAssignableFrom(typeof(MFTypePlanarSliceSagittalFromLeft)):
                    specificType = MFTypes.PlanarSliceSagittalFromLeft;
                    return true;
                case var _ when typeof(IVolumeModel).IsAssignableFrom(modelType) && type.GetType().IsAssignableFrom(typeof(MFTypePlanarSliceAxialFromAbove)):
                    specificType = MFTypes.PlanarSliceAxialFromAbove;
                    return true;
                case var _ when typeof(IVolumeModel).IsAssignableFrom(modelType) && type.GetType().IsAssignableFrom(typeof(MFTypePlanarSliceAxialFromBelow)):
                    specificType = MFTypes.PlanarSliceAxialFromBelow;
                    return true;
                case var _ when typeof(IVolumeModel).IsAssignableFrom(modelType) && type.GetType().IsAssignableFrom(typeof(MFTypePlanarSliceCoronalFromFront)):
                    specificType = MFTypes.PlanarSliceCoronalFromFront;
                    return true;
                case var _ when typeof(IVolumeModel).IsAssignableFrom(modelType) && type.GetType().IsAssignableFrom(typeof(MFTypePlanarSliceCoronalFromBack)):
                    specificType = MFTypes.PlanarSliceCoronalFromBack;
                    return true;
                case var _ when typeof(IVolumeModel).IsAssignableFrom(modelType) && type.GetType().IsAssignableFrom(typeof(MFTypePlanarSliceLsa)):
                    specificType = MFTypes.PlanarSliceLSA;
                    return true;
                case var _ when typeof(IVolumeModel).IsAssignableFrom(modelType) && type.GetType().IsAssignableFrom(typeof(MFTypePlanarSliceTsa)):
                    specificType = MFTypes.PlanarSliceTSA;
                    return true;
                // Resolves the generic frontal ceph request through the configuration. Example:
                // with CephProjectionType AP and no earlier case matching, the result is
                // PlanarCephFrontalAP. Any other configured value, not only PA, yields
                // PlanarCephFrontalPA.
                case var _ when typeof(IVolumeModel).IsAssignableFrom(modelType) && type.GetType().IsAssignableFrom(typeof(MFTypePlanarCephFrontal)):
                    if (_presentationConfiguration.CephProjectionType == CephProjectionType.AP)
                        specificType = MFTypes.PlanarCephFrontalAP;
                    else
                        specificType = MFTypes.PlanarCephFrontalPA;
                    return true;
                // Reached only when the requested class does not also fit MFTypePlanarCephFrontal,
                // because that earlier case would win.
                case var _ when typeof(IVolumeModel).IsAssignableFrom(modelType) && type.GetType().IsAssignableFrom(typeof(MFTypePlanarCephFrontalAP)):
                    specificType = MFTypes.PlanarCephFrontalAP;
                    return true;
                case var _ when typeof(IVolumeModel).IsAssignableFrom(modelType) && type.GetType().IsAssignableFrom(typeof(MFTypePlanarCephFrontalPA)):
                    specificType = MFTypes.PlanarCephFrontalPA;
                    return true;
                case var _ when typeof(IVolumeModel).IsAssignableFrom(modelType) && type.GetType().IsAssignableFrom(typeof(MFTypePlanarCephLateralFromRight)):
                    specificType = MFTypes.PlanarCephLateralFromRight;
                    return true;
                case var _ when typeof(IVolumeModel).IsAssignableFrom(modelType) && type.GetType().IsAssignableFrom(typeof(MFTypePlanarCephLateralFromLeft)):
                    specificType = MFTypes.PlanarCephLateralFromLeft;
                    return true;
                // No interface or filter combination matched, so false is returned with
                // specificType left null.
                default:
                    return false;
            }
        }

        /// <summary>
        /// Mirrors the model matcher but tests container interfaces, and it is reached through both
        /// the instance overloads and the generic overload.
        /// </summary>
        private bool TryDetermineMFTypeBySummaryContainerType(Type summaryContainerType, MFType type, out MFType specificType) {
            switch (specificType = null) {
                // The filter condition follows the same rule as in the model matcher: the
                // requested type's class must be the candidate MFType class or a base of it.
                case var _ when typeof(IRasterImageContainer).IsAssignableFrom(summaryContainerType) && type.GetType().IsAssignableFrom(typeof(MFTypeRasterImage)):
                    specificType = MFTypes.RasterImage;
                    return true;
                // Unlike the model matcher, there is no early stop after a failed category. A
                // container type implementing more than one container interface can still match a
                // later group.
                case var _ when typeof(ISurfaceContainer).IsAssignableFrom(summaryContainerType) && type.GetType().IsAssignableFrom(typeof(MFTypePerspective3D)):
                    specificType = MFTypes.Perspective3D;
                    return true;
                case var _ when typeof(ICadCamCaseContainer).IsAssignableFrom(summaryContainerType) && type.GetType().IsAssignableFrom(typeof(MFTypePerspective3D)):
                    specificType = MFTypes.Perspective3D;
                    return true;
                case var _ when typeof(IVolumeContainer).IsAssignableFrom(summaryContainerType) && type.GetType().IsAssignableFrom(typeof(MFTypePerspective3D)):
                    specificType = MFTypes.Perspective3D;
                    return true;
                case var _ when typeof(IVolumeContainer).IsAssignableFrom(summaryContainerType) && type.GetType().IsAssignableFrom(typeof(MFTypePanorama)):
                    specificType = MFTypes.Panorama;
                    return true;
                case var _ when typeof(IVolumeContainer).IsAssignableFrom(summaryContainerType) && type.GetType().IsAssignableFrom(typeof(MFTypePlanarSliceSagittalFromRight)):
                    specificType = MFTypes.PlanarSliceSagittalFromRight;
                    return true;
                case var _ when typeof(IVolumeContainer).IsAssignableFrom(summaryContainerType) && type.GetType().IsAssignableFrom(typeof(MFTypePlanarSliceSagittalFromLeft)):
                    specificType = MFTypes.PlanarSliceSagittalFromLeft;
                    return true;
                case var _ when typeof(IVolumeContainer).IsAssignableFrom(summaryContainerType) && type.GetType().IsAssignableFrom(typeof(MFTypePlanarSliceAxialFromAbove)):
                    specificType = MFTypes.PlanarSliceAxialFromAbove;
                    return true;
                case var _ when typeof(IVolumeContainer).IsAssignableFrom(summaryContainerType) && type.GetType().IsAssignableFrom(typeof(MFTypePlanarSliceAxialFromBelow)):
                    specificType = MFTypes.PlanarSliceAxialFromBelow;
                    return true;
                case var _ when typeof(IVolumeContainer).IsAssignableFrom(summaryContainerType) && type.GetType().IsAssignableFrom(typeof(MFTypePlanarSliceCoronalFromFront)):
                    specificType = MFTypes.PlanarSliceCoronalFromFront;
                    return true;
                case var _ when typeof(IVolumeContainer).IsAssignableFrom(summaryContainerType) && type.GetType().IsAssignableFrom(typeof(MFTypePlanarSliceCoronalFromBack)):
                    specificType = MFTypes.PlanarSliceCoronalFromBack;
                    return true;
                case var _ when typeof(IVolumeContainer).IsAssignableFrom(summaryContainerType) && type.GetType().IsAssignableFrom(typeof(MFTypePlanarSliceLsa)):
                    specificType = MFTypes.PlanarSliceLSA;
                    return true;
                case var _ when typeof(IVolumeContainer).IsAssignableFrom(summaryContainerType) && type.GetType().IsAssignableFrom(typeof(MFTypePlanarSliceTsa)):
                    specificType = MFTypes.PlanarSliceTSA;
                    return true;
                // Same configuration-driven AP/PA choice as for volume models, so both matchers
                // give the same answer for a generic frontal ceph request.
                case var _ when typeof(IVolumeContainer).IsAssignableFrom(summaryContainerType) && type.GetType().IsAssignableFrom(typeof(MFTypePlanarCephFrontal)):
                    if (_presentationConfiguration.CephProjectionType == CephProjectionType.AP)
                        specificType = MFTypes.PlanarCephFrontalAP;
                    else
                        specificType = MFTypes.PlanarCephFrontalPA;
                    return true;
                case var _ when typeof(IVolumeContainer).IsAssignableFrom(summaryContainerType) && type.GetType().IsAssignableFrom(typeof(MFTypePlanarCephFrontalAP)):
                    specificType = MFTypes.PlanarCephFrontalAP;
                    return true;
                case var _ when typeof(IVolumeContainer).IsAssignableFrom(summaryContainerType) && type.GetType().IsAssignableFrom(typeof(MFTypePlanarCephFrontalPA)):
                    specificType = MFTypes.PlanarCephFrontalPA;
                    return true;
                case var _ when typeof(IVolumeContainer).IsAssignableFrom(summaryContainerType) && type.GetType().IsAssignableFrom(typeof(MFTypePlanarCephLateralFromRight)):
                    specificType = MFTypes.PlanarCephLateralFromRight;
                    return true;
                case var _ when typeof(IVolumeContainer).IsAssignableFrom(summaryContainerType) && type.GetType().IsAssignableFrom(typeof(MFTypePlanarCephLateralFromLeft)):
                    specificType = MFTypes.PlanarCephLateralFromLeft;
                    return true;
                // Returns false with specificType null, as set in the switch expression.
                default:
                    return false;
            }
        }
    }
}
