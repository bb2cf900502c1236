using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Evvovik.Api.RawDataEraser.V2
{
    /// <summary>
    /// An eraser as shown to the user: its id, title and the data categories it erases.
    /// </summary>
    [DataContract]
    public class EraserDescription
    {
        [DataMember]
        public Guid Guid { get; set; }

        [DataMember]
        public string Title { get; set; }

        [DataMember]
        public List<DataCategoryDescription> DataCategories { get; set; } = new List<DataCategoryDescription>();
    }

    /// <summary>
    /// A category of data an eraser erases, with the retention period used when none is configured.
    /// </summary>
    [DataContract]
    public class DataCategoryDescription
    {
        [DataMember]
        public Guid Guid { get; set; }

        [DataMember]
        public string Title { get; set; }

        [DataMember]
        public int DefaultRetentionPeriodInDays { get; set; }
    }

    /// <summary>
    /// How one data category is erased in a run: data older than the retention period goes.
    /// </summary>
    [DataContract]
    public class CategoryEraseParameters
    {
        /// <summary>The id of the data category.</summary>
        [DataMember]
        public Guid Guid { get; set; }

        [DataMember]
        public int EffectiveRetentionPeriodInDays { get; set; }
    }
}
