using System;
using System.Collections.Generic;
using ProtoBuf;
using ProtoBuf.Meta;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Dto.Base;

namespace VelnoLin.Data.Serialization.Protobuf;

public sealed partial class OwsTypeModel : TypeModel
{
	/// <summary>
	/// Reads fields until the header reader returns zero or less, so field order on the wire does
	/// not matter and repeated fields overwrite earlier values. Each branch creates the instance
	/// lazily, without running a constructor, and notes it with the reader before assigning.
	/// </summary>
	private static MediaFrameDto DeserializeMediaFrameDto(object obj, object input)
	{
		int num;
		while ((num = ReadFieldHeader2(input)) > 0)
		{
			switch (num)
			{
			case 1:
			{
				if (obj == null)
				{
					MediaFrameDto created = (MediaFrameDto)CreateUninitializedObject(GetTypeFromHandle(typeof(MediaFrameDto).TypeHandle));
					ProtoReader.NoteObject((object)created, (ProtoReader)input);
					obj = created;
				}
				// A Guid field that is present always sets MediaBaseGuid to a value; the property
				// stays null only when field 1 is absent.
				Guid? val = new Guid?(BclHelpers.ReadGuid((ProtoReader)input));
				((MediaFrameDto)obj).MediaBaseGuid = val;
				break;
			}
			case 2:
			{
				if (obj == null)
				{
					MediaFrameDto created = (MediaFrameDto)CreateUninitializedObject(GetTypeFromHandle(typeof(MediaFrameDto).TypeHandle));
					NoteReaderObject((object)created, input);
					obj = created;
				}
				string text = (string)ReadString2(input);
				// A null string leaves the existing Title unchanged rather than clearing it.
				if (text != null)
				{
					((MediaFrameDto)obj).Title = text;
				}
				break;
			}
			case 3:
			{
				if (obj == null)
				{
					MediaFrameDto created = (MediaFrameDto)CreateUninitializedObject(GetTypeFromHandle(typeof(MediaFrameDto).TypeHandle));
					NoteReaderObject((object)created, input);
					obj = created;
				}
				string text = ((ProtoReader)input).ReadString();
				if (text != null)
				{
					((MediaFrameDto)obj).FrameTypeQualifiedName = text;
				}
				break;
			}
			case 4:
			{
				if (obj == null)
				{
					MediaFrameDto created = (MediaFrameDto)CreateUninitializedObject(GetTypeFromHandle(typeof(MediaFrameDto).TypeHandle));
					NoteReaderObject((object)created, input);
					obj = created;
				}
				Guid guid = BclHelpers.ReadGuid((ProtoReader)input);
				SetStandardGuid(obj, guid);
				break;
			}
			case 5:
			{
				if (obj == null)
				{
					MediaFrameDto created = (MediaFrameDto)CreateUninitializedObject(typeof(MediaFrameDto));
					NoteReaderObject((object)created, input);
					obj = created;
				}
				bool flag = ReadBoolean2(input);
				SetStandardIsDeleted(obj, flag);
				break;
			}
			case 6:
			{
				if (obj == null)
				{
					MediaFrameDto created = (MediaFrameDto)(object)BclHelpers.GetUninitializedObject(typeof(MediaFrameDto));
					NoteReaderObject((object)created, input);
					obj = created;
				}
				DateTime? value2 = new DateTime?(ReadDateTime(input));
				((DtoStandardBase)obj).DeletionDate = value2;
				break;
			}
			case 7:
			{
				if (obj == null)
				{
					MediaFrameDto created = (MediaFrameDto)CreateUninitializedObject(GetTypeFromHandle(typeof(MediaFrameDto).TypeHandle));
					NoteReaderObject((object)created, input);
					obj = created;
				}
				int num2 = ReadInt322(input);
				((DtoBase)obj).Key = num2;
				break;
			}
			// Unknown field numbers are skipped, so data written with extra fields still reads,
			// and the instance is created even when only unknown fields arrive.
			default:
			{
				if (obj == null)
				{
					MediaFrameDto created = (MediaFrameDto)CreateUninitializedObject(GetTypeFromHandle(typeof(MediaFrameDto).TypeHandle));
					NoteReaderObject((object)created, input);
					obj = created;
				}
				SkipReaderField(input);
				break;
			}
			}
		}
		// An empty message still yields an uninitialized instance, so the method never returns
		// null; default field values are not applied.
		if (obj == null)
		{
			MediaFrameDto created = (MediaFrameDto)CreateUninitializedObject(GetTypeFromHandle(typeof(MediaFrameDto).TypeHandle));
			ProtoReader.NoteObject((object)created, (ProtoReader)input);
			obj = created;
		}
		return (MediaFrameDto)obj;
	}

