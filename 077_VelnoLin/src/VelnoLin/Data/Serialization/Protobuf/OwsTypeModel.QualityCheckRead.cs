using System;
using System.Collections.Generic;
using ProtoBuf.Meta;
using ProtoBuf;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Dto.Base;

namespace VelnoLin.Data.Serialization.Protobuf
{
	public sealed partial class OwsTypeModel : TypeModel
	{
		/// <summary>
		/// Fills an existing QualityCheckDto or creates one, reading fields until the header reader
		/// returns zero or less. An empty stream still yields an uninitialised instance, never
		/// null.
		/// </summary>
		private static QualityCheckDto ReadQualityCheckDto(object o, object reader)
		{
			int fieldNumber;

			while ((fieldNumber = ReadFieldHeader2(reader)) > 0)
			{
				// The instance is created lazily on the first field and registered with the reader
				// before any field is read, so reference-tracked fields that point back to it can
				// resolve.
				if (o == null)
				{
					QualityCheckDto created = (QualityCheckDto)CreateUninitializedObject(GetTypeFromHandle(typeof(QualityCheckDto).TypeHandle));
					NoteReaderObject(created, reader);
					o = created;
				}

				switch (fieldNumber)
				{
					case 1:
					{
						DateTime creationDate = ReadDateTime(reader);
						SetQualityCheckCreationDate(o, creationDate);
						break;
					}
					case 2:
					{
						string description = (string)ReadString2(reader);
						if (description != null)
						{
							SetQualityCheckDescription(o, description);
						}
						break;
					}
					case 3:
					{
						// Hardware set and parent are read as tracked references, so an object
						// seen earlier in the stream is reused rather than duplicated.
						HardwareSetDto hardwareSet = (HardwareSetDto)ReadNetObjectFromReader(GetQualityCheckHardwareSet(o), reader, 114, typeof(HardwareSetDto), BclHelpers.NetObjectOptions.AsReference);
						if (hardwareSet != null)
						{
							SetQualityCheckHardwareSet(o, hardwareSet);
						}
						break;
					}
					case 4:
					{
						// Packed-style repeated field: items are appended to the existing list, or
						// to a new list only assigned back if none existed, so prior contents are
						// kept.
						IList<MediaBaseDto> originalMedia = ((QualityCheckDto)o).Media;
						IList<MediaBaseDto> media = originalMedia ?? new List<MediaBaseDto>();
						int mediaFieldNumber = ((ProtoReader)reader).FieldNumber;
						// Consumes consecutive entries with the same field number; the first
						// header was already read by the outer loop, hence do-while.
						do
						{
							SubItemToken token = StartReaderSubItem(reader);
							MediaBaseDto item = (MediaBaseDto)ForwardReadDtoBase(null, reader);
							EndReaderSubItem(token, reader);
							media.Add(item);
						}
						while (TryReadFieldHeader2(reader, mediaFieldNumber));

						if (media != originalMedia)
						{
							((QualityCheckDto)o).Media = media;
						}
						break;
					}
					case 5:
					{
						QualityCheckDto parent = (QualityCheckDto)BclHelpers.ReadNetObject(((QualityCheckDto)o).Parent, (ProtoReader)reader, 114, GetTypeFromHandle(typeof(QualityCheckDto).TypeHandle), BclHelpers.NetObjectOptions.AsReference);
						if (parent != null)
						{
							SetQualityCheckParent(o, parent);
						}
						break;
					}
					case 6:
					{
						IList<QualityCheckDto> originalChildren = ((QualityCheckDto)o).Children;
						IList<QualityCheckDto> children = originalChildren ?? new List<QualityCheckDto>();
						int childFieldNumber = GetReaderFieldNumber(reader);
						do
						{
							SubItemToken token = StartReaderSubItem(reader);
							QualityCheckDto child = (QualityCheckDto)ForwardReadDtoBase(null, reader);
							EndReaderSubItem(token, reader);
							children.Add(child);
						}
						while (TryReadFieldHeader2(reader, childFieldNumber));

						if (children != originalChildren)
						{
							((QualityCheckDto)o).Children = children;
						}
						break;
					}
					case 7:
					{
						// Any value on the wire sets Interval; an absent field leaves it untouched
						// rather than null.
						int? interval = ((ProtoReader)reader).ReadInt32();
						((QualityCheckDto)o).Interval = interval;
						break;
					}
					case 8:
					{
						QualityCheckStandardDto existingStandard = ((QualityCheckDto)o).Standard;
						SubItemToken token = ProtoReader.StartSubItem((ProtoReader)reader);
						// The existing standard is passed in so the sub-message merges into it
						// instead of replacing it.
						QualityCheckStandardDto standard = (QualityCheckStandardDto)ForwardReadDtoBase(existingStandard, reader);
						ProtoReader.EndSubItem(token, (ProtoReader)reader);
						if (standard != null)
						{
							SetQualityCheckStandard(o, standard);
						}
						break;
					}
					case 9:
					{
						string comment = ((ProtoReader)reader).ReadString();
						if (comment != null)
						{
							SetQualityCheckComment(o, comment);
						}
						break;
					}
					case 10:
					{
						bool isActive = ReadBoolean2(reader);
						((ActiveDtoStandardBase)o).IsActive = isActive;
						break;
					}
					case 11:
					{
						Guid guid = BclHelpers.ReadGuid((ProtoReader)reader);
						((DtoStandardBase)o).Guid = guid;
						break;
					}
					case 12:
					{
						bool isDeleted = ReadBoolean2(reader);
						SetStandardIsDeleted(o, isDeleted);
						break;
					}
					case 13:
					{
						DateTime? deletionDate = ReadDateTime(reader);
						((DtoStandardBase)o).DeletionDate = deletionDate;
						break;
					}
					case 14:
					{
						int key = ((ProtoReader)reader).ReadInt32();
						SetBaseKey(o, key);
						break;
					}
					// Unknown field numbers are skipped so newer writers stay readable.
					default:
						SkipReaderField(reader);
						break;
				}
			}

			// Reached only when the stream held no fields at all.
			if (o == null)
			{
				QualityCheckDto created = (QualityCheckDto)CreateUninitializedObject(GetTypeFromHandle(typeof(QualityCheckDto).TypeHandle));
				NoteReaderObject(created, reader);
				o = created;
			}

			return (QualityCheckDto)o;
		}

