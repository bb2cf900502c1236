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
        /// Only this constructor creates PropProps; after the parameterless one it stays null until
        /// assigned.
        /// </summary>
        public LegacyMetadataProperty(string key, string value)
        {
            Key = key;
            Value = value;
            PropProps = new List<LegacyMetadataProperty>();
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

            // Writes the pair under the property's own key, so the serialized form depends on Key
            // being set and distinct within the same SerializationInfo; PropProps is never
            // written.
            info.AddValue(Key, Value);
        }
    }
}
