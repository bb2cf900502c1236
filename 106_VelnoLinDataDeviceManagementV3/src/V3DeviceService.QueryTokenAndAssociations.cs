/*
 * Manages the links between hardware sets and hardware components, and between quality checks and
 * root media. Each change runs inside a write lock on _lock, so the check of current state and the
 * write after it happen as one step. Both hardware association methods load the two entities by
 * guid, pass them through AssertNotDeleted, and ask _specializedRepository whether the link
 * already exists. When the answer contradicts the requested change, the call is rejected with HTTP
 * 412. Media links are stored as MediaBaseQualityCheckRelationshipDto rows through
 * _dataRepository, and QueryToken supplies the column/value pair used to look those rows up with
 * TryFind.
 */
using VelnoLin.Api.DeviceService.V3.Types;
using VelnoLin.Api.DeviceService.V3.Types.Query;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Dto.Base;
using VelnoLin.Data.Management.Contracts;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Extensions.Query;
using VelnoLin.Tools.Extensions.Query.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Web.Http;
using Newtonsoft.Json;
using QualityCheckQuery = VelnoLin.Api.DeviceService.V3.Types.Query.QualityCheckQuery;

namespace VelnoLin.Data.DeviceManagement.V3
{
    public partial class V3DeviceService : ApiController, VelnoLin.Api.DeviceService.V3.Types.IDeviceService
    {
        /// <summary>
        /// Pairs a column name with the value to match and is passed to TryFind as a search filter.
        /// For example, the media lookup below matches MediaBaseId against the media's key.
        /// </summary>
        internal class QueryToken
        {
            private string propertyName;
            private object propertyValue;

            internal QueryToken(string property, object value)
            {
                Property = property;
                Value = value;
            }

            /// <summary>
            /// The column name.
            /// </summary>
            internal string Property
            {
                get => propertyName;
                set => propertyName = value;
            }

            /// <summary>
            /// The search value. 
            /// </summary>
            internal object Value
            {
                get => propertyValue;
                set => propertyValue = value;
            }
        }

        /// <summary>
        /// Unwraps the request so that its Context and Modification are passed separately to
        /// LoadAndModifyHardwareComponentsActiveState, and returns that result unchanged.
        /// </summary>
        private IEnumerable<HardwareComponentSlimDto> UpdateHardwareComponentsActiveState(ModificationRequest<int, IEnumerable<UpdateHardwareComponentActiveStateRequest>> modReq)
        {
            return LoadAndModifyHardwareComponentsActiveState(modReq.Context, modReq.Modification);
        }

        /// <summary>
        /// Starts a fresh MapContext over _specializedRepository and asks the mapping to include
        /// deleted and inactive entries rather than filter them out.
        /// </summary>
        private HardwareSetInfo MapHardwareSetInfo(HardwareSetSlimDto hardwareSetDto)
        {
            return hardwareSetDto.Map(MapContext.Start(_specializedRepository),
                includeDeleted: true, includeInactive: true);
        }

        private void AssociateHardwareComponentWithHardwareSet(Guid hardwareSet, Guid hardwareComponent)
        {
            _lock.Write(() =>
            {
                var hardwareSetSlimDto = GetByGuid<HardwareSetSlimDto>(hardwareSet);
                var hardwareComponentSlimDto = GetByGuid<HardwareComponentSlimDto>(hardwareComponent);

                AssertNotDeleted(hardwareSetSlimDto);
                AssertNotDeleted(hardwareComponentSlimDto);

                // The existence check and AssociateWith share one write lock, so no other writer
                // can create the same link between them. A duplicate request fails with 412
                // instead of reaching AssociateWith.
                if (_specializedRepository.IsAssociatedWith(hardwareSetSlimDto,
                    hardwareComponentSlimDto))
                    throw Extensions.HttpException(this, HttpStatusCode.PreconditionFailed,
                        $"HardwareComponent with guid {hardwareComponent} is already associated with hardware set {hardwareSet}.");

                 _specializedRepository.AssociateWith(hardwareSetSlimDto, hardwareComponentSlimDto);
            });
        }

        private void RemoveAssociationBetweenHardwareComponentAndHardwareSet(Guid hardwareSet, Guid hardwareComponent)
        {
            _lock.Write(() =>
            {
                var hardwareSetSlimDto = GetByGuid<HardwareSetSlimDto>(hardwareSet);
                var hardwareComponentSlimDto = GetByGuid<HardwareComponentSlimDto>(hardwareComponent);

                AssertNotDeleted(hardwareSetSlimDto);
                AssertNotDeleted(hardwareComponentSlimDto);

                // This mirrors the association check. Removing a link that does not exist fails
                // with 412 instead of reaching RemoveAssociationBetween.
                if (!_specializedRepository.IsAssociatedWith(hardwareSetSlimDto,
                    hardwareComponentSlimDto))
                    throw Extensions.HttpException(this, HttpStatusCode.PreconditionFailed,
                        $"HardwareComponent with guid {hardwareComponent} was not associated with hardware set {hardwareSet}.");

                _specializedRepository.RemoveAssociationBetween(hardwareSetSlimDto, hardwareComponentSlimDto);
            });
        }

        /// <summary>
        /// Rejections here use HTTP 417, and the checks run in this order: the quality check is not
        /// deleted, an acceptance check has no children, the media is the root of its tree, and the
        /// media is not already linked. Only when all of these pass is the relationship row saved.
        /// </summary>
        private void AssociateRootMediaToQualityCheck(Guid qualityCheckGuid, Guid rootMedia)
        {
            _lock.Write(() =>
            {
                var qualityCheckSlimDto = GetByGuid<QualityCheckSlimDto>(qualityCheckGuid);
                AssertNotDeleted(qualityCheckSlimDto);

                // An acceptance check that already has related constancy checks cannot get a media.
                if (qualityCheckSlimDto.IsAcceptance() && _specializedRepository.LoadChildren(qualityCheckSlimDto, true).Count > 0)
                    throw Extensions.HttpException(this, HttpStatusCode.ExpectationFailed, "Cannot associate media to quality check because it has already related constancy checks.");

                var mediaDto = GetByGuid<MediaBaseSlimDto>(rootMedia);
                // A media counts as a root only when its RootNode equals its own Guid, so any
                // child node of a media tree is refused.
                if (mediaDto.RootNode != mediaDto.Guid)
                    throw Extensions.HttpException(this, HttpStatusCode.ExpectationFailed, string.Format("The media {0} cannot be associated to a quality check because it is not the root node of the tree.", rootMedia));

                // A media cannot be used on multiple quality checks.
                if (TryFind<MediaBaseQualityCheckRelationshipDto>(false, new QueryToken(nameof(MediaBaseQualityCheckRelationshipDto.MediaBaseId), mediaDto.Key)).SingleOrDefault() != null)
                    throw Extensions.HttpException(this, HttpStatusCode.ExpectationFailed, string.Format("The media {0} has already a quality check associated.", rootMedia));

                // The relationship row links the two records by their Key values, which is the
                // same MediaBaseId key the duplicate lookup above searched for.
                var mediaBaseQualityCheckRelationshipDto = new MediaBaseQualityCheckRelationshipDto();
                mediaBaseQualityCheckRelationshipDto.MediaBaseId = mediaDto.Key;
                mediaBaseQualityCheckRelationshipDto.QualityCheckId = qualityCheckSlimDto.Key;
                _dataRepository.Save(mediaBaseQualityCheckRelationshipDto);
            });
        }
    }
}
