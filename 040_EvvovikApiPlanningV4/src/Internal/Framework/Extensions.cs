/*
 * Converts media models and media summary containers into the API's MediaInfo types, and maps a
 * few other internal values to API types. Each conversion picks a MediaInfo subtype from the
 * runtime type of the input and, for dependent media, from its parent. Extensions and projections
 * carry a VolumeMediaInfo built from their parent volume. Input that matches no supported case
 * becomes an UnknownMediaInfo instead of failing. Frame conversion also attaches view data, taking
 * the focus point and rotation from the source workspace where it supplies them. AssertCalledOnce
 * backs the one-time guard in ExportRegistrar.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryTypes.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using Evvovik.Api.Planning.V4.MediaModelTypes;
using Point3D = System.Windows.Media.Media3D.Point3D;
using Vector3D = System.Windows.Media.Media3D.Vector3D;

namespace Evvovik.Api.Planning.V4.Internal.Framework
{
    // ReSharper disable once InconsistentNaming
    internal static class Extensions
    {
        /// <summary>
        /// ToList converts every frame right away, so view state is read from the workspace at call
        /// time and not on later enumeration.
        /// </summary>
        public static IEnumerable<MediaInfo> ToMediaInfo(this IEnumerable<IMediaFrameModel> mediaFrameModels, IMediaWorkspaceBase sourceWorkspace = null)
        {
            return mediaFrameModels.Select(mediaFrameModel => mediaFrameModel.ToMediaInfo(sourceWorkspace)).ToList();
        }

        /// <summary>
        /// Only volume results get view information; other media are returned exactly as the media
        /// root conversion produced them.
        /// </summary>
        private static MediaInfo ToMediaInfo(this IMediaFrameModel mediaFrameModel, IMediaWorkspaceBase sourceWorkspace = null)
        {
            var mediaInfo = mediaFrameModel.MediaRoot.ToMediaInfo();
            if (mediaInfo is VolumeMediaInfo managedVolume)
            {
                var workspaceFocusStateProvider = sourceWorkspace as IViewFocusStateProvider;
                var rotationInformationProvider = sourceWorkspace as Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace.IViewDirectionProvider;
                // The workspace's focus wins when it implements IViewFocusStateProvider;
                // otherwise, for example when sourceWorkspace is null, the frame's own
                // DisplayFocus.Point is used.
                Point3D focusPoint = workspaceFocusStateProvider?.GetViewFocus().FocusPointPosition ?? mediaFrameModel.DisplayFocus.Point;
                // Stays null when the workspace is not an IViewDirectionProvider, or when
                // TryGetRotationVector yields null.
                Vector3D? rotationAsVector = rotationInformationProvider?.TryGetRotationVector();

                managedVolume.SupplyViewInformation(new VolumeViewInfo(focusPoint, rotationAsVector));
            }
            return mediaInfo;
        }

        /// <summary>
        /// Extensions and raster images are mapped only when their parent is a volume; for example,
        /// a raster image under another parent drops to UnknownMediaInfo.
        /// </summary>
        private static MediaInfo ToMediaInfo(this IMediaBaseModel mediaBaseModel)
        {
            if (mediaBaseModel is IVolumeModel volumeModel)
            {
                return volumeModel.ToMediaInfo();
            }
            if (mediaBaseModel is IExtensionMediaModel extensionMediaModel && extensionMediaModel.ParentNode is IVolumeModel)
            {
                return extensionMediaModel.ToMediaInfo();
            }
            if (mediaBaseModel is IRasterImageModel rasterImageModel && rasterImageModel.ParentNode is IVolumeModel)
            {
                return rasterImageModel.ToMediaInfo();
            }

            return new UnknownMediaInfo(mediaBaseModel.Guid, mediaBaseModel.Name, mediaBaseModel.CreationTimeStamp, mediaBaseModel.MediaDescriptor.LogicalName, mediaBaseModel.ClassicRegions, mediaBaseModel.RootNode.Patient.Guid);
        }

        public static ExtensionMediaInfo ToMediaInfo(this IExtensionMediaModel extensionMediaModel)
        {
            // The parent node is converted first, by the ToMediaInfo overload matching its type,
            // and becomes the parent part of the result.
            return new ExtensionMediaInfo(
                extensionMediaModel.ParentNode.ToMediaInfo(),
                extensionMediaModel.Guid,
                extensionMediaModel.Name,
                extensionMediaModel.CreationTimeStamp,
                extensionMediaModel.MediaDescriptor.LogicalName,
                extensionMediaModel.ClassicRegions,
                extensionMediaModel.RootNode.Patient.Guid
            );
        }

        /// <summary>
        /// A raster image under a volume is reported as a projection of that volume.
        /// </summary>
        private static ProjectionMediaInfo ToMediaInfo(this IRasterImageModel rasterImageModel)
        {
            return new ProjectionMediaInfo(
                ((IVolumeModel)rasterImageModel.ParentNode).ToMediaInfo(),
                rasterImageModel.Guid,
                rasterImageModel.Name,
                rasterImageModel.CreationTimeStamp,
                rasterImageModel.MediaDescriptor.LogicalName,
                rasterImageModel.ClassicRegions,
                rasterImageModel.RootNode.Patient.Guid
            );
        }

        private static VolumeMediaInfo ToMediaInfo(this IVolumeModel volumeModel)
        {
            return new VolumeMediaInfo(
                volumeModel.Guid,
                volumeModel.Name,
                volumeModel.CreationTimeStamp,
                volumeModel.MediaDescriptor.LogicalName,
                volumeModel.ClassicRegions,
                volumeModel.RootNode.Patient.Guid
                );
        }

        #region MediaSummary

        public static IEnumerable<MediaInfo> ToMediaInfo(this IEnumerable<IMediaSummaryContainer> mediaSummaryContainers)
        {
            // The method group binds to the single-container overload, and ToList converts every
            // container eagerly.
            return mediaSummaryContainers.Select(ToMediaInfo).ToList();
        }

        /// <summary>
        /// Checked in order: volume, volume-anchored extension, projection, raster image. An
        /// extension whose anchor is not a volume falls through to the later checks and, if it
        /// matches none of them, becomes UnknownMediaInfo.
        /// </summary>
        public static MediaInfo ToMediaInfo(this IMediaSummaryContainer mediaSummaryContainer)
        {
            if (mediaSummaryContainer is IVolumeContainer volumeContainer)
            {
                return volumeContainer.ToMediaInfo();
            }
            if (mediaSummaryContainer is IExtensionContainer extensionContainer && extensionContainer.IsApiCompatible())
            {
                return extensionContainer.ToMediaInfo();
            }
            if (mediaSummaryContainer is IProjectionContainer projectionContainer)
            {
                return projectionContainer.ToMediaInfo();
            }
            if (mediaSummaryContainer is IRasterImageContainer rasterImageContainer)
            {
                return rasterImageContainer.ToMediaInfo();
            }

            return new UnknownMediaInfo(mediaSummaryContainer.Info.Guid, mediaSummaryContainer.Info.Name, mediaSummaryContainer.Info.CreationTimeStamp, mediaSummaryContainer.Info.MediaDescriptor.LogicalName, mediaSummaryContainer.Info.AnatomicRegions, mediaSummaryContainer.Info.PatientGuid.Value);
        }

        public static bool IsApiCompatible(this IExtensionContainer extensionContainer)
        {
            // A null container, a null anchor or an anchor of another summary type all give false.
            return extensionContainer?.Anchor is VolumeMediaSummary;
        }

        public static ExtensionMediaInfo ToMediaInfo(this IExtensionContainer extensionContainer)
        {
            // The parent VolumeMediaInfo is built from the anchor's own summary fields.
            if (extensionContainer.Anchor is VolumeMediaSummary parentVolume)
            {
                return new ExtensionMediaInfo(
                    new VolumeMediaInfo(extensionContainer.Anchor.Guid, extensionContainer.Anchor.Name, extensionContainer.Anchor.CreationTimeStamp, extensionContainer.Anchor.MediaDescriptor.LogicalName, extensionContainer.Anchor.AnatomicRegions, extensionContainer.Anchor.PatientGuid.Value),
                    extensionContainer.Info.Guid,
                    extensionContainer.Info.Name,
                    extensionContainer.Info.CreationTimeStamp,
                    extensionContainer.Info.MediaDescriptor.LogicalName,
                    extensionContainer.Info.AnatomicRegions,
                    extensionContainer.Info.PatientGuid.Value);

            }

            // Reached only when this is called directly with a non-volume anchor; the dispatcher
            // above checks IsApiCompatible first.
            throw new Exception($"Volume expected as parent for extension media with guid {extensionContainer.Info.Guid}. Parent type is: {extensionContainer.Anchor.GetType().Name}, parent GUID is: {extensionContainer.Anchor.Guid}");
        }

        public static VolumeMediaInfo ToMediaInfo(this IVolumeContainer volumeContainer)
        {
            return new VolumeMediaInfo(
                volumeContainer.Info.Guid,
                volumeContainer.Info.Name,
                volumeContainer.Info.CreationTimeStamp,
                volumeContainer.Info.MediaDescriptor.LogicalName,
                volumeContainer.Info.AnatomicRegions,
                volumeContainer.Info.PatientGuid.Value);
        }

        private static ProjectionMediaInfo ToMediaInfo(this IProjectionContainer projectionContainer)
        {
            return new ProjectionMediaInfo(
                ((IVolumeContainer)projectionContainer.ParentLink).ToMediaInfo(),
                projectionContainer.Info.Guid,
                projectionContainer.Info.Name,
                projectionContainer.Info.CreationTimeStamp,
                projectionContainer.Info.MediaDescriptor.LogicalName,
                projectionContainer.Info.AnatomicRegions,
                projectionContainer.Info.PatientGuid.Value);
        }

        /// <summary>
        /// Unlike a raster image model under a volume, a raster image container maps to
        /// RasterImageMediaInfo with no parent information.
        /// </summary>
        private static RasterImageMediaInfo ToMediaInfo(this IRasterImageContainer rasterImageContainer)
        {
            return new RasterImageMediaInfo(
                rasterImageContainer.Info.Guid,
                rasterImageContainer.Info.Name,
                rasterImageContainer.Info.CreationTimeStamp,
                rasterImageContainer.Info.MediaDescriptor.LogicalName,
                rasterImageContainer.Info.AnatomicRegions,
                rasterImageContainer.Info.PatientGuid.Value);
        }


        #endregion

        #region QueryServiceMappers

        /// <summary>
        /// Maps by member name; any value outside the three listed, such as an undefined number
        /// cast to the enum, throws ArgumentOutOfRangeException.
        /// </summary>
        public static Runtime.QueryService.Sex ToApiType(this VelnoLin.Tools.Sex sex)
        {
            switch (sex)
            {
                case VelnoLin.Tools.Sex.Unknown:
                    return Runtime.QueryService.Sex.Unknown;
                case VelnoLin.Tools.Sex.Male:
                    return Runtime.QueryService.Sex.Male;
                case VelnoLin.Tools.Sex.Female:
                    return Runtime.QueryService.Sex.Female;
                default:
                    throw new ArgumentOutOfRangeException(nameof(sex));
            }
        }

        #endregion

        /// <summary>
        /// Returns true when flag is false, so callers store the result back into the flag: the
        /// first call sets it, and the next one throws with operationName in the message.
        /// </summary>
        public static bool AssertCalledOnce(this bool flag, string operationName)
        {
            if (flag)
            {
                throw new Exception($"{operationName} can only be called once.");
            }

            return true;
        }

    }
}
