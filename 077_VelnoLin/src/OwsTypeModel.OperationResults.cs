using System.Collections.Generic;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Dto.DeviceRegistration;
using VelnoLin.Data.Dto.Operation;
using ProtoBuf;
using ProtoBuf.Meta;

namespace VelnoLin.Data.Serialization.Protobuf;

public sealed partial class OwsTypeModel : TypeModel {
    /// <summary>
    /// Reads a PatientCompactOperationResultDto from the reader until the field header loop returns
    /// zero or less. A null o means no existing instance to merge into; one is created lazily on
    /// the first field, or at the end if the message has no fields, so the result is never null.
    /// </summary>
    private static PatientCompactOperationResultDto ReadPatientCompactOperationResult(object o, object @as) {
        int num;
        while ((num = ReadFieldHeader2(@as)) > 0)
        {
            if (num == 1)
            {
                if (o == null)
                {
                    PatientCompactOperationResultDto patientCompactOperationResultDto = (PatientCompactOperationResultDto)BclHelpers.GetUninitializedObject(typeof(PatientCompactOperationResultDto));
                    // The new instance is registered with the reader before its fields are read,
                    // so later references in the stream can resolve to this same object.
                    ProtoReader.NoteObject(patientCompactOperationResultDto, (ProtoReader)@as);
                    o = patientCompactOperationResultDto;
                }
                // The current ResultValue is passed into the sub-item read so an existing summary
                // is merged into rather than replaced; it is only assigned back when the read
                // returns non-null.
                PatientCompactDto patientCompactDto = ((PatientCompactOperationResultDto)o).ResultValue;
                SubItemToken token = ProtoReader.StartSubItem((ProtoReader)@as);
                PatientCompactDto value = (PatientCompactDto)ForwardReadDtoBase(patientCompactDto, @as);
                ProtoReader.EndSubItem(token, (ProtoReader)@as);
                if (value != null)
                {
                    ((PatientCompactOperationResultDto)o).ResultValue = value;
                }
            }
            else if (num == 2)
            {
                if (o == null)
                {
                    PatientCompactOperationResultDto patientCompactOperationResultDto2 = (PatientCompactOperationResultDto)CreateUninitializedObject(typeof(PatientCompactOperationResultDto));
                    NoteReaderObject(patientCompactOperationResultDto2, @as);
                    o = patientCompactOperationResultDto2;
                }
                // The original reference is kept in impediments so the property is set only when a
                // new list had to be created.
                IEnumerable<ImpedimentDto> value2 = ((PatientCompactOperationResultDto)o).Impediments;
                IEnumerable<ImpedimentDto> impediments = value2;
                if (value2 == null)
                {
                    value2 = new List<ImpedimentDto>();
                }
                // Field 2 is a repeated field; its number is captured so the do-while keeps
                // consuming consecutive items with the same number as one batch.
                int num2 = ((ProtoReader)@as).FieldNumber;
                do
                {
                    // The cast requires the existing Impediments value to be a collection; an
                    // IEnumerable that is not an ICollection would throw here.
                    ICollection<ImpedimentDto> obj = (ICollection<ImpedimentDto>)value2;
                    SubItemToken token = StartReaderSubItem(@as);
                    // Each impediment is read fresh with no existing instance, so items are always
                    // appended, never merged.
                    ImpedimentDto item = ReadImpediment(null, @as);
                    EndReaderSubItem(token, @as);
                    obj.Add(item);
                }
                while (TryReadFieldHeader2(@as, num2));
                // Non-null only when value2 is the newly created list; an existing list was filled
                // in place and needs no reassignment.
                impediments = (impediments != value2) ? value2 : null;
                if (impediments != null)
                {
                    ((PatientCompactOperationResultDto)o).Impediments = impediments;
                }
            }
            else
            {
                if (o == null)
                {
                    PatientCompactOperationResultDto patientCompactOperationResultDto3 = (PatientCompactOperationResultDto)CreateUninitializedObject(typeof(PatientCompactOperationResultDto));
                    NoteReaderObject(patientCompactOperationResultDto3, @as);
                    o = patientCompactOperationResultDto3;
                }
                // Unknown field numbers are skipped, not rejected, so newer senders with extra
                // fields can still be read.
                SkipReaderField(@as);
            }
        }
        if (o == null)
        {
            PatientCompactOperationResultDto patientCompactOperationResultDto4 = (PatientCompactOperationResultDto)CreateUninitializedObject(typeof(PatientCompactOperationResultDto));
            NoteReaderObject(patientCompactOperationResultDto4, @as);
            o = patientCompactOperationResultDto4;
        }
        return (PatientCompactOperationResultDto)o;
    }
    /// <summary>
    /// Writes only the exact PatientPDataPathOperationResultDto type; a subclass throws instead of
    /// losing its extra members.
    /// </summary>
    private static void WritePatientPDataPathOperationResult(object o, object @as) {
        if (o.GetType() != typeof(PatientPDataPathOperationResultDto))
        {
            ThrowUnexpectedSubtype(typeof(PatientPDataPathOperationResultDto), o.GetType());
        }
        // Field 1 (path) and field 2 (impediment) are omitted entirely when null, so a reader
        // leaves the target's values untouched for them.
        object value = GetPatientPDataPathResultPDataPath(o);
        if (value != null)
        {
            WriteFieldHeader(1, WireType.String, @as);
            ProtoWriter.WriteString((string)value, (ProtoWriter)@as);
        }
        object value2 = GetPatientPDataPathResultImpediment(o);
        if (value2 != null)
        {
            WriteFieldHeader(2, WireType.String, @as);
            SubItemToken token = StartWriterSubItem(value2, @as);
            WriteImpediment(value2, @as);
            ProtoWriter.EndSubItem(token, (ProtoWriter)@as);
        }
    }
    private static PatientPDataPathOperationResultDto ReadPatientPDataPathOperationResult(object o, object @as) {
        int num2;
        while ((num2 = ReadFieldHeader2(@as)) > 0)
        {
            if (num2 == 1)
            {
                if (o == null)
                {
                    PatientPDataPathOperationResultDto patientPDataPathOperationResultDto = (PatientPDataPathOperationResultDto)BclHelpers.GetUninitializedObject(typeof(PatientPDataPathOperationResultDto));
                    ProtoReader.NoteObject(patientPDataPathOperationResultDto, (ProtoReader)@as);
                    o = patientPDataPathOperationResultDto;
                }
                string text = ((ProtoReader)@as).ReadString();
                if (text != null)
                {
                    SetPatientPDataPathResultPDataPath(o, text);
                }
            }
            else if (num2 == 2)
            {
                if (o == null)
                {
                    PatientPDataPathOperationResultDto patientPDataPathOperationResultDto2 = (PatientPDataPathOperationResultDto)CreateUninitializedObject(typeof(PatientPDataPathOperationResultDto));
                    ProtoReader.NoteObject(patientPDataPathOperationResultDto2, (ProtoReader)@as);
                    o = patientPDataPathOperationResultDto2;
                }
                // The existing impediment is passed as the merge target, so a repeated field 2
                // updates the same object rather than replacing it.
                object key = GetPatientPDataPathResultImpediment(o);
                SubItemToken val = StartReaderSubItem(@as);
                ImpedimentDto value = ReadImpediment(key, @as);
                EndReaderSubItem(val, @as);
                if (value != null)
                {
                    SetPatientPDataPathResultImpediment(o, value);
                }
            }
            else
            {
                if (o == null)
                {
                    PatientPDataPathOperationResultDto patientPDataPathOperationResultDto3 = (PatientPDataPathOperationResultDto)CreateUninitializedObject(typeof(PatientPDataPathOperationResultDto));
                    NoteReaderObject(patientPDataPathOperationResultDto3, @as);
                    o = patientPDataPathOperationResultDto3;
                }
                SkipReaderField(@as);
            }
        }
        if (o == null)
        {
            PatientPDataPathOperationResultDto patientPDataPathOperationResultDto4 = (PatientPDataPathOperationResultDto)CreateUninitializedObject(typeof(PatientPDataPathOperationResultDto));
            ProtoReader.NoteObject(patientPDataPathOperationResultDto4, (ProtoReader)@as);
            o = patientPDataPathOperationResultDto4;
        }
        return (PatientPDataPathOperationResultDto)o;
    }
    /// <summary>
    /// Maps each state to a fixed wire number, 1 through 5; these numbers are the contract and must
    /// not change with the enum's own values. For example, Online is written as 3 whatever its
    /// declared value is.
    /// </summary>
    private static void Write(VelnoLin.Data.Dto.DeviceRegistration.DeviceState o, object @as) {
        WriteFieldHeader(1, WireType.Variant, @as);
        switch (o)
        {
            case VelnoLin.Data.Dto.DeviceRegistration.DeviceState.Uninitialized:
                WriteInt32(1, @as);
                break;
            case VelnoLin.Data.Dto.DeviceRegistration.DeviceState.Initialized:
                ProtoWriter.WriteInt32(2, (ProtoWriter)@as);
                break;
            case VelnoLin.Data.Dto.DeviceRegistration.DeviceState.Online:
                WriteInt32(3, @as);
                break;
            case VelnoLin.Data.Dto.DeviceRegistration.DeviceState.Offline:
                ProtoWriter.WriteInt32(4, (ProtoWriter)@as);
                break;
            case VelnoLin.Data.Dto.DeviceRegistration.DeviceState.CoreError:
                WriteInt32(5, @as);
                break;
            default:
                // Any value outside the five named states, such as a cast integer, throws rather
                // than writing an undefined number.
                ProtoWriter.ThrowEnumException((ProtoWriter)@as, (object)o);
                break;
        }
    }
    private static VelnoLin.Data.Dto.DeviceRegistration.DeviceState Read(VelnoLin.Data.Dto.DeviceRegistration.DeviceState o, object @as) {
        VelnoLin.Data.Dto.DeviceRegistration.DeviceState result = default(VelnoLin.Data.Dto.DeviceRegistration.DeviceState);
        // Reverses the mapping in Write; a wire value outside 1 to 5, including 0, throws, so the
        // default result is returned only if that call does not throw.
        int num2 = ReadInt322(@as);
        switch (num2)
        {
            case 1:
                result = VelnoLin.Data.Dto.DeviceRegistration.DeviceState.Uninitialized;
                break;
            case 2:
                result = VelnoLin.Data.Dto.DeviceRegistration.DeviceState.Initialized;
                break;
            case 3:
                result = VelnoLin.Data.Dto.DeviceRegistration.DeviceState.Online;
                break;
            case 4:
                result = VelnoLin.Data.Dto.DeviceRegistration.DeviceState.Offline;
                break;
            case 5:
                result = VelnoLin.Data.Dto.DeviceRegistration.DeviceState.CoreError;
                break;
            default:
                ThrowReaderEnumException(@as, typeof(VelnoLin.Data.Dto.DeviceRegistration.DeviceState), num2);
                break;
        }
        return result;
    }
}
