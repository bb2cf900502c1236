using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Evvovik.MediaStorage.ExternalLegacyMetadata
{
    [Serializable]
    public class LegacyMetadataProperty : ISerializable
    {
        public LegacyMetadataProperty()
        {
        }

        /// <summary>
        /// Of the public constructors only this one creates PropProps; after the parameterless one it
        /// stays null until assigned.
        /// </summary>
        public LegacyMetadataProperty(string key, string value)
        {
            Key = key;
            Value = value;
            PropProps = new List<LegacyMetadataProperty>();
        }

        /// <summary>
        /// Reads back what <see cref="GetObjectData"/> wrote.
        /// </summary>
        protected LegacyMetadataProperty(SerializationInfo info, StreamingContext context)
        {
            Key = info.GetString(nameof(Key));
            Value = info.GetString(nameof(Value));
            PropProps = (List<LegacyMetadataProperty>)info.GetValue(nameof(PropProps), typeof(List<LegacyMetadataProperty>));
        }

        public string Key { get; set; }

        public string Value { get; set; }

        public List<LegacyMetadataProperty> PropProps { get; set; }

        /// <param name="info">The <see cref="SerializationInfo"/> being serialized.</param>
        /// <param name="context">The <see cref="StreamingContext"/> being serialized.</param>
        /// <exception cref="ArgumentNullException" />
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Rejects a missing SerializationInfo before any value is added.
            if (info == null)
            {
                throw new ArgumentNullException(nameof(LegacyMetadataProperty));
            }

            // Writes the key, the value and the nested properties under fixed names.
            info.AddValue(nameof(Key), Key);
            info.AddValue(nameof(Value), Value);
            info.AddValue(nameof(PropProps), PropProps);
        }
    }
}
