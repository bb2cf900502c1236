using System;
using System.Collections.Generic;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Dto.Base;
using ProtoBuf;
using ProtoBuf.Meta;

namespace VelnoLin.Data.Serialization.Protobuf;

public sealed partial class OwsTypeModel : TypeModel
{
    /// <summary>
    /// Fills the given summary in place, or creates one on the first field seen; the loop ends when
    /// the field header reader returns zero or less, at the end of this message.
    /// </summary>
    private static QualityCheckSummaryDto ReadQualityCheckSummary(object value, object reader)
    {
        // The incoming value may be null; every branch, and the final check, creates the instance
        // lazily so an empty message still yields a summary.
        QualityCheckSummaryDto summary = (QualityCheckSummaryDto) value;
        int fieldNumber;
        while ((fieldNumber = ReadFieldHeader2(reader)) > 0)
        {
            switch (fieldNumber)
            {
                case 1:
                {
                    if (summary == null)
                    {
                        // Creation goes through CreateQualityCheckSummary so the new object is
                        // registered with the reader before any of its fields are read.
                        summary = CreateQualityCheckSummary(reader);
                    }

                    DateTime creationDate = ReadDateTime(reader);
                    SetQualityCheckSummaryCreationDate(summary, creationDate);
                    break;
                }
                case 2:
                {
                    if (summary == null)
                    {
                        summary = CreateQualityCheckSummary(reader);
                    }

                    string description = (string) ReadString2(reader);
                    // A null string leaves any value already on the summary unchanged rather than
                    // clearing it.
                    if (description != null)
                    {
                        summary.Description = description;
                    }

                    break;
                }
                case 3:
                {
                    if (summary == null)
                    {
                        summary = CreateQualityCheckSummary(reader);
                    }

                    // Items are appended to the existing list, so when merging into a populated
                    // summary the incoming media follow what was already there.
                    IList<MediaBaseDto> media = summary.Media;
                    IList<MediaBaseDto> originalMedia = media;
                    if (media == null)
                    {
                        media = new List<MediaBaseDto>();
                    }

                    // The field number is captured so that consecutive entries of the same
                    // repeated field are consumed in one pass; the loop runs at least once because
                    // this header was already read.
                    int mediaFieldNumber = GetReaderFieldNumber(reader);
                    do
                    {
                        // Each media entry is a length-delimited sub-message; the token must be
                        // handed back to EndReaderSubItem to return the reader to this message's
                        // bounds.
                        SubItemToken token = StartReaderSubItem(reader);
                        MediaBaseDto item = (MediaBaseDto) ForwardReadDtoBase(null, reader);
                        EndReaderSubItem(token, reader);
                        media.Add(item);
                    }
                    while (TryReadFieldHeader2(reader, mediaFieldNumber));

                    // The property is assigned only when a new list was created, so an existing
                    // list keeps its identity.
                    if (!ReferenceEquals(originalMedia, media))
                    {
                        summary.Media = media;
                    }

                    break;
                }
                case 4:
                {
                    if (summary == null)
                    {
                        summary = CreateQualityCheckSummary(reader);
                    }

                    // Interval is nullable; its presence on the wire turns it from null into a
                    // value, even when that value is 0.
                    summary.Interval = new int?(ReadInt322(reader));
                    break;
                }
                case 5:
                {
                    if (summary == null)
                    {
                        summary = CreateQualityCheckSummary(reader);
                    }

                    summary.StandardGuid = new Guid?(ReadGuid(reader));
                    break;
                }
                case 6:
                {
                    if (summary == null)
                    {
                        summary = CreateQualityCheckSummary(reader);
                    }

                    string standardName = (string) ReadString2(reader);
                    if (standardName != null)
                    {
                        summary.StandardName = standardName;
                    }

                    break;
                }
                case 7:
                {
                    if (summary == null)
                    {
                        summary = CreateQualityCheckSummary(reader);
                    }

                    // Unlike fields 5, 9, 10 and 16, this Guid is read through protobuf-net's
                    // BclHelpers directly.
                    summary.AcceptanceTestGuid = new Guid?(BclHelpers.ReadGuid((ProtoReader) reader));
                    break;
                }
                case 8:
                {
                    if (summary == null)
                    {
                        summary = CreateQualityCheckSummary(reader);
                    }

                    // Read straight from the ProtoReader, unlike field 17, which goes through
                    // ReadBoolean2.
                    bool isAcceptance = ((ProtoReader) reader).ReadBoolean();
                    SetQualityCheckSummaryIsAcceptance(summary, isAcceptance);
                    break;
                }
                case 9:
                {
                    if (summary == null)
                    {
                        summary = CreateQualityCheckSummary(reader);
                    }

                    Guid deviceGuid = ReadGuid(reader);
                    SetQualityCheckSummaryDeviceGuid(summary, deviceGuid);
                    break;
                }
                case 10:
                {
                    if (summary == null)
                    {
                        summary = CreateQualityCheckSummary(reader);
                    }

                    Guid hardwareSetGuid = ReadGuid(reader);
                    SetQualityCheckSummaryHardwareSetGuid(summary, hardwareSetGuid);
                    break;
                }
                case 11:
                {
                    if (summary == null)
                    {
                        summary = CreateQualityCheckSummary(reader);
                    }

                    string hardwareSetName = (string) ReadString2(reader);
                    if (hardwareSetName != null)
                    {
                        SetQualityCheckSummaryHardwareSetName(summary, hardwareSetName);
                    }

                    break;
                }
                case 12:
                {
                    if (summary == null)
                    {
                        summary = CreateQualityCheckSummary(reader);
                    }

                    string deviceName = (string) ReadString2(reader);
                    if (deviceName != null)
                    {
                        SetQualityCheckSummaryDeviceName(summary, deviceName);
                    }

                    break;
                }
                case 13:
                {
                    if (summary == null)
                    {
                        summary = CreateQualityCheckSummary(reader);
                    }

                    // Fields 13 and 14 call ProtoReader.ReadString directly, where fields 2, 6, 11
                    // and 12 go through ReadString2; the null check is the same in both cases.
                    string deviceLocation = ((ProtoReader) reader).ReadString();
                    if (deviceLocation != null)
                    {
                        summary.DeviceLocation = deviceLocation;
                    }

                    break;
                }
                case 14:
                {
                    if (summary == null)
                    {
                        summary = CreateQualityCheckSummary(reader);
                    }

                    string comment = ((ProtoReader) reader).ReadString();
                    if (comment != null)
                    {
                        SetQualityCheckSummaryComment(summary, comment);
                    }

                    break;
                }
                case 15:
                {
                    if (summary == null)
                    {
                        summary = CreateQualityCheckSummary(reader);
                    }

                    summary.HardwareSetType = new int?(ReadInt322(reader));
                    break;
                }
                case 16:
                {
                    if (summary == null)
                    {
                        summary = CreateQualityCheckSummary(reader);
                    }

                    ((DtoStandardBase) summary).Guid = ReadGuid(reader);
                    break;
                }
                case 17:
                {
                    if (summary == null)
                    {
                        summary = CreateQualityCheckSummary(reader);
                    }

                    bool isDeleted = ReadBoolean2(reader);
                    SetStandardIsDeleted(summary, isDeleted);
                    break;
                }
                case 18:
                {
                    if (summary == null)
                    {
                        summary = CreateQualityCheckSummary(reader);
                    }

                    ((DtoStandardBase) summary).DeletionDate = new DateTime?(ReadDateTime(reader));
                    break;
                }
                case 19:
                {
                    if (summary == null)
                    {
                        summary = CreateQualityCheckSummary(reader);
                    }

                    int baseKey = ((ProtoReader) reader).ReadInt32();
                    SetBaseKey(summary, baseKey);
                    break;
                }
                default:
                {
                    // Even an unknown field causes the summary to be created, so a message made
                    // only of unknown fields still returns a non-null object.
                    if (summary == null)
                    {
                        summary = CreateQualityCheckSummary(reader);
                    }

                    ((ProtoReader) reader).SkipField();
                    break;
                }
            }
        }

        // Reached when the message has no fields at all; the caller always gets an instance back.
        if (summary == null)
        {
            summary = CreateQualityCheckSummary(reader);
        }

        return summary;
    }

    /// <summary>
    /// Builds the instance without running a constructor, so no initialiser defaults apply and only
    /// fields present on the wire are set.
    /// </summary>
    private static QualityCheckSummaryDto CreateQualityCheckSummary(object reader)
    {
        QualityCheckSummaryDto summary = (QualityCheckSummaryDto) CreateUninitializedObject(typeof(QualityCheckSummaryDto));
        // Registers the object with the reader before it is populated, which needs to happen ahead
        // of reading its fields.
        NoteReaderObject(summary, reader);
        return summary;
    }
}
