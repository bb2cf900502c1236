using System;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Dto.Base;
using VelnoLin.Tools;
using ProtoBuf;
using ProtoBuf.Meta;

namespace VelnoLin.Data.Serialization.Protobuf;

public sealed partial class OwsTypeModel : TypeModel
{
	/// <summary>
	/// Builds a PatientCompactDto from field-numbered entries until the header read returns zero or
	/// less; an existing instance passed in o is filled in place instead of replaced.
	/// </summary>
	private static PatientCompactDto ReadPatientCompactDto(object o, object reader)
	{
		int field;
		string text;
		DateTime? date;
		bool flag;
		int number;
		while ((field = ReadFieldHeader2(reader)) > 0)
		{
			// The object is created lazily on the first field, so a message with no fields never
			// reaches this branch and is handled after the loop.
			if (o == null)
			{
				o = CreateUninitializedObject(typeof(PatientCompactDto));
				// Registers the new instance with the reader before any field is assigned to it.
				NoteReaderObject(o, reader);
			}
			PatientCompactDto patient = (PatientCompactDto)o;
			switch (field)
			{
			case 1:
				text = ((ProtoReader)reader).ReadString();
				if (text != null)
				{
					patient.FirstName = text;
				}
				break;
			case 2:
				text = ((ProtoReader)reader).ReadString();
				if (text != null)
				{
					SetCompactLastName(o, text);
				}
				break;
			case 3:
				text = (string)ReadString2(reader);
				if (text != null)
				{
					SetCompactCardId(o, text);
				}
				break;
			case 4:
				date = new DateTime?(ReadDateTime(reader));
				patient.BirthDate = date;
				break;
			case 5:
				date = new DateTime?(ReadDateTime(reader));
				patient.LatestMediaDate = date;
				break;
			case 6:
				patient.AttendingDoctorId = new int?(((ProtoReader)reader).ReadInt32());
				break;
			case 7:
				text = (string)ReadString2(reader);
				if (text != null)
				{
					SetCompactBirthPlace(o, text);
				}
				break;
			case 8:
				text = (string)ReadString2(reader);
				if (text != null)
				{
					SetCompactInsuranceNumber(o, text);
				}
				break;
			case 9:
				patient.EntryDate = ReadDateTime(reader);
				break;
			case 10:
				number = ((ProtoReader)reader).ReadInt32();
				Sex gender = default(Sex);
				// Wire values 1, 2 and 3 map to Unknown, Male and Female; any other value throws
				// instead of storing an unnamed Sex.
				switch (number)
				{
				case 1:
					gender = Sex.Unknown;
					break;
				case 2:
					gender = Sex.Male;
					break;
				case 3:
					gender = Sex.Female;
					break;
				default:
					((ProtoReader)reader).ThrowEnumException(typeof(Sex), number);
					break;
				}
				patient.Gender = gender;
				break;
			case 11:
				flag = ReadBoolean2(reader);
				SetCompactIsCardIdExternal(o, flag);
				break;
			case 12:
				date = new DateTime?(ReadDateTime(reader));
				patient.EntityModified = date;
				break;
			case 13:
				date = new DateTime?(ReadDateTime(reader));
				patient.PatientModified = date;
				break;
			case 14:
				SetStandardGuid(o, ReadGuid(reader));
				break;
			case 15:
				flag = ((ProtoReader)reader).ReadBoolean();
				SetStandardIsDeleted(o, flag);
				break;
			case 16:
				date = new DateTime?(ReadDateTime(reader));
				((DtoStandardBase)o).DeletionDate = date;
				break;
			case 17:
				number = ReadInt322(reader);
				SetBaseKey(o, number);
				break;
			// Unknown field numbers are skipped, so records carrying extra fields still load.
			default:
				SkipReaderField(reader);
				break;
			}
		}
		// An empty message still yields a new, registered instance rather than null.
		if (o == null)
		{
			o = CreateUninitializedObject(typeof(PatientCompactDto));
			NoteReaderObject(o, reader);
		}
		return (PatientCompactDto)o;
	}

	private static void WriteTypedObject(object o, object writer)
	{
		// Only the exact PatientSliderData type is accepted; a subtype is rejected.
		if (o.GetType() != typeof(PatientSliderData))
		{
			ThrowUnexpectedSubtype(typeof(PatientSliderData), o.GetType());
		}
		object key = GetSliderGroupKey(o);
		// A null group key writes no field 1 at all, while the count is always written as field 2.
		if (key != null)
		{
			WriteFieldHeader(1, WireType.String, writer);
			WriteString(key, writer);
		}
		int count = GetSliderGroupCount(o);
		WriteFieldHeader(2, WireType.Variant, writer);
		WriteInt32(count, writer);
	}
}
