/*
 * Converts media frame models and media summary containers into the API's media info objects, and
 * also maps the sex enum and guards once-only operations. Frame models go through
 * ToParentMediaInfo, which picks a result by model type; volumes then get view information from
 * the source workspace. Summary containers go through ToMediaInfo(IMediaSummaryContainer), which
 * picks a ToSummaryInfo overload by container type. Extensions and projections carry their parent
 * volume's info. Anything unmatched becomes UnknownMediaInfo. Model paths read the patient from
 * RootNode, while container paths use Guid.Empty when PatientGuid is null.
 */
#pragma warning disable 1591

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryTypes.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Tools;
using Evvovik.Api.Planning.V5.MediaModelTypes;
using Evvovik.Api.Planning.V5.Runtime;
using ScanRegion = Evvovik.Api.Planning.V5.MediaModelTypes.ScanRegion;

namespace Evvovik.Api.Planning.V5.Internal.Framework
{
	internal static partial class Extensions
	{
		#region Media items

		public static IEnumerable<MediaInfo> ToMediaInfo(this IEnumerable<IMediaFrameModel> mediaFrameModels, IMediaWorkspaceBase sourceWorkspace = null)
		{
			// ToList runs every conversion right away instead of deferring it, so any exception
			// surfaces here. The same sourceWorkspace supplies view information to every volume in
			// the sequence.
			return mediaFrameModels.Select(mediaFrameModel => mediaFrameModel.ToMediaInfo(sourceWorkspace)).ToList();
		}

		public static ExtensionMediaInfo ToMediaInfo(this IExtensionMediaModel extensionMediaModel)
		{
			// The parent is converted through ToParentMediaInfo, so a volume parent yields a
			// VolumeMediaInfo. The patient GUID comes from the root node, not from the parent.
			return new ExtensionMediaInfo(
                extensionMediaModel.ParentNode.ToParentMediaInfo(),
                extensionMediaModel.Guid,
				extensionMediaModel.Name,
				extensionMediaModel.CreationTimeStamp,
				extensionMediaModel.MediaDescriptor.LogicalName,
                extensionMediaModel.ClassicRegions,
                extensionMediaModel.RootNode.Patient.Guid);
		}

        public static IEnumerable<MediaInfo> ToMediaInfo(this IEnumerable<IMediaSummaryContainer> mediaSummaryContainers)
		{
			return mediaSummaryContainers.Select(mediaSummaryContainer => mediaSummaryContainer.ToMediaInfo()).ToList();
		}

		public static MediaInfo ToMediaInfo(this IMediaSummaryContainer mediaSummaryContainer)
		{
			// The first matching case wins. The Cerec case is tested before the general CAD/CAM
			// case, so a container matching both is reported with the Cerec flag set to true.
			switch (mediaSummaryContainer)
			{
				case IVolumeContainer volumeContainer:
					return volumeContainer.ToSummaryInfo();

				// An extension container whose anchor is not a VolumeMediaSummary skips this case
				// and reaches the default branch. It becomes UnknownMediaInfo instead of hitting
				// the exception in ToSummaryInfo.
				case IExtensionContainer extensionContainer when extensionContainer.IsApiCompatible():
					return extensionContainer.ToSummaryInfo();

				case IProjectionContainer projectionContainer:
					return projectionContainer.ToSummaryInfo();

				case IRasterImageContainer rasterImageContainer:
					return rasterImageContainer.ToSummaryInfo();

				case ICadCamCaseCerecContainer cadCamCaseCerecContainer:
					return cadCamCaseCerecContainer.ToSummaryInfo();

				case ICadCamCaseContainer cadCamCaseContainer:
					return cadCamCaseContainer.ToSummaryInfo();

				default:
					return new UnknownMediaInfo(
						mediaSummaryContainer.Info.Guid, 
						mediaSummaryContainer.Info.Name,
						mediaSummaryContainer.Info.CreationTimeStamp,
                        mediaSummaryContainer.Info.MediaDescriptor.LogicalName,
						mediaSummaryContainer.Info.AnatomicRegions,
						mediaSummaryContainer.Info.PatientGuid ?? Guid.Empty);
			}
		}

		public static bool IsApiCompatible(this IExtensionContainer extensionContainer)
		{
			// A null container gives false, because the null-conditional yields null and null
			// never matches the type pattern.
			return extensionContainer?.Anchor is VolumeMediaSummary;
		}

