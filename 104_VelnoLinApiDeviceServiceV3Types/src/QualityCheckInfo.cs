/*
 * Forms the shared base for quality check records, holding an identity, creation time,
 * description, media, deletion flag, interval, standard and comment. It is abstract and its only
 * constructor is internal, so derived types can exist only inside this assembly and must supply
 * every value at once. After construction, every property has a public setter that stores its
 * value without checks.
 */
using System;
using System.Collections.Generic;

namespace VelnoLin.Api.DeviceService.V3.Types
{
    public abstract class QualityCheckInfo
    {
        private Guid _guid;
        private DateTime _creationDate;
        private string _description;
        private IEnumerable<MediaInfo> _media;
        private bool _isDeleted;
        private int? _interval;
        private QualityCheckStandard _standard;
        private string _comment;

        /// <summary>
        /// Media arrives as a read-only collection but is stored by reference in an IEnumerable
        /// field. Whoever holds the underlying collection can still change it, and those changes
        /// show through Media.
        /// </summary>
        internal QualityCheckInfo(Guid guid, DateTime creationDate, string description, bool isDeleted, IReadOnlyCollection<MediaInfo> media, int? interval, QualityCheckStandard standard, string comment)
        {
            Guid = guid;
            CreationDate = creationDate;
            Description = description;
            IsDeleted = isDeleted;
            Media = media;
            Interval = interval;
            Standard = standard;
            Comment = comment;
        }

        public Guid Guid
        {
            get => _guid;
            set
            {
                _guid = value;
            }
        }

        public DateTime CreationDate
        {
            get => _creationDate;
            set
            {
                _creationDate = value;
            }
        }

        public string Description
        {
            get => _description;
            set
            {
                _description = value;
            }
        }

        /// <summary>
        /// The setter accepts any sequence, including null, so callers cannot rely on Media being a
        /// collection or being non-null.
        /// </summary>
        public IEnumerable<MediaInfo> Media
        {
            get => _media;
            set
            {
                _media = value;
            }
        }

        /// <summary>
        /// A plain flag: setting it only changes this value.
        /// </summary>
        public bool IsDeleted
        {
            get => _isDeleted;
            set
            {
                _isDeleted = value;
            }
        }

        public int? Interval
        {
            get => _interval;
            set
            {
                _interval = value;
            }
        }

        public QualityCheckStandard Standard
        {
            get => _standard;
            set
            {
                _standard = value;
            }
        }

        public string Comment
        {
            get => _comment;
            set
            {
                _comment = value;
            }
        }
    }
}
