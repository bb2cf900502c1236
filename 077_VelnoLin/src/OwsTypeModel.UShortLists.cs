using ProtoBuf.Meta;
using System;
using System.Collections.Generic;
using ProtoBuf;

namespace VelnoLin.Data.Serialization.Protobuf;

public sealed partial class OwsTypeModel : TypeModel
{
    private static VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<System.Collections.Generic.List<System.Nullable<float>>> Read(VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<System.Collections.Generic.List<System.Nullable<float>>> o, ProtoReader reader)
    {
        // Holds the decoded operator across loop passes. Every field 2 fully reassigns it, so if
        // the field repeats, the last occurrence wins.
        global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator queryOperator = default;
        int fieldHeader;
        // ReadFieldHeader returns 0 at the end of the message or enclosing sub-item, which ends
        // the loop. Fields may come in any order, and a repeated field 1 or 2 overwrites the
        // earlier value.
        while ((fieldHeader = reader.ReadFieldHeader()) > 0)
            switch (fieldHeader)
            {
                case 1:
                    if (o == null)
                    {
                      // The instance is created lazily and without running a constructor, so a
                      // caller-supplied instance is merged into rather than replaced. NoteObject
                      // registers the new object with the reader before any fields are set, so
                      // reference tracking sees it.
                      global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<System.Collections.Generic.List<System.Nullable<float>>> objectValue = (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<System.Collections.Generic.List<System.Nullable<float>>>) BclHelpers.GetUninitializedObject(typeof (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<System.Collections.Generic.List<System.Nullable<float>>>));
                      ProtoReader.NoteObject((object) objectValue, reader);
                      o = objectValue;
                    }
                    string str = reader.ReadString();
                    if (str != null)
                    {
                        // A null string leaves any existing Key untouched instead of clearing it.
                        o.Key = str;
                        continue;
                    }
                    continue;
                case 2:
                    if (o == null)
                    {
                      global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<System.Collections.Generic.List<System.Nullable<float>>> objectValue = (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<System.Collections.Generic.List<System.Nullable<float>>>) BclHelpers.GetUninitializedObject(typeof (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<System.Collections.Generic.List<System.Nullable<float>>>));
                      ProtoReader.NoteObject((object) objectValue, reader);
                      o = objectValue;
                    }
                    int enumValue = reader.ReadInt32();
                    // The wire numbers 1 to 10 must stay in step with the mapping in the Write
                    // methods. Changing either side alone breaks round-tripping.
                    switch (enumValue)
                    {
                        case 1:
                            queryOperator = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Equal;
                            break;
                        case 2:
                            queryOperator = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.NotEqual;
                            break;
                        case 3:
                            queryOperator = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThan;
                            break;
                        case 4:
                            queryOperator = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThanOrEqual;
                            break;
                        case 5:
                            queryOperator = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessThan;
                            break;
                        case 6:
                            queryOperator = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessThanOrEqual;
                            break;
                        case 7:
                            queryOperator = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Contains;
                            break;
                        case 8:
                            queryOperator = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.StartsWith;
                            break;
                        case 9:
                            queryOperator = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.EndsWith;
                            break;
                        case 10:
                            queryOperator = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.NotContains;
                            break;
                        default:
                            // Any number outside 1 to 10 throws here, so an unrecognised operator
                            // fails the read instead of being silently mapped.
                            reader.ThrowEnumException(typeof (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator), enumValue);
                            break;
                    }
                    o.Operator = queryOperator;
                    continue;
                case 3:
                    if (o == null)
                    {
                      global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<System.Collections.Generic.List<System.Nullable<float>>> objectValue = (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<System.Collections.Generic.List<System.Nullable<float>>>) BclHelpers.GetUninitializedObject(typeof (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<System.Collections.Generic.List<System.Nullable<float>>>));
                      ProtoReader.NoteObject((object) objectValue, reader);
                      o = objectValue;
                    }
                    // Any existing list is kept and appended to, so values from several field 3
                    // occurrences, or from a merged instance, accumulate in order.
                    List<float?> source = o.Value;
                    List<float?> copyFrom = source;
                    if (source == null)
                        source = new List<float?>();
                    // A String wire type means the values arrive packed in one length-delimited
                    // block. Any other wire type means each value carries its own field header.
                    // Both forms are accepted.
                    if (reader.WireType != WireType.String)
                    {
                        // TryReadFieldHeader consumes following headers only while they carry this
                        // same field number. A header with a different number is left for the
                        // outer loop.
                        int fieldNumber = reader.FieldNumber;
                        do
                        {
                            source.Add(reader.ReadSingle());
                        }
                        while (reader.TryReadFieldHeader(fieldNumber));
                    }
                    else
                    {
                        SubItemToken token = ProtoReader.StartSubItem(reader);
                        // Packed floats are fixed 4-byte values, so the loop continues while
                        // Fixed32 data remains inside the block. For example, a 12-byte block
                        // yields 3 values.
                        while (ProtoReader.HasSubValue(WireType.Fixed32, reader))
                            source.Add(reader.ReadSingle());
                        // Ending the sub-item checks that the block was consumed exactly to its
                        // declared length before the outer loop resumes.
                        ProtoReader.EndSubItem(token, reader);
                    }
                    // If the list already existed, it was filled in place and needs no
                    // reassignment. Only a freshly created list is stored back into Value.
                    copyFrom = (object) copyFrom == (object) source ? (List<float?>) null : source;
                    if (copyFrom != null)
                    {
                        o.Value = copyFrom;
                        continue;
                    }
                    continue;
                default:
                    if (o == null)
                    {
                      global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<System.Collections.Generic.List<System.Nullable<float>>> objectValue = (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<System.Collections.Generic.List<System.Nullable<float>>>) BclHelpers.GetUninitializedObject(typeof (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<System.Collections.Generic.List<System.Nullable<float>>>));
                      ProtoReader.NoteObject((object) objectValue, reader);
                      o = objectValue;
                    }
                    // Fields other than 1 to 3 are skipped, so extra data in the stream does not
                    // fail the read. An instance is still created for it.
                    reader.SkipField();
                    continue;
            }
        
        // A message with no fields at all still produces an instance, so this method never returns
        // null.
        if (o == null)
        {
          global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<System.Collections.Generic.List<System.Nullable<float>>> objectValue = (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<System.Collections.Generic.List<System.Nullable<float>>>) BclHelpers.GetUninitializedObject(typeof (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<System.Collections.Generic.List<System.Nullable<float>>>));
          ProtoReader.NoteObject((object) objectValue, reader);
          o = objectValue;
        }
        return o;
    }

