using System;
using VelnoLin.Data.Dto.Viewsets;
using ProtoBuf;
using ProtoBuf.Meta;

namespace VelnoLin.Data.Serialization.Protobuf;

public sealed partial class OwsTypeModel : TypeModel
{
    /// <summary>
    /// Reads a DescriptorLocalizationDto: field 1 is the culture, 2 the short name, 3 the verbose
    /// name. The loop ends when ReadFieldHeader returns zero or less, at the end of the message.
    /// </summary>
    private static DescriptorLocalizationDto DeserializeDescriptorLocalization(object instance, object reader)
    {
        int field;
        while ((field = ((ProtoReader)reader).ReadFieldHeader()) > 0)
        {
            if (instance == null)
            {
                // A message with at least one field allocates the object lazily, so fields are
                // applied to the instance passed in when there is one.
                DescriptorLocalizationDto created = (DescriptorLocalizationDto)CreateUninitializedObject(typeof(DescriptorLocalizationDto));
                // The new object is registered with the reader before any field is read, so later
                // references to it within the same stream can resolve.
                NoteReaderObject(created, reader);
                instance = created;
            }

            string value;
            switch (field)
            {
                case 1:
                    value = (string)ReadString2(reader);
                    // A null string leaves the current value untouched instead of clearing it.
                    if (value != null)
                    {
                        SetDescriptorLocalizationCulture(instance, value);
                    }
                    break;
                case 2:
                    value = (string)ReadString2(reader);
                    if (value != null)
                    {
                        SetDescriptorLocalizationShortName(instance, value);
                    }
                    break;
                case 3:
                    value = (string)ReadString2(reader);
                    if (value != null)
                    {
                        ((DescriptorLocalizationDto)instance).VerboseName = value;
                    }
                    break;
                default:
                    // Unknown field numbers are skipped, so data written with extra fields still
                    // reads.
                    SkipReaderField(reader);
                    break;
            }
        }

        // An empty message (no fields at all) still yields a fresh object rather than null.
        if (instance == null)
        {
            DescriptorLocalizationDto created = (DescriptorLocalizationDto)CreateUninitializedObject(typeof(DescriptorLocalizationDto));
            NoteReaderObject(created, reader);
            instance = created;
        }
        return (DescriptorLocalizationDto)instance;
    }

    private static void SerializeRect(object instance, object writer)
    {
        // Only the exact type is accepted; a subclass is reported as an error, not written as its
        // base.
        if (instance.GetType() != typeof(Rect))
        {
            ThrowUnexpectedSubtype(typeof(Rect), instance.GetType());
        }

        // All four fields are written unconditionally, even when zero, as 64-bit doubles in the
        // order X, Y, Width, Height under field numbers 1 to 4.
        double x = GetRectX(instance);
        WriteFieldHeader(1, WireType.Fixed64, writer);
        WriteDoubleToWriter(x, writer);

        double y = GetRectY(instance);
        WriteFieldHeader(2, WireType.Fixed64, writer);
        WriteDoubleToWriter(y, writer);

        double width = GetRectWidth(instance);
        WriteFieldHeader(3, WireType.Fixed64, writer);
        WriteDoubleToWriter(width, writer);

        double height = GetRectHeight(instance);
        WriteFieldHeader(4, WireType.Fixed64, writer);
        WriteDoubleToWriter(height, writer);
    }

    /// <summary>
    /// Field numbers here must match SerializeRect: 1 X, 2 Y, 3 Width, 4 Height.
    /// </summary>
    private static Rect DeserializeRect(object instance, object reader)
    {
        int field;
        while ((field = ((ProtoReader)reader).ReadFieldHeader()) > 0)
        {
            if (instance == null)
            {
                Rect created = (Rect)CreateUninitializedObject(typeof(Rect));
                NoteReaderObject(created, reader);
                instance = created;
            }

            double value;
            switch (field)
            {
                case 1:
                    value = ReadDoubleFromReader(reader);
                    SetRectX(instance, value);
                    break;
                case 2:
                    value = ReadDoubleFromReader(reader);
                    SetRectY(instance, value);
                    break;
                case 3:
                    value = ReadDoubleFromReader(reader);
                    ((Rect)instance).Width = value;
                    break;
                case 4:
                    value = ((ProtoReader)reader).ReadDouble();
                    SetRectHeight(instance, value);
                    break;
                default:
                    SkipReaderField(reader);
                    break;
            }
        }

        // With no fields present, a new Rect is returned with its members left at their
        // uninitialized defaults.
        if (instance == null)
        {
            Rect created = (Rect)CreateUninitializedObject(typeof(Rect));
            NoteReaderObject(created, reader);
            instance = created;
        }
        return (Rect)instance;
    }

