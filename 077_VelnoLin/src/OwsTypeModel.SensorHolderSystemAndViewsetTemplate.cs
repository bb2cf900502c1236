using VelnoLin.Data.Dto.Viewsets;
using VelnoLin.Tools;
using ProtoBuf;
using ProtoBuf.Meta;
using System;
using System.Collections.Generic;

namespace VelnoLin.Data.Serialization.Protobuf;

public sealed partial class OwsTypeModel : TypeModel
{
    /// <summary>
    /// Reads one ViewsetTemplateConfiguration from the stream, filling the given instance or
    /// creating one when null. Field numbers: 1 templates, 2 exposure countdown, 3 guidance-image
    /// flag, 4 sensor holder system; others are skipped.
    /// </summary>
    private static ViewsetTemplateConfiguration ReadViewsetTemplateConfiguration(object instance, object reader)
    {
        int fieldNumber;
        int value;
        // Kept across iterations, so a rejected enum value never reaches the setter because the
        // reader throws first.
        SensorHolderSystem sensorHolderSystem = default;
        while ((fieldNumber = ReadFieldHeader2(reader)) > 0)
        {
            switch (fieldNumber)
            {
                case 1:
                    // Each case creates the instance lazily and registers it with the reader
                    // before reading its field, so an empty message still yields an object.
                    if (instance == null)
                    {
                        instance = BclHelpers.GetUninitializedObject(typeof(ViewsetTemplateConfiguration));
                        NoteReaderObject(instance, reader);
                    }

                    List<ViewsetTemplateDto> templates = ((ViewsetTemplateConfiguration)instance).Templates;
                    // Remembers the list already on the instance; templates are appended to it
                    // rather than replacing it.
                    List<ViewsetTemplateDto> originalTemplates = templates;
                    if (templates == null)
                    {
                        templates = new List<ViewsetTemplateDto>();
                    }

                    // Consecutive template entries share this field number; the loop keeps reading
                    // while the next header matches it.
                    int templateFieldNumber = ((ProtoReader)reader).FieldNumber;
                    do
                    {
                        SubItemToken token = ProtoReader.StartSubItem((ProtoReader)reader);
                        object template = ForwardViewsetTemplateGetterDn(null, reader);
                        EndReaderSubItem(token, reader);
                        templates.Add((ViewsetTemplateDto)template);
                    }
                    while (TryReadFieldHeader2(reader, templateFieldNumber));

                    // The property is only assigned when a new list had to be created because the
                    // instance held null.
                    List<ViewsetTemplateDto> newTemplates = ReferenceEquals(originalTemplates, templates) ? null : templates;
                    if (newTemplates != null)
                    {
                        ((ViewsetTemplateConfiguration)instance).Templates = newTemplates;
                    }

                    break;
                case 2:
                    if (instance == null)
                    {
                        instance = BclHelpers.GetUninitializedObject(typeof(ViewsetTemplateConfiguration));
                        ProtoReader.NoteObject(instance, (ProtoReader)reader);
                    }

                    value = ReadInt322(reader);
                    SetViewsetTemplateConfigurationExposureCountdownInSeconds(instance, value);
                    break;
                case 3:
                    if (instance == null)
                    {
                        instance = BclHelpers.GetUninitializedObject(GetTypeFromHandle(typeof(ViewsetTemplateConfiguration).TypeHandle));
                        NoteReaderObject(instance, reader);
                    }

                    bool showGuidanceImage = ReadBoolean2(reader);
                    SetViewsetTemplateConfigurationShowGuidanceImage(instance, showGuidanceImage);
                    break;
                case 4:
                    if (instance == null)
                    {
                        instance = CreateUninitializedObject(GetTypeFromHandle(typeof(ViewsetTemplateConfiguration).TypeHandle));
                        NoteReaderObject(instance, reader);
                    }

                    value = ReadInt322(reader);
                    // Wire values map as 1 to Standard and 2 to Universal; any other value,
                    // including 0, throws.
                    if (value == 1)
                    {
                        sensorHolderSystem = SensorHolderSystem.Standard;
                    }
                    else if (value == 2)
                    {
                        sensorHolderSystem = SensorHolderSystem.Universal;
                    }
                    else
                    {
                        ThrowReaderEnumException(reader, typeof(SensorHolderSystem), value);
                    }

                    SetViewsetTemplateConfigurationSensorHolderSystem(instance, sensorHolderSystem);
                    break;
                // Unknown fields are skipped so messages with extra fields still read.
                default:
                    if (instance == null)
                    {
                        instance = CreateUninitializedObject(typeof(ViewsetTemplateConfiguration));
                        NoteReaderObject(instance, reader);
                    }

                    ((ProtoReader)reader).SkipField();
                    break;
            }
        }

        // Reached when the stream held no fields at all; an uninitialized object is still
        // returned, never null.
        if (instance == null)
        {
            instance = CreateUninitializedObject(GetTypeFromHandle(typeof(ViewsetTemplateConfiguration).TypeHandle));
            ProtoReader.NoteObject(instance, (ProtoReader)reader);
        }

        return (ViewsetTemplateConfiguration)instance;
    }

