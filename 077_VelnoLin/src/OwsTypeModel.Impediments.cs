using System;
using System.Collections.Generic;
using VelnoLin.Data.Dto.Operation;
using VelnoLin.Data.Dto.Viewsets;

using ProtoBuf;
using ProtoBuf.Meta;

namespace VelnoLin.Data.Serialization.Protobuf;

public sealed partial class OwsTypeModel : global::ProtoBuf.Meta.TypeModel
{
    private static ViewsetTemplateDto ReadViewsetTemplate(object obj, object reader)
    {
        int fieldNumber;
        while ((fieldNumber = ReadFieldHeader2(reader)) > 0)
        {
            switch (fieldNumber)
            {
                case 1:
                {
                    // The instance is created lazily by whichever field arrives first, so that
                    // fields may appear in any order; every branch repeats the same creation to
                    // keep that true.
                    if (obj == null)
                    {
                        ViewsetTemplateDto created = (ViewsetTemplateDto)CreateUninitializedObject(GetTypeFromHandle(typeof(ViewsetTemplateDto).TypeHandle));
                        // The new object is registered with the reader before any of its fields
                        // are read, so reference tracking can resolve it while nested items are
                        // still being parsed.
                        ProtoReader.NoteObject(created, (ProtoReader)reader);
                        obj = created;
                    }
                    DateTime creationTimeStamp = ReadDateTime(reader);
                    SetViewsetTemplateCreationTimeStamp(obj, creationTimeStamp);
                    break;
                }
                case 2:
                {
                    if (obj == null)
                    {
                        ViewsetTemplateDto created = (ViewsetTemplateDto)BclHelpers.GetUninitializedObject(GetTypeFromHandle(typeof(ViewsetTemplateDto).TypeHandle));
                        NoteReaderObject(created, reader);
                        obj = created;
                    }
                    DateTime lastUsageTimeStamp = ReadDateTime(reader);
                    ((ViewsetTemplateDto)obj).LastUsageTimeStamp = lastUsageTimeStamp;
                    break;
                }
                case 3:
                {
                    if (obj == null)
                    {
                        ViewsetTemplateDto created = (ViewsetTemplateDto)CreateUninitializedObject(GetTypeFromHandle(typeof(ViewsetTemplateDto).TypeHandle));
                        NoteReaderObject(created, reader);
                        obj = created;
                    }
                    string descriptorName = ((ProtoReader)reader).ReadString();
                    // A null string leaves the previous value in place rather than clearing it.
                    if (descriptorName != null)
                    {
                        SetViewsetTemplateAssociatedMediaDescriptorName(obj, descriptorName);
                    }
                    break;
                }
                case 4:
                {
                    if (obj == null)
                    {
                        ViewsetTemplateDto created = (ViewsetTemplateDto)CreateUninitializedObject(typeof(ViewsetTemplateDto));
                        ProtoReader.NoteObject(created, (ProtoReader)reader);
                        obj = created;
                    }
                    List<ViewBoxDto> viewBoxes = ((ViewsetTemplateDto)obj).ViewBoxes;
                    List<ViewBoxDto> originalViewBoxes = viewBoxes;
                    if (viewBoxes == null)
                    {
                        viewBoxes = new List<ViewBoxDto>();
                    }
                    // Packed-style repetition: each element of field 4 arrives under the same
                    // field number, so the loop keeps consuming elements while the next header
                    // repeats that number and stops at the first different field.
                    int listFieldNumber = ((ProtoReader)reader).FieldNumber;
                    do
                    {
                        SubItemToken token = StartReaderSubItem(reader);
                        object item = ForwardViewsetGetterDk(null, reader);
                        EndReaderSubItem(token, reader);
                        viewBoxes.Add((ViewBoxDto)item);
                    }
                    while (TryReadFieldHeader2(reader, listFieldNumber));
                    // Replace the list only when a new one was created; an existing list was
                    // filled in place and keeps its identity, so the setter is skipped.
                    List<ViewBoxDto> newViewBoxes = originalViewBoxes != viewBoxes ? viewBoxes : null;
                    if (newViewBoxes != null)
                    {
                        ((ViewsetTemplateDto)obj).ViewBoxes = newViewBoxes;
                    }
                    break;
                }
                case 5:
                {
                    if (obj == null)
                    {
                        ViewsetTemplateDto created = (ViewsetTemplateDto)CreateUninitializedObject(GetTypeFromHandle(typeof(ViewsetTemplateDto).TypeHandle));
                        NoteReaderObject(created, reader);
                        obj = created;
                    }
                    // The current size is passed in so the nested reader can merge into an
                    // existing value instead of replacing it; the result is written back only when
                    // it is not null.
                    object currentSize = GetViewsetTemplateTotalSize(obj);
                    SubItemToken token = StartReaderSubItem(reader);
                    object readSize = ForwardViewsetGetterDj(currentSize, reader);
                    EndReaderSubItem(token, reader);
                    Size totalSize = (Size)readSize;
                    if (totalSize != null)
                    {
                        SetViewsetTemplateTotalSize(obj, totalSize);
                    }
                    break;
                }
                case 6:
                {
                    if (obj == null)
                    {
                        ViewsetTemplateDto created = (ViewsetTemplateDto)CreateUninitializedObject(GetTypeFromHandle(typeof(ViewsetTemplateDto).TypeHandle));
                        ProtoReader.NoteObject(created, (ProtoReader)reader);
                        obj = created;
                    }
                    bool isSystemTemplate = ReadBoolean2(reader);
                    SetViewsetTemplateIsSystemTemplate(obj, isSystemTemplate);
                    break;
                }
                case 7:
                {
                    if (obj == null)
                    {
                        ViewsetTemplateDto created = (ViewsetTemplateDto)CreateUninitializedObject(GetTypeFromHandle(typeof(ViewsetTemplateDto).TypeHandle));
                        NoteReaderObject(created, reader);
                        obj = created;
                    }
                    List<DescriptorLocalizationDto> localizations = ((ViewsetTemplateDto)obj).DescriptorLocalizations;
                    List<DescriptorLocalizationDto> originalLocalizations = localizations;
                    if (localizations == null)
                    {
                        localizations = new List<DescriptorLocalizationDto>();
                    }
                    // Same repetition rule as the view boxes: consecutive headers with this field
                    // number extend the list, and existing entries are appended to, not replaced.
                    int listFieldNumber = GetReaderFieldNumber(reader);
                    do
                    {
                        SubItemToken token = StartReaderSubItem(reader);
                        object item = ForwardViewsetTemplateGetterDh(null, reader);
                        EndReaderSubItem(token, reader);
                        localizations.Add((DescriptorLocalizationDto)item);
                    }
                    while (TryReadFieldHeader2(reader, listFieldNumber));
                    List<DescriptorLocalizationDto> newLocalizations = originalLocalizations != localizations ? localizations : null;
                    if (newLocalizations != null)
                    {
                        ((ViewsetTemplateDto)obj).DescriptorLocalizations = newLocalizations;
                    }
                    break;
                }
                default:
                {
                    if (obj == null)
                    {
                        ViewsetTemplateDto created = (ViewsetTemplateDto)CreateUninitializedObject(GetTypeFromHandle(typeof(ViewsetTemplateDto).TypeHandle));
                        NoteReaderObject(created, reader);
                        obj = created;
                    }
                    // Unknown field numbers are skipped so that streams written with newer fields
                    // still read; the object is created first so that such a message still returns
                    // an instance.
                    SkipReaderField(reader);
                    break;
                }
            }
        }

        // An empty message (no fields at all) still yields a non-null instance with constructor
        // logic skipped, because creation is uninitialized.
        if (obj == null)
        {
            ViewsetTemplateDto created = (ViewsetTemplateDto)CreateUninitializedObject(typeof(ViewsetTemplateDto));
            NoteReaderObject(created, reader);
            obj = created;
        }
        return (ViewsetTemplateDto)obj;
    }