    private static void SerializeSize(object instance, object writer)
    {
        if (instance.GetType() != typeof(Size))
        {
            ThrowUnexpectedSubtype(typeof(Size), instance.GetType());
        }

        // Width is field 1 and Height is field 2, both fixed 64-bit doubles, always written.
        double width = GetSizeWidth(instance);
        ProtoWriter.WriteFieldHeader(1, WireType.Fixed64, (ProtoWriter)writer);
        WriteDoubleToWriter(width, writer);

        double height = ((Size)instance).Height;
        ProtoWriter.WriteFieldHeader(2, WireType.Fixed64, (ProtoWriter)writer);
        WriteDoubleToWriter(height, writer);
    }

    /// <summary>
    /// Field numbers must match SerializeSize: 1 Width, 2 Height.
    /// </summary>
    private static Size DeserializeSize(object instance, object reader)
    {
        int field;
        while ((field = ((ProtoReader)reader).ReadFieldHeader()) > 0)
        {
            if (instance == null)
            {
                Size created = (Size)CreateUninitializedObject(typeof(Size));
                NoteReaderObject(created, reader);
                instance = created;
            }

            double value;
            switch (field)
            {
                case 1:
                    value = ReadDoubleFromReader(reader);
                    SetSizeWidth(instance, value);
                    break;
                case 2:
                    value = ReadDoubleFromReader(reader);
                    SetSizeHeight(instance, value);
                    break;
                default:
                    SkipReaderField(reader);
                    break;
            }
        }

        if (instance == null)
        {
            Size created = (Size)CreateUninitializedObject(typeof(Size));
            NoteReaderObject(created, reader);
            instance = created;
        }
        return (Size)instance;
    }

    private static void SerializeViewBoxDto(object instance, object writer)
    {
        if (instance.GetType() != typeof(ViewBoxDto))
        {
            ThrowUnexpectedSubtype(typeof(ViewBoxDto), instance.GetType());
        }

        // The frame is written as a length-prefixed nested Rect message; a null frame omits field
        // 1 entirely.
        object frame = GetViewBoxFrame(instance);
        if (frame != null)
        {
            WriteFieldHeader(1, WireType.String, writer);
            SubItemToken token = StartWriterSubItem(frame, writer);
            SerializeRect(frame, writer);
            EndWriterSubItem(token, writer);
        }

        string anatomicRegion = ((ViewBoxDto)instance).AnatomicRegion;
        if (anatomicRegion != null)
        {
            WriteFieldHeader(2, WireType.String, writer);
            ProtoWriter.WriteString(anatomicRegion, (ProtoWriter)writer);
        }

        object logicalName = GetViewBoxMediaDescriptorLogicalName(instance);
        if (logicalName != null)
        {
            WriteFieldHeader(3, WireType.String, writer);
            WriteString(logicalName, writer);
        }

        // OrderPosition is always written as a varint, including zero.
        int orderPosition = ((ViewBoxDto)instance).OrderPosition;
        WriteFieldHeader(4, WireType.Variant, writer);
        ProtoWriter.WriteInt32(orderPosition, (ProtoWriter)writer);

        int? sensorRotation = ((ViewBoxDto)instance).SensorRotation;
        // Field 5 is written only when SensorRotation has a value, so a missing field on read
        // stands for null.
        if (sensorRotation.HasValue)
        {
            int rotation = sensorRotation.GetValueOrDefault();
            ProtoWriter.WriteFieldHeader(5, WireType.Variant, (ProtoWriter)writer);
            ProtoWriter.WriteInt32(rotation, (ProtoWriter)writer);
        }

        // The GUID is always written as field 6, even when it is Guid.Empty.
        Guid associatedImageGuid = GetViewBoxAssociatedImageGuid(instance);
        WriteFieldHeader(6, WireType.String, writer);
        WriteGuid(associatedImageGuid, writer);
    }
}
