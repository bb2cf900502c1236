#pragma warning disable CS1591, CS0612, CS3021

namespace VelnoLin.Data.Serialization.Protobuf
{
    public sealed partial class OwsTypeModel : global::ProtoBuf.Meta.TypeModel
    {
        /// <summary>
        /// Reads one patient message field by field; fields may arrive in any order, and a field
        /// seen twice overwrites the earlier value.
        /// </summary>
        private static global::VelnoLin.Data.Dto.PatientDto DeserializePatient(object value, object source)
        {
            int num;
            global::ProtoBuf.ProtoReader reader = (global::ProtoBuf.ProtoReader)source;
            while ((num = ReadFieldHeader2(source)) > 0)
            {
                // The instance is created lazily on the first field, so a caller-supplied patient
                // is filled in place rather than replaced.
                if (value == null)
                {
                    object created = CreateUninitializedObject(typeof(global::VelnoLin.Data.Dto.PatientDto));
                    // Registers the new instance with the reader before any field is applied, so
                    // references met later in the stream can resolve to this same object.
                    NoteReaderObject(created, source);
                    value = created;
                }

                var patient = (global::VelnoLin.Data.Dto.PatientDto)value;
                switch (num)
                {
                    case 1:
                    {
                        string stringValue = reader.ReadString();
                        // A null string leaves the current value unchanged rather than clearing
                        // it.
                        if (stringValue != null)
                        {
                            patient.FirstName = stringValue;
                        }
                        break;
                    }
                    case 2:
                    {
                        string stringValue = (string)ReadString2(source);
                        if (stringValue != null)
                        {
                            SetPatientLastName(patient, stringValue);
                        }
                        break;
                    }
                    case 3:
                    {
                        int numValue = reader.ReadInt32();
                        global::VelnoLin.Tools.Sex sexValue = default(global::VelnoLin.Tools.Sex);
                        // Wire values are offset from the enum: 1 maps to Unknown, 2 to Male, 3 to
                        // Female. Any other number, including 0, throws instead of storing an
                        // undefined Sex.
                        switch (numValue)
                        {
                            case 1:
                                sexValue = global::VelnoLin.Tools.Sex.Unknown;
                                break;
                            case 2:
                                sexValue = global::VelnoLin.Tools.Sex.Male;
                                break;
                            case 3:
                                sexValue = global::VelnoLin.Tools.Sex.Female;
                                break;
                            default:
                                ThrowReaderEnumException(source, GetTypeFromHandle(typeof(global::VelnoLin.Tools.Sex).TypeHandle), numValue);
                                break;
                        }
                        SetPatientSex(patient, sexValue);
                        break;
                    }
                    case 4:
                        patient.BirthDate = global::ProtoBuf.BclHelpers.ReadDateTime(reader);
                        break;
                    case 5:
                    {
                        string stringValue = reader.ReadString();
                        if (stringValue != null)
                        {
                            SetPatientBirthplace(patient, stringValue);
                        }
                        break;
                    }
                    case 6:
                        SetPatientEntryDate(patient, ReadDateTime(source));
                        break;
                    case 7:
                        patient.LatestMediaDate = global::ProtoBuf.BclHelpers.ReadDateTime(reader);
                        break;
                    case 8:
                    {
                        string stringValue = (string)ReadString2(source);
                        if (stringValue != null)
                        {
                            SetPatientInsuranceNumber(patient, stringValue);
                        }
                        break;
                    }
                    case 9:
                    {
                        string stringValue = (string)ReadString2(source);
                        if (stringValue != null)
                        {
                            patient.PicturePath = stringValue;
                        }
                        break;
                    }
                    case 10:
                        patient.AttendingDoctorId = reader.ReadInt32();
                        break;
                    case 11:
                    {
                        string stringValue = reader.ReadString();
                        if (stringValue != null)
                        {
                            SetPatientCardId(patient, stringValue);
                        }
                        break;
                    }
                    case 12:
                        patient.IsCardIdExternal = ReadBoolean2(source);
                        break;
                    case 13:
                        patient.EntityModified = ReadDateTime(source);
                        break;
                    case 14:
                        patient.PatientModified = ReadDateTime(source);
                        break;
                    case 15:
                        SetStandardGuid(patient, ReadGuid(source));
                        break;
                    case 16:
                        SetStandardIsDeleted(patient, reader.ReadBoolean());
                        break;
                    case 17:
                        ((global::VelnoLin.Data.Dto.Base.DtoStandardBase)patient).DeletionDate = ReadDateTime(source);
                        break;
                    case 18:
                        SetBaseKey(patient, ReadInt322(source));
                        break;
                    default:
                        // Unknown field numbers are skipped, so messages carrying extra fields
                        // still read.
                        SkipReaderField(source);
                        break;
                }
            }

            // An empty message yields a fresh, uninitialized patient rather than null, registered
            // with the reader in the same way.
            if (value == null)
            {
                object created = CreateUninitializedObject(typeof(global::VelnoLin.Data.Dto.PatientDto));
                NoteReaderObject(created, source);
                value = created;
            }

            return (global::VelnoLin.Data.Dto.PatientDto)value;
        }
    }
}
#pragma warning restore CS1591, CS0612, CS3021
