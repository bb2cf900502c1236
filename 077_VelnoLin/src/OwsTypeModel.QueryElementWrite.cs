using System;
using System.Collections.Generic;
using ProtoBuf;
using ProtoBuf.Meta;
using VelnoLin.Data.Dto.Protobuf.Contracts;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.Order;

namespace VelnoLin.Data.Serialization.Protobuf;

public sealed partial class OwsTypeModel : TypeModel
{
	/// <summary>
	/// Writes one query element as its surrogate. Each closed surrogate type has its own
	/// length-delimited field, numbered 501 to 568, that holds the surrogate as a sub-message.
	/// Changing a number makes elements written with the old number decode as another type, or not
	/// at all.
	/// </summary>
	private static void Write(object o, object @as)
	{
		// The cast throws InvalidCastException if the conversion returns anything other than a
		// QueryElementSurrogate.
		QueryElementSurrogate surrogate = (QueryElementSurrogate)ConvertQueryElementToSurrogate(o);
		SubItemToken token;

		// Scalar types come first in pairs, a type and then its nullable form, from bool at 501 to
		// ulong? at 524.
		if (surrogate is QueryElementSurrogate<bool> boolSurrogate)
		{
			WriteFieldHeader(501, WireType.String, @as);
			token = StartWriterSubItem(null, @as);
			// Overload resolution on the matched closed type picks the writer for its fields. For
			// example, the QueryElementSurrogate<Sex> writer emits the key, operator and value as
			// fields 1 to 3.
			Write(boolSurrogate, @as);
		}
		else if (surrogate is QueryElementSurrogate<bool?> nullableBoolSurrogate)
		{
			WriteFieldHeader(502, WireType.String, @as);
			token = StartWriterSubItem(null, @as);
			Write(nullableBoolSurrogate, @as);
		}
		else if (surrogate is QueryElementSurrogate<byte> byteSurrogate)
		{
			WriteFieldHeader(503, WireType.String, @as);
			token = StartWriterSubItem(null, @as);
			Write(byteSurrogate, @as);
		}
		else if (surrogate is QueryElementSurrogate<byte?> nullableByteSurrogate)
		{
			WriteFieldHeader(504, WireType.String, @as);
			token = StartWriterSubItem(null, @as);
			Write(nullableByteSurrogate, @as);
		}
		else if (surrogate is QueryElementSurrogate<char> charSurrogate)
		{
			WriteFieldHeader(505, WireType.String, @as);
			token = StartWriterSubItem(null, @as);
			Write(charSurrogate, @as);
		}
		else if (surrogate is QueryElementSurrogate<char?> nullableCharSurrogate)
		{
			WriteFieldHeader(506, WireType.String, @as);
			token = StartWriterSubItem(null, @as);
			Write(nullableCharSurrogate, @as);
		}
		else if (surrogate is QueryElementSurrogate<double> doubleSurrogate)
		{
			WriteFieldHeader(507, WireType.String, @as);
			token = StartWriterSubItem(null, @as);
			Write(doubleSurrogate, @as);
		}
		else if (surrogate is QueryElementSurrogate<double?> nullableDoubleSurrogate)
		{
			WriteFieldHeader(508, WireType.String, @as);
			token = StartWriterSubItem(null, @as);
			Write(nullableDoubleSurrogate, @as);
		}
		else if (surrogate is QueryElementSurrogate<short> shortSurrogate)
		{
			WriteFieldHeader(509, WireType.String, @as);
			token = StartWriterSubItem(null, @as);
			Write(shortSurrogate, @as);
		}
		else if (surrogate is QueryElementSurrogate<short?> nullableShortSurrogate)
		{
			WriteFieldHeader(510, WireType.String, @as);
			token = StartWriterSubItem(null, @as);
			Write(nullableShortSurrogate, @as);
		}
		else if (surrogate is QueryElementSurrogate<int> intSurrogate)
		{
			WriteFieldHeader(511, WireType.String, @as);
			token = StartWriterSubItem(null, @as);
			Write(intSurrogate, @as);
		}
		else if (surrogate is QueryElementSurrogate<int?> nullableIntSurrogate)
		{
			WriteFieldHeader(512, WireType.String, @as);
			token = StartWriterSubItem(null, @as);
			Write(nullableIntSurrogate, @as);
		}
		else if (surrogate is QueryElementSurrogate<long> longSurrogate)
		{
			WriteFieldHeader(513, WireType.String, @as);
			token = StartWriterSubItem(null, @as);
			Write(longSurrogate, @as);
		}
		else if (surrogate is QueryElementSurrogate<long?> nullableLongSurrogate)
		{
			WriteFieldHeader(514, WireType.String, @as);
			token = StartWriterSubItem(null, @as);
			Write(nullableLongSurrogate, @as);
		}
		else if (surrogate is QueryElementSurrogate<sbyte> sbyteSurrogate)
		{
			WriteFieldHeader(515, WireType.String, @as);
			token = StartWriterSubItem(null, @as);
			Write(sbyteSurrogate, @as);
		}
		else if (surrogate is QueryElementSurrogate<sbyte?> nullableSbyteSurrogate)
		{
			WriteFieldHeader(516, WireType.String, @as);
			token = StartWriterSubItem(null, @as);
			Write(nullableSbyteSurrogate, @as);
		}
		else if (surrogate is QueryElementSurrogate<float> floatSurrogate)
		{
			WriteFieldHeader(517, WireType.String, @as);
			token = StartWriterSubItem(null, @as);
			Write(floatSurrogate, @as);
		}
		else if (surrogate is QueryElementSurrogate<float?> nullableFloatSurrogate)
		{
			WriteFieldHeader(518, WireType.String, @as);
			token = StartWriterSubItem(null, @as);
			Write(nullableFloatSurrogate, @as);
		}
		else if (surrogate is QueryElementSurrogate<ushort> ushortSurrogate)
		{
			WriteFieldHeader(519, WireType.String, @as);
			token = StartWriterSubItem(null, @as);
			Write(ushortSurrogate, @as);
		}
		else if (surrogate is QueryElementSurrogate<ushort?> nullableUshortSurrogate)
		{
			WriteFieldHeader(520, WireType.String, @as);
			token = StartWriterSubItem(null, @as);
			Write(nullableUshortSurrogate, @as);
		}
		else if (surrogate is QueryElementSurrogate<uint> uintSurrogate)
		{
			WriteFieldHeader(521, WireType.String, @as);
			token = StartWriterSubItem(null, @as);
			Write(uintSurrogate, @as);
		}
		else if (surrogate is QueryElementSurrogate<uint?> nullableUintSurrogate)
		{
			WriteFieldHeader(522, WireType.String, @as);
			token = StartWriterSubItem(null, @as);
			Write(nullableUintSurrogate, @as);
		}
		else if (surrogate is QueryElementSurrogate<ulong> ulongSurrogate)
		{
			WriteFieldHeader(523, WireType.String, @as);
			token = StartWriterSubItem(null, @as);
			Write(ulongSurrogate, @as);
		}
		else if (surrogate is QueryElementSurrogate<ulong?> nullableUlongSurrogate)
		{
			WriteFieldHeader(524, WireType.String, @as);
			token = StartWriterSubItem(null, @as);
			Write(nullableUlongSurrogate, @as);
		}
		else if (surrogate is QueryElementSurrogate<string> stringSurrogate)
		{
			// From string on there is one number per type, because string, Guid and the enums have
			// no nullable partner. DateTime and DateTime? are the only pair here (527 and 528),
			// and Sex ends the scalars at 534.
			WriteFieldHeader(525, WireType.String, @as);
			token = StartWriterSubItem(null, @as);
			Write(stringSurrogate, @as);
		}
		else if (surrogate is QueryElementSurrogate<Guid> guidSurrogate)
		{
			WriteFieldHeader(526, WireType.String, @as);
			token = StartWriterSubItem(null, @as);
			Write(guidSurrogate, @as);
		}
		else if (surrogate is QueryElementSurrogate<DateTime> dateTimeSurrogate)
		{
			WriteFieldHeader(527, WireType.String, @as);
			token = StartWriterSubItem(null, @as);
			Write(dateTimeSurrogate, @as);
		}
		else if (surrogate is QueryElementSurrogate<DateTime?> nullableDateTimeSurrogate)
		{
			WriteFieldHeader(528, WireType.String, @as);
			token = StartWriterSubItem(null, @as);
			Write(nullableDateTimeSurrogate, @as);
		}
		else if (surrogate is QueryElementSurrogate<OrderState> orderStateSurrogate)
		{
			WriteFieldHeader(529, WireType.String, @as);
			token = StartWriterSubItem(null, @as);
			Write(orderStateSurrogate, @as);
		}
		else if (surrogate is QueryElementSurrogate<OrderExecutionMode> orderExecutionModeSurrogate)
		{
			WriteFieldHeader(530, WireType.String, @as);
			token = StartWriterSubItem(null, @as);
			Write(orderExecutionModeSurrogate, @as);
		}
		else if (surrogate is QueryElementSurrogate<ScanMode> scanModeSurrogate)
		{
			WriteFieldHeader(531, WireType.String, @as);
			token = StartWriterSubItem(null, @as);
			Write(scanModeSurrogate, @as);
		}
		else if (surrogate is QueryElementSurrogate<MediaCategory> mediaCategorySurrogate)
		{
			WriteFieldHeader(532, WireType.String, @as);
			token = StartWriterSubItem(null, @as);
			Write(mediaCategorySurrogate, @as);
		}
		else if (surrogate is QueryElementSurrogate<MediaClassification> mediaClassificationSurrogate)
		{
			WriteFieldHeader(533, WireType.String, @as);
			token = StartWriterSubItem(null, @as);
			Write(mediaClassificationSurrogate, @as);
		}
		else if (surrogate is QueryElementSurrogate<Sex> sexSurrogate)
		{
			WriteFieldHeader(534, WireType.String, @as);
			token = StartWriterSubItem(null, @as);
			Write(sexSurrogate, @as);
		}
		else if (surrogate is QueryElementSurrogate<List<bool>> boolListSurrogate)
		{
			// List types repeat the scalar order, and each number is its element type's number
			// plus 34. So int is 511 and List<int> is 545, and Sex is 534 and List<Sex> is 568.
			WriteFieldHeader(535, WireType.String, @as);
			token = StartWriterSubItem(null, @as);
			Write(boolListSurrogate, @as);
		}
		else if (surrogate is QueryElementSurrogate<List<bool?>> nullableBoolListSurrogate)
		{
			WriteFieldHeader(536, WireType.String, @as);
			token = StartWriterSubItem(null, @as);
			Write(nullableBoolListSurrogate, @as);
		}
		else if (surrogate is QueryElementSurrogate<List<byte>> byteListSurrogate)
		{
			WriteFieldHeader(537, WireType.String, @as);
			token = StartWriterSubItem(null, @as);
			Write(byteListSurrogate, @as);
		}
		else if (surrogate is QueryElementSurrogate<List<byte?>> nullableByteListSurrogate)
		{
			WriteFieldHeader(538, WireType.String, @as);
			token = StartWriterSubItem(null, @as);
			Write(nullableByteListSurrogate, @as);
		}
		else if (surrogate is QueryElementSurrogate<List<char>> charListSurrogate)
		{
			WriteFieldHeader(539, WireType.String, @as);
			token = StartWriterSubItem(null, @as);
			Write(charListSurrogate, @as);
		}
		else if (surrogate is QueryElementSurrogate<List<char?>> nullableCharListSurrogate)
		{
			WriteFieldHeader(540, WireType.String, @as);
			token = StartWriterSubItem(null, @as);
			Write(nullableCharListSurrogate, @as);
		}
		else if (surrogate is QueryElementSurrogate<List<double>> doubleListSurrogate)
		{
			WriteFieldHeader(541, WireType.String, @as);
			token = StartWriterSubItem(null, @as);
			Write(doubleListSurrogate, @as);
		}
		else if (surrogate is QueryElementSurrogate<List<double?>> nullableDoubleListSurrogate)
		{
			WriteFieldHeader(542, WireType.String, @as);
			token = StartWriterSubItem(null, @as);
			Write(nullableDoubleListSurrogate, @as);
		}
		else if (surrogate is QueryElementSurrogate<List<short>> shortListSurrogate)
		{
			WriteFieldHeader(543, WireType.String, @as);
			token = StartWriterSubItem(null, @as);
			Write(shortListSurrogate, @as);
		}
		else if (surrogate is QueryElementSurrogate<List<short?>> nullableShortListSurrogate)
		{
			WriteFieldHeader(544, WireType.String, @as);
			token = StartWriterSubItem(null, @as);
			Write(nullableShortListSurrogate, @as);
		}
		else if (surrogate is QueryElementSurrogate<List<int>> intListSurrogate)
		{
			WriteFieldHeader(545, WireType.String, @as);
			token = StartWriterSubItem(null, @as);
			Write(intListSurrogate, @as);
		}
		else if (surrogate is QueryElementSurrogate<List<int?>> nullableIntListSurrogate)
		{
			WriteFieldHeader(546, WireType.String, @as);
			token = StartWriterSubItem(null, @as);
			Write(nullableIntListSurrogate, @as);
		}
		else if (surrogate is QueryElementSurrogate<List<long>> longListSurrogate)
		{
			WriteFieldHeader(547, WireType.String, @as);
			token = StartWriterSubItem(null, @as);
			Write(longListSurrogate, @as);
		}
		else if (surrogate is QueryElementSurrogate<List<long?>> nullableLongListSurrogate)
		{
			WriteFieldHeader(548, WireType.String, @as);
			token = StartWriterSubItem(null, @as);
			Write(nullableLongListSurrogate, @as);
		}
		else if (surrogate is QueryElementSurrogate<List<sbyte>> sbyteListSurrogate)
		{
			WriteFieldHeader(549, WireType.String, @as);
			token = StartWriterSubItem(null, @as);
			Write(sbyteListSurrogate, @as);
		}
		else if (surrogate is QueryElementSurrogate<List<sbyte?>> nullableSbyteListSurrogate)
		{
			WriteFieldHeader(550, WireType.String, @as);
			token = StartWriterSubItem(null, @as);
			Write(nullableSbyteListSurrogate, @as);
		}
		else if (surrogate is QueryElementSurrogate<List<float>> floatListSurrogate)
		{
			WriteFieldHeader(551, WireType.String, @as);
			token = StartWriterSubItem(null, @as);
			Write(floatListSurrogate, @as);
		}
		else if (surrogate is QueryElementSurrogate<List<float?>> nullableFloatListSurrogate)
		{
			WriteFieldHeader(552, WireType.String, @as);
			token = StartWriterSubItem(null, @as);
			Write(nullableFloatListSurrogate, @as);
		}
		else if (surrogate is QueryElementSurrogate<List<ushort>> ushortListSurrogate)
		{
			WriteFieldHeader(553, WireType.String, @as);
			token = StartWriterSubItem(null, @as);
			Write(ushortListSurrogate, @as);
		}
		else if (surrogate is QueryElementSurrogate<List<ushort?>> nullableUshortListSurrogate)
		{
			WriteFieldHeader(554, WireType.String, @as);
			token = StartWriterSubItem(null, @as);
			Write(nullableUshortListSurrogate, @as);
		}
		else if (surrogate is QueryElementSurrogate<List<uint>> uintListSurrogate)
		{
			WriteFieldHeader(555, WireType.String, @as);
			token = StartWriterSubItem(null, @as);
			Write(uintListSurrogate, @as);
		}
		else if (surrogate is QueryElementSurrogate<List<uint?>> nullableUintListSurrogate)
		{
			WriteFieldHeader(556, WireType.String, @as);
			token = StartWriterSubItem(null, @as);
			Write(nullableUintListSurrogate, @as);
		}
		else if (surrogate is QueryElementSurrogate<List<ulong>> ulongListSurrogate)
		{
			WriteFieldHeader(557, WireType.String, @as);
			token = StartWriterSubItem(null, @as);
			Write(ulongListSurrogate, @as);
		}
		else if (surrogate is QueryElementSurrogate<List<ulong?>> nullableUlongListSurrogate)
		{
			WriteFieldHeader(558, WireType.String, @as);
			token = StartWriterSubItem(null, @as);
			Write(nullableUlongListSurrogate, @as);
		}
		else if (surrogate is QueryElementSurrogate<List<string>> stringListSurrogate)
		{
			WriteFieldHeader(559, WireType.String, @as);
			token = StartWriterSubItem(null, @as);
			Write(stringListSurrogate, @as);
		}
		else if (surrogate is QueryElementSurrogate<List<Guid>> guidListSurrogate)
		{
			WriteFieldHeader(560, WireType.String, @as);
			token = StartWriterSubItem(null, @as);
			Write(guidListSurrogate, @as);
		}
		else if (surrogate is QueryElementSurrogate<List<DateTime>> dateTimeListSurrogate)
		{
			WriteFieldHeader(561, WireType.String, @as);
			token = StartWriterSubItem(null, @as);
			Write(dateTimeListSurrogate, @as);
		}
		else if (surrogate is QueryElementSurrogate<List<DateTime?>> nullableDateTimeListSurrogate)
		{
			WriteFieldHeader(562, WireType.String, @as);
			token = StartWriterSubItem(null, @as);
			Write(nullableDateTimeListSurrogate, @as);
		}
		else if (surrogate is QueryElementSurrogate<List<OrderState>> orderStateListSurrogate)
		{
			WriteFieldHeader(563, WireType.String, @as);
			token = StartWriterSubItem(null, @as);
			Write(orderStateListSurrogate, @as);
		}
		else if (surrogate is QueryElementSurrogate<List<OrderExecutionMode>> orderExecutionModeListSurrogate)
		{
			WriteFieldHeader(564, WireType.String, @as);
			token = StartWriterSubItem(null, @as);
			Write(orderExecutionModeListSurrogate, @as);
		}
		else if (surrogate is QueryElementSurrogate<List<ScanMode>> scanModeListSurrogate)
		{
			WriteFieldHeader(565, WireType.String, @as);
			token = StartWriterSubItem(null, @as);
			Write(scanModeListSurrogate, @as);
		}
		else if (surrogate is QueryElementSurrogate<List<MediaCategory>> mediaCategoryListSurrogate)
		{
			WriteFieldHeader(566, WireType.String, @as);
			token = StartWriterSubItem(null, @as);
			Write(mediaCategoryListSurrogate, @as);
		}
		else if (surrogate is QueryElementSurrogate<List<MediaClassification>> mediaClassificationListSurrogate)
		{
			WriteFieldHeader(567, WireType.String, @as);
			token = StartWriterSubItem(null, @as);
			Write(mediaClassificationListSurrogate, @as);
		}
		else if (surrogate is QueryElementSurrogate<List<Sex>> sexListSurrogate)
		{
			WriteFieldHeader(568, WireType.String, @as);
			token = StartWriterSubItem(null, @as);
			Write(sexListSurrogate, @as);
		}
		else
		{
			// The non-generic QueryElementSurrogate itself produces no field at all. Any other
			// unmatched subclass goes to ThrowUnexpectedSubtype.
			if (surrogate.GetType() != typeof(QueryElementSurrogate))
			{
				ThrowUnexpectedSubtype(typeof(QueryElementSurrogate), surrogate.GetType());
			}
			// Returning here skips EndWriterSubItem, because no sub-item was started on this path.
			return;
		}

		// Completes the length-prefixed sub-message opened in the matched branch. Every path that
		// reaches this line has set token.
		EndWriterSubItem(token, @as);
	}
}
