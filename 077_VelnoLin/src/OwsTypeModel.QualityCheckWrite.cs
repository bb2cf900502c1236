using System;
using System.Collections.Generic;

namespace VelnoLin.Data.Serialization.Protobuf;
using global::ProtoBuf;
using global::ProtoBuf.Meta;
using VelnoLin.Data.Dto;

#pragma warning disable 1591, 0612, 3021

public sealed partial class OwsTypeModel : TypeModel
{
    /// <summary>
    /// Writes one QualityCheckDto as fields 1 to 14 in ascending order. Fields 1, 10, 11, 12 and 14
    /// are always written; the rest only when non-null or having a value.
    /// </summary>
    private static void WriteQualityCheck(object obj, object writer)
    {
        SubItemToken serviceProviderWritten;
        // Only the exact type is accepted, so a derived type is rejected here rather than written
        // with this layout.
        if (obj.GetType() != typeof(global::VelnoLin.Data.Dto.QualityCheckDto))
        {
            ThrowUnexpectedSubtype(typeof(global::VelnoLin.Data.Dto.QualityCheckDto), obj.GetType());
        }
        DateTime creationDate = GetQualityCheckCreationDate(obj);
        WriteFieldHeader(1, WireType.String, writer);
        BclHelpers.WriteDateTime(creationDate, (ProtoWriter)writer);
        object __description = GetQualityCheckDescription(obj);
        if (__description != null)
        {
            WriteFieldHeader(2, WireType.String, writer);
            WriteString(__description, writer);
        }
        object __hardwareSet = GetQualityCheckHardwareSet(obj);
        if (__hardwareSet != null)
        {
            WriteFieldHeader(3, WireType.String, writer);
            // Written as a net object with reference tracking, so a hardware set seen earlier in
            // the same stream is emitted as a reference instead of a second copy.
            BclHelpers.WriteNetObject(__hardwareSet, (ProtoWriter)writer, 114, BclHelpers.NetObjectOptions.AsReference);
        }
        IList<global::VelnoLin.Data.Dto.MediaBaseDto> __media = ((global::VelnoLin.Data.Dto.QualityCheckDto)obj).Media;
        if (__media != null)
        {
            // Each media item gets its own field 4 header and length-delimited sub-item; an empty
            // list writes nothing for this field.
            foreach (global::VelnoLin.Data.Dto.MediaBaseDto listItem in __media)
            {
                WriteFieldHeader(4, WireType.String, writer);
                serviceProviderWritten = StartWriterSubItem(listItem, writer);
                WriteDtoBase(listItem, writer);
                EndWriterSubItem(serviceProviderWritten, writer);
            }
        }
        var __parent = ((global::VelnoLin.Data.Dto.QualityCheckDto)obj).Parent;
        if (__parent != null)
        {
            ProtoWriter.WriteFieldHeader(5, WireType.String, (ProtoWriter)writer);
            // The parent also goes through reference tracking, so a child that points back to a
            // parent already being written can be emitted as a reference.
            WriteNetObjectToWriter(__parent, writer, 114, BclHelpers.NetObjectOptions.AsReference);
        }
        IList<global::VelnoLin.Data.Dto.QualityCheckDto> __children = ((global::VelnoLin.Data.Dto.QualityCheckDto)obj).Children;
        if (__children != null)
        {
            foreach (global::VelnoLin.Data.Dto.QualityCheckDto listItem2 in __children)
            {
                // Children are written inline as sub-items, one field 6 entry per child.
                ProtoWriter.WriteFieldHeader(6, WireType.String, (ProtoWriter)writer);
                serviceProviderWritten = StartWriterSubItem(listItem2, writer);
                ForwardWriteDtoBase(listItem2, writer);
                EndWriterSubItem(serviceProviderWritten, writer);
            }
        }
        var __interval = ((VelnoLin.Data.Dto.QualityCheckDto)obj).Interval;
        if (__interval.HasValue)
        {
            int valueOrDefault2 = __interval.GetValueOrDefault();
            WriteFieldHeader(7, WireType.Variant, writer);
            ProtoWriter.WriteInt32(valueOrDefault2, (ProtoWriter)writer);
        }
        var __standard = ((VelnoLin.Data.Dto.QualityCheckDto)obj).Standard;
        if (__standard != null)
        {
            WriteFieldHeader(8, WireType.String, writer);
            serviceProviderWritten = StartWriterSubItem(__standard, writer);
            ForwardWriteDtoBase(__standard, writer);
            EndWriterSubItem(serviceProviderWritten, writer);
        }
        object __comment = GetQualityCheckComment(obj);
        if (__comment != null)
        {
            WriteFieldHeader(9, WireType.String, writer);
            WriteString(__comment, writer);
        }
        // Both flags are written even when false, so a reader always sees fields 10 and 12.
        bool value = GetIsActive(obj);
        ProtoWriter.WriteFieldHeader(10, WireType.Variant, (ProtoWriter)writer);
        WriteBoolean(value, writer);
        Guid id = GetStandardGuid(obj);
        WriteFieldHeader(11, WireType.String, writer);
        WriteGuid(id, writer);
        bool isDeleted = GetIsDeleted(obj);
        WriteFieldHeader(12, WireType.Variant, writer);
        WriteBoolean(isDeleted, writer);
        var __deletionDate = ((global::VelnoLin.Data.Dto.Base.DtoStandardBase)obj).DeletionDate;
        if (__deletionDate.HasValue)
        {
            DateTime valueOrDefault3 = __deletionDate.GetValueOrDefault();
            WriteFieldHeader(13, WireType.String, writer);
            WriteDateTime(valueOrDefault3, writer);
        }
        // The key is written as a plain varint, so a negative key takes ten bytes.
        int value3 = ((global::VelnoLin.Data.Dto.Base.DtoBase)obj).Key;
        WriteFieldHeader(14, WireType.Variant, writer);
        WriteInt32(value3, writer);
    }
}