		public static ExtensionMediaInfo ToSummaryInfo(this IExtensionContainer extensionContainer)
		{
            // This repeats the IsApiCompatible test, so callers that bypass the dispatcher get an
            // exception instead of a misparented result.
            if(!(extensionContainer.Anchor is VolumeMediaSummary))
                throw new Exception($"Volume expected as parent for extension media with guid {extensionContainer.Info.Guid}. Parent type is: {extensionContainer.Anchor.GetType().Name}, parent GUID is: {extensionContainer.Anchor.Guid}");


            // The parent is built straight from the anchor summary's fields, in the same argument
            // order as the volume container conversion.
            VolumeMediaInfo parentInfo = new VolumeMediaInfo(
                extensionContainer.Anchor.Guid,
                extensionContainer.Anchor.Name,
                extensionContainer.Anchor.CreationTimeStamp,
                extensionContainer.Anchor.MediaDescriptor.LogicalName,
                extensionContainer.Anchor.AnatomicRegions,
                extensionContainer.Anchor.PatientGuid ?? Guid.Empty);
            return new ExtensionMediaInfo(
				parentInfo,
                extensionContainer.Info.Guid,
				extensionContainer.Info.Name,
				extensionContainer.Info.CreationTimeStamp,
                extensionContainer.Info.MediaDescriptor.LogicalName,
				extensionContainer.Info.AnatomicRegions,
				extensionContainer.Info.PatientGuid ?? Guid.Empty);
		}

		public static VolumeMediaInfo ToSummaryInfo(this IVolumeContainer volumeContainer)
		{
			return new VolumeMediaInfo(
				volumeContainer.Info.Guid, 
				volumeContainer.Info.Name, 
				volumeContainer.Info.CreationTimeStamp, 
                volumeContainer.Info.MediaDescriptor.LogicalName,
				volumeContainer.Info.AnatomicRegions, 
				volumeContainer.Info.PatientGuid ?? Guid.Empty);
		}

        /// <summary>
        /// A frame's medium as the API sees it. Only volumes get view information: the workspace's focus point when the
        /// workspace provides one, else the frame's own display focus; the rotation when the workspace supplies it.
        /// </summary>
        private static MediaInfo ToMediaInfo(this IMediaFrameModel mediaFrameModel, IMediaWorkspaceBase sourceWorkspace)
        {
            // Extensions and projections come back with their parent volume embedded. Only a
            // top-level volume result is enriched below.
            var mediaInfo = mediaFrameModel.MediaRoot.ToParentMediaInfo();
            // SupplyViewInformation changes the object that is returned, so callers see the view
            // data on the same instance.
            if (mediaInfo is VolumeMediaInfo volumeMediaInfo)
            {
                var focusStateProvider = sourceWorkspace as IViewFocusStateProvider;
                var directionProvider = sourceWorkspace as Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace.IViewDirectionProvider;
                // When the workspace is null or does not provide focus state, the null-conditional
                // yields null, and the frame's own DisplayFocus point is used.
                System.Windows.Media.Media3D.Point3D focusPoint = focusStateProvider?.GetViewFocus().FocusPointPosition ?? mediaFrameModel.DisplayFocus.Point;
                // The result stays null when the workspace has no direction provider, or when
                // TryGetRotationVector returns null. VolumeViewInfo then carries no rotation.
                Vector3D? rotation = directionProvider?.TryGetRotationVector();
                volumeMediaInfo.SupplyViewInformation(new VolumeViewInfo(focusPoint, rotation));
            }

            return mediaInfo;
        }

        private static MediaInfo ToParentMediaInfo(this IMediaBaseModel mediaBaseModel)
        {
            // Extension and raster image models are mapped only when their parent node is a
            // volume. With any other parent they drop to UnknownMediaInfo after the switch.
            switch (mediaBaseModel)
            {
                case IVolumeModel volumeModel:
                    return volumeModel.ToVolumeInfo();

                case ICadCamCaseModel cadCamCaseModel:
                    return cadCamCaseModel.ToParentMediaInfo();

                case IExtensionMediaModel extensionMediaModel when extensionMediaModel.ParentNode is IVolumeModel:
                    return extensionMediaModel.ToMediaInfo();

                case IRasterImageModel rasterImageModel when rasterImageModel.ParentNode is IVolumeModel:
                    // The guard on this case is what lets ToProjectionInfo cast ParentNode to
                    // IVolumeModel.
                    return rasterImageModel.ToProjectionInfo();
            }
            return new UnknownMediaInfo(
                mediaBaseModel.Guid, 
                mediaBaseModel.Name,
                mediaBaseModel.CreationTimeStamp,
                mediaBaseModel.MediaDescriptor.LogicalName,
                mediaBaseModel.ClassicRegions,
                mediaBaseModel.RootNode.Patient.Guid);
        }

