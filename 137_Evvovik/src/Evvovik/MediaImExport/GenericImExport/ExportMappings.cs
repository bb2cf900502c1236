/*
 * Converts media, descriptor, extension media, finding, user, order and viewset models into flat
 * import/export records that point to related objects by Guid or logical name rather than holding
 * them. Every conversion is a static overload named ToGenx, chosen by argument type. The
 * descriptor and viewset overloads pass ToGenx as a method group to Select, so nested
 * localizations, viewboxes and frames go through the matching overloads. No state is kept, so
 * calls need no particular order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Business.FindingManagement.Contracts;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Data.Dto.Viewsets;
using VelnoLin.Data.Dto.Base;
using VelnoLin.Data.Dto;
using VelnoLin.Tools.Types;

// ReSharper disable once CheckNamespace

namespace Evvovik.MediaImExport.GenericImExport
{
    /// <summary>
    /// Abstract with only static members, so it is never instantiated and only groups the mapping
    /// overloads.
    /// </summary>
    internal abstract class ExportMappings
    {
        #region MediaBaseModel
        internal static MediaBaseModelImExport ToGenx(IMediaBaseModel mediaBaseModel)
        {
            // RootNode and MediaDescriptor are dereferenced unguarded, while a missing ParentNode
            // yields a null Parent. ToList puts the regions into a new list owned by the record.
            var genx = new MediaBaseModelImExport
            {
                Guid = mediaBaseModel.Guid,
                Root = mediaBaseModel.RootNode.Guid,
                Parent = mediaBaseModel.ParentNode?.Guid,
                DescriptorLogicalName = mediaBaseModel.MediaDescriptor.LogicalName,
                IsInitial = mediaBaseModel.IsInitial,
                Name = mediaBaseModel.Name,
                AnatomicRegions = mediaBaseModel.ClassicRegions.ToList(),
            };

            return genx;
        }
        #endregion

        #region MediaBaseDescriptorModel
        internal static MediaDescriptorImExport ToGenx(IMediaBaseDescriptorModel descriptor)
        {
            // Only the Values of DescriptorLocalizations are exported and the keys are dropped.
            // Each value goes through the MediaDescriptorLocalization overload below.
            var genx = new MediaDescriptorImExport
            {
                Category = descriptor.Category,
                ClassicTakeType = descriptor.ClassicTakeType,
                Classification = descriptor.Classification,
                IsDisplayable = descriptor.IsDisplayable,
                IsXRay = descriptor.IsXRay,
                LogicalName = descriptor.LogicalName,
                DefaultAnatomicRegions = descriptor.DefaultAnatomicRegions,
                DescriptorLocalizations = descriptor.DescriptorLocalizations.Values.Select(ToGenx).ToList(),
            };

            return genx;
        }
        #endregion

        #region ExtensionMediaBaseModel
        internal static ExtensionMediaBaseModelImExport ToGenx(IExtensionMediaModel extensionModel)
        {
            // Reaches the MediaBaseDto behind the model by two casts. An InvalidCastException is
            // thrown if the model is not an IMediaBaseModelInternal or its MediaBase is not a
            // MediaBaseDto.
            var internalExtensionModel = (MediaBaseDto) ((IMediaBaseModelInternal) extensionModel).MediaBase;

            // Unlike the plain media record, Root and Parent are taken from the DTO's own values
            // rather than from node objects, and file data is added.
            var genx = new ExtensionMediaBaseModelImExport
            {
                Guid = internalExtensionModel.Guid,
                Root = internalExtensionModel.RootNode,
                Parent = internalExtensionModel.Parent,
                DescriptorLogicalName = internalExtensionModel.Descriptor.LogicalName,
                Name = internalExtensionModel.Name,
                CreationTimeStamp = internalExtensionModel.CreationTimeStamp,
                FilePath = internalExtensionModel.FilePath,
                PreviewFilePath = internalExtensionModel.PreviewFilePath,
                FileType = internalExtensionModel.FileType
            };

            return genx;
        }
        #endregion

        #region MediaDescriptorLocalizationModel
        internal static MediaDescriptorLocalizationImExport ToGenx(MediaDescriptorLocalization localization)
        {
            // Only the culture's Name is kept, for example "en-US" for a US English localization,
            // so the culture can be rebuilt from that string.
            var genx = new MediaDescriptorLocalizationImExport
            {
                ShortName = localization.ShortName,
                VerboseName = localization.VerboseName,
                CultureCode = localization.Culture.Name,
            };

            return genx;
        }
        #endregion

        #region FindingModel
        internal static FindingImExport ToGenx(IFindingModel findingModel)
        {
            // AssociatedMediaBaseModel and ResponsibleDoctor must be non-null or this throws.
            // Regions go through ToFdiCsv here, while the media and order records store them with
            // ToList.
            var genx = new FindingImExport
            {
                AssociatedMedia = findingModel.AssociatedMediaBaseModel.Guid,
                ResponsibleDoctor = findingModel.ResponsibleDoctor.Guid,
                CreationTimeStamp = findingModel.CreationTimeStamp,
                AnatomicRegions = findingModel.ClassicRegions.ToFdiCsv(),
                Description = findingModel.Description,
            };

            return genx;
        }
        #endregion

        #region UserModel
        internal static UserImExport ToGenx(IUserModel userModel)
        {
            var genx = new UserImExport
            {
                Guid = userModel.Guid,
                Degree = userModel.Degree,
                LastName = userModel.LastName,
                FirstName = userModel.FirstName,
            };

            return genx;
        }
        #endregion

        #region OrderModel
        /// <summary>
        /// The pair's Key becomes AssociatedMedia, while the record's own Guid comes from the order
        /// model, so the two can differ.
        /// </summary>
        internal static OrderImExport ToGenx(KeyValuePair<Guid, IOrderModel> tuple)
        {
            var orderGuid = tuple.Key;
            var orderModel = tuple.Value;

            // IndicatingDoctor and RadiologyTech may be absent and then export as null, but
            // Patient must be present. The model must implement IAccessRadiologyTech or the cast
            // throws. A null WeekOfPregnancy is written as 0.
            var genx = new OrderImExport
            {
                Guid = orderModel.Guid,
                ParentGuid = orderModel.Parent,
                CreationTimeStamp = orderModel.CreationTimeStamp,
                MediaDescriptorLogicalName = orderModel.OrderMediaType.LogicalName,
                AnatomicRegions = orderModel.ClassicRegions.ToList(),
                Reason = orderModel.Reason,
                IndicatingDoctor = orderModel.IndicatingDoctor?.Guid,
                RadiologyTech = ((IAccessRadiologyTech)orderModel).RadiologyTech?.Guid,
                PatientLastName = orderModel.Patient.LastName,
                IsPatientPregnant = orderModel.Patient.IsPatientPregnant,
                WeekOfPregnancy = orderModel.Patient.WeekOfPregnancy ?? 0,
                AssociatedMedia = orderGuid,
            };

            return genx;
        }
        #endregion

        #region Viewset
        internal static ViewsetImExport ToGenx(ViewsetDto viewsetDto, IScanModel scanModel)
        {
            // The scan model adds only its Guid, which links the viewset to its scan. TotalSize is
            // rebuilt as a new size record, and Select(ToGenx) resolves to the private ViewBoxDto
            // overload for each viewbox.
            var genx = new ViewsetImExport
            {
                FmxScanGuid = scanModel.Guid,
                AssociatedMediaDescriptorName = viewsetDto.AssociatedMediaDescriptorName,
                TotalSize = new ViewsetSizeImExport { Height = viewsetDto.TotalSize.Height, Width = viewsetDto.TotalSize.Width },
                ViewBoxes = viewsetDto.ViewBoxes.Select(ToGenx).ToList(),
            };

            return genx;
        }

        // ReSharper disable once SuggestBaseTypeForParameter
        private static ViewboxImExport ToGenx(ViewBoxDto viewBoxDto)
        {
            // Frame goes through the Rect overload below, and the remaining fields are copied as
            // they are.
            var genx = new ViewboxImExport
            {
                AnatomicRegion = viewBoxDto.AnatomicRegion,
                AssociatedImageGuid = viewBoxDto.AssociatedImageGuid,
                Frame = ToGenx(viewBoxDto.Frame),
                MediaDescriptorLogicalName = viewBoxDto.MediaDescriptorLogicalName,
                OrderPosition = viewBoxDto.OrderPosition,
                SensorRotation = viewBoxDto.SensorRotation,
            };

            return genx;
        }

        // ReSharper disable once SuggestBaseTypeForParameter
        private static ViewboxRectImExport ToGenx(Rect rect)
        {
            // Copies position and size one field at a time, so a frame at X 10, Y 20 with width
            // 300 and height 400 is exported with those same four values.
            var genx = new ViewboxRectImExport
            {
                Width = rect.Width,
                Height = rect.Height,
                X = rect.X,
                Y = rect.Y,
            };

            return genx;
        }        
        #endregion
    }
}
