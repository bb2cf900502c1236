using VelnoLin.Data.Dto;
using VelnoLin.Data.Dto.Base;
using VelnoLin.Data.Dto.DeviceRegistration;
using VelnoLin.Data.Dto.Media;
using VelnoLin.Data.Dto.Operation;
using VelnoLin.Data.Dto.Protobuf.Contracts;
using VelnoLin.Data.Dto.Viewsets;
using VelnoLin.Data.Services.Contracts;
using VelnoLin.Tools.Extensions.Query;
using VelnoLin.Tools.Extensions.Query.Contracts;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.Order;
using ProtoBuf.Meta;
using System;
using System.Collections.Generic;

// ReSharper disable StringLiteralTypo
// ReSharper disable InconsistentNaming

namespace VelnoLin.Data.Serialization.Protobuf
{
    /// <summary>
    /// Serializes and deserializes the given type using protobuf serialization.
    /// </summary>
    public sealed partial class OwsTypeModel : TypeModel
    {
        /// <summary>
        /// Runs once per AppDomain, before the first use of this type model. It builds the table
        /// that maps each registered .NET type to the numeric key used when encoding it.
        /// </summary>
        static OwsTypeModel()
        {
            // Model types are initialized before the core model, and both run before the table is
            // filled, so the table is only populated after the model itself exists.
            InitializeModelTypes();
            InitializeModelCore();
            // The initial capacity of 132 matches the number of Add calls below, so the dictionary
            // never has to grow while it is being filled. Keep the two in step when types are
            // added or removed.
            knownTypes = new Dictionary<Type, int>(132);
            // Each closed generic surrogate maps to 99, the same key as the non-generic
            // QueryElementSurrogate below, so every value-type variant is encoded under one shared
            // key. Dictionary.Add throws on a duplicate type, so each closed generic may be listed
            // only once. The error would surface as a TypeInitializationException.
            knownTypes.Add(typeof(QueryElementSurrogate<bool>), 99);
            knownTypes.Add(typeof(QueryElementSurrogate<System.Nullable<bool>>), 99);
            knownTypes.Add(typeof(QueryElementSurrogate<byte>), 99);
            knownTypes.Add(typeof(QueryElementSurrogate<System.Nullable<byte>>), 99);
            knownTypes.Add(typeof(QueryElementSurrogate<char>), 99);
            knownTypes.Add(typeof(QueryElementSurrogate<System.Nullable<char>>), 99);
            knownTypes.Add(typeof(QueryElementSurrogate<double>), 99);
            knownTypes.Add(typeof(QueryElementSurrogate<System.Nullable<double>>), 99);
            knownTypes.Add(typeof(QueryElementSurrogate<short>), 99);
            knownTypes.Add(typeof(QueryElementSurrogate<System.Nullable<short>>), 99);
            knownTypes.Add(typeof(QueryElementSurrogate<int>), 99);
            knownTypes.Add(typeof(QueryElementSurrogate<System.Nullable<int>>), 99);
            knownTypes.Add(typeof(QueryElementSurrogate<long>), 99);
            knownTypes.Add(typeof(QueryElementSurrogate<System.Nullable<long>>), 99);
            knownTypes.Add(typeof(QueryElementSurrogate<sbyte>), 99);
            knownTypes.Add(typeof(QueryElementSurrogate<System.Nullable<sbyte>>), 99);
            knownTypes.Add(typeof(QueryElementSurrogate<float>), 99);
            knownTypes.Add(typeof(QueryElementSurrogate<System.Nullable<float>>), 99);
            knownTypes.Add(typeof(QueryElementSurrogate<ushort>), 99);
            knownTypes.Add(typeof(QueryElementSurrogate<System.Nullable<ushort>>), 99);
            knownTypes.Add(typeof(QueryElementSurrogate<uint>), 99);
            knownTypes.Add(typeof(QueryElementSurrogate<System.Nullable<uint>>), 99);
            knownTypes.Add(typeof(QueryElementSurrogate<ulong>), 99);
            knownTypes.Add(typeof(QueryElementSurrogate<System.Nullable<ulong>>), 99);
            knownTypes.Add(typeof(QueryElementSurrogate<string>), 99);
            knownTypes.Add(typeof(QueryElementSurrogate<Guid>), 99);
            knownTypes.Add(typeof(QueryElementSurrogate<DateTime>), 99);
            knownTypes.Add(typeof(QueryElementSurrogate<System.Nullable<DateTime>>), 99);
            knownTypes.Add(typeof(QueryElementSurrogate<OrderState>), 99);
            knownTypes.Add(typeof(QueryElementSurrogate<OrderExecutionMode>), 99);
            knownTypes.Add(typeof(QueryElementSurrogate<ScanMode>), 99);
            knownTypes.Add(typeof(QueryElementSurrogate<MediaCategory>), 99);
            knownTypes.Add(typeof(QueryElementSurrogate<MediaClassification>), 99);
            knownTypes.Add(typeof(QueryElementSurrogate<Sex>), 99);
            // The List<T> variants also map to 99. A list-valued query element therefore shares
            // the key of its scalar counterpart rather than taking a key of its own.
            knownTypes.Add(typeof(QueryElementSurrogate<List<bool>>), 99);
            knownTypes.Add(typeof(QueryElementSurrogate<List<System.Nullable<bool>>>), 99);
            knownTypes.Add(typeof(QueryElementSurrogate<List<byte>>), 99);
            knownTypes.Add(typeof(QueryElementSurrogate<List<System.Nullable<byte>>>), 99);
            knownTypes.Add(typeof(QueryElementSurrogate<List<char>>), 99);
            knownTypes.Add(typeof(QueryElementSurrogate<List<System.Nullable<char>>>), 99);
            knownTypes.Add(typeof(QueryElementSurrogate<List<double>>), 99);
            knownTypes.Add(typeof(QueryElementSurrogate<List<System.Nullable<double>>>), 99);
            knownTypes.Add(typeof(QueryElementSurrogate<List<short>>), 99);
            knownTypes.Add(typeof(QueryElementSurrogate<List<System.Nullable<short>>>), 99);
            knownTypes.Add(typeof(QueryElementSurrogate<List<int>>), 99);
            knownTypes.Add(typeof(QueryElementSurrogate<List<System.Nullable<int>>>), 99);
            knownTypes.Add(typeof(QueryElementSurrogate<List<long>>), 99);
            knownTypes.Add(typeof(QueryElementSurrogate<List<System.Nullable<long>>>), 99);
            knownTypes.Add(typeof(QueryElementSurrogate<List<sbyte>>), 99);
            knownTypes.Add(typeof(QueryElementSurrogate<List<System.Nullable<sbyte>>>), 99);
            knownTypes.Add(typeof(QueryElementSurrogate<List<float>>), 99);
            knownTypes.Add(typeof(QueryElementSurrogate<List<System.Nullable<float>>>), 99);
            knownTypes.Add(typeof(QueryElementSurrogate<List<ushort>>), 99);
            knownTypes.Add(typeof(QueryElementSurrogate<List<System.Nullable<ushort>>>), 99);
            knownTypes.Add(typeof(QueryElementSurrogate<List<uint>>), 99);
            knownTypes.Add(typeof(QueryElementSurrogate<List<System.Nullable<uint>>>), 99);
            knownTypes.Add(typeof(QueryElementSurrogate<List<ulong>>), 99);
            knownTypes.Add(typeof(QueryElementSurrogate<List<System.Nullable<ulong>>>), 99);
            knownTypes.Add(typeof(QueryElementSurrogate<List<string>>), 99);
            knownTypes.Add(typeof(QueryElementSurrogate<List<Guid>>), 99);
            knownTypes.Add(typeof(QueryElementSurrogate<List<DateTime>>), 99);
            knownTypes.Add(typeof(QueryElementSurrogate<List<System.Nullable<DateTime>>>), 99);
            knownTypes.Add(typeof(QueryElementSurrogate<List<OrderState>>), 99);
            knownTypes.Add(typeof(QueryElementSurrogate<List<OrderExecutionMode>>), 99);
            knownTypes.Add(typeof(QueryElementSurrogate<List<ScanMode>>), 99);
            knownTypes.Add(typeof(QueryElementSurrogate<List<MediaCategory>>), 99);
            knownTypes.Add(typeof(QueryElementSurrogate<List<MediaClassification>>), 99);
            knownTypes.Add(typeof(QueryElementSurrogate<List<Sex>>), 99);
            // Both derived query lists map to 106, the key that QueryList receives further down,
            // so they are encoded under their base type's key.
            knownTypes.Add(typeof(AndQueryList), 106);
            knownTypes.Add(typeof(OrQueryList), 106);
            // Every DTO in this block maps to 114, the key that DtoBase receives further down, so
            // derived DTOs are encoded under the base DTO key. A new DTO type must be added here
            // with 114, or it has no entry in this table.
            knownTypes.Add(typeof(ActiveDtoStandardBase), 114);
            knownTypes.Add(typeof(DtoStandardBase), 114);
            knownTypes.Add(typeof(PatientDto), 114);
            knownTypes.Add(typeof(MediaBaseDto), 114);
            knownTypes.Add(typeof(MediaBaseDescriptorDto), 114);
            knownTypes.Add(typeof(FindingDto), 114);
            knownTypes.Add(typeof(HardwareComponentDto), 114);
            knownTypes.Add(typeof(HardwareComponentSlimDto), 114);
            knownTypes.Add(typeof(HardwareSetDto), 114);
            knownTypes.Add(typeof(DeviceDto), 114);
            knownTypes.Add(typeof(DeviceSlimDto), 114);
            knownTypes.Add(typeof(HardwareSetHardwareComponentRelationshipDto), 114);
            knownTypes.Add(typeof(HardwareSetSlimDto), 114);
            knownTypes.Add(typeof(MediaBaseSlimDto), 114);
            knownTypes.Add(typeof(PatientCompactDto), 114);
            knownTypes.Add(typeof(QualityCheckSlimDto), 114);
            knownTypes.Add(typeof(MediaBaseDescriptorLocalizationDto), 114);
            knownTypes.Add(typeof(MediaBaseQualityCheckRelationshipDto), 114);
            knownTypes.Add(typeof(MediaFrameDto), 114);
            knownTypes.Add(typeof(MediaSessionDto), 114);
            knownTypes.Add(typeof(MediaWorkspaceDto), 114);
            knownTypes.Add(typeof(OrderDto), 114);
            knownTypes.Add(typeof(UserDto), 114);
            knownTypes.Add(typeof(QualityCheckDto), 114);
            knownTypes.Add(typeof(QualityCheckStandardDto), 114);
            knownTypes.Add(typeof(QualityCheckSummaryDto), 114);
            knownTypes.Add(typeof(RoleDto), 114);
            // From here on each base type gets its own key, running from 97 through 131. Derived
            // types above reuse these numbers, so an existing number must not be changed or reused
            // for another type, or data written earlier would map to the wrong type.
            knownTypes.Add(typeof(VelnoLin.Tools.Query.Contracts.QueryElement), 97);
            knownTypes.Add(typeof(QueryOperator), 98);
            // 99 is shared by this type and all of the generic surrogates registered above.
            knownTypes.Add(typeof(QueryElementSurrogate), 99);
            knownTypes.Add(typeof(OrderState), 100);
            knownTypes.Add(typeof(OrderExecutionMode), 101);
            knownTypes.Add(typeof(ScanMode), 102);
            knownTypes.Add(typeof(MediaCategory), 103);
            knownTypes.Add(typeof(MediaClassification), 104);
            knownTypes.Add(typeof(Sex), 105);
            // 106 is shared by this type and the derived query lists registered above.
            knownTypes.Add(typeof(QueryList), 106);
            knownTypes.Add(typeof(QueryListType), 107);
            knownTypes.Add(typeof(OrderBy), 108);
            knownTypes.Add(typeof(OrderBySurrogate), 109);
            knownTypes.Add(typeof(QueryListSurrogate), 110);
            knownTypes.Add(typeof(OrderByElement), 111);
            knownTypes.Add(typeof(QueryOrderType), 112);
            knownTypes.Add(typeof(PatientImagePathInfoDto), 113);
            // 114 is shared by this type and every DTO listed in the block above.
            knownTypes.Add(typeof(DtoBase), 114);
            knownTypes.Add(typeof(MediaState), 115);
            knownTypes.Add(typeof(PatientSliderData), 116);
            knownTypes.Add(typeof(XGVolumeInfoDto), 117);
            // Fully qualified with the Dto.Viewsets namespace, while other namespaces are imported
            // without qualification, so the type registered here is the one in that namespace.
            knownTypes.Add(typeof(Dto.Viewsets.DescriptorLocalizationDto), 118);
            knownTypes.Add(typeof(Dto.Viewsets.Rect), 119);
            knownTypes.Add(typeof(Dto.Viewsets.Size), 120);
            knownTypes.Add(typeof(ViewBoxDto), 121);
            knownTypes.Add(typeof(Dto.Viewsets.ViewsetDto), 122);
            knownTypes.Add(typeof(ViewsetTemplateConfiguration), 123);
            knownTypes.Add(typeof(SensorHolderSystem), 124);
            knownTypes.Add(typeof(Dto.Viewsets.ViewsetTemplateDto), 125);
            knownTypes.Add(typeof(ImpedimentDto), 126);
            knownTypes.Add(typeof(PatientCompactOperationResultDto), 127);
            knownTypes.Add(typeof(PatientPDataPathOperationResultDto), 128);
            knownTypes.Add(typeof(DeviceState), 129);
            knownTypes.Add(typeof(RegisteredDeviceInfo), 130);
            // This is the highest key in use. A newly added base type would take the next free
            // number, and the capacity passed to the dictionary above would need to grow to match.
            knownTypes.Add(typeof(UserDefinedInformation), 131);
        }
    }
}