    private static void Write(VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<System.Collections.Generic.List<ushort>> o, ProtoWriter writer)
    {
        // Only the exact generic type is accepted. A derived type throws here instead of being
        // written with only the base fields.
        if (o.GetType() != typeof (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<System.Collections.Generic.List<ushort>>))
          TypeModel.ThrowUnexpectedSubtype(typeof (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<System.Collections.Generic.List<ushort>>), o.GetType());
        string key = o.Key;
        // A null Key writes no field 1 at all. On reading, Key is then left as it was on the
        // target instance.
        if (key != null)
        {
            ProtoWriter.WriteFieldHeader(1, WireType.String, writer);
            ProtoWriter.WriteString(key, writer);
        }
        global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator queryOperator1 = o.Operator;
        // The operator header is always written. The default branch throws before any value
        // follows, so a completed stream never holds a header without its value.
        ProtoWriter.WriteFieldHeader(2, WireType.Variant, writer);
        global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator queryOperator2 = queryOperator1;
        int? wireValue = null;
        switch (queryOperator2)
        {
            case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Equal:
                wireValue = 1;
                break;
            case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.NotEqual:
                wireValue = 2;
                break;
            case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThan:
                wireValue = 3;
                break;
            case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThanOrEqual:
                wireValue = 4;
                break;
            case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessThan:
                wireValue = 5;
                break;
            case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessThanOrEqual:
                wireValue = 6;
                break;
            case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Contains:
                wireValue = 7;
                break;
            case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.StartsWith:
                wireValue = 8;
                break;
            case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.EndsWith:
                wireValue = 9;
                break;
            case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.NotContains:
                wireValue = 10;
                break;
            default:
                ProtoWriter.ThrowEnumException(writer, (object) queryOperator2);
                break;
        }
        // wireValue stays null only on the throwing path, so every mapped operator writes exactly
        // one varint.
        if (wireValue.HasValue)
            ProtoWriter.WriteInt32(wireValue.Value, writer);
        List<ushort> values = o.Value;
        // A null list writes nothing for field 3. An empty list also writes nothing, so after a
        // round trip both come back with Value unset.
        if (values == null)
            return;
        // Elements are written unpacked, each with its own field 3 header and varint value. The
        // reader above accepts both this form and the packed form.
        foreach (ushort uint16 in values)
        {
            ProtoWriter.WriteFieldHeader(3, WireType.Variant, writer);
            ProtoWriter.WriteUInt16(uint16, writer);
        }
    }

