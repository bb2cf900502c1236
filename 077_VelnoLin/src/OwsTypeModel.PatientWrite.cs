using ProtoBuf.Meta;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Dto.Base;
using VelnoLin.Tools;
using ProtoBuf;
using System;

namespace VelnoLin.Data.Serialization.Protobuf;

public sealed partial class OwsTypeModel : TypeModel
{
    /// <summary>
    /// Writes every PatientDto field as a numbered protobuf field, 1 to 18 in order; a reader maps
    /// values by these numbers, so changing one breaks existing messages.
    /// </summary>
    private static void WritePatientFields(object value, object writer)
    {
        // Only the exact PatientDto type is accepted; a subclass is rejected here rather than
        // written with its extra members dropped.
        if (value.GetType() != typeof(PatientDto))
        {
            ThrowUnexpectedSubtype(GetTypeFromHandle(typeof(PatientDto).TypeHandle), value.GetType());
        }

        object firstName = GetPatientFirstName(value);
        if (firstName != null)
        {
            WriteFieldHeader(1, WireType.String, writer);
            WriteString(firstName, writer);
        }

        string lastName = ((PatientDto)value).LastName;
        if (lastName != null)
        {
            ProtoWriter.WriteFieldHeader(2, WireType.String, (ProtoWriter)writer);
            WriteString((object)lastName, writer);
        }

        Sex sex = GetPatientSex(value);
        // Sex is always written, so its header goes out before the value is checked; any value
        // other than Male, Female or Pre throws instead of writing a number.
        WriteFieldHeader(3, WireType.Variant, writer);
        // The wire numbers are fixed here (Male 1, Female 2, Pre 3) rather than taken from the
        // enum's own values.
        if (sex == Sex.Male)
        {
            ProtoWriter.WriteInt32(1, (ProtoWriter)writer);
        }
        else if (sex == Sex.Female)
        {
            WriteInt32(2, writer);
        }
        else if (sex == Sex.Pre)
        {
            WriteInt32(3, writer);
        }
        else
        {
            ThrowEnumWriteException(writer, sex);
        }

        DateTime? date = ((PatientDto)value).BirthDate;
        if (date.HasValue)
        {
            // Dates are written as length-delimited sub-messages, hence WireType.String rather
            // than Variant.
            WriteFieldHeader(4, WireType.String, writer);
            WriteDateTime(date.GetValueOrDefault(), writer);
        }

        object birthplace = GetPatientBirthplace(value);
        if (birthplace != null)
        {
            WriteFieldHeader(5, WireType.String, writer);
            ProtoWriter.WriteString((string)birthplace, (ProtoWriter)writer);
        }

        // Entry date is not nullable, so field 6 is written on every call.
        DateTime entryDate = GetPatientEntryDate(value);
        WriteFieldHeader(6, WireType.String, writer);
        WriteDateTime(entryDate, writer);

        date = ((PatientDto)value).LatestMediaDate;
        if (date.HasValue)
        {
            WriteFieldHeader(7, WireType.String, writer);
            WriteDateTime(date.GetValueOrDefault(), writer);
        }

        object insuranceNumber = GetPatientInsuranceNumber(value);
        if (insuranceNumber != null)
        {
            WriteFieldHeader(8, WireType.String, writer);
            WriteString(insuranceNumber, writer);
        }

        object picturePath = GetPatientPicturePath(value);
        if (picturePath != null)
        {
            WriteFieldHeader(9, WireType.String, writer);
            ProtoWriter.WriteString((string)picturePath, (ProtoWriter)writer);
        }

        int? attendingDoctorId = ((PatientDto)value).AttendingDoctorId;
        if (attendingDoctorId.HasValue)
        {
            ProtoWriter.WriteFieldHeader(10, WireType.Variant, (ProtoWriter)writer);
            WriteInt32(attendingDoctorId.GetValueOrDefault(), writer);
        }

        string cardId = ((PatientDto)value).CardId;
        if (cardId != null)
        {
            WriteFieldHeader(11, WireType.String, writer);
            WriteString((object)cardId, writer);
        }

        // The card flag, identifier, deletion flag and key are written even when false or zero,
        // unlike the optional fields, which are left out when null.
        bool isCardIdExternal = GetPatientIsCardIdExternal(value);
        ProtoWriter.WriteFieldHeader(12, WireType.Variant, (ProtoWriter)writer);
        ProtoWriter.WriteBoolean(isCardIdExternal, (ProtoWriter)writer);

        date = ((PatientDto)value).EntityModified;
        if (date.HasValue)
        {
            WriteFieldHeader(13, WireType.String, writer);
            WriteDateTime(date.GetValueOrDefault(), writer);
        }

        date = ((PatientDto)value).PatientModified;
        if (date.HasValue)
        {
            WriteFieldHeader(14, WireType.String, writer);
            WriteDateTime(date.GetValueOrDefault(), writer);
        }

        Guid guid = GetStandardGuid(value);
        WriteFieldHeader(15, WireType.String, writer);
        WriteGuid(guid, writer);

        bool isDeleted = GetIsDeleted(value);
        WriteFieldHeader(16, WireType.Variant, writer);
        WriteBoolean(isDeleted, writer);

        // DeletionDate is read through the base class, because it belongs to DtoStandardBase
        // rather than PatientDto.
        date = ((DtoStandardBase)value).DeletionDate;
        if (date.HasValue)
        {
            ProtoWriter.WriteFieldHeader(17, WireType.String, (ProtoWriter)writer);
            WriteDateTime(date.GetValueOrDefault(), writer);
        }

        int key = GetBaseKey(value);
        WriteFieldHeader(18, WireType.Variant, writer);
        WriteInt32(key, writer);
    }
}