    private static void WriteImpediment(object obj, object writer)
    {
        // Only the exact type is serialized here; a derived type would lose its extra members, so
        // it is rejected instead.
        if (obj.GetType() != GetTypeFromHandle(typeof(ImpedimentDto).TypeHandle))
        {
            TypeModel.ThrowUnexpectedSubtype(GetTypeFromHandle(typeof(ImpedimentDto).TypeHandle), obj.GetType());
        }

        object key = GetImpedimentKey(obj);
        if (key != null)
        {
            // Field 1 is length-delimited; a null key writes nothing, so reading it back leaves
            // the key unset.
            ProtoWriter.WriteFieldHeader(1, WireType.String, (ProtoWriter)writer);
            WriteString(key, writer);
        }
    }

    private static ImpedimentDto ReadImpediment(object obj, object reader)
    {
        int fieldNumber;
        // A header of zero or less marks the end of this message or sub-item.
        while ((fieldNumber = ReadFieldHeader2(reader)) > 0)
        {
            if (fieldNumber == 1)
            {
                if (obj == null)
                {
                    ImpedimentDto created = (ImpedimentDto)CreateUninitializedObject(GetTypeFromHandle(typeof(ImpedimentDto).TypeHandle));
                    NoteReaderObject(created, reader);
                    obj = created;
                }
                string key = ((ProtoReader)reader).ReadString();
                if (key != null)
                {
                    ((ImpedimentDto)obj).Key = key;
                }
            }
            else
            {
                if (obj == null)
                {
                    ImpedimentDto created = (ImpedimentDto)CreateUninitializedObject(GetTypeFromHandle(typeof(ImpedimentDto).TypeHandle));
                    ProtoReader.NoteObject(created, (ProtoReader)reader);
                    obj = created;
                }
                ((ProtoReader)reader).SkipField();
            }
        }

        if (obj == null)
        {
            ImpedimentDto created = (ImpedimentDto)CreateUninitializedObject(typeof(ImpedimentDto));
            NoteReaderObject(created, reader);
            obj = created;
        }
        return (ImpedimentDto)obj;
    }