    private static global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<System.Collections.Generic.List<ushort>> Read(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<System.Collections.Generic.List<ushort>> o, global::ProtoBuf.ProtoReader reader)
    {
          // The same layout as the float variant: field 1 is Key, field 2 is Operator and field 3
          // is the value list. Only the element encoding differs.
          global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator queryOperator = default;
          int fieldHeader;
          while ((fieldHeader = reader.ReadFieldHeader()) > 0)
                switch (fieldHeader)
                {
                  case 1:
                    if (o == null)
                    {
                      global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<System.Collections.Generic.List<ushort>> objectValue = (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<System.Collections.Generic.List<ushort>>) global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<System.Collections.Generic.List<ushort>>));
                      global::ProtoBuf.ProtoReader.NoteObject((object) objectValue, reader);
                      o = objectValue;
                    }
                    string str = reader.ReadString();
                    if (str != null)
                    {
                      o.Key = str;
                      continue;
                    }
                    continue;
                  case 2:
                    if (o == null)
                    {
                      global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<System.Collections.Generic.List<ushort>> objectValue = (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<System.Collections.Generic.List<ushort>>) global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<System.Collections.Generic.List<ushort>>));
                      global::ProtoBuf.ProtoReader.NoteObject((object) objectValue, reader);
                      o = objectValue;
                    }
                    int enumValue = reader.ReadInt32();
                    switch (enumValue)
                    {
                      case 1:
                        queryOperator = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Equal;
                        break;
                      case 2:
                        queryOperator = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.NotEqual;
                        break;
                      case 3:
                        queryOperator = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThan;
                        break;
                      case 4:
                        queryOperator = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThanOrEqual;
                        break;
                      case 5:
                        queryOperator = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessThan;
                        break;
                      case 6:
                        queryOperator = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessThanOrEqual;
                        break;
                      case 7:
                        queryOperator = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Contains;
                        break;
                      case 8:
                        queryOperator = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.StartsWith;
                        break;
                      case 9:
                        queryOperator = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.EndsWith;
                        break;
                      case 10:
                        queryOperator = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.NotContains;
                        break;
                      default:
                        reader.ThrowEnumException(typeof (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator), enumValue);
                        break;
                    }
                    o.Operator = queryOperator;
                    continue;
                  case 3:
                    if (o == null)
                    {
                      global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<System.Collections.Generic.List<ushort>> objectValue = (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<System.Collections.Generic.List<ushort>>) global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<System.Collections.Generic.List<ushort>>));
                      global::ProtoBuf.ProtoReader.NoteObject((object) objectValue, reader);
                      o = objectValue;
                    }
                    List<ushort> source = o.Value;
                    List<ushort> copyFrom = source;
                    if (source == null)
                      source = new List<ushort>();
                    // As in the float reader, a String wire type means a packed block and anything
                    // else means one header per element.
                    if (reader.WireType != global::ProtoBuf.WireType.String)
                    {
                      int fieldNumber = reader.FieldNumber;
                      do
                      {
                        source.Add(reader.ReadUInt16());
                      }
                      while (reader.TryReadFieldHeader(fieldNumber));
                    }
                    else
                    {
                      SubItemToken token = ProtoReader.StartSubItem(reader);
                      // Packed unsigned shorts are varints, not fixed-width values. The loop
                      // therefore checks for Variant data, and each element can take 1 to 3 bytes,
                      // for example 300 takes 2 bytes.
                      while (ProtoReader.HasSubValue(global::ProtoBuf.WireType.Variant, reader))
                        source.Add(reader.ReadUInt16());
                      ProtoReader.EndSubItem(token, reader);
                    }
                    // Only a list created in this pass is assigned back to Value. A pre-existing
                    // list was already appended to in place.
                    copyFrom = (object) copyFrom == (object) source ? (List<ushort>) null : source;
                    if (copyFrom != null)
                    {
                      o.Value = copyFrom;
                      continue;
                    }
                    continue;
                  default:
                    if (o == null)
                    {
                      global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<System.Collections.Generic.List<ushort>> objectValue = (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<System.Collections.Generic.List<ushort>>) global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<System.Collections.Generic.List<ushort>>));
                      global::ProtoBuf.ProtoReader.NoteObject((object) objectValue, reader);
                      o = objectValue;
                    }
                    reader.SkipField();
                    continue;
                }
            
          // Guarantees a non-null result even for an empty message.
          if (o == null)
          {
            global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<System.Collections.Generic.List<ushort>> objectValue = (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<System.Collections.Generic.List<ushort>>) global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<System.Collections.Generic.List<ushort>>));
            global::ProtoBuf.ProtoReader.NoteObject((object) objectValue, reader);
            o = objectValue;
          }
          return o;
    }
    private static void Write(VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<System.Collections.Generic.List<System.Nullable<ushort>>> o, ProtoWriter writer)
    {
        // The exact type check matches the other writers. A subtype throws instead of losing its
        // extra members.
        if (o.GetType() != typeof (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<System.Collections.Generic.List<System.Nullable<ushort>>>))
          TypeModel.ThrowUnexpectedSubtype(typeof (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<System.Collections.Generic.List<System.Nullable<ushort>>>), o.GetType());
        string key = o.Key;
        if (key != null)
        {
            ProtoWriter.WriteFieldHeader(1, WireType.String, writer);
            ProtoWriter.WriteString(key, writer);
        }
        // The operator is encoded with the same 1 to 10 table used by every reader and writer in
        // this class.
        global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator queryOperator1 = o.Operator;
        ProtoWriter.WriteFieldHeader(2, WireType.Variant, writer);
        global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator queryOperator2 = queryOperator1;
        int? wireValue = null;
        switch (queryOperator2)
        {
          case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Equal:
            wireValue = 1;
            break;
          case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.NotEqual:
            wireValue = 2;
            break;
          case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThan:
            wireValue = 3;
            break;
          case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThanOrEqual:
            wireValue = 4;
            break;
          case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessThan:
            wireValue = 5;
            break;
          case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessThanOrEqual:
            wireValue = 6;
            break;
          case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Contains:
            wireValue = 7;
            break;
          case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.StartsWith:
            wireValue = 8;
            break;
          case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.EndsWith:
            wireValue = 9;
            break;
          case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.NotContains:
            wireValue = 10;
            break;
          default:
            ProtoWriter.ThrowEnumException(writer, (object) queryOperator2);
            break;
        }
        if (wireValue.HasValue)
            ProtoWriter.WriteInt32(wireValue.Value, writer);
        List<ushort?> values = o.Value;
        if (values == null)
            return;
        // Each element becomes its own field 3 varint. The wire format holds no marker for an
        // absent value.
        foreach (ushort? nullable in values)
        {
            if (!nullable.HasValue)
                continue;
            ProtoWriter.WriteFieldHeader(3, WireType.Variant, writer);
            ProtoWriter.WriteUInt16(nullable.Value, writer);
        }
    }

    /// <summary>
    /// Element values are read as plain unsigned shorts and stored in a nullable list, so every
    /// read element has a value.
    /// </summary>
    private static global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<System.Collections.Generic.List<System.Nullable<ushort>>> Read(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<System.Collections.Generic.List<System.Nullable<ushort>>> o, global::ProtoBuf.ProtoReader reader)
    {
          global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator queryOperator = default;
          int fieldHeader;
          while ((fieldHeader = reader.ReadFieldHeader()) > 0)
          {
            switch (fieldHeader)
            {
              case 1:
                if (o == null)
                {
                  global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<System.Collections.Generic.List<ushort?>> objectValue = 
                    (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<System.Collections.Generic.List<ushort?>>) global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<System.Collections.Generic.List<ushort?>>));
                  global::ProtoBuf.ProtoReader.NoteObject((object) objectValue, reader);
                  o = objectValue;
                }
                string str = reader.ReadString();
                if (str != null)
                {
                  o.Key = str;
                  continue;
                }
                continue;
              case 2:
                if (o == null)
                {
                  global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<System.Collections.Generic.List<ushort?>> objectValue = 
                    (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<System.Collections.Generic.List<ushort?>>) global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<System.Collections.Generic.List<ushort?>>));
                  global::ProtoBuf.ProtoReader.NoteObject((object) objectValue, reader);
                  o = objectValue;
                }
                int enumValue = reader.ReadInt32();
                switch (enumValue)
                {
                  case 1:
                    queryOperator = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Equal;
                    break;
                  case 2:
                    queryOperator = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.NotEqual;
                    break;
                  case 3:
                    queryOperator = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThan;
                    break;
                  case 4:
                    queryOperator = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThanOrEqual;
                    break;
                  case 5:
                    queryOperator = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessThan;
                    break;
                  case 6:
                    queryOperator = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessThanOrEqual;
                    break;
                  case 7:
                    queryOperator = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Contains;
                    break;
                  case 8:
                    queryOperator = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.StartsWith;
                    break;
                  case 9:
                    queryOperator = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.EndsWith;
                    break;
                  case 10:
                    queryOperator = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.NotContains;
                    break;
                  default:
                    reader.ThrowEnumException(typeof (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator), enumValue);
                    break;
                }
                o.Operator = queryOperator;
                continue;
              case 3:
                if (o == null)
                {
                  global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<System.Collections.Generic.List<ushort?>> objectValue = 
                    (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<System.Collections.Generic.List<ushort?>>) global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<System.Collections.Generic.List<ushort?>>));
                  global::ProtoBuf.ProtoReader.NoteObject((object) objectValue, reader);
                  o = objectValue;
                }
                List<ushort?> source = o.Value;
                List<ushort?> copyFrom = source;
                if (source == null)
                  source = new List<ushort?>();
                // Both packed and unpacked encodings are accepted, matching the other readers.
                if (reader.WireType != global::ProtoBuf.WireType.String)
                {
                  int fieldNumber = reader.FieldNumber;
                  do
                  {
                    source.Add(reader.ReadUInt16());
                  }
                  while (reader.TryReadFieldHeader(fieldNumber));
                }
                else
                {
                  SubItemToken token = ProtoReader.StartSubItem(reader);
                  // Packed elements are varints, read until the block's declared length is used
                  // up.
                  while (ProtoReader.HasSubValue(global::ProtoBuf.WireType.Variant, reader))
                    source.Add(reader.ReadUInt16());
                  ProtoReader.EndSubItem(token, reader);
                }
                // A pre-existing list was extended in place, and only a newly built list is
                // assigned.
                copyFrom = (object) copyFrom == (object) source ? (List<ushort?>) null : source;
                if (copyFrom != null)
                {
                  o.Value = copyFrom;
                  continue;
                }
                continue;
              default:
                  if (o == null)
                  {
                    global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<System.Collections.Generic.List<ushort?>> objectValue = 
                          (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<System.Collections.Generic.List<ushort?>>) global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<System.Collections.Generic.List<ushort?>>));
                    global::ProtoBuf.ProtoReader.NoteObject((object) objectValue, reader);
                    o = objectValue;
                  }
                  reader.SkipField();
                  continue;
            }
          }
          // An empty message still yields a fresh uninitialised instance, never null.
          if (o == null)
          {
              global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<System.Collections.Generic.List<ushort?>> objectValue = 
                  (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<System.Collections.Generic.List<ushort?>>) global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<System.Collections.Generic.List<ushort?>>));
              global::ProtoBuf.ProtoReader.NoteObject((object) objectValue, reader);
              o = objectValue;
          }
          return o;
    }
}
