/*
 * Reads one protobuf message describing an ActiveDtoStandardBase or one of its derived DTOs, field
 * by field, from a reader passed as an object and cast to ProtoBuf.ProtoReader. Fields 1 to 5
 * carry the shared base values and are written onto whatever object is current. Fields 501 to 509
 * each hold a nested message for one derived type: the current object is swapped for an instance
 * of that type, and a type-specific reader fills it. Objects are made without running constructors
 * and are recorded with the reader as soon as they exist. The result is never null, because an
 * empty message still yields a bare ActiveDtoStandardBase.
 */
using System;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Dto.Base;

namespace VelnoLin.Data.Serialization.Protobuf;

public sealed partial class OwsTypeModel : ProtoBuf.Meta.TypeModel
{
	/// <summary>
	/// value is the object being filled and may be null on entry. A subtype field can replace it,
	/// so callers must use the returned instance rather than the one they passed.
	/// </summary>
	private static ActiveDtoStandardBase ReadActiveDto(object value, object source)
	{
		int fieldNumber;

		Guid activeDtoKey;
		DateTime? deletionDate;
		int baseKey;
		bool flag;

		// The loop ends once the header helper returns zero or less, which marks the end of this
		// message. Fields may arrive in any order, and each is handled as it is read.
		while ((fieldNumber = ReadFieldHeader2(source)) > 0)
		{
			switch (fieldNumber)
			{
				case 1:
				{
					// Each base field creates the object lazily, so the values have somewhere to
					// go even when this is the first field. The new object is recorded with the
					// reader before any value is set on it.
					if (value == null)
					{
						var created = (ActiveDtoStandardBase)CreateUninitializedObject(GetTypeFromHandle(typeof(ActiveDtoStandardBase).TypeHandle));
						ProtoBuf.ProtoReader.NoteObject(created, (ProtoBuf.ProtoReader)source);
						value = created;
					}
					// flag is shared by fields 1 and 3; it only carries each read value straight
					// into its setter.
					flag = ReadBoolean2(source);
					SetIsActive(value, flag);
					break;
				}
				case 2:
				{
					if (value == null)
					{
						var created = (ActiveDtoStandardBase)ProtoBuf.BclHelpers.GetUninitializedObject(typeof(ActiveDtoStandardBase));
						NoteReaderObject(created, source);
						value = created;
					}
					activeDtoKey = ProtoBuf.BclHelpers.ReadGuid((ProtoBuf.ProtoReader)source);
					SetStandardGuid(value, activeDtoKey);
					break;
				}
				case 3:
				{
					if (value == null)
					{
						var created = (ActiveDtoStandardBase)ProtoBuf.BclHelpers.GetUninitializedObject(GetTypeFromHandle(typeof(ActiveDtoStandardBase).TypeHandle));
						NoteReaderObject(created, source);
						value = created;
					}
					flag = ReadBoolean2(source);
					SetStandardIsDeleted(value, flag);
					break;
				}
				case 4:
				{
					if (value == null)
					{
						var created = (ActiveDtoStandardBase)CreateUninitializedObject(GetTypeFromHandle(typeof(ActiveDtoStandardBase).TypeHandle));
						NoteReaderObject(created, source);
						value = created;
					}
					// A present field always gives a non-null DeletionDate; when field 4 is
					// absent, the property is left untouched.
					deletionDate = new Nullable<DateTime>(ReadDateTime(source));
					((DtoStandardBase)value).DeletionDate = deletionDate;
					break;
				}
				case 5:
				{
					if (value == null)
					{
						var created = (ActiveDtoStandardBase)ProtoBuf.BclHelpers.GetUninitializedObject(GetTypeFromHandle(typeof(ActiveDtoStandardBase).TypeHandle));
						ProtoBuf.ProtoReader.NoteObject(created, (ProtoBuf.ProtoReader)source);
						value = created;
					}
					baseKey = ReadInt322(source);
					SetBaseKey(value, baseKey);
					break;
				}
				case 501:
				{
					// A subtype field upgrades the current object when one exists with a different
					// type. For example, a base object holding a Guid from field 2 meets field
					// 503: a DeviceDto is created and passed with the old object to the merge
					// helper, and the helper's result becomes the current object. An object
					// already of the right type is reused as is.
					if (value != null && !(value is HardwareComponentDto))
					{
						var created = (HardwareComponentDto)CreateUninitializedObject(GetTypeFromHandle(typeof(HardwareComponentDto).TypeHandle));
						NoteReaderObject(created, source);
						value = (ActiveDtoStandardBase)MergeReader(source, value, created);
					}
					HardwareComponentDto obj = (HardwareComponentDto)value;
					// StartSubItem and EndSubItem bracket the nested message so the type-specific
					// reader sees only the bytes of this field; the token from the start call must
					// be handed to the end call.
					ProtoBuf.SubItemToken token = ProtoBuf.ProtoReader.StartSubItem((ProtoBuf.ProtoReader)source);
					// If value was still null, the cast yields null, and the derived reader
					// receives null. Whatever that reader returns becomes the current object, so
					// base fields read later are set on the derived instance.
					HardwareComponentDto value2 = ReadHardwareComponent(obj, source);
					EndReaderSubItem(token, source);
					value = value2;
					break;
				}
				case 502:
				{
					if (value != null && !(value is HardwareComponentSlimDto))
					{
						var created = (HardwareComponentSlimDto)CreateUninitializedObject(GetTypeFromHandle(typeof(HardwareComponentSlimDto).TypeHandle));
						ProtoBuf.ProtoReader.NoteObject(created, (ProtoBuf.ProtoReader)source);
						value = (ActiveDtoStandardBase)ProtoBuf.ProtoReader.Merge((ProtoBuf.ProtoReader)source, value, created);
					}
					HardwareComponentSlimDto obj = (HardwareComponentSlimDto)value;
					ProtoBuf.SubItemToken token = StartReaderSubItem(source);
					// This follows the same pattern as field 501. value2 is typed as object here,
					// so only the final cast checks that it is an ActiveDtoStandardBase.
					object value2 = ForwardDeserializeHardwareComponentSlimDto(obj, source);
					EndReaderSubItem(token, source);
					value = value2;
					break;
				}
				case 503:
				{
					if (value != null && !(value is DeviceDto))
					{
						var created = (DeviceDto)CreateUninitializedObject(typeof(DeviceDto));
						NoteReaderObject(created, source);
						value = (ActiveDtoStandardBase)MergeReader(source, value, created);
					}
					DeviceDto obj = (DeviceDto)value;
					ProtoBuf.SubItemToken token = StartReaderSubItem(source);
					object value2 = ForwardReadDeviceDto(obj, source);
					EndReaderSubItem(token, source);
					value = value2;
					break;
				}
				case 504:
				{
					if (value != null && !(value is HardwareSetDto))
					{
						var created = (HardwareSetDto)ProtoBuf.BclHelpers.GetUninitializedObject(GetTypeFromHandle(typeof(HardwareSetDto).TypeHandle));
						NoteReaderObject(created, source);
						value = (ActiveDtoStandardBase)MergeReader(source, value, created);
					}
					HardwareSetDto obj = (HardwareSetDto)value;
					ProtoBuf.SubItemToken token = StartReaderSubItem(source);
					object value2 = ForwardReadHardwareSet(obj, source);
					EndReaderSubItem(token, source);
					value = value2;
					break;
				}
				case 505:
				{
					if (value != null && !(value is DeviceSlimDto))
					{
						var created = (DeviceSlimDto)CreateUninitializedObject(GetTypeFromHandle(typeof(DeviceSlimDto).TypeHandle));
						ProtoBuf.ProtoReader.NoteObject(created, (ProtoBuf.ProtoReader)source);
						value = (ActiveDtoStandardBase)MergeReader(source, value, created);
					}
					DeviceSlimDto obj = (DeviceSlimDto)value;
					ProtoBuf.SubItemToken token = ProtoBuf.ProtoReader.StartSubItem((ProtoBuf.ProtoReader)source);
					object value2 = ForwardDeserializeDeviceSlimDto(obj, source);
					ProtoBuf.ProtoReader.EndSubItem(token, (ProtoBuf.ProtoReader)source);
					value = value2;
					break;
				}
				case 506:
				{
					if (value != null && !(value is HardwareSetSlimDto))
					{
						var created = (HardwareSetSlimDto)CreateUninitializedObject(GetTypeFromHandle(typeof(HardwareSetSlimDto).TypeHandle));
						NoteReaderObject(created, source);
						value = (ActiveDtoStandardBase)MergeReader(source, value, created);
					}
					HardwareSetSlimDto obj = (HardwareSetSlimDto)value;
					ProtoBuf.SubItemToken token = ProtoBuf.ProtoReader.StartSubItem((ProtoBuf.ProtoReader)source);
					object value2 = ForwardReadHardwareSetSlimDto(obj, source);
					ProtoBuf.ProtoReader.EndSubItem(token, (ProtoBuf.ProtoReader)source);
					value = value2;
					break;
				}
				case 507:
				{
					if (value != null && !(value is QualityCheckSlimDto))
					{
						var created = (QualityCheckSlimDto)CreateUninitializedObject(GetTypeFromHandle(typeof(QualityCheckSlimDto).TypeHandle));
						NoteReaderObject(created, source);
						value = (ActiveDtoStandardBase)MergeReader(source, value, created);
					}
					QualityCheckSlimDto obj = (QualityCheckSlimDto)value;
					ProtoBuf.SubItemToken token = StartReaderSubItem(source);
					QualityCheckSlimDto value2 = ReadQualityCheckSlimDto(obj, source);
					EndReaderSubItem(token, source);
					value = value2;
					break;
				}
				case 508:
				{
					if (value != null && !(value is QualityCheckStandardDto))
					{
						var created = (QualityCheckStandardDto)CreateUninitializedObject(GetTypeFromHandle(typeof(QualityCheckStandardDto).TypeHandle));
						NoteReaderObject(created, source);
						value = (ActiveDtoStandardBase)MergeReader(source, value, created);
					}
					QualityCheckStandardDto obj = (QualityCheckStandardDto)value;
					ProtoBuf.SubItemToken token = StartReaderSubItem(source);
					QualityCheckStandardDto value2 = DeserializeQualityCheckStandard(obj, source);
					EndReaderSubItem(token, source);
					value = value2;
					break;
				}
				case 509:
				{
					if (value != null && !(value is QualityCheckDto))
					{
						var created = (QualityCheckDto)CreateUninitializedObject(GetTypeFromHandle(typeof(QualityCheckDto).TypeHandle));
						NoteReaderObject(created, source);
						value = (ActiveDtoStandardBase)MergeReader(source, value, created);
					}
					QualityCheckDto obj = (QualityCheckDto)value;
					ProtoBuf.SubItemToken token = StartReaderSubItem(source);
					QualityCheckDto value2 = ReadQualityCheckDto(obj, source);
					ProtoBuf.ProtoReader.EndSubItem(token, (ProtoBuf.ProtoReader)source);
					value = value2;
					break;
				}
				default:
				{
					// Unknown field numbers are skipped rather than rejected, so a message
					// carrying extra fields still reads; an object is created first so the result
					// cannot stay null.
					if (value == null)
					{
						var created = (ActiveDtoStandardBase)ProtoBuf.BclHelpers.GetUninitializedObject(typeof(ActiveDtoStandardBase));
						ProtoBuf.ProtoReader.NoteObject(created, (ProtoBuf.ProtoReader)source);
						value = created;
					}
					((ProtoBuf.ProtoReader)source).SkipField();
					break;
				}
			}
		}

		// This covers a message with no fields at all, where the loop body never ran and value may
		// still be the caller's null.
		if (value == null)
		{
			var created = (ActiveDtoStandardBase)CreateUninitializedObject(GetTypeFromHandle(typeof(ActiveDtoStandardBase).TypeHandle));
			NoteReaderObject(created, source);
			value = created;
		}

		// The returned object may be a derived DTO even though the declared type is the base.
		return (ActiveDtoStandardBase)value;
	}

}
