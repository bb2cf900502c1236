using ProtoBuf;
using ProtoBuf.Meta;

namespace VelnoLin.Data.Serialization.Protobuf {
   public sealed partial class OwsTypeModel : TypeModel {
      /// <summary>
      /// Decodes a query element whose value is a list of nullable dates, with the same field
      /// numbers and operator mapping as the order-state reader. When o is passed in non-null, the
      /// message merges into it rather than replacing it. Field 3 is read only as one header per
      /// date.
      /// </summary>
      private static global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::System.Nullable<global::System.DateTime>>> Read(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::System.Nullable<global::System.DateTime>>> o, object @as) {
         // Holds the decoded operator only until it is stored. If field 2 never appears, Operator
         // keeps its prior value, which for a newly created object is the zeroed enum value 0.
         global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator queryOperator = default(global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator);
         int fieldNumber;
         // Fields are read until ReadFieldHeader returns 0 at the end of the message. Their order
         // is free, and a field may repeat.
         while ((fieldNumber = ((global::ProtoBuf.ProtoReader)@as).ReadFieldHeader()) > 0) {
            // Every case creates o if it is still null. Fields may arrive in any order, and
            // whichever field comes first must find an instance to store into.
            switch (fieldNumber) {
               case 1: {
                  string value = default(string);
                  // The object is created lazily on the first field, bypassing constructors, so
                  // field initialisers and constructor logic do not run for decoded elements.
                  if ((object)o == null) {
                     o = (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::System.Nullable<global::System.DateTime>>>)global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::System.Nullable<global::System.DateTime>>>));
                     // Registering the new object with the reader lets reference tracking resolve
                     // later references to this same instance.
                     ProtoReader.NoteObject(o, (global::ProtoBuf.ProtoReader)@as);
                  }
                  // An empty string on the wire replaces Key with an empty string. This matches
                  // the writer, which sends empty keys but omits null ones.
                  value = ((global::ProtoBuf.ProtoReader)@as).ReadString();
                  // Key is only overwritten when a string was read; an absent field 1 leaves any
                  // existing key untouched.
                  if ((object)value != null) {
                     o.Key = value;
                  }
                  break;
               }
               case 2: {
                  int wireValue = 0;
                  if ((object)o == null) {
                     o = (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::System.Nullable<global::System.DateTime>>>)global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::System.Nullable<global::System.DateTime>>>));
                     ProtoReader.NoteObject(o, (global::ProtoBuf.ProtoReader)@as);
                  }
                  wireValue = ((global::ProtoBuf.ProtoReader)@as).ReadInt32();
                  // Inverse of the writers' operator shift: wire 1..10 become enum values 0..9. An
                  // unknown wire number throws instead of being kept.
                  switch (wireValue) {
                     case 1:
                     queryOperator = (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)(0);
                     break;
                     case 2:
                     queryOperator = (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)(1);
                     break;
                     case 3:
                     queryOperator = (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)(2);
                     break;
                     case 4:
                     queryOperator = (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)(3);
                     break;
                     case 5:
                     queryOperator = (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)(4);
                     break;
                     case 6:
                     queryOperator = (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)(5);
                     break;
                     case 7:
                     queryOperator = (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)(6);
                     break;
                     case 8:
                     queryOperator = (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)(7);
                     break;
                     case 9:
                     queryOperator = (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)(8);
                     break;
                     case 10:
                     queryOperator = (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)(9);
                     break;
                     default:
                     ((global::ProtoBuf.ProtoReader)@as).ThrowEnumException(typeof(global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator), wireValue);
                     break;
                  }
                  // When field 2 appears more than once, the last value wins.
                  o.Operator = queryOperator;
                  break;
               }
               case 3: {
                  int lastFieldNumber = 0;
                  global::System.Collections.Generic.List<global::System.Nullable<global::System.DateTime>> original = default(global::System.Collections.Generic.List<global::System.Nullable<global::System.DateTime>>);
                  if ((object)o == null) {
                     o = (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::System.Nullable<global::System.DateTime>>>)global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::System.Nullable<global::System.DateTime>>>));
                     ProtoReader.NoteObject(o, (global::ProtoBuf.ProtoReader)@as);
                  }
                  // Reading Value first lets a merge append to the list the object already owns
                  // instead of starting a new one.
                  global::System.Collections.Generic.List<global::System.Nullable<global::System.DateTime>> field = o.Value;
                  original = field;
                  // A field-3 header has already been consumed on this path, so the do-while below
                  // always adds at least one date, and a list created here is never stored empty.
                  if (field == null) field = new global::System.Collections.Generic.List<global::System.Nullable<global::System.DateTime>>();
                  // The field number is remembered so the loop keeps consuming consecutive field-3
                  // entries, one date per header, without going back to the outer switch.
                  lastFieldNumber = ((global::ProtoBuf.ProtoReader)@as).FieldNumber;
                  do {
                     // Each date is stored as a nullable, but the reader never produces null;
                     // every entry read here holds a value.
                     field.Add((global::System.Nullable<global::System.DateTime>)((global::ProtoBuf.BclHelpers.ReadDateTime((global::ProtoBuf.ProtoReader)@as))));
                  } while (((global::ProtoBuf.ProtoReader)@as).TryReadFieldHeader(lastFieldNumber));
                  // The list is assigned back only when a new one was made here; when the existing
                  // Value was appended to in place, reassigning is skipped. Repeated field-3 runs
                  // therefore accumulate into one list rather than replacing it.
                  original = (object)original == (object)field ? null : field;
                  if ((object)original != null) {
                     o.Value = original;
                  }
                  break;
               }
               // Unknown field numbers are skipped, so messages carrying newer fields still
               // decode.
               default: {
                  // Creating the instance before skipping means a message made only of unknown
                  // fields still yields an element.
                  if ((object)o == null) {
                     o = (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::System.Nullable<global::System.DateTime>>>)global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::System.Nullable<global::System.DateTime>>>));
                     ProtoReader.NoteObject(o, (global::ProtoBuf.ProtoReader)@as);
                  }
                  ((global::ProtoBuf.ProtoReader)@as).SkipField();
                  break;
               }
            }
         }
         // An empty message still yields a non-null element with default members rather than null.
         if ((object)o == null) {
            o = (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::System.Nullable<global::System.DateTime>>>)global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::System.Nullable<global::System.DateTime>>>));
            ProtoReader.NoteObject(o, (global::ProtoBuf.ProtoReader)@as);
         }
         return o;
      }

      /// <summary>
      /// Encodes a query element whose value is a list of order states: field 1 is Key, field 2 is
      /// Operator, and field 3 carries each state. o must not be null, since its runtime type is
      /// read first. The field numbers and value mappings must stay in step with the order-state
      /// reader.
      /// </summary>
      private static void Write(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::VelnoLin.Tools.Order.OrderState>> o, object @as) {
         // Only the exact closed generic type is written; a derived type throws, because its extra
         // members would have no field numbers here.
         if ((object)o.GetType() != (object)typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::VelnoLin.Tools.Order.OrderState>>)) TypeModel.ThrowUnexpectedSubtype(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::VelnoLin.Tools.Order.OrderState>>), o.GetType());
         string key = o.Key;
         // A null key omits field 1 entirely; an empty string is still written.
         if (key != null) {
            ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.String, (global::ProtoBuf.ProtoWriter)@as);
            ProtoBuf.ProtoWriter.WriteString((string)(key), (global::ProtoBuf.ProtoWriter)@as);
         }
         global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator queryOperator = o.Operator;
         // Field 2 is always written, even for the default operator, so a reader always receives
         // an explicit operator.
         ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.Variant, (global::ProtoBuf.ProtoWriter)@as);
         // The operator is shifted by one on the wire (enum value 0 is sent as 1, 9 as 10). Values
         // outside 0 to 9 throw; the readers apply the inverse shift, so both sides must change
         // together.
         switch ((int)queryOperator) {
            case 0:
            ProtoBuf.ProtoWriter.WriteInt32(1, (global::ProtoBuf.ProtoWriter)@as);
            break;
            case 1:
            ProtoBuf.ProtoWriter.WriteInt32(2, (global::ProtoBuf.ProtoWriter)@as);
            break;
            case 2:
            ProtoBuf.ProtoWriter.WriteInt32(3, (global::ProtoBuf.ProtoWriter)@as);
            break;
            case 3:
            ProtoBuf.ProtoWriter.WriteInt32(4, (global::ProtoBuf.ProtoWriter)@as);
            break;
            case 4:
            ProtoBuf.ProtoWriter.WriteInt32(5, (global::ProtoBuf.ProtoWriter)@as);
            break;
            case 5:
            ProtoBuf.ProtoWriter.WriteInt32(6, (global::ProtoBuf.ProtoWriter)@as);
            break;
            case 6:
            ProtoBuf.ProtoWriter.WriteInt32(7, (global::ProtoBuf.ProtoWriter)@as);
            break;
            case 7:
            ProtoBuf.ProtoWriter.WriteInt32(8, (global::ProtoBuf.ProtoWriter)@as);
            break;
            case 8:
            ProtoBuf.ProtoWriter.WriteInt32(9, (global::ProtoBuf.ProtoWriter)@as);
            break;
            case 9:
            ProtoBuf.ProtoWriter.WriteInt32(10, (global::ProtoBuf.ProtoWriter)@as);
            break;
            default:
            ProtoWriter.ThrowEnumException((global::ProtoBuf.ProtoWriter)@as, (object)queryOperator);
            break;
         }
         // Each entry gets its own field-3 header (unpacked), in list order, which the reader
         // preserves.
         global::System.Collections.Generic.List<global::VelnoLin.Tools.Order.OrderState> values = o.Value;
         // A null list writes nothing for field 3, and so does an empty list; both read back as an
         // unchanged Value, so null and empty cannot be told apart after a round trip.
         if (values != null) {
            // collecteditems is the same list as values, not a copy, so the write sees the list
            // exactly as o holds it.
            global::System.Collections.Generic.List<global::VelnoLin.Tools.Order.OrderState> collecteditems = values;
            // The list is walked with its own enumerator, so modifying o.Value while it is being
            // written makes MoveNext throw InvalidOperationException.
            using (global::System.Collections.Generic.List<global::VelnoLin.Tools.Order.OrderState>.Enumerator it = collecteditems.GetEnumerator()) {
               while (it.MoveNext()) {
                  global::VelnoLin.Tools.Order.OrderState item = it.Current;
                  // The header goes out before the state is checked. When an unmapped state
                  // throws, the stream already holds a field-3 header with no value after it, so
                  // everything written so far for this message is incomplete.
                  ProtoWriter.WriteFieldHeader(3, global::ProtoBuf.WireType.Variant, (global::ProtoBuf.ProtoWriter)@as);
                  // OrderState values are not written as their numeric value but mapped to dense
                  // wire numbers 1 to 5, e.g. state 128 is sent as 4. Any state outside 4, 8, 16,
                  // 128 and 256 throws, so a new state needs a case here and in the reader.
                  switch ((int)item) {
                     case 4:
                     ProtoBuf.ProtoWriter.WriteInt32(1, (global::ProtoBuf.ProtoWriter)@as);
                     break;
                     case 8:
                     ProtoBuf.ProtoWriter.WriteInt32(2, (global::ProtoBuf.ProtoWriter)@as);
                     break;
                     case 16:
                     ProtoBuf.ProtoWriter.WriteInt32(3, (global::ProtoBuf.ProtoWriter)@as);
                     break;
                     case 128:
                     ProtoBuf.ProtoWriter.WriteInt32(4, (global::ProtoBuf.ProtoWriter)@as);
                     break;
                     case 256:
                     ProtoBuf.ProtoWriter.WriteInt32(5, (global::ProtoBuf.ProtoWriter)@as);
                     break;
                     default:
                     ProtoWriter.ThrowEnumException((global::ProtoBuf.ProtoWriter)@as, (object)item);
                     break;
                  }
               }
            }
         }
      }

      /// <summary>
      /// Decodes a query element whose value is a list of order states. When o is passed in
      /// non-null, the message is merged into it: Key and Operator are overwritten only if their
      /// fields occur, and field-3 entries are appended to the existing Value. Only an instance
      /// created here is registered with NoteObject.
      /// </summary>
      private static global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::VelnoLin.Tools.Order.OrderState>> Read(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::VelnoLin.Tools.Order.OrderState>> o, object @as) {
         global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator queryOperator = default(global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator);
         // Shared across all entries; every path that leaves it unset throws before it is added,
         // so a stale value is never appended.
         global::VelnoLin.Tools.Order.OrderState orderState = default(global::VelnoLin.Tools.Order.OrderState);
         int fieldNumber;
         while ((fieldNumber = ((global::ProtoBuf.ProtoReader)@as).ReadFieldHeader()) > 0) {
            switch (fieldNumber) {
               case 1: {
                  string value = default(string);
                  if ((object)o == null) {
                     o = (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::VelnoLin.Tools.Order.OrderState>>)global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::VelnoLin.Tools.Order.OrderState>>));
                     ProtoReader.NoteObject(o, (global::ProtoBuf.ProtoReader)@as);
                  }
                  value = ((global::ProtoBuf.ProtoReader)@as).ReadString();
                  if ((object)value != null) {
                     o.Key = value;
                  }
                  break;
               }
               case 2: {
                  int wireValue = 0;
                  if ((object)o == null) {
                     o = (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::VelnoLin.Tools.Order.OrderState>>)global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::VelnoLin.Tools.Order.OrderState>>));
                     ProtoReader.NoteObject(o, (global::ProtoBuf.ProtoReader)@as);
                  }
                  wireValue = ((global::ProtoBuf.ProtoReader)@as).ReadInt32();
                  // This is the same 1-to-10 operator mapping as in the date reader. Both readers
                  // and both writers must change together, or round trips fail with an enum
                  // exception.
                  switch (wireValue) {
                     case 1:
                     queryOperator = (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)(0);
                     break;
                     case 2:
                     queryOperator = (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)(1);
                     break;
                     case 3:
                     queryOperator = (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)(2);
                     break;
                     case 4:
                     queryOperator = (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)(3);
                     break;
                     case 5:
                     queryOperator = (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)(4);
                     break;
                     case 6:
                     queryOperator = (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)(5);
                     break;
                     case 7:
                     queryOperator = (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)(6);
                     break;
                     case 8:
                     queryOperator = (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)(7);
                     break;
                     case 9:
                     queryOperator = (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)(8);
                     break;
                     case 10:
                     queryOperator = (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)(9);
                     break;
                     default:
                     ((global::ProtoBuf.ProtoReader)@as).ThrowEnumException(typeof(global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator), wireValue);
                     break;
                  }
                  o.Operator = queryOperator;
                  break;
               }
               case 3: {
                  int lastFieldNumber = 0;
                  global::System.Collections.Generic.List<global::VelnoLin.Tools.Order.OrderState> original = default(global::System.Collections.Generic.List<global::VelnoLin.Tools.Order.OrderState>);
                  if ((object)o == null) {
                     o = (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::VelnoLin.Tools.Order.OrderState>>)global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::VelnoLin.Tools.Order.OrderState>>));
                     ProtoReader.NoteObject(o, (global::ProtoBuf.ProtoReader)@as);
                  }
                  // As in the date reader, starting from the existing Value makes decoded states
                  // append to a list the object already holds.
                  global::System.Collections.Generic.List<global::VelnoLin.Tools.Order.OrderState> field = o.Value;
                  original = field;
                  if (field == null) field = new global::System.Collections.Generic.List<global::VelnoLin.Tools.Order.OrderState>();
                  // Field 3 is accepted in two encodings: one field header per value (Variant), or
                  // a single length-delimited block of varints (String wire type, packed). The
                  // writer below emits the unpacked form, but readers must accept both.
                  if (((global::ProtoBuf.ProtoReader)@as).WireType != global::ProtoBuf.WireType.String) {
                     // Remembered so that TryReadFieldHeader continues only while the next header
                     // is field 3 again. Any other field ends the run and goes back to the outer
                     // switch.
                     lastFieldNumber = ((global::ProtoBuf.ProtoReader)@as).FieldNumber;
                     // A do-while is needed because the outer loop already read the first header.
                     // The first value must be read before TryReadFieldHeader is called for the
                     // next one.
                     do {
                        int wireValue;
                        {
                           // tmp is the same list as field, so each add lands in the list that is
                           // either stored below or already owned by o.
                           global::System.Collections.Generic.List<global::VelnoLin.Tools.Order.OrderState> tmp = field;
                           wireValue = ((global::ProtoBuf.ProtoReader)@as).ReadInt32();
                           // Inverse of the writer's OrderState mapping: wire 1..5 become 4, 8,
                           // 16, 128, 256. Any other number throws rather than producing an
                           // unnamed state.
                           switch (wireValue) {
                              case 1:
                              orderState = (global::VelnoLin.Tools.Order.OrderState)(4);
                              break;
                              case 2:
                              orderState = (global::VelnoLin.Tools.Order.OrderState)(8);
                              break;
                              case 3:
                              orderState = (global::VelnoLin.Tools.Order.OrderState)(16);
                              break;
                              case 4:
                              orderState = (global::VelnoLin.Tools.Order.OrderState)(128);
                              break;
                              case 5:
                              orderState = (global::VelnoLin.Tools.Order.OrderState)(256);
                              break;
                              default:
                              ((global::ProtoBuf.ProtoReader)@as).ThrowEnumException(typeof(global::VelnoLin.Tools.Order.OrderState), wireValue);
                              break;
                           }
                           // Reached only after the switch has produced a mapped state, because
                           // the default branch throws first.
                           tmp.Add(orderState);
                        }
                     } while (((global::ProtoBuf.ProtoReader)@as).TryReadFieldHeader(lastFieldNumber));
                  } else {
                     // Packed form: all values sit inside one length-prefixed sub-item, read until
                     // its bytes run out; EndSubItem checks that the reader ended exactly at the
                     // sub-item boundary.
                     global::ProtoBuf.SubItemToken token = ProtoBuf.ProtoReader.StartSubItem((global::ProtoBuf.ProtoReader)@as);
                     // An empty packed block adds no states. If Value was null, the new empty list
                     // is still stored below, so Value becomes an empty list rather than staying
                     // null.
                     while (ProtoBuf.ProtoReader.HasSubValue(global::ProtoBuf.WireType.Variant, (global::ProtoBuf.ProtoReader)@as)) {
                        int wireValue;
                        {
                           global::System.Collections.Generic.List<global::VelnoLin.Tools.Order.OrderState> tmp = field;
                           wireValue = ((global::ProtoBuf.ProtoReader)@as).ReadInt32();
                           switch (wireValue) {
                              case 1:
                              orderState = (global::VelnoLin.Tools.Order.OrderState)(4);
                              break;
                              case 2:
                              orderState = (global::VelnoLin.Tools.Order.OrderState)(8);
                              break;
                              case 3:
                              orderState = (global::VelnoLin.Tools.Order.OrderState)(16);
                              break;
                              case 4:
                              orderState = (global::VelnoLin.Tools.Order.OrderState)(128);
                              break;
                              case 5:
                              orderState = (global::VelnoLin.Tools.Order.OrderState)(256);
                              break;
                              default:
                              ((global::ProtoBuf.ProtoReader)@as).ThrowEnumException(typeof(global::VelnoLin.Tools.Order.OrderState), wireValue);
                              break;
                           }
                           tmp.Add(orderState);
                        }
                     }
                     ProtoBuf.ProtoReader.EndSubItem(token, (global::ProtoBuf.ProtoReader)@as);
                  }
                  // Same rule as the date reader: only a freshly created list is stored, so values
                  // from several field-3 runs or from a merge into an existing object are
                  // appended, never replaced.
                  original = (object)original == (object)field ? null : field;
                  if ((object)original != null) {
                     o.Value = original;
                  }
                  break;
               }
               default: {
                  // As in the date reader, unknown fields still force an instance to exist and are
                  // then skipped.
                  if ((object)o == null) {
                     o = (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::VelnoLin.Tools.Order.OrderState>>)global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::VelnoLin.Tools.Order.OrderState>>));
                     ProtoReader.NoteObject(o, (global::ProtoBuf.ProtoReader)@as);
                  }
                  ((global::ProtoBuf.ProtoReader)@as).SkipField();
                  break;
               }
            }
         }
         // An empty message still returns a registered instance with zeroed members, never null.
         if ((object)o == null) {
            o = (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::VelnoLin.Tools.Order.OrderState>>)global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::VelnoLin.Tools.Order.OrderState>>));
            ProtoReader.NoteObject(o, (global::ProtoBuf.ProtoReader)@as);
         }
         return o;
      }

      /// <summary>
      /// Encodes a query element whose value is a list of execution modes. It uses the same field
      /// numbers 1 to 3, the same null-key rule and the same operator shift as the order-state
      /// writer. o must not be null.
      /// </summary>
      private static void Write(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::VelnoLin.Tools.Order.OrderExecutionMode>> o, object @as) {
         // The same exact-type check as the order-state writer: a derived element type throws
         // before anything is written.
         if ((object)o.GetType() != (object)typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::VelnoLin.Tools.Order.OrderExecutionMode>>)) TypeModel.ThrowUnexpectedSubtype(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::VelnoLin.Tools.Order.OrderExecutionMode>>), o.GetType());
         string key = o.Key;
         if (key != null) {
            ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.String, (global::ProtoBuf.ProtoWriter)@as);
            ProtoBuf.ProtoWriter.WriteString((string)(key), (global::ProtoBuf.ProtoWriter)@as);
         }
         global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator queryOperator = o.Operator;
         // Field 2 is written for every element, including operator 0, which goes out as 1. Here
         // too the header comes before the range check, so an unmapped operator leaves a header
         // without a value.
         ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.Variant, (global::ProtoBuf.ProtoWriter)@as);
         switch ((int)queryOperator) {
            case 0:
            ProtoBuf.ProtoWriter.WriteInt32(1, (global::ProtoBuf.ProtoWriter)@as);
            break;
            case 1:
            ProtoBuf.ProtoWriter.WriteInt32(2, (global::ProtoBuf.ProtoWriter)@as);
            break;
            case 2:
            ProtoBuf.ProtoWriter.WriteInt32(3, (global::ProtoBuf.ProtoWriter)@as);
            break;
            case 3:
            ProtoBuf.ProtoWriter.WriteInt32(4, (global::ProtoBuf.ProtoWriter)@as);
            break;
            case 4:
            ProtoBuf.ProtoWriter.WriteInt32(5, (global::ProtoBuf.ProtoWriter)@as);
            break;
            case 5:
            ProtoBuf.ProtoWriter.WriteInt32(6, (global::ProtoBuf.ProtoWriter)@as);
            break;
            case 6:
            ProtoBuf.ProtoWriter.WriteInt32(7, (global::ProtoBuf.ProtoWriter)@as);
            break;
            case 7:
            ProtoBuf.ProtoWriter.WriteInt32(8, (global::ProtoBuf.ProtoWriter)@as);
            break;
            case 8:
            ProtoBuf.ProtoWriter.WriteInt32(9, (global::ProtoBuf.ProtoWriter)@as);
            break;
            case 9:
            ProtoBuf.ProtoWriter.WriteInt32(10, (global::ProtoBuf.ProtoWriter)@as);
            break;
            default:
            ProtoWriter.ThrowEnumException((global::ProtoBuf.ProtoWriter)@as, (object)queryOperator);
            break;
         }
         global::System.Collections.Generic.List<global::VelnoLin.Tools.Order.OrderExecutionMode> values = o.Value;
         // A null or empty list writes no field 3 at all.
         if (values != null) {
            global::System.Collections.Generic.List<global::VelnoLin.Tools.Order.OrderExecutionMode> collecteditems = values;
            using (global::System.Collections.Generic.List<global::VelnoLin.Tools.Order.OrderExecutionMode>.Enumerator it = collecteditems.GetEnumerator()) {
               while (it.MoveNext()) {
                  global::VelnoLin.Tools.Order.OrderExecutionMode item = it.Current;
                  // Modes are written unpacked, one header each, in list order. The header again
                  // precedes the check, so a mode other than 0 or 1 leaves a header without a
                  // value.
                  ProtoWriter.WriteFieldHeader(3, global::ProtoBuf.WireType.Variant, (global::ProtoBuf.ProtoWriter)@as);
                  // Execution modes are shifted by one like the operator: 0 is sent as 1 and 1 as
                  // 2; any other mode throws.
                  switch ((int)item) {
                     case 0:
                     ProtoBuf.ProtoWriter.WriteInt32(1, (global::ProtoBuf.ProtoWriter)@as);
                     break;
                     case 1:
                     ProtoBuf.ProtoWriter.WriteInt32(2, (global::ProtoBuf.ProtoWriter)@as);
                     break;
                     default:
                     ProtoWriter.ThrowEnumException((global::ProtoBuf.ProtoWriter)@as, (object)item);
                     break;
                  }
               }
            }
         }
      }

   }
}
