/*
 * Reads the findings attached to a media item and converts them into API Finding objects.
 * GetFindingsForMediaGuid loads the media model and asks the finding manager for its findings.
 * Each finding goes through CreateApiFinding, which copies the identity, texts and regions, wraps
 * the responsible doctor in a UserSummary, and adds a 3D position only for certain view types. The
 * results are collected into a list, so every conversion runs before the method returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.FindingManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Tools;
using Evvovik.Api.Common.V2.Finding;
using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;
using Point3D = System.Windows.Media.Media3D.Point3D;

namespace Evvovik.Api.Common.V2.Internal.Finding
{
    internal class FindingGateway : IFindingGateway
    {
        private readonly IFindingManager _findingManager;
        private readonly IMediaManager _mediaManager;

        public FindingGateway(IFindingManager findingManager, IMediaManager mediaManager)
        {
            _findingManager = findingManager;
            _mediaManager = mediaManager;
        }

        public IEnumerable<Evvovik.Api.Common.V2.Finding.Finding> GetFindingsForMediaGuid(Guid mediaGuid)
        {
            // The media is requested as the base model type rather than as a specific media kind.
            var mediaModel = _mediaManager.GetMediaModel<VelnoLin.Business.MediaManagement.Contracts.MediaBase.IMediaBaseModel>(mediaGuid);
            var findingModels = _findingManager.GetFindingsOfMedia(mediaModel);
            return findingModels.Select(CreateApiFinding).ToList();
        }

        /// <summary>
        /// Retrieves the finding position is it is explicitly set in the finding model.
        /// The position is only passed for 3D types, otherwise null is returned.
        /// </summary>
        private Point3D? GetFindingPosition(IFindingModel findingModel)
        {
            // The view focus is cast to the media-session ViewFocusState, so any other
            // implementation makes this cast throw.
            var viewFocus = (VelnoLin.Business.MediaManagement.Contracts.MediaSession.ViewFocusState)findingModel.ViewFocus;
            // The view type is resolved from its logical name, and the checks below test the
            // resolved object, not the name itself.
            var mfType = MFTypes._nameToType[viewFocus.LogicalViewTypeName];
            if (mfType is MFTypePanorama ||
                mfType is MFTypePerspective3D ||
                mfType is MFTypePlanarSliceAxial ||
                mfType is MFTypePlanarSliceSagittal ||
                mfType is MFTypePlanarSliceCoronal ||
                mfType is MFTypePlanarSliceLsa ||
                mfType is MFTypePlanarSliceTsa)
            {
                return viewFocus.FocusPointPosition;
            }
            else
            {
                return null;
            }
        }

        private Evvovik.Api.Common.V2.Finding.Finding CreateApiFinding(IFindingModel findingModel)
        {
            // Every one of the doctor's roles needs a UserRole namesake; otherwise UserSummary
            // throws, and because the results are built into a list, the whole call fails.
            var user = new Internal.DomainModel.UserSummary(findingModel.ResponsibleDoctor);

            return new Evvovik.Api.Common.V2.Finding.Finding(
                ((IIdentifyable)findingModel).Guid,
                user,
                findingModel.Title,
                findingModel.Description,
                findingModel.CreationTimeStamp,
                GetFindingPosition(findingModel),
                findingModel.ClassicRegions);
        }
    }
}
