using System;
using System.Threading;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport.ImportInfos;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Data.Dto;

namespace Evvovik.MediaImExport
{
    public partial class SafeModelImporters
    {
        /// <summary>
        /// Stores one extension medium below <paramref name="parentNode"/>: its record (under its new
        /// Guid when it has one, so chunk paths match <see cref="GetEffectiveChunkPath"/>), its file and
        /// its optional preview. Failures are logged and skipped like the other imports.
        /// </summary>
        private void ImportSingleExtensionMediaSafe(ExtensionMediaImportInfo extensionMediaInfo, IMediaBaseDescriptorModel mediaBaseDescriptorModel,
            IMediaBaseModel parentNode, DateTime sharedNow)
        {
            var effectiveGuid = extensionMediaInfo.NewGuid ?? extensionMediaInfo.Guid;

            ExecuteAndShieldSemanticExceptions(() =>
                {
                    var mediaDto = new MediaBaseDto
                    {
                        Guid = effectiveGuid,
                        RootNode = parentNode.RootNode.Guid,
                        Parent = parentNode.Guid,
                        PatientKey = parentNode.RootNode.Patient.Key,
                        Descriptor = new MediaBaseDescriptorDto
                        {
                            LogicalName = mediaBaseDescriptorModel.LogicalName,
                            Category = mediaBaseDescriptorModel.Category,
                            Classification = mediaBaseDescriptorModel.Classification,
                            ClassicTakeType = mediaBaseDescriptorModel.ClassicTakeType
                        },
                        Name = extensionMediaInfo.Name,
                        CreationTimeStamp = extensionMediaInfo.CreationTimeStamp,
                        InsertionTimeStamp = sharedNow,
                        LatestUseDateTime = sharedNow,
                        FileType = extensionMediaInfo.FileType
                    };

                    // Media without a preview pass no preview content; the storage info then has none.
                    var previewContent = string.IsNullOrEmpty(extensionMediaInfo.OriginalPreviewFilePath) ? null : extensionMediaInfo.PreviewFileContent;
                    using (var mediaStorageInfo = CreateMediaStorageInfo(mediaDto, extensionMediaInfo.FileContent, extensionMediaInfo.OriginalFilePath,
                               previewContent, extensionMediaInfo.OriginalPreviewFilePath))
                    {
                        _mediaStorageDataService.SaveAsync(mediaStorageInfo, CancellationToken.None).GetAwaiter().GetResult();
                    }
                },
                ex => _logger.Warn(string.Format("Failed to import extension media GUID/LogicalName {0}/{1}", effectiveGuid, mediaBaseDescriptorModel?.LogicalName), ex));
        }
    }
}