    /// <summary>
    /// Writes the enum as field 1 with the same 1/2 mapping the reader accepts; other values throw
    /// before any value is written.
    /// </summary>
    private static void WriteSensorHolderSystem(SensorHolderSystem value, object writer)
    {
        WriteFieldHeader(1, WireType.Variant, writer);
        if (value == SensorHolderSystem.Standard)
        {
            WriteInt32(1, writer);
        }
        else if (value == SensorHolderSystem.Universal)
        {
            WriteInt32(2, writer);
        }
        else
        {
            ProtoWriter.ThrowEnumException((ProtoWriter)writer, value);
        }
    }

    /// <summary>
    /// The incoming value is ignored; the result comes only from the stream.
    /// </summary>
    private static SensorHolderSystem ReadSensorHolderSystem(SensorHolderSystem value, object reader)
    {
        SensorHolderSystem result = default;
        int rawValue = ReadInt322(reader);
        if (rawValue == 1)
        {
            result = SensorHolderSystem.Standard;
        }
        else if (rawValue == 2)
        {
            result = SensorHolderSystem.Universal;
        }
        else
        {
            ThrowReaderEnumException(reader, GetTypeFromHandle(typeof(SensorHolderSystem).TypeHandle), rawValue);
        }

        return result;
    }

    /// <summary>
    /// Writes one ViewsetTemplateDto. Subtypes are rejected because only the exact type's fields
    /// are written.
    /// </summary>
    private static void WriteViewsetTemplateDto(object instance, object writer)
    {
        SubItemToken token;
        if (instance.GetType() != GetTypeFromHandle(typeof(ViewsetTemplateDto).TypeHandle))
        {
            ThrowUnexpectedSubtype(GetTypeFromHandle(typeof(ViewsetTemplateDto).TypeHandle), instance.GetType());
        }

        // Both time stamps and the system-template flag are always written; the remaining fields
        // are written only when not null.
        DateTime creationTimeStamp = GetViewsetTemplateCreationTimeStamp(instance);
        WriteFieldHeader(1, WireType.String, writer);
        WriteDateTime(creationTimeStamp, writer);

        DateTime lastUsageTimeStamp = ((ViewsetTemplateDto)instance).LastUsageTimeStamp;
        WriteFieldHeader(2, WireType.String, writer);
        WriteDateTime(lastUsageTimeStamp, writer);

        object descriptorName = GetViewsetTemplateAssociatedMediaDescriptorName(instance);
        if (descriptorName != null)
        {
            WriteFieldHeader(3, WireType.String, writer);
            WriteString(descriptorName, writer);
        }

        List<ViewBoxDto> viewBoxes = ((ViewsetTemplateDto)instance).ViewBoxes;
        if (viewBoxes != null)
        {
            // Each view box is written as its own field 4 entry, so an empty list writes nothing
            // and reads back as no entries.
            foreach (ViewBoxDto viewBox in viewBoxes)
            {
                WriteFieldHeader(4, WireType.String, writer);
                token = StartWriterSubItem(viewBox, writer);
                ForwardViewsetSetterBk(viewBox, writer);
                EndWriterSubItem(token, writer);
            }
        }

        Size totalSize = ((ViewsetTemplateDto)instance).TotalSize;
        // Written as a length-prefixed sub-message under field 5.
        if ((object)totalSize != null)
        {
            WriteFieldHeader(5, WireType.String, writer);
            token = ProtoWriter.StartSubItem(totalSize, (ProtoWriter)writer);
            ForwardViewsetSetterBj(totalSize, writer);
            EndWriterSubItem(token, writer);
        }

        bool isSystemTemplate = GetViewsetTemplateIsSystemTemplate(instance);
        ProtoWriter.WriteFieldHeader(6, WireType.Variant, (ProtoWriter)writer);
        WriteBoolean(isSystemTemplate, writer);

        List<DescriptorLocalizationDto> descriptorLocalizations = ((ViewsetTemplateDto)instance).DescriptorLocalizations;
        if (descriptorLocalizations != null)
        {
            // Each localization is written as a separate field 7 sub-message, in list order.
            foreach (DescriptorLocalizationDto localization in descriptorLocalizations)
            {
                ProtoWriter.WriteFieldHeader(7, WireType.String, (ProtoWriter)writer);
                token = ProtoWriter.StartSubItem(localization, (ProtoWriter)writer);
                ForwardViewsetTemplateSetterBh(localization, writer);
                EndWriterSubItem(token, writer);
            }
        }
    }
}