		private static void WriteQualityCheckStandard(object o, object writer)
		{
			// Exact type match only; a derived type is rejected because its extra fields would not
			// be written.
			if (o.GetType() != typeof(QualityCheckStandardDto))
			{
				ThrowUnexpectedSubtype(typeof(QualityCheckStandardDto), o.GetType());
			}

			object name = GetQualityCheckStandardName(o);
			if (name != null)
			{
				// Name is the only field omitted when null; the flags, guid and key are always
				// written, even when default.
				WriteFieldHeader(1, WireType.String, writer);
				WriteString(name, writer);
			}

			bool isActive = GetIsActive(o);
			WriteFieldHeader(2, WireType.Variant, writer);
			ProtoWriter.WriteBoolean(isActive, (ProtoWriter)writer);

			Guid guid = GetStandardGuid(o);
			ProtoWriter.WriteFieldHeader(3, WireType.String, (ProtoWriter)writer);
			BclHelpers.WriteGuid(guid, (ProtoWriter)writer);

			bool isDeleted = ((DtoStandardBase)o).IsDeleted;
			ProtoWriter.WriteFieldHeader(4, WireType.Variant, (ProtoWriter)writer);
			ProtoWriter.WriteBoolean(isDeleted, (ProtoWriter)writer);

			DateTime? value = ((DtoStandardBase)o).DeletionDate;
			// Deletion date is written only when set, so readers leave it unset on absence.
			if (value.HasValue)
			{
				DateTime valueOrDefault = value.GetValueOrDefault();
				ProtoWriter.WriteFieldHeader(5, WireType.String, (ProtoWriter)writer);
				WriteDateTime(valueOrDefault, writer);
			}

			int key = ((DtoBase)o).Key;
			ProtoWriter.WriteFieldHeader(6, WireType.Variant, (ProtoWriter)writer);
			WriteInt32(key, writer);
		}
	}
}
