using System.Collections.Generic;
using VelnoLin.Data.Dto.Protobuf.Contracts;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.Extensions.Query.Contracts;
using ProtoBuf;
using ProtoBuf.Meta;

namespace VelnoLin.Data.Serialization.Protobuf
{
    /// <summary>
    ///   Customized type model for protocol-buffer serialization.
    /// </summary>
    public sealed partial class OwsTypeModel : TypeModel
    {
        /// <summary>
        /// Writes one condition as protobuf fields 1 (key), 2 (operator) and 3 (categories, one per
        /// element); field numbers and wire values must match the reader and must never be
        /// renumbered.
        /// </summary>
        private static void Write(QueryElementSurrogate<List<MediaClassification>> o, object @as)
		{
			// Only the exact closed type is accepted; a derived instance would lose its extra
			// members, so it is rejected rather than written as the base.
			if(object.ReferenceEquals(o.GetType(), typeof(QueryElementSurrogate<List<MediaClassification>>)) == false)
				ThrowUnexpectedSubtype(typeof(QueryElementSurrogate<List<MediaClassification>>), o.GetType());
			
			ProtoWriter writer = (ProtoWriter)@as;

			string key = o.Key;
			if(key != null)
			{
				// A null key writes no field at all, so the reader sees an absent key rather than
				// an empty string.
				ProtoWriter.WriteFieldHeader(1, WireType.String, writer);
				ProtoWriter.WriteString(key, writer);
			}
			
			// The operator field is always written, even for the first listed member, so its wire
			// value starts at 1 and zero never appears for a known operator.
			ProtoWriter.WriteFieldHeader(2, WireType.Variant, writer);
			switch(o.Operator)
			{
				case QueryOperator.IsTargetRelated:
					ProtoWriter.WriteInt32(1, writer);
					break;

				case QueryOperator.ContainsTargetRelated:
					ProtoWriter.WriteInt32(2, writer);
					break;

				case QueryOperator.IsIdenticalTo:
					ProtoWriter.WriteInt32(3, writer);
					break;

				case QueryOperator.IsFullyIdenticalTo:
					ProtoWriter.WriteInt32(4, writer);
					break;

				case QueryOperator.IsNotIdenticalTo:
					ProtoWriter.WriteInt32(5, writer);
					break;

				case QueryOperator.ContainsAllOf:
					ProtoWriter.WriteInt32(6, writer);
					break;

				case QueryOperator.ContainsAnyOf:
					ProtoWriter.WriteInt32(7, writer);
					break;

				case QueryOperator.Contains:
					ProtoWriter.WriteInt32(8, writer);
					break;

				case QueryOperator.IsSimilarTo:
					ProtoWriter.WriteInt32(9, writer);
					break;

				case QueryOperator.ExactIsNotSupported:
					ProtoWriter.WriteInt32(10, writer);
					break;

				// An operator outside the mapped set throws here, after the field header is
				// already written, so the writer must be discarded on failure.
				default:
					ProtoWriter.ThrowEnumException(writer, o.Operator);
					break;
			}

			List<MediaClassification> value = o.Value;
			// A null list and an empty list both write nothing, so they cannot be told apart on
			// the wire.
			if(value != null)
			{
				// Categories go out as repeated unpacked fields, one header per element, in list
				// order; duplicates are kept.
				foreach(MediaClassification elem in value)
				{
					// Each category maps to a fixed number from 1 to 35, independent of the enum's
					// own values; for example Video is always written as 12.
					ProtoWriter.WriteFieldHeader(3, WireType.Variant, writer);
					switch(elem)
					{
						case MediaClassification.Uncategorized:
							ProtoWriter.WriteInt32(1, writer);
							break;

						case MediaClassification.Game:
							ProtoWriter.WriteInt32(2, writer);
							break;

						case MediaClassification.Image:
							ProtoWriter.WriteInt32(3, writer);
							break;

						case MediaClassification.Invite:
							ProtoWriter.WriteInt32(4, writer);
							break;

						case MediaClassification.Link:
							ProtoWriter.WriteInt32(5, writer);
							break;

						case MediaClassification.Location:
							ProtoWriter.WriteInt32(6, writer);
							break;

						case MediaClassification.Message:
							ProtoWriter.WriteInt32(7, writer);
							break;

						case MediaClassification.Messages:
							ProtoWriter.WriteInt32(8, writer);
							break;

						case MediaClassification.Profile:
							ProtoWriter.WriteInt32(9, writer);
							break;

						case MediaClassification.Programme:
							ProtoWriter.WriteInt32(10, writer);
							break;

						case MediaClassification.Track:
							ProtoWriter.WriteInt32(11, writer);
							break;

						case MediaClassification.Video:
							ProtoWriter.WriteInt32(12, writer);
							break;

						case MediaClassification.Application:
							ProtoWriter.WriteInt32(13, writer);
							break;

						case MediaClassification.Audio:
							ProtoWriter.WriteInt32(14, writer);
							break;

						case MediaClassification.Book:
							ProtoWriter.WriteInt32(15, writer);
							break;

						case MediaClassification.Document:
							ProtoWriter.WriteInt32(16, writer);
							break;

						case MediaClassification.Draft:
							ProtoWriter.WriteInt32(17, writer);
							break;

						case MediaClassification.Episode:
							ProtoWriter.WriteInt32(18, writer);
							break;

						case MediaClassification.Event:
							ProtoWriter.WriteInt32(19, writer);
							break;

						case MediaClassification.File:
							ProtoWriter.WriteInt32(20, writer);
							break;

						case MediaClassification.Folder:
							ProtoWriter.WriteInt32(21, writer);
							break;

						case MediaClassification.Identity:
							ProtoWriter.WriteInt32(22, writer);
							break;

						case MediaClassification.Library:
							ProtoWriter.WriteInt32(23, writer);
							break;

						case MediaClassification.Link2:
							ProtoWriter.WriteInt32(24, writer);
							break;

						case MediaClassification.MediaGroup:
							ProtoWriter.WriteInt32(25, writer);
							break;

						case MediaClassification.Movie:
							ProtoWriter.WriteInt32(26, writer);
							break;

						case MediaClassification.Permission:
							ProtoWriter.WriteInt32(27, writer);
							break;

						case MediaClassification.PublicServiceAnnouncement:
							ProtoWriter.WriteInt32(28, writer);
							break;

						case MediaClassification.Publication:
							ProtoWriter.WriteInt32(29, writer);
							break;

						case MediaClassification.Remote:
							ProtoWriter.WriteInt32(30, writer);
							break;

						case MediaClassification.Role:
							ProtoWriter.WriteInt32(31, writer);
							break;

						case MediaClassification.Season:
							ProtoWriter.WriteInt32(32, writer);
							break;

						case MediaClassification.Series:
							ProtoWriter.WriteInt32(33, writer);
							break;

						case MediaClassification.Statement:
							ProtoWriter.WriteInt32(34, writer);
							break;

						case MediaClassification.Task:
							ProtoWriter.WriteInt32(35, writer);
							break;

						// An unmapped category throws partway through the list, leaving earlier
						// elements already written.
						default:
							ProtoWriter.ThrowEnumException(writer, elem);
							break;
					}

				}
			}
		}

    }
}
