using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Evvovik.MediaStorage.RawInfo
{
    // Mimic Tuple<string, string>
    // Serializing Tuple shows some weird results which cannot be deserialized
    public class SerializableTuple<T1, T2>
    {
        /// <summary>
        /// XmlSerializer needs a public parameterless constructor and settable properties;
        /// System.Tuple has neither, which is why this type stands in for it.
        /// </summary>
        public SerializableTuple() { }

        public SerializableTuple(T1 item1, T2 item2)
        {
            Item1 = item1;
            Item2 = item2;
        }

        public T1 Item1 { get; set; }
        public T2 Item2 { get; set; }
    }
    /// <summary>
    ///     Raw info for acquisitions media originally delivered through a DICOM connection.
    ///     It contains raw acquisition data for all receptions that make up an acquisition
    /// </summary>
    public class AcquisitionRawInfo
    {
        /// <summary>
        /// Single backing list: AcquisitionData hands out copies, while AcquisitionDataSerialized
        /// exposes this list itself so XmlSerializer fills it in place on deserialization.
        /// </summary>
        private readonly List<SerializableTuple<string, string>> _acquisitionData;

        public AcquisitionRawInfo()
        {
            _acquisitionData = new List<SerializableTuple<string, string>>();
        }

        /// <summary>
        /// Throws if acquisitionData is null; an empty sequence gives an empty list.
        /// </summary>
        public AcquisitionRawInfo(IEnumerable<System.Tuple<string, string>> acquisitionData)
        {
            _acquisitionData = acquisitionData.Select(tuple => new SerializableTuple<string, string>(tuple.Item1, tuple.Item2)).ToList();
        }

        /// <summary>
        /// Ignored by XmlSerializer because Tuple cannot round-trip; each get builds a new list, so
        /// adding to the result never changes stored data.
        /// </summary>
        [XmlIgnore]
        public List<System.Tuple<string, string>> AcquisitionData
        {
            get
            {
                return _acquisitionData.Select(serializableTuple => System.Tuple.Create(serializableTuple.Item1, serializableTuple.Item2)).ToList();
            }
        }

        /// <summary>
        /// Getter only: XmlSerializer adds items to the returned list instead of replacing it,
        /// which works because the field is always initialized.
        /// </summary>
        public List<SerializableTuple<string, string>> AcquisitionDataSerialized
        {
            get
            {
                return _acquisitionData;
            }
        }

    }
}
