using System;
using System.Collections.Generic;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Dto.Base;
using VelnoLin.Data.Dto.Viewsets;

namespace VelnoLin.Data.Serialization.Protobuf;

public sealed partial class OwsTypeModel : global::ProtoBuf.Meta.TypeModel
{
	/// <summary>
	/// Rejects subclasses: only an exact RoleDto is written, since this writer knows only its six
	/// fields.
	/// </summary>
	private static void WriteRoleDto(object __pbn__value, object writer)
	{
		if (__pbn__value.GetType() != GetTypeFromHandle(typeof(RoleDto).TypeHandle))
		{
			global::ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(GetTypeFromHandle(typeof(RoleDto).TypeHandle), __pbn__value.GetType());
		}

		object value6 = GetRoleRoleName(__pbn__value);
		// A null role name writes no field 1, so the reader leaves RoleName untouched instead of
		// setting null.
		if (value6 != null)
		{
			WriteFieldHeader(1, global::ProtoBuf.WireType.String, writer);
			WriteString(value6, writer);
		}

		// Booleans, the GUID and the key are written unconditionally, so the reader always sees
		// fields 2, 3, 4 and 6 even when they hold default values.
		bool value10 = GetRoleIsVisible(__pbn__value);
		global::ProtoBuf.ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.Variant, (global::ProtoBuf.ProtoWriter)writer);
		WriteBoolean(value10, writer);

		Guid value2 = GetStandardGuid(__pbn__value);
		global::ProtoBuf.ProtoWriter.WriteFieldHeader(3, global::ProtoBuf.WireType.String, (global::ProtoBuf.ProtoWriter)writer);
		WriteGuid(value2, writer);

		bool value7 = GetIsDeleted(__pbn__value);
		WriteFieldHeader(4, global::ProtoBuf.WireType.Variant, writer);
		global::ProtoBuf.ProtoWriter.WriteBoolean(value7, (global::ProtoBuf.ProtoWriter)writer);

		DateTime? deletionDate = ((DtoStandardBase)__pbn__value).DeletionDate;
		// Field 5 is omitted when DeletionDate is null; a reader that never sees it keeps the
		// property at its existing value.
		if (deletionDate.HasValue)
		{
			DateTime value9 = deletionDate.GetValueOrDefault();
			global::ProtoBuf.ProtoWriter.WriteFieldHeader(5, global::ProtoBuf.WireType.String, (global::ProtoBuf.ProtoWriter)writer);
			global::ProtoBuf.BclHelpers.WriteDateTime(value9, (global::ProtoBuf.ProtoWriter)writer);
		}