    private static void WriteOperationResultImpediments(object obj, object writer)
    {
        if (obj.GetType() != GetTypeFromHandle(typeof(PatientCompactOperationResultDto).TypeHandle))
        {
            ThrowUnexpectedSubtype(typeof(PatientCompactOperationResultDto), obj.GetType());
        }

        // Field 1 is written as a length-prefixed nested message; the token brackets it so the
        // length can be filled in once the content is written.
        object value = GetPatientCompactOperationResultValue(obj);
        if (value != null)
        {
            WriteFieldHeader(1, WireType.String, writer);
            SubItemToken token = StartWriterSubItem(value, writer);
            ForwardWriteDtoBase(value, writer);
            EndWriterSubItem(token, writer);
        }

        // A null collection and an empty one produce the same output: no field 2 entries at all.
        IEnumerable<ImpedimentDto> impediments = ((PatientCompactOperationResultDto)obj).Impediments;
        if (impediments == null)
        {
            return;
        }

        IEnumerator<ImpedimentDto> enumerator = impediments.GetEnumerator();
        try
        {
            while (AdvanceEnumerator(enumerator))
            {
                ImpedimentDto impediment = enumerator.Current;
                // Each impediment becomes its own field 2 entry, so element order on the wire
                // follows enumeration order.
                ProtoWriter.WriteFieldHeader(2, WireType.String, (ProtoWriter)writer);
                SubItemToken itemToken = StartWriterSubItem(impediment, writer);
                ForwardOperationSetterBo(impediment, writer);
                EndWriterSubItem(itemToken, writer);
            }
        }
        finally
        {
            // The enumerator is disposed even when writing an element throws, since enumerators
            // may hold resources.
            if (enumerator != null)
            {
                DisposeObject(enumerator);
            }
        }
    }
}