	/// <summary>
	/// Only the exact MediaSessionDto type is accepted; a subclass throws rather than being written
	/// as its base.
	/// </summary>
	private static void SerializeMediaSessionDto(object obj, object output)
	{
		if ((object)obj.GetType() != (object)GetTypeFromHandle(typeof(MediaSessionDto).TypeHandle))
		{
			ThrowUnexpectedSubtype(GetTypeFromHandle(typeof(MediaSessionDto).TypeHandle), obj.GetType());
		}

		Guid patientGuid = GetMediaSessionPatientGuid(obj);
		// Guids and dates go out as length-delimited subitems, hence WireType.String.
		ProtoWriter.WriteFieldHeader(1, WireType.String, (ProtoWriter)output);
		WriteGuid(patientGuid, output);

		object title = GetMediaSessionTitle(obj);
		// Null references and empty nullables are left off the wire entirely, so a reader sees
		// them as absent rather than empty.
		if (title != null)
		{
			ProtoWriter.WriteFieldHeader(2, WireType.String, (ProtoWriter)output);
			WriteString(title, output);
		}

		DateTime creationTimeStamp = ((MediaSessionDto)obj).CreationTimeStamp;
		WriteFieldHeader(3, WireType.String, output);
		WriteDateTime(creationTimeStamp, output);

		DateTime lastModified = GetMediaSessionLastModified(obj);
		WriteFieldHeader(4, WireType.String, output);
		WriteDateTime(lastModified, output);

		DateTime recentListDate = GetMediaSessionRecentListDate(obj);
		WriteFieldHeader(5, WireType.String, output);
		WriteDateTime(recentListDate, output);

		object previewFile = GetMediaSessionPreviewFile(obj);
		if (previewFile != null)
		{
			WriteFieldHeader(6, WireType.String, output);
			WriteString(previewFile, output);
		}

		Guid? currentWorkspaceGuid = ((MediaSessionDto)obj).CurrentMediaWorkspaceGuid;
		if (currentWorkspaceGuid.HasValue)
		{
			Guid guid = currentWorkspaceGuid.GetValueOrDefault();
			WriteFieldHeader(7, WireType.String, output);
			WriteGuid(guid, output);
		}

		// Each workspace is written as its own repeated field 8 entry; a null list and an empty
		// list both produce no field 8.
		IList<MediaWorkspaceDto> mediaWorkspaceDtos = ((MediaSessionDto)obj).MediaWorkspaceDtos;
		if (mediaWorkspaceDtos != null)
		{
			IEnumerator<MediaWorkspaceDto> enumerator = mediaWorkspaceDtos.GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					MediaWorkspaceDto current = enumerator.Current;
					ProtoWriter.WriteFieldHeader(8, WireType.String, (ProtoWriter)output);
					// The token from StartWriterSubItem must be passed back to EndWriterSubItem so
					// the nested length prefix is closed.
					SubItemToken token = StartWriterSubItem((object)current, output);
					ForwardWriteDtoBase((object)current, output);
					EndWriterSubItem(token, output);
				}
			}
			finally
			{
				if (enumerator != null)
				{
					enumerator.Dispose();
				}
			}
		}

		// Fields 9 to 12 carry the base-class identifier, deletion data and key, and are written
		// after the session's own fields.
		Guid id = GetStandardGuid(obj);
		WriteFieldHeader(9, WireType.String, output);
		BclHelpers.WriteGuid(id, (ProtoWriter)output);

		bool isDeleted = GetIsDeleted(obj);
		WriteFieldHeader(10, WireType.Variant, output);
		WriteBoolean(isDeleted, output);

		DateTime? deletionDate = ((DtoStandardBase)obj).DeletionDate;
		if (deletionDate.HasValue)
		{
			DateTime value2 = deletionDate.GetValueOrDefault();
			WriteFieldHeader(11, WireType.String, output);
			BclHelpers.WriteDateTime(value2, (ProtoWriter)output);
		}

		int key = GetBaseKey(obj);
		WriteFieldHeader(12, WireType.Variant, output);
		WriteInt32(key, output);
	}
}
