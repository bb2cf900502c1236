using System;
using ProtoBuf.Meta;
using System.Collections.Generic;
using VelnoLin.Data.Dto.Protobuf.Contracts;
using ProtoBuf;
 
namespace VelnoLin.Data.Serialization.Protobuf {
public sealed partial class OwsTypeModel : TypeModel {
  /// <summary>
  /// Serializes one filter entry whose values are small signed integers. The key goes in field 1,
  /// the operator in field 2 and each value in field 3, so these numbers must match the Read
  /// counterpart and every peer that decodes this form.
  /// </summary>
  private static void Write(VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<sbyte?>> o, object @as)
  {
    // Only the exact closed generic type is accepted. An instance of a derived type is rejected
    // rather than silently losing its extra members.
    if(o.GetType() != typeof(VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<sbyte?>>)) TypeModel.ThrowUnexpectedSubtype(typeof(VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<sbyte?>>), o.GetType());
    global::System.String prop2 = o.Key;
    // A null key is left out of the output entirely. On read an absent field 1 leaves Key as it
    // was, so null round-trips only into a fresh object.
    if (prop2 != null) {
      ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.String, (ProtoWriter)@as);
      ProtoWriter.WriteString(prop2, (ProtoWriter)@as);
    }
    global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator prop3 = o.Operator;
    // The operator is always written, even when it holds the enum default, so the reader always
    // sees field 2.
    ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.Variant, (ProtoWriter)@as);
    // The wire numbers 1 to 10 are fixed here and mirrored in Read. Renumbering or reordering them
    // breaks data already exchanged, and an operator with no case here makes the write fail.
    switch (prop3) {
      case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Null: ProtoWriter.WriteInt32((int)1, (ProtoWriter)@as); break;
      case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Equal: ProtoWriter.WriteInt32((int)2, (ProtoWriter)@as); break;
      case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.NotEqual: ProtoWriter.WriteInt32((int)3, (ProtoWriter)@as); break;
      case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThan: ProtoWriter.WriteInt32((int)4, (ProtoWriter)@as); break;
      case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessThan: ProtoWriter.WriteInt32((int)5, (ProtoWriter)@as); break;
      case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThanOrEqual: ProtoWriter.WriteInt32((int)6, (ProtoWriter)@as); break;
      case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessThanOrEqual: ProtoWriter.WriteInt32((int)7, (ProtoWriter)@as); break;
      case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Contains: ProtoWriter.WriteInt32((int)8, (ProtoWriter)@as); break;
      case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.StartsWith: ProtoWriter.WriteInt32((int)9, (ProtoWriter)@as); break;
      case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.EndsWith: ProtoWriter.WriteInt32((int)10, (ProtoWriter)@as); break;
      default: ProtoWriter.ThrowEnumException((ProtoWriter)@as, prop3); break;
    }
    global::System.Collections.Generic.List<sbyte?> prop4 = o.Value;
    if (prop4 != null) {
      global::System.Collections.Generic.List<System.Nullable<System.SByte>> prop4a = (System.Collections.Generic.List<System.Nullable<System.SByte>>)prop4;
      foreach (global::System.SByte item in prop4a) {
        // Values are written unpacked, with one field 3 header before each value. Read also
        // accepts the packed form.
        ProtoWriter.WriteFieldHeader(3, global::ProtoBuf.WireType.Variant, (ProtoWriter)@as);
        // The value is encoded as a plain 32-bit varint, so a negative value such as -1 takes ten
        // bytes while 0 to 127 take one.
        ProtoWriter.WriteSByte(item, (ProtoWriter)@as);
      }
    }
  }
  /// <summary>
  /// Decodes one entry, merging into o when it is given. When o is null, an object is created only
  /// once the first field (or the end of input) is reached.
  /// </summary>
  private static VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<sbyte?>> Read(VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<sbyte?>> o, object @as)
  {
    // Declared outside the loop, so if field 2 occurs more than once the last value wins.
    global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator prop3 = default(VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator);
    int fieldNumber;
    // A header of zero or less marks the end of this message or sub-message.
    while ((fieldNumber = ((ProtoReader)@as).ReadFieldHeader()) > 0) {
      global::System.String prop2;
      switch (fieldNumber) {
        case 1:
          if (o == null) {
            // The object is created without running its constructor, so any field initializers or
            // constructor defaults are absent. Registering it with NoteObject lets the reader
            // track it as soon as it exists.
            VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<sbyte?>> __p4 = (VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<sbyte?>>)BclHelpers.GetUninitializedObject(typeof(VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<sbyte?>>));
            ProtoReader.NoteObject(__p4, (ProtoReader)@as);
 o = __p4; 
          }
          prop2 = ((ProtoReader)@as).ReadString();
          // An empty string is still assigned, so only a missing field 1 keeps an earlier key.
          if(prop2 != null) o.Key = prop2;
          continue;
        case 2:
          if (o == null) {
            VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<sbyte?>> __p5 = (VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<sbyte?>>)BclHelpers.GetUninitializedObject(typeof(VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<sbyte?>>));
            ProtoReader.NoteObject(__p5, (ProtoReader)@as);
 o = __p5; 
          }
          // Unknown numbers are rejected rather than cast, so a peer with extra operators fails
          // loudly here.
          int enumValue = ((ProtoReader)@as).ReadInt32();
          switch (enumValue)
          {
            case 1: prop3 = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Null; break;
            case 2: prop3 = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Equal; break;
            case 3: prop3 = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.NotEqual; break;
            case 4: prop3 = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThan; break;
            case 5: prop3 = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessThan; break;
            case 6: prop3 = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThanOrEqual; break;
            case 7: prop3 = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessThanOrEqual; break;
            case 8: prop3 = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Contains; break;
            case 9: prop3 = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.StartsWith; break;
            case 10: prop3 = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.EndsWith; break;
            default:
              ((ProtoReader)@as).ThrowEnumException(typeof(VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator), enumValue); break;
          }
          o.Operator = prop3;
          continue;
        case 3:
          if (o == null) {
            VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<sbyte?>> __p4 = (VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<sbyte?>>)BclHelpers.GetUninitializedObject(typeof(VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<sbyte?>>));
            ProtoReader.NoteObject(__p4, (ProtoReader)@as);
 o = __p4; 
          }
          // New values are appended to any list already on o, so merging into an existing object
          // adds to its values rather than replacing them.
          global::System.Collections.Generic.List<sbyte?> prop4 = o.Value;
          global::System.Collections.Generic.List<sbyte?> prop4a = prop4;
          if (prop4 == null)
          prop4 = new global::System.Collections.Generic.List<sbyte?>();
          global::System.Collections.Generic.List<System.Nullable<System.SByte>> prop4b = (System.Collections.Generic.List<System.Nullable<System.SByte>>)prop4;
          // Field 3 may arrive unpacked, as repeated varints, or packed, as one length-delimited
          // block. Both forms are read so that either kind of writer is understood.
          if (((ProtoReader)@as).WireType != global::ProtoBuf.WireType.String) {
            // Remembers field 3 so that TryReadFieldHeader consumes only directly following field
            // 3 headers. Any other field ends the run and goes back to the outer loop.
            int dataLimit = (int)((ProtoReader)@as).FieldNumber;
            do {
            prop4b.Add((sbyte?)((ProtoReader)@as).ReadSByte());
            } while(((ProtoReader)@as).TryReadFieldHeader(dataLimit));
          } else {
            // The packed block is bounded by its length prefix, and EndSubItem checks that exactly
            // that many bytes were used.
            SubItemToken token3 = ProtoReader.StartSubItem((ProtoReader)@as);
            while (ProtoReader.HasSubValue(global::ProtoBuf.WireType.Variant, (ProtoReader)@as)) {
              prop4b.Add((sbyte?)((ProtoReader)@as).ReadSByte());
            }
            ProtoReader.EndSubItem(token3, (ProtoReader)@as);
          }
          // If o already had a list, the items were appended to it in place and no assignment is
          // needed. Only a newly created list is stored back on o.
          prop4 = prop4a == (object)prop4 ? null : prop4;
          if (prop4 != null) o.Value = prop4;
          continue;
        // Unknown field numbers are skipped, so messages carrying extra fields from a newer writer
        // still decode.
        default:
          if (o == null) {
 VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<sbyte?>> __p6 = (VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<sbyte?>>)BclHelpers.GetUninitializedObject(typeof(VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<sbyte?>>));
ProtoReader.NoteObject(__p6, (ProtoReader)@as);
 o = __p6; 
          }
          ((ProtoReader)@as).SkipField();
          continue;
      }
    }
    // Empty input still returns a fresh, constructor-less object rather than null.
    if (o == null) {
      VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<sbyte?>> __p7 = (VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<sbyte?>>)BclHelpers.GetUninitializedObject(typeof(VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<sbyte?>>));
      ProtoReader.NoteObject(__p7, (ProtoReader)@as);
      o = __p7;
    }
    return o;
  }
  /// <summary>
  /// Same layout as the small-integer variant, with the values written as 32-bit floats.
  /// </summary>
  private static void Write(VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<float>> o, object @as)
  {
    if(o.GetType() != typeof(VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<float>>)) TypeModel.ThrowUnexpectedSubtype(typeof(VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<float>>), o.GetType());
    global::System.String prop2 = o.Key;
    if (prop2 != null) {
      ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.String, (ProtoWriter)@as);
      ProtoWriter.WriteString(prop2, (ProtoWriter)@as);
    }
    global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator prop3 = o.Operator;
    ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.Variant, (ProtoWriter)@as);
    switch (prop3) {
      case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Null: ProtoWriter.WriteInt32((int)1, (ProtoWriter)@as); break;
      case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Equal: ProtoWriter.WriteInt32((int)2, (ProtoWriter)@as); break;
      case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.NotEqual: ProtoWriter.WriteInt32((int)3, (ProtoWriter)@as); break;
      case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThan: ProtoWriter.WriteInt32((int)4, (ProtoWriter)@as); break;
      case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessThan: ProtoWriter.WriteInt32((int)5, (ProtoWriter)@as); break;
      case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThanOrEqual: ProtoWriter.WriteInt32((int)6, (ProtoWriter)@as); break;
      case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessThanOrEqual: ProtoWriter.WriteInt32((int)7, (ProtoWriter)@as); break;
      case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Contains: ProtoWriter.WriteInt32((int)8, (ProtoWriter)@as); break;
      case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.StartsWith: ProtoWriter.WriteInt32((int)9, (ProtoWriter)@as); break;
      case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.EndsWith: ProtoWriter.WriteInt32((int)10, (ProtoWriter)@as); break;
      default: ProtoWriter.ThrowEnumException((ProtoWriter)@as, prop3); break;
    }
    global::System.Collections.Generic.List<float> prop4 = o.Value;
    if (prop4 != null) {
      global::System.Collections.Generic.List<System.Single> prop4a = (System.Collections.Generic.List<System.Single>)prop4;
      foreach (global::System.Single item in prop4a) {
        // Each float is one header byte plus four fixed bytes, so three values take 15 bytes. The
        // reader must expect Fixed32 wire type for field 3.
        ProtoWriter.WriteFieldHeader(3, global::ProtoBuf.WireType.Fixed32, (ProtoWriter)@as);
        ProtoWriter.WriteSingle(item, (ProtoWriter)@as);
      }
    }
  }
  private static VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<float>> Read(VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<float>> o, object @as)
  {
    global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator prop3 = default(VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator);
    int fieldNumber;
    while ((fieldNumber = ((ProtoReader)@as).ReadFieldHeader()) > 0) {
      global::System.String prop2;
      switch (fieldNumber) {
        case 1:
          if (o == null) {
            VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<float>> __p4 = (VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<float>>)BclHelpers.GetUninitializedObject(typeof(VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<float>>));
            ProtoReader.NoteObject(__p4, (ProtoReader)@as);
 o = __p4; 
          }
          prop2 = ((ProtoReader)@as).ReadString();
          if(prop2 != null) o.Key = prop2;
          continue;
        case 2:
          if (o == null) {
            VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<float>> __p5 = (VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<float>>)BclHelpers.GetUninitializedObject(typeof(VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<float>>));
            ProtoReader.NoteObject(__p5, (ProtoReader)@as);
 o = __p5; 
          }
          int enumValue = ((ProtoReader)@as).ReadInt32();
          switch (enumValue)
          {
            case 1: prop3 = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Null; break;
            case 2: prop3 = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Equal; break;
            case 3: prop3 = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.NotEqual; break;
            case 4: prop3 = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThan; break;
            case 5: prop3 = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessThan; break;
            case 6: prop3 = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThanOrEqual; break;
            case 7: prop3 = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessThanOrEqual; break;
            case 8: prop3 = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Contains; break;
            case 9: prop3 = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.StartsWith; break;
            case 10: prop3 = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.EndsWith; break;
            default:
              ((ProtoReader)@as).ThrowEnumException(typeof(VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator), enumValue); break;
          }
          o.Operator = prop3;
          continue;
        case 3:
          if (o == null) {
            VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<float>> __p4 = (VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<float>>)BclHelpers.GetUninitializedObject(typeof(VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<float>>));
            ProtoReader.NoteObject(__p4, (ProtoReader)@as);
 o = __p4; 
          }
          global::System.Collections.Generic.List<float> prop4 = o.Value;
          global::System.Collections.Generic.List<float> prop4a = prop4;
          if (prop4 == null)
          prop4 = new global::System.Collections.Generic.List<float>();
          global::System.Collections.Generic.List<System.Single> prop4b = (System.Collections.Generic.List<System.Single>)prop4;
          // The unpacked float path reads repeated Fixed32 values until a header other than field
          // 3 appears.
          if (((ProtoReader)@as).WireType != global::ProtoBuf.WireType.String) {
            int dataLimit = (int)((ProtoReader)@as).FieldNumber;
            do {
            prop4b.Add(((ProtoReader)@as).ReadSingle());
            } while(((ProtoReader)@as).TryReadFieldHeader(dataLimit));
          } else {
            SubItemToken token3 = ProtoReader.StartSubItem((ProtoReader)@as);
            // In the packed form the block holds raw 4-byte floats with no per-item headers. For
            // example, a 12-byte block yields three values.
            while (ProtoReader.HasSubValue(global::ProtoBuf.WireType.Fixed32, (ProtoReader)@as)) {
              prop4b.Add(((ProtoReader)@as).ReadSingle());
            }
            ProtoReader.EndSubItem(token3, (ProtoReader)@as);
          }
          // As in the integer variant, only a freshly created list is assigned back, while an
          // existing list is filled in place.
          prop4 = prop4a == (object)prop4 ? null : prop4;
          if (prop4 != null) o.Value = prop4;
          continue;
        default:
          if (o == null) {
 VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<float>> __p6 = (VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<float>>)BclHelpers.GetUninitializedObject(typeof(VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<float>>));
ProtoReader.NoteObject(__p6, (ProtoReader)@as);
 o = __p6; 
          }
          ((ProtoReader)@as).SkipField();
          continue;
      }
    }
    if (o == null) {
      VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<float>> __p7 = (VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<float>>)BclHelpers.GetUninitializedObject(typeof(VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<float>>));
      ProtoReader.NoteObject(__p7, (ProtoReader)@as);
      o = __p7;
    }
    return o;
  }
  /// <summary>
  /// Writes the nullable-float variant with the same field numbers and Fixed32 encoding as the
  /// non-nullable float one, so both produce the same bytes for the same non-null values.
  /// </summary>
  private static void Write(VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<float?>> o, object @as)
  {
    if(o.GetType() != typeof(VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<float?>>)) TypeModel.ThrowUnexpectedSubtype(typeof(VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<float?>>), o.GetType());
    global::System.String prop2 = o.Key;
    if (prop2 != null) {
      ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.String, (ProtoWriter)@as);
      ProtoWriter.WriteString(prop2, (ProtoWriter)@as);
    }
    global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator prop3 = o.Operator;
    ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.Variant, (ProtoWriter)@as);
    switch (prop3) {
      case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Null: ProtoWriter.WriteInt32((int)1, (ProtoWriter)@as); break;
      case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Equal: ProtoWriter.WriteInt32((int)2, (ProtoWriter)@as); break;
      case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.NotEqual: ProtoWriter.WriteInt32((int)3, (ProtoWriter)@as); break;
      case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThan: ProtoWriter.WriteInt32((int)4, (ProtoWriter)@as); break;
      case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessThan: ProtoWriter.WriteInt32((int)5, (ProtoWriter)@as); break;
      case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThanOrEqual: ProtoWriter.WriteInt32((int)6, (ProtoWriter)@as); break;
      case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessThanOrEqual: ProtoWriter.WriteInt32((int)7, (ProtoWriter)@as); break;
      case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Contains: ProtoWriter.WriteInt32((int)8, (ProtoWriter)@as); break;
      case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.StartsWith: ProtoWriter.WriteInt32((int)9, (ProtoWriter)@as); break;
      case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.EndsWith: ProtoWriter.WriteInt32((int)10, (ProtoWriter)@as); break;
      default: ProtoWriter.ThrowEnumException((ProtoWriter)@as, prop3); break;
    }
    // A null list writes no field 3 at all, which the reader cannot tell apart from an empty list.
    global::System.Collections.Generic.List<float?> prop4 = o.Value;
    if (prop4 != null) {
      global::System.Collections.Generic.List<System.Nullable<System.Single>> prop4a = (System.Collections.Generic.List<System.Nullable<System.Single>>)prop4;
      foreach (global::System.Single item in prop4a) {
        ProtoWriter.WriteFieldHeader(3, global::ProtoBuf.WireType.Fixed32, (ProtoWriter)@as);
        ProtoWriter.WriteSingle(item, (ProtoWriter)@as);
      }
    }
  }
}

}