		int value = GetBaseKey(__pbn__value);
		global::ProtoBuf.ProtoWriter.WriteFieldHeader(6, global::ProtoBuf.WireType.Variant, (global::ProtoBuf.ProtoWriter)writer);
		WriteInt32(value, writer);
	}

	private static RoleDto ReadRoleDto(object __pbn__value, object source)
	{
		int num2;
		// Field number 0 or end of input ends the loop; fields may arrive in any order, and each
		// case creates the instance lazily so a record with no fields still yields an object.
		while ((num2 = ReadFieldHeader2(source)) > 0)
		{
			switch (num2)
			{
			case 1:
			{
				if (__pbn__value == null)
				{
					// Created without running a constructor, then registered with the reader
					// before any field is set so reference tracking can resolve it.
					RoleDto roleDto = (RoleDto)CreateUninitializedObject(GetTypeFromHandle(typeof(RoleDto).TypeHandle));
					NoteReaderObject(roleDto, source);
					__pbn__value = roleDto;
				}
				string roleName = (string)ReadString2(source);
				if (roleName != null)
				{
					((RoleDto)__pbn__value).RoleName = roleName;
				}
				break;
			}
			case 2:
			{
				if (__pbn__value == null)
				{
					RoleDto roleDto = (RoleDto)CreateUninitializedObject(GetTypeFromHandle(typeof(RoleDto).TypeHandle));
					NoteReaderObject(roleDto, source);
					__pbn__value = roleDto;
				}
				bool isVisible = ((global::ProtoBuf.ProtoReader)source).ReadBoolean();
				SetRoleIsVisible(__pbn__value, isVisible);
				break;
			}
			case 3:
			{
				if (__pbn__value == null)
				{
					RoleDto roleDto = (RoleDto)CreateUninitializedObject(GetTypeFromHandle(typeof(RoleDto).TypeHandle));
					NoteReaderObject(roleDto, source);
					__pbn__value = roleDto;
				}
				Guid standardGuid = ReadGuid(source);
				SetStandardGuid(__pbn__value, standardGuid);
				break;
			}
			case 4:
			{
				if (__pbn__value == null)
				{
					RoleDto roleDto = (RoleDto)CreateUninitializedObject(GetTypeFromHandle(typeof(RoleDto).TypeHandle));
					NoteReaderObject(roleDto, source);
					__pbn__value = roleDto;
				}
				bool isDeleted = ReadBoolean2(source);
				((DtoStandardBase)__pbn__value).IsDeleted = isDeleted;
				break;
			}
			case 5:
			{
				if (__pbn__value == null)
				{
					RoleDto roleDto = (RoleDto)CreateUninitializedObject(GetTypeFromHandle(typeof(RoleDto).TypeHandle));
					global::ProtoBuf.ProtoReader.NoteObject(roleDto, (global::ProtoBuf.ProtoReader)source);
					__pbn__value = roleDto;
				}
				DateTime? deletionDate = ReadDateTime(source);
				((DtoStandardBase)__pbn__value).DeletionDate = deletionDate;
				break;
			}
			case 6:
			{
				if (__pbn__value == null)
				{
					RoleDto roleDto = (RoleDto)CreateUninitializedObject(GetTypeFromHandle(typeof(RoleDto).TypeHandle));
					NoteReaderObject(roleDto, source);
					__pbn__value = roleDto;
				}
				int key = ReadInt322(source);
				SetBaseKey(__pbn__value, key);
				break;
			}
			default:
			{
				if (__pbn__value == null)
				{
					// Unknown field numbers still create the instance and are skipped, which keeps
					// newer writers readable by this model.
					RoleDto roleDto = (RoleDto)global::ProtoBuf.BclHelpers.GetUninitializedObject(GetTypeFromHandle(typeof(RoleDto).TypeHandle));
					NoteReaderObject(roleDto, source);
					__pbn__value = roleDto;
				}
				SkipReaderField(source);
				break;
			}
			}
		}

		// An empty message produces a default RoleDto rather than null.
		if (__pbn__value == null)
		{
			RoleDto roleDto = (RoleDto)CreateUninitializedObject(typeof(RoleDto));
			global::ProtoBuf.ProtoReader.NoteObject(roleDto, (global::ProtoBuf.ProtoReader)source);
			__pbn__value = roleDto;
		}
		return (RoleDto)__pbn__value;
	}

	private static void WriteXGVolumeInfoDto(object __pbn__value, object writer)
	{
		if (__pbn__value.GetType() != GetTypeFromHandle(typeof(XGVolumeInfoDto).TypeHandle))
		{
			global::ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(GetTypeFromHandle(typeof(XGVolumeInfoDto).TypeHandle), __pbn__value.GetType());
		}

		object obj = GetXGVolumeInfoChunkPaths(__pbn__value);
		// A null array writes nothing, and the reader then leaves ChunkPaths as it was, so null
		// and empty are indistinguishable on the wire.
		if (obj != null)
		{
			string[] array = (string[])obj;
			// Each path becomes its own field 1 entry; null elements are dropped, so a 3-element
			// array with one null round-trips as 2 elements.
			for (int num2 = 0; num2 < array.Length; num2++)
			{
				string text = array[num2];
				if (text != null)
				{
					WriteFieldHeader(1, global::ProtoBuf.WireType.String, writer);
					global::ProtoBuf.ProtoWriter.WriteString(text, (global::ProtoBuf.ProtoWriter)writer);
				}
			}
		}

		string value3 = ((XGVolumeInfoDto)__pbn__value).FbpParamsXml;
		if (value3 != null)
		{
			WriteFieldHeader(2, global::ProtoBuf.WireType.String, writer);
			WriteString(value3, writer);
		}
	}

	private static XGVolumeInfoDto ReadXGVolumeInfoDto(object __pbn__value, object source)
	{
		int num2;
		while ((num2 = ReadFieldHeader2(source)) > 0)
		{
			if (num2 == 1)
			{
				if (__pbn__value == null)
				{
					XGVolumeInfoDto xGVolumeInfoDto = (XGVolumeInfoDto)global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(XGVolumeInfoDto));
					NoteReaderObject(xGVolumeInfoDto, source);
					__pbn__value = xGVolumeInfoDto;
				}
				string[] _chunk_paths = ((XGVolumeInfoDto)__pbn__value).ChunkPaths;
				List<string> _chunk_paths_tail = new List<string>();
				// Repeated field 1 entries that arrive back to back are read in one pass; the loop
				// continues only while the next header carries this same field number.
				int fieldNumber = GetReaderFieldNumber(source);
				do
				{
					// The string read here is not null-checked, unlike the other string fields.
					_chunk_paths_tail.Add((string)ReadString2(source));
				}
				while (TryReadFieldHeader2(source, fieldNumber));
				// New entries are appended after any chunk paths already present, so split runs of
				// field 1 accumulate. Example: existing 2 paths plus 3 read gives a 5-element
				// array with the new ones at indexes 2 to 4.
				int _chunk_paths_index = _chunk_paths != null ? _chunk_paths.Length : 0;
				string[] merged = new string[_chunk_paths_index + GetStringListCount(_chunk_paths_tail)];
				if (_chunk_paths_index != 0)
				{
					CopyArrayTo(_chunk_paths, merged, 0);
				}
				_chunk_paths_tail.CopyTo(merged, _chunk_paths_index);
				SetXGVolumeInfoChunkPaths(__pbn__value, merged);
			}
			else if (num2 == 2)
			{
				if (__pbn__value == null)
				{
					XGVolumeInfoDto xGVolumeInfoDto = (XGVolumeInfoDto)CreateUninitializedObject(GetTypeFromHandle(typeof(XGVolumeInfoDto).TypeHandle));
					global::ProtoBuf.ProtoReader.NoteObject(xGVolumeInfoDto, (global::ProtoBuf.ProtoReader)source);
					__pbn__value = xGVolumeInfoDto;
				}
				string _fbp_params_xml = ((global::ProtoBuf.ProtoReader)source).ReadString();
				// The setter is skipped for a null read, preserving any existing FbpParamsXml.
				if (_fbp_params_xml != null)
				{
					SetXGVolumeInfoFbpParamsXml(__pbn__value, _fbp_params_xml);
				}
			}
			else
			{
				if (__pbn__value == null)
				{
					XGVolumeInfoDto xGVolumeInfoDto = (XGVolumeInfoDto)CreateUninitializedObject(GetTypeFromHandle(typeof(XGVolumeInfoDto).TypeHandle));
					global::ProtoBuf.ProtoReader.NoteObject(xGVolumeInfoDto, (global::ProtoBuf.ProtoReader)source);
					__pbn__value = xGVolumeInfoDto;
				}
				SkipReaderField(source);
			}
		}

		if (__pbn__value == null)
		{
			XGVolumeInfoDto xGVolumeInfoDto = (XGVolumeInfoDto)CreateUninitializedObject(GetTypeFromHandle(typeof(XGVolumeInfoDto).TypeHandle));
			NoteReaderObject(xGVolumeInfoDto, source);
			__pbn__value = xGVolumeInfoDto;
		}
		return (XGVolumeInfoDto)__pbn__value;
	}

	private static void WriteDescriptorLocalizationDto(object __pbn__value, object writer)
	{
		// Only the exact DescriptorLocalizationDto type is accepted; a subtype throws.
		if (__pbn__value.GetType() != GetTypeFromHandle(typeof(DescriptorLocalizationDto).TypeHandle))
		{
			ThrowUnexpectedSubtype(typeof(DescriptorLocalizationDto), __pbn__value.GetType());
		}

		// Culture, short name and verbose name are each optional: a null value omits its field
		// entirely.
		object value = GetDescriptorLocalizationCulture(__pbn__value);
		if (value != null)
		{
			WriteFieldHeader(1, global::ProtoBuf.WireType.String, writer);
			WriteString(value, writer);
		}

		object value2 = GetDescriptorLocalizationShortName(__pbn__value);
		if (value2 != null)
		{
			WriteFieldHeader(2, global::ProtoBuf.WireType.String, writer);
			WriteString(value2, writer);
		}

		object value3 = GetDescriptorLocalizationVerboseName(__pbn__value);
		if (value3 != null)
		{
			WriteFieldHeader(3, global::ProtoBuf.WireType.String, writer);
			global::ProtoBuf.ProtoWriter.WriteString((string)value3, (global::ProtoBuf.ProtoWriter)writer);
		}
	}
}