        private static ProjectionMediaInfo ToProjectionInfo(this IRasterImageModel rasterImageModel)
        {
            return new ProjectionMediaInfo(
                ((IVolumeModel)rasterImageModel.ParentNode).ToVolumeInfo(),
                rasterImageModel.Guid,
                rasterImageModel.Name,
                rasterImageModel.CreationTimeStamp,
                rasterImageModel.MediaDescriptor.LogicalName,
                rasterImageModel.ClassicRegions,
                rasterImageModel.RootNode.Patient.Guid);
        }

        private static VolumeMediaInfo ToVolumeInfo(this IVolumeModel volumeModel)
        {
            return new VolumeMediaInfo(
                volumeModel.Guid,
                volumeModel.Name,
                volumeModel.CreationTimeStamp,
                volumeModel.MediaDescriptor.LogicalName,
                volumeModel.ClassicRegions,
                volumeModel.RootNode.Patient.Guid);
        }

        private static ProjectionMediaInfo ToSummaryInfo(this IProjectionContainer projectionContainer)
		{
			// The dispatcher does not check the parent first, so a ParentLink that is not an
			// IVolumeContainer throws InvalidCastException here.
			var parentInfo = ((IVolumeContainer)projectionContainer.ParentLink).ToSummaryInfo();
			return new ProjectionMediaInfo(
				parentInfo, 
				projectionContainer.Info.Guid, 
				projectionContainer.Info.Name, 
				projectionContainer.Info.CreationTimeStamp, 
				projectionContainer.Info.MediaDescriptor.LogicalName, 
				projectionContainer.Info.AnatomicRegions, 
				projectionContainer.Info.PatientGuid ?? Guid.Empty);
		}

		private static RasterImageMediaInfo ToSummaryInfo(this IRasterImageContainer rasterImageContainer)
		{
			return new RasterImageMediaInfo(
				rasterImageContainer.Info.Guid, 
				rasterImageContainer.Info.Name, 
				rasterImageContainer.Info.CreationTimeStamp, 
                rasterImageContainer.Info.MediaDescriptor.LogicalName, 
				rasterImageContainer.Info.AnatomicRegions, 
				rasterImageContainer.Info.PatientGuid ?? Guid.Empty);
		}

		private static CadCamCaseInfo ToSummaryInfo(this ICadCamCaseCerecContainer cadcamContainer)
		{
			// This flag is the only difference from the plain CAD/CAM conversion. Both pass an
			// empty scan region list and take their data from CadCamCase, not Info.
			var isCerecFile = true;

			var scanRegions = new List<ScanRegion>();
			var dto = new CadCamCaseInfo(
					isCerecFile, 
					scanRegions,
                    cadcamContainer.CadCamCase.Guid,
					cadcamContainer.CadCamCase.Name,
					cadcamContainer.CadCamCase.CreationTimeStamp,
					cadcamContainer.CadCamCase.MediaDescriptor.LogicalName,
					cadcamContainer.CadCamCase.AnatomicRegions,
					cadcamContainer.CadCamCase.PatientGuid ?? Guid.Empty);

			return dto;
		}

		private static CadCamCaseInfo ToSummaryInfo(this ICadCamCaseContainer cadcamContainer)
		{
			// For a plain CAD/CAM container the flag is false. The remaining fields match the
			// Cerec conversion.
			var isCerecFile = false;

			var scanRegions = new List<ScanRegion>();
			return new CadCamCaseInfo(
				isCerecFile,
				scanRegions,
				cadcamContainer.CadCamCase.Guid,
				cadcamContainer.CadCamCase.Name,
				cadcamContainer.CadCamCase.CreationTimeStamp,
                cadcamContainer.CadCamCase.MediaDescriptor.LogicalName,
				cadcamContainer.CadCamCase.AnatomicRegions,
				cadcamContainer.CadCamCase.PatientGuid ?? Guid.Empty);
		}



		#endregion
		public static Runtime.QueryService.Sex ToApiType(this VelnoLin.Tools.Sex sex)
		{
			// The values are mapped name by name, not cast. Any value outside the three listed
			// cases throws ArgumentOutOfRangeException instead of passing through unchecked.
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

		/// <summary>
		/// Returns true or throws, and never changes the flag. The caller must store the result or
		/// clear its own flag to make a second call fail. With notYetCalled false and operationName
		/// "Start", this throws "Start can only be called once.".
		/// </summary>
		public static bool AssertCalledOnce(this bool notYetCalled, object operationName)
		{
			if (notYetCalled)
			{
				return true;
			}

			// operationName is an object, so its ToString result is used in the message.
			throw new Exception(operationName + " can only be called once.");
		}
	}
}
